/*
 * Builds a playable survivor and a matching AI master by cloning the game's Captain body and
 * rewiring it. PirateSetup runs three steps in a fixed order. TheSurvivor clones, registers and
 * tunes the body, SkillSetup removes the cloned skill slots and installs four new single-variant
 * skill families, and CreateMaster clones an AI master that spawns this body. Every later step
 * reads the static PirateBody, so TheSurvivor must run first. Finished defs and prefabs are
 * appended to PackLoader's lists rather than registered here, and an ApplyHorns component on the
 * body attaches two horn models to each spawned instance.
 */
using BepInEx.Configuration;
using System;
using UnityEngine;
using RoR2;
using R2API;
using R2API.Utils;
using RoR2.Skills;

namespace ThePack
{
    public static class PackPirate
    {
        /// <summary>
        /// Cloned body prefab, set by TheSurvivor and read by every other setup method; it stays
        /// null until TheSurvivor runs.
        /// </summary>
        public static GameObject PirateBody;
        public static GameObject PirateDisplay;
        /// <summary>
        /// AI master prefab created by CreateMaster, whose body prefab points at PirateBody.
        /// </summary>
        public static GameObject PirateGanger;

        /// <summary>
        /// The order matters: SkillSetup and CreateMaster both dereference PirateBody, which only
        /// exists after TheSurvivor returns.
        /// </summary>
        internal static void PirateSetup()
        {
            TheSurvivor();
            SkillSetup();
            CreateMaster();
        }
        internal static void TheSurvivor()
        {
            // Works on a clone so the stock Captain prefab is left unchanged; all edits below
            // touch only the copy.
            PirateBody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody"), "pirate_survivor");
            PrefabAPI.RegisterNetworkPrefab(PirateBody);
            // Turns off hit stun on the clone, so damage does not interrupt the body with a stun
            // state.
            PirateBody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            // Replaces the whole skin list with a one-element array holding the Captain's skin at
            // index 1, so the clone offers exactly that one skin.
            PirateBody.GetComponentInChildren<ModelSkinController>().skins = new SkinDef[]
            {
                Resources.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().GetComponent<ModelSkinController>().skins[(1)]
            };
            PirateBody.tag = "Player";
            // References the stock display prefab directly with no clone, so the character-select
            // display is shared with the original.
            PirateDisplay = Resources.Load<GameObject>("Prefabs/Characterdisplays/CaptainDisplay");

            CharacterBody bodyComponent = PirateBody.GetComponent<CharacterBody>();
            bodyComponent.name = "The Pirate";
            bodyComponent.baseNameToken = "The Pirate";
            // Plain assignment, not a bitwise OR, so any flags copied from the source body are
            // dropped and only ImmuneToExecutes remains.
            bodyComponent.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            bodyComponent.baseMaxHealth = 450f;
            bodyComponent.levelMaxHealth = 25f;
            bodyComponent.baseRegen = 3f;
            bodyComponent.levelRegen = 2.5f;
            bodyComponent.baseDamage = 5f;
            bodyComponent.levelDamage = 1.5f;
            bodyComponent.baseArmor = 15f;
            bodyComponent.baseJumpPower = 15f;
            bodyComponent.baseCrit = 5f;
            bodyComponent.levelCrit = 5f;
            bodyComponent.baseMoveSpeed = 15f;
            bodyComponent.baseAttackSpeed = 5f;
            bodyComponent.autoCalculateLevelStats = true;
            // Borrows the crosshair from the Captain body, the drop pod from the CrocoBody prefab
            // and the per-level move speed from the LoaderBody prefab; each line loads its source
            // prefab again by path.
            bodyComponent.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponent<CharacterBody>().crosshairPrefab;
            bodyComponent.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
            bodyComponent.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;

            // Added to the prefab, so every instance spawned from it gets its own ApplyHorns and
            // runs its Start.
            PirateBody.AddComponent<ApplyHorns>();
            
            // The SurvivorDef ties the body and display prefabs together; it and the body are only
            // collected into PackLoader's lists here.
            SurvivorDef def = ScriptableObject.CreateInstance<SurvivorDef>();
            def.cachedName = "The_Pirate";
            def.descriptionToken = Environment.NewLine + Environment.NewLine;
            def.bodyPrefab = PirateBody;
            def.displayPrefab = PirateDisplay;
            def.outroFlavorToken = Environment.NewLine + Environment.NewLine;
            def.desiredSortPosition = 104f;
            PackLoader.survivorDefs.Add(def);
            PackLoader.bodyPrefabs.Add(PirateBody);
        }
        internal static void SkillSetup()
        {
            // GetComponentsInChildren covers the root and all descendants, so every skill slot
            // copied from the Captain is removed before new ones are added.
            foreach (GenericSkill obj in PirateBody.GetComponentsInChildren<GenericSkill>())
            {
                // DestroyImmediate removes the components now rather than at frame end, so the
                // four AddComponent calls that follow start from a body with no old slots left.
                GameObject.DestroyImmediate(obj);
            }
            PirateBody.GetComponent<SkillLocator>();

            // Each of the four calls repeats one pattern: build a SkillDef, register it, add a
            // GenericSkill to the root and store it in the matching SkillLocator slot, then give
            // that slot a new one-variant SkillFamily.
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }

        internal static void PrimarySetup()
        {
            SkillLocator skillLocator = PirateBody.GetComponent<SkillLocator>();
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new EntityStates.SerializableEntityStateType(typeof(EntityStates.Captain.Weapon.FireCaptainShotgun));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            // One stock, recharge 0.2 s, and mustKeyPress false: holding the button refires, and
            // because the cooldown begins when the state ends, each shot waits for the shotgun
            // state to finish plus 0.2 s.
            skillDef.baseRechargeInterval = 0.2f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            // Reuses the icon of the default skill in the first GenericSkill on the Captain
            // prefab.
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "an auto Shotgun";
            skillDef.skillName = "AutoShotgun";
            skillDef.skillNameToken = "AutoShotgun";
            LoadoutAPI.AddSkillDef(skillDef);
            skillLocator.primary = PirateBody.AddComponent<GenericSkill>();
            // The variants array is sized to one and left empty at registration; slot 0 is filled
            // below.
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            // Sets the GenericSkill's private _skillFamily field by reflection through R2API's
            // SetFieldValue helper, binding the new family to this slot.
            skillLocator.primary.SetFieldValue("_skillFamily", newFamily);

            // Reads the family back through the GenericSkill and fills its single variant, which
            // becomes the only choice shown for this slot.
            SkillFamily skillfamily = skillLocator.primary.skillFamily;
            skillfamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
        }
        internal static void SecondarySetup()
        {
            SkillLocator skillLocator = PirateBody.GetComponent<SkillLocator>();
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            // Reuses another survivor's entity state. Like the other three skills it runs on the
            // shared "Weapon" state machine, so interruptPriority decides which skill may cut
            // another short.
            skillDef.activationState = new EntityStates.SerializableEntityStateType(typeof(EntityStates.Mage.Weapon.ThrowNovabomb));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 1.5f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            // Icon comes from the second GenericSkill on the MageBody prefab.
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponents<GenericSkill>()[1].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "Yeets a orb of lightning";
            skillDef.skillName = "Shock Bomb";
            skillDef.skillNameToken = "Shock Bomb";
            LoadoutAPI.AddSkillDef(skillDef);
            skillLocator.secondary = PirateBody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            skillLocator.secondary.SetFieldValue("_skillFamily", newFamily);
            skillLocator.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
        }
        internal static void UtilitySetup()
        {
            SkillLocator skillLocator = PirateBody.GetComponent<SkillLocator>();
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            // A slide state, marked non-combat and requiring a fresh key press, so holding the
            // button does not chain slides.
            skillDef.activationState = new EntityStates.SerializableEntityStateType(typeof(EntityStates.BrotherMonster.SlideForwardState));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 1f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            skillDef.isCombatSkill = false;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            // Icon comes from the fourth GenericSkill on the Captain prefab; the index assumes
            // that prefab has at least four.
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponents<GenericSkill>()[3].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "Daselane a crossplatform teleportation";
            skillDef.skillName = "Dashlane";
            skillDef.skillNameToken = "Dashlane";
            LoadoutAPI.AddSkillDef(skillDef);
            skillLocator.utility = PirateBody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            skillLocator.utility.SetFieldValue("_skillFamily", newFamily);
            skillLocator.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
        }
        internal static void SpecialSetup()
        {
            SkillLocator skillLocator = PirateBody.GetComponent<SkillLocator>();
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new EntityStates.SerializableEntityStateType(typeof(EntityStates.Captain.Weapon.CallAirstrikeEnter));
            skillDef.activationStateMachineName = "Weapon";
            // Up to 5 charges, one regained every 15 s, so refilling from empty takes 5 × 15 = 75
            // s at base cooldown.
            skillDef.baseMaxStock = 5;
            skillDef.baseRechargeInterval = 15f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            // With fullRestockOnAssign false, the slot is not filled to 5 charges when the skill
            // is assigned.
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            // Icon comes from the second GenericSkill on the MercBody prefab.
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponents<GenericSkill>()[1].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "is it a bird? is it a plane? NOPE its a damn bomb dropping on the enemy head";
            skillDef.skillName = "WHATS IN THE SKY?!";
            skillDef.skillNameToken = "WHATS IN THE SKY?!";
            LoadoutAPI.AddSkillDef(skillDef);
            skillLocator.special = PirateBody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            skillLocator.special.SetFieldValue("_skillFamily", newFamily);
            skillLocator.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
        }


        /// <summary>
        /// Copies the first two item-display rules of the red elite affix equipment onto the body,
        /// so the horn models show without the equipment being held.
        /// </summary>
        public class ApplyHorns : MonoBehaviour
        {
            /// <summary>
            /// Both fields are filled in Start from the body's children and used by AddHorns and
            /// Apply.
            /// </summary>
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

                // Unity's bool conversion is false for a missing or destroyed model; in that case
                // no horns are added.
                if ((bool)model)
                {
                    DisplayRuleGroup hornSetting = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2.RoR2Content.Equipment.AffixRed);
                    // Needs at least two rules because indices 0 and 1 are read; with one rule or
                    // none, nothing is attached.
                    if(hornSetting.rules.Length > 1)
                    {
                        // Each rule names a child transform on the model. If one lookup fails,
                        // only that horn is skipped and the other is still tried.
                        Transform child = childLocator.FindChild(hornSetting.rules[0].childName);
                        if ((bool)child)
                        {
                            Apply(model, hornSetting.rules[0].followerPrefab, child, hornSetting.rules[0].localPos, Quaternion.Euler(hornSetting.rules[0].localAngles), hornSetting.rules[0].localScale);
                        }

                        // The second horn goes through the same lookup and attach steps with rule
                        // 1.
                        Transform secondChild = childLocator.FindChild(hornSetting.rules[1].childName);
                        if ((bool)secondChild)
                        {
                            Apply(model, hornSetting.rules[1].followerPrefab, secondChild, hornSetting.rules[1].localPos, Quaternion.Euler(hornSetting.rules[1].localAngles), hornSetting.rules[1].localScale);
                        }
                    }
                }
            }

            /// <summary>
            /// Parents a new instance of the prefab under the given transform and sets its local
            /// position, rotation and scale. It uses the component's own childLocator field, not
            /// anything taken from characterModel.
            /// </summary>
            public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {
                // Instantiating with a parent means the pose set below is relative to that bone,
                // so the horn follows it as it moves.
                GameObject obj = UnityEngine.Object.Instantiate(prefab.gameObject, parent);
                obj.transform.localPosition = localPosition;
                obj.transform.localRotation = localRotation;
                obj.transform.localScale = localScale;
                // Prefabs with a LimbMatcher get the body's ChildLocator so they can find the
                // limbs they match. Prefabs without one, or a body with no locator, skip this
                // step.
                LimbMatcher component = obj.GetComponent<LimbMatcher>();
                if ((bool)component && (bool)childLocator)
                {
                    component.SetChildLocator(childLocator);
                }
            }
        }

        internal static void CreateMaster()
        {
            // The true argument is R2API's network-registration flag for the clone. The Clay
            // Bruiser's AI setup is kept and only the body it spawns changes below.
            PirateGanger = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/charactermasters/ClayBruiserMaster"), "PirateMonsterMaster", true);
            // Swapping bodyPrefab makes this master spawn the customized body, so PirateBody must
            // already be built.
            PirateGanger.GetComponent<CharacterMaster>().bodyPrefab = PirateBody;
            PackLoader.masterPrefabs.Add(PirateGanger);
        }
    }
}
