// Stand-in for the game's content (RoR2, RoR2.Skills, RoR2.ContentManagement): item, equipment and
// buff definitions, display rules, skills, survivors, the catalogs, and content-pack loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.ContentManagement;
using RoR2.Skills;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    public enum ItemIndex { None = -1 }

    public enum EquipmentIndex { None = -1 }

    public class ItemDef : ScriptableObject
    {
        public ItemIndex itemIndex;
    }

    public class EquipmentDef : ScriptableObject
    {
        public EquipmentIndex equipmentIndex;
    }

    public class BuffDef : ScriptableObject
    {
        internal static BuffDef Make(string name) => new BuffDef { name = name };
    }

    public static class RoR2Content
    {
        public static class Items
        {
            internal static readonly List<ItemDef> all = new List<ItemDef>();

            private static ItemDef Make(string name)
            {
                var def = new ItemDef { name = name, itemIndex = (ItemIndex)all.Count };
                all.Add(def);
                return def;
            }

            public static ItemDef HealthDecay = Make("HealthDecay"), GhostOnKill = Make("GhostOnKill"),
                Thorns = Make("Thorns"), NovaOnHeal = Make("NovaOnHeal"), Talisman = Make("Talisman"),
                BonusGoldPackOnKill = Make("BonusGoldPackOnKill"), CritGlasses = Make("CritGlasses"),
                Dagger = Make("Dagger"), IncreaseHealing = Make("IncreaseHealing"),
                BarrierOnOverHeal = Make("BarrierOnOverHeal");
        }

        public static class Equipment
        {
            internal static readonly List<EquipmentDef> all = new List<EquipmentDef>();

            private static EquipmentDef Make(string name)
            {
                var def = new EquipmentDef { name = name, equipmentIndex = (EquipmentIndex)all.Count };
                all.Add(def);
                return def;
            }

            public static EquipmentDef AffixRed = Make("AffixRed"), AffixBlue = Make("AffixBlue"),
                AffixWhite = Make("AffixWhite"), AffixPoison = Make("AffixPoison");
        }

        public static class Buffs
        {
            public static BuffDef LoaderPylonPowered = BuffDef.Make("LoaderPylonPowered"), ArmorBoost = BuffDef.Make("ArmorBoost"),
                AffixRed = BuffDef.Make("AffixRed"), AffixBlue = BuffDef.Make("AffixBlue"), AffixWhite = BuffDef.Make("AffixWhite"),
                AffixPoison = BuffDef.Make("AffixPoison"), TeamWarCry = BuffDef.Make("TeamWarCry"), PowerBuff = BuffDef.Make("PowerBuff");
        }
    }

    public struct ItemDisplayRule
    {
        public string childName;
        public GameObject followerPrefab;
        public Vector3 localPos, localAngles, localScale;
    }

    public struct DisplayRuleGroup
    {
        public ItemDisplayRule[] rules;
    }

    public class ItemDisplayRuleSet : ScriptableObject
    {
        internal readonly Dictionary<Object, DisplayRuleGroup> groups = new Dictionary<Object, DisplayRuleGroup>();

        /// <summary>The rules for an item or equipment; one that the set doesn't hold has none.</summary>
        public DisplayRuleGroup FindDisplayRuleGroup(Object keyAsset) =>
            groups.TryGetValue(keyAsset, out DisplayRuleGroup group) ? group : new DisplayRuleGroup { rules = new ItemDisplayRule[0] };
    }

    public static class ViewablesCatalog
    {
        public class Node
        {
            /// <summary>
            /// Every argument is ignored, so a node keeps no name and no parent, whereas in the
            /// game a node takes the given name and is placed under its parent.
            /// </summary>
            public Node(string name, bool isFolder, Node parent) { }
        }
    }

    public class SurvivorDef : ScriptableObject
    {
        public string cachedName, descriptionToken, outroFlavorToken;
        public GameObject bodyPrefab, displayPrefab;
        public float desiredSortPosition;
    }

    public static class SurvivorCatalog
    {
        internal static readonly List<SurvivorDef> survivors = new List<SurvivorDef>();
        public static IEnumerable<SurvivorDef> allSurvivorDefs => survivors;
    }

    public static class BodyCatalog
    {
        internal static readonly List<GameObject> bodies = new List<GameObject>();
        public static IEnumerable<GameObject> allBodyPrefabs => bodies;

        /// <summary>A body of the loaded content by its GameObject's name, else one of the game's own.</summary>
        public static GameObject FindBodyPrefab(string bodyName) =>
            bodies.FirstOrDefault(b => b.name == bodyName) ?? Resources.Load<GameObject>("Prefabs/CharacterBodies/" + bodyName);
    }

    public static class MasterCatalog
    {
        internal static readonly List<GameObject> masters = new List<GameObject>();
        public static IEnumerable<GameObject> allMasters => masters;

        public static GameObject FindMasterPrefab(string name) =>
            masters.FirstOrDefault(m => m.name == name) ?? Resources.Load<GameObject>("Prefabs/CharacterMasters/" + name);
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public SerializableEntityStateType activationState;
        public string activationStateMachineName, skillName, skillNameToken, skillDescriptionToken;
        public int baseMaxStock, rechargeStock, requiredStock, stockToConsume;
        public float baseRechargeInterval;
        public bool beginSkillCooldownOnSkillEnd, canceledFromSprinting, fullRestockOnAssign, isCombatSkill, mustKeyPress, cancelSprintingOnActivation;
        public InterruptPriority interruptPriority;
        public Sprite icon;
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
            public ViewablesCatalog.Node viewableNode;
        }

        public Variant[] variants;
        public SkillDef defaultSkillDef => variants[0].skillDef;
    }
}

namespace RoR2.ContentManagement
{
    public interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    public class LoadStaticContentAsyncArgs { }

    public class GetContentPackAsyncArgs
    {
        public ContentPack output = new ContentPack();
    }

    public class FinalizeAsyncArgs
    {
        public void ReportProgress(float progress) { }
    }

    public class NamedAssetCollection<T> : IEnumerable<T>
    {
        private readonly List<T> assets = new List<T>();

        public int Length => assets.Count;
        public void Add(T[] newAssets) => assets.AddRange(newAssets);
        public IEnumerator<T> GetEnumerator() => assets.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ContentPack
    {
        public NamedAssetCollection<SurvivorDef> survivorDefs = new NamedAssetCollection<SurvivorDef>();
        public NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> masterPrefabs = new NamedAssetCollection<GameObject>();

        public static void Copy(ContentPack src, ContentPack dest)
        {
            dest.survivorDefs.Add(src.survivorDefs.ToArray());
            dest.bodyPrefabs.Add(src.bodyPrefabs.ToArray());
            dest.masterPrefabs.Add(src.masterPrefabs.ToArray());
        }
    }

    public static class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);

        public static event Action<AddContentPackProviderDelegate> collectContentPackProviders;

        /// <summary>Runs each registered provider's three steps and fills the catalogs from its pack.</summary>
        internal static void LoadContent()
        {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(providers.Add);
            foreach (IContentPackProvider provider in providers)
            {
                var args = new GetContentPackAsyncArgs();
                Run(provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
                Run(provider.GenerateContentPackAsync(args));
                Run(provider.FinalizeAsync(new FinalizeAsyncArgs()));
                SurvivorCatalog.survivors.AddRange(args.output.survivorDefs);
                BodyCatalog.bodies.AddRange(args.output.bodyPrefabs);
                MasterCatalog.masters.AddRange(args.output.masterPrefabs);
                Debug.Log($"Content pack {provider.identifier}: {args.output.survivorDefs.Length} survivors, " +
                    $"{args.output.bodyPrefabs.Length} bodies, {args.output.masterPrefabs.Length} masters");
            }
        }

        /// <summary>
        /// Drives a step to its end at once. A nested enumerator is run in full before the outer
        /// one resumes, and any other yielded value, such as null or a wait object, is passed over
        /// without waiting, unlike a Unity coroutine, which pauses on such values.
        /// </summary>
        private static void Run(IEnumerator step)
        {
            while (step.MoveNext())
                if (step.Current is IEnumerator inner) Run(inner);
        }
    }
}
