/*
 * Builds a playable survivor, its skills and an AI master from cloned game prefabs. TheSurvivor
 * copies the Engi body, rewrites its stats, skin and crosshair, and adds the body and a
 * SurvivorDef to PackLoader's lists. SkillSetup then strips every GenericSkill and installs four
 * single-variant skill families bound to the Gazling, minigun, MiniBlink and NUKE states.
 * CreateMaster clones a monster master that spawns this body. ManiacSetup fixes the call order:
 * the later steps read ManiacBody, which only TheSurvivor assigns. ApplyHorns runs on each spawned
 * body and attaches horn models.
 */
using EntityStates;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using System;
using UnityEngine;
using UnityEngine.Networking;
using static ThePack.PackLoader;

namespace ThePack
{
    public static class PackManiac
    {
        /// <summary>
        /// Null until TheSurvivor assigns the cloned body; the skill and master setup read it
        /// afterwards.
        /// </summary>
        public static GameObject ManiacBody;
        public static GameObject ManiacDisplay;
        public static GameObject ManiacGanger;
        internal static void ManiacSetup()
        {
            // TheSurvivor must run first, since SkillSetup and CreateMaster dereference
            // ManiacBody.
            TheSurvivor();
            SkillSetup();
            CreateMaster();
        }
        internal static void TheSurvivor()
        {
            // Cloning under a new name leaves the Engi prefab itself untouched. Registering the
            // clone lets it be spawned over the network.
            GameObject baseclone = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/EngiBody"), "Maniac_survivor");
            PrefabAPI.RegisterNetworkPrefab(baseclone);
            ManiacBody = baseclone;
            // Turning off canBeHitStunned stops damage from putting this body into the hurt stun
            // state.
            ManiacBody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            ManiacBody.tag = "Player";
            ManiacBody.AddComponent<RoR2.CharacterBody.SiphonOnLowHealthItemBehaviorServer>();
            // Replaces the skin list with one entry, the Engi's second skin (index 1), so that is
            // the only skin offered.
            ManiacBody.GetComponentInChildren<ModelSkinController>().skins = new SkinDef[] { Resources.Load<GameObject>("Prefabs/CharacterBodies/EngiBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().GetComponent<ModelSkinController>().skins[1] };
            ManiacDisplay = Resources.Load<GameObject>("Prefabs/Characterdisplays/EngiDisplay");
            CharacterBody bodyComponent = ManiacBody.GetComponent<CharacterBody>();
            bodyComponent.name = "The Maniac";
            bodyComponent.baseNameToken = "The Maniac";
            // Plain assignment replaces every flag the clone had with ImmuneToExecutes alone.
            bodyComponent.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            bodyComponent.baseMaxHealth = 600f;
            bodyComponent.levelMaxHealth = 50f;
            bodyComponent.baseRegen = 5f;
            bodyComponent.levelRegen = 0.5f;
            bodyComponent.baseDamage = 25f;
            bodyComponent.levelDamage = 2.5f;
            bodyComponent.baseArmor = 70f;
            bodyComponent.baseJumpPower = 15f;
            bodyComponent.baseCrit = 5f;
            bodyComponent.levelCrit = 0.25f;
            bodyComponent.baseMoveSpeed = 12f;
            bodyComponent.baseAttackSpeed = 1f;
            bodyComponent.autoCalculateLevelStats = true;
            bodyComponent.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().crosshairPrefab;
            bodyComponent.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
            // Level move speed is copied from the Loader body rather than set directly.
            bodyComponent.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;

            // Added to the prefab, so every spawned copy runs ApplyHorns.Start.
            ManiacBody.AddComponent<ApplyHorns>();
            SurvivorDef maniacSurvivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            maniacSurvivorDef.cachedName = "The_Maniac";
            // Both description tokens consist only of two line breaks.
            maniacSurvivorDef.descriptionToken = Environment.NewLine + Environment.NewLine;
            maniacSurvivorDef.bodyPrefab = ManiacBody;
            maniacSurvivorDef.displayPrefab = ManiacDisplay;
            maniacSurvivorDef.outroFlavorToken = Environment.NewLine + Environment.NewLine;
            maniacSurvivorDef.desiredSortPosition = 151f;
            // survivorDefs, bodyPrefabs and masterPrefabs come from PackLoader through the static
            // import; these lists collect what this class builds.
            survivorDefs.Add(maniacSurvivorDef);
            bodyPrefabs.Add(ManiacBody);

        }
        internal static void SkillSetup()
        {
            // Removes every GenericSkill on the body and its children so the four added below are
            // the only skills. DestroyImmediate takes effect at once, before the new components
            // are added.
            GenericSkill[] components = ManiacBody.GetComponentsInChildren<GenericSkill>();
            for (int i = 0; i < components.Length; i++)
            {
                UnityEngine.Object.DestroyImmediate(components[i]);
            }
            SkillLocator skillLocator = ManiacBody.GetComponent<SkillLocator>();
            // Each setup method repeats one pattern. It creates and registers a SkillDef, adds a
            // GenericSkill to the matching SkillLocator slot, and creates and registers a one-slot
            // SkillFamily. It stores the family in the private _skillFamily field through R2API's
            // SetFieldValue, then fills variant 0 through the skillFamily property.
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }
        internal static void PrimarySetup()
        {
            SkillLocator skillLocator = ManiacBody.GetComponent<SkillLocator>();
            SkillDef gazlit = ScriptableObject.CreateInstance<SkillDef>();
            gazlit.activationState = new SerializableEntityStateType(typeof(Gazling));
            gazlit.activationStateMachineName = "Weapon";
            gazlit.baseMaxStock = 1;
            // Zero recharge with one stock lets the skill refill right away. With mustKeyPress
            // false, holding the button keeps re-entering Gazling.
            gazlit.baseRechargeInterval = 0f;
            gazlit.beginSkillCooldownOnSkillEnd = true;
            gazlit.canceledFromSprinting = false;
            gazlit.fullRestockOnAssign = true;
            gazlit.interruptPriority = InterruptPriority.Any;
            gazlit.isCombatSkill = true;
            gazlit.mustKeyPress = false;
            gazlit.cancelSprintingOnActivation = true;
            gazlit.rechargeStock = 1;
            gazlit.requiredStock = 1;
            gazlit.stockToConsume = 1;
            // The icon comes from the Mage body's fourth GenericSkill (index 3), so it depends on
            // that body's component order.
            gazlit.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponents<GenericSkill>()[3].skillFamily.defaultSkillDef.icon;
            gazlit.skillDescriptionToken = "Shots beams of heat";
            gazlit.skillName = "HeatRay";
            gazlit.skillNameToken = "HeatRay";
            LoadoutAPI.AddSkillDef(gazlit);
            skillLocator.primary = ManiacBody.AddComponent<GenericSkill>();
            SkillFamily primarypack = ScriptableObject.CreateInstance<SkillFamily>();
            primarypack.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(primarypack);
            skillLocator.primary.SetFieldValue("_skillFamily", primarypack);
            // This reads back the same family object assigned just above, so setting variant 0
            // here fills the family the slot uses.
            SkillFamily skillfamily = skillLocator.primary.skillFamily;
            (skillfamily).variants[0] = new SkillFamily.Variant
            {
                skillDef = gazlit,
                viewableNode = new ViewablesCatalog.Node(gazlit.skillNameToken, false, null)
            };

        }
        internal static void SecondarySetup()
        {
            SkillLocator skillLocator = ManiacBody.GetComponent<SkillLocator>();
            SkillDef barrage = ScriptableObject.CreateInstance<SkillDef>();
            // Runs the minigun state on the Weapon machine, recharging in 1.5 s. mustKeyPress
            // requires a fresh press for each use.
            barrage.activationState = new SerializableEntityStateType(typeof(minigun));
            barrage.activationStateMachineName = "Weapon";
            barrage.baseMaxStock = 1;
            barrage.baseRechargeInterval = 1.5f;
            barrage.beginSkillCooldownOnSkillEnd = true;
            barrage.canceledFromSprinting = false;
            barrage.fullRestockOnAssign = true;
            barrage.interruptPriority = InterruptPriority.PrioritySkill;
            barrage.isCombatSkill = true;
            barrage.mustKeyPress = true;
            barrage.cancelSprintingOnActivation = false;
            barrage.rechargeStock = 1;
            barrage.requiredStock = 1;
            barrage.stockToConsume = 1;
            barrage.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/EngiBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            barrage.skillDescriptionToken = "launchs a barrage of bombs at enemys";
            barrage.skillName = "Bomb Barrage";
            barrage.skillNameToken = "Bomb Barrage";
            LoadoutAPI.AddSkillDef(barrage);
            skillLocator.secondary = ManiacBody.AddComponent<GenericSkill>();
            SkillFamily secondarypack = ScriptableObject.CreateInstance<SkillFamily>();
            secondarypack.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(secondarypack);
            skillLocator.secondary.SetFieldValue("_skillFamily", secondarypack);
            skillLocator.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = barrage,
                viewableNode = new ViewablesCatalog.Node(barrage.skillNameToken, false, null)
            };

        }
        internal static void UtilitySetup()
        {
            SkillLocator skillLocator = ManiacBody.GetComponent<SkillLocator>();
            SkillDef shiftblink = ScriptableObject.CreateInstance<SkillDef>();
            // Reuses the Huntress MiniBlinkState as the utility. It runs on the same Weapon state
            // machine as the attacks and is not marked as a combat skill.
            shiftblink.activationState = new SerializableEntityStateType(typeof(EntityStates.Huntress.MiniBlinkState));
            shiftblink.activationStateMachineName = "Weapon";
            shiftblink.baseMaxStock = 1;
            shiftblink.baseRechargeInterval = 0.5f;
            shiftblink.beginSkillCooldownOnSkillEnd = true;
            shiftblink.canceledFromSprinting = false;
            shiftblink.fullRestockOnAssign = true;
            shiftblink.interruptPriority = InterruptPriority.PrioritySkill;
            shiftblink.isCombatSkill = false;
            shiftblink.mustKeyPress = true;
            shiftblink.cancelSprintingOnActivation = true;
            shiftblink.rechargeStock = 1;
            shiftblink.requiredStock = 1;
            shiftblink.stockToConsume = 1;
            shiftblink.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/HuntressBody").GetComponents<GenericSkill>()[2].skillFamily.defaultSkillDef.icon;
            shiftblink.skillDescriptionToken = "the maniac uses his shift drive to allow him to blink onward for short length";
            shiftblink.skillName = "fuse shift";
            shiftblink.skillNameToken = "fuse shift";
            LoadoutAPI.AddSkillDef(shiftblink);
            skillLocator.utility = ManiacBody.AddComponent<GenericSkill>();
            SkillFamily utilitypack = ScriptableObject.CreateInstance<SkillFamily>();
            utilitypack.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(utilitypack);
            skillLocator.utility.SetFieldValue("_skillFamily", utilitypack);
            skillLocator.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = shiftblink,
                viewableNode = new ViewablesCatalog.Node(shiftblink.skillNameToken, false, null)
            };

        }
        internal static void SpecialSetup()
        {
            SkillLocator skillLocator = ManiacBody.GetComponent<SkillLocator>();
            SkillDef boom = ScriptableObject.CreateInstance<SkillDef>();
            // Runs NUKE with a 3 s recharge. Unlike the other three skills, its stock is not
            // refilled when the skill is assigned.
            boom.activationState = new SerializableEntityStateType(typeof(NUKE));
            boom.activationStateMachineName = "Weapon";
            boom.baseMaxStock = 1;
            boom.baseRechargeInterval = 3f;
            boom.beginSkillCooldownOnSkillEnd = true;
            boom.canceledFromSprinting = false;
            boom.fullRestockOnAssign = false;
            boom.interruptPriority = InterruptPriority.PrioritySkill;
            boom.isCombatSkill = true;
            boom.mustKeyPress = false;
            boom.cancelSprintingOnActivation = false;
            boom.rechargeStock = 1;
            boom.requiredStock = 1;
            boom.stockToConsume = 1;
            boom.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponents<GenericSkill>()[1].skillFamily.defaultSkillDef.icon;
            boom.skillDescriptionToken = "The Maniac self destruct his fusion core causing INSANE explosion to enemys near him (may be laggy!)";
            boom.skillName = "Fusion core";
            boom.skillNameToken = "Fusion core";
            LoadoutAPI.AddSkillDef(boom);
            skillLocator.special = ManiacBody.AddComponent<GenericSkill>();
            SkillFamily specialpack = ScriptableObject.CreateInstance<SkillFamily>();
            specialpack.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(specialpack);
            skillLocator.special.SetFieldValue("_skillFamily", specialpack);
            skillLocator.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = boom,
                viewableNode = new ViewablesCatalog.Node(boom.skillNameToken, false, null)
            };

        }


        internal static void CreateMaster()
        {
            // Clones the ClayBruiser master with network registration (the true argument). It then
            // points the clone at ManiacBody, so the monster master spawns this survivor's body.
            PackManiac.ManiacGanger = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/charactermasters/ClayBruiserMaster"), "ManiacMonsterMaster", true);
            PackManiac.ManiacGanger.GetComponent<CharacterMaster>().bodyPrefab = PackManiac.ManiacBody;
            PackLoader.masterPrefabs.Add(PackManiac.ManiacGanger);
        }

        /// <summary>
        /// On Start, finds the model and ChildLocator in the spawned body's children. It copies the
        /// first two AffixRed display rules from the model's item display rule set, spawning each
        /// rule's prefab on the bone it names.
        /// </summary>
        public class ApplyHorns : MonoBehaviour
        {
            private CharacterModel model;
            private ChildLocator childLocator;

            public void Start()
            {
                model = GetComponentInChildren<CharacterModel>();
                childLocator = GetComponentInChildren<ChildLocator>();
                AddHorns();
            }

            public void AddHorns()
            {
                // Without a CharacterModel nothing is attached.
                if (model)
                {
                    DisplayRuleGroup rule = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed);
                    // Both horns are indexed directly, so fewer than two rules attaches neither.
                    if (rule.rules.Length > 1)
                    {
                        // A rule whose child name is not found on this model is skipped; the other
                        // horn can still be attached.
                        Transform transform1 = childLocator.FindChild(rule.rules[0].childName);
                        if (transform1)
                        {
                            Apply(model, rule.rules[0].followerPrefab, transform1, rule.rules[0].localPos, Quaternion.Euler(rule.rules[0].localAngles), rule.rules[0].localScale);
                        }
                        Transform transform2 = childLocator.FindChild(rule.rules[1].childName);
                        if (transform2)
                        {
                            Apply(model, rule.rules[1].followerPrefab, transform2, rule.rules[1].localPos, Quaternion.Euler(rule.rules[1].localAngles), rule.rules[1].localScale);
                        }
                    }
                }
            }

            public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {
                // Instantiating under the parent and then setting local values places the copy at
                // the rule's offset relative to that bone.
                var newEffect = Instantiate(prefab.gameObject, parent);

                newEffect.transform.localPosition = localPosition;
                newEffect.transform.localRotation = localRotation;
                newEffect.transform.localScale = localScale;

                var limbMatcher = newEffect.GetComponent<LimbMatcher>();
                // SetChildLocator is called only when the prefab has a LimbMatcher and this body
                // has a ChildLocator, giving the matcher this body's bones.
                if (limbMatcher && childLocator)
                {
                    limbMatcher.SetChildLocator(childLocator);
                }
            }
        }
    }
}
