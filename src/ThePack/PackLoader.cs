using BepInEx;
using EntityStates;
using MonoMod.Cil;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.ContentManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ThePack
{
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [R2APISubmoduleDependency(nameof(PrefabAPI), nameof(SurvivorAPI), nameof(LoadoutAPI))]
    // This is the main declaration of our plugin class. BepInEx searches for all classes
    // inheriting from BaseUnityPlugin to initialize on startup.
    // BaseUnityPlugin itself inherits from MonoBehaviour,
    // so you can use this as a reference for what you can declare and use in your plugin class
    // More information in the Unity Docs: https://docs.unity3d.com/ScriptReference/MonoBehaviour.html
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin("com.ThePack.Telrilio", "ThePack", "6.6.6")]
    public class PackLoader : BaseUnityPlugin
    {
        /// <summary>
        /// Filled by the setup calls in Awake and read by ContentPacks when content loads, so every
        /// setup must finish before that.
        /// </summary>
        internal static List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        public static List<GameObject> bodyPrefabs = new List<GameObject>();
        internal static List<GameObject> masterPrefabs = new List<GameObject>();
        // The Awake() method is run at the very start when the game is initialized.
        public void Awake()
        {

            // Each setup adds its survivor, body and master to the static lists above.
            PackThe.TheSetup();
            PackWild.WildSetup();
            PackMental.MentalSetup();
            PackHybrid.HybridSetup();
            PackPirate.PirateSetup();
            PackCorrupted.CorruptedSetup();
            PackNecro.NecroSetup();
            PackSummoner.SummonerSetup();
            PackThunder.ThunderSetup();
            PackPuppeteer.PuppetSetup();
            PackManiac.ManiacSetup();
            PackAncient.AncientSetup();
            PackGeminiA.GeminiASetup();
            PackGeminiB.GeminiBSetup();
            PackDancer.DancerSetup();
            PackCannoneer.GunnerSetup();
            PackPacifist.PacifistSetup();

            // Runs after PirateSetup, which must have created PirateBody, and removes its
            // supply-drop and defence-matrix controllers.
            Destroy(PackPirate.PirateBody.GetComponent<RoR2.CaptainSupplyDropController>());
            Destroy(PackPirate.PirateBody.GetComponent<RoR2.CaptainDefenseMatrixController>());

            // Registers the provider that hands the collected lists to the game.
            RoR2.ContentManagement.ContentManager.collectContentPackProviders += ContentManager_collectContentPackProviders;

            // Patches tether damage so damage from tethers marked with
            // TarTetherControllerSetAttacker is credited to their owner.
            IL.RoR2.TarTetherController.DoDamageTick += (il) =>
            {
                var c = new ILCursor(il);
                // Stops just before the TakeDamage call so the DamageInfo in local 0 is changed
                // before it is applied; GotoNext throws if the pattern is not found.
                c.GotoNext(MoveType.Before,
                    x => x.MatchLdarg(0),
                    x => x.MatchLdfld<TarTetherController>("targetHealthComponent"),
                    x => x.MatchLdloc(0),
                    x => x.MatchCallOrCallvirt<HealthComponent>("TakeDamage")
                    );
                // Pushes the controller and the DamageInfo as the delegate's arguments; the
                // delegate consumes both, leaving the stack as it was.
                c.Emit(Mono.Cecil.Cil.OpCodes.Ldarg, 0);
                c.Emit(Mono.Cecil.Cil.OpCodes.Ldloc, 0);
                c.EmitDelegate<Action<TarTetherController, DamageInfo>>((tarTetherController, damageInfo) =>
                {
                    // Unmarked tethers keep their original attacker.
                    if (tarTetherController.gameObject.GetComponent<NecroStuff.TarTetherControllerSetAttacker>()) damageInfo.attacker = tarTetherController.ownerRoot;
                });
            };

        }

        private void ContentManager_collectContentPackProviders(ContentManager.AddContentPackProviderDelegate addContentPackProvider)
        {
            addContentPackProvider(new ContentPacks());

        }
    }
}
