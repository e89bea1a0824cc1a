/*
 * Hands the survivors, bodies and masters gathered in PackLoader's static lists to the game's
 * content loading. LoadStaticContentAsync copies those lists into one shared pack, so they must be
 * filled first. GenerateContentPackAsync then copies that pack into the output.
 */
using RoR2.ContentManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ThePack
{
    public class ContentPacks : IContentPackProvider
    {
        internal static ContentPack contentPack = new ContentPack();

        public string identifier => "ThePackPackageContent";

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            contentPack.survivorDefs.Add(PackLoader.survivorDefs.ToArray());
            contentPack.bodyPrefabs.Add(PackLoader.bodyPrefabs.ToArray());
            contentPack.masterPrefabs.Add(PackLoader.masterPrefabs.ToArray());
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            ContentPack.Copy(contentPack, args.output);
            yield break;
        }

        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            // Reports full progress at once, since there is no finalize work.
            args.ReportProgress(1f);
            yield break;
        }
    }
}
