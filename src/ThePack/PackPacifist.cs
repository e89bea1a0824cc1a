/*
 * Builds a playable survivor by cloning the game's Croco body prefab, then setting its stats, skin
 * and name and replacing all of its skills. Each of the four slot methods creates a SkillDef and a
 * one-variant SkillFamily, registers both with LoadoutAPI, and attaches a new GenericSkill to the
 * matching SkillLocator slot. The finished body and its SurvivorDef are added to PackLoader's
 * lists. The nested ApplyHorns component copies two item display rule groups onto the model when a
 * body starts.
 */
using System;
using RoR2;
using EntityStates;

using BepInEx;
using R2API.Utils;
using R2API;
using UnityEngine;
using EntityStates.Loader;
using EntityStates.Bandit2.Weapon;
using EntityStates.Engi.EngiWeapon;
using UnityEngine.Networking;
using RoR2.Projectile;

namespace ThePack
{
    static class PackPacifist
    {

        /// <summary>
        /// Clone of the Croco body, assigned in TheSurvivor, read by every skill setup method and
        /// added to PackLoader.bodyPrefabs.
        /// </summary>
        public static GameObject PacifistBody;
        /// <summary>
        /// Loaded directly, not cloned, so character select shows the stock Croco display prefab.
        /// </summary>
        public static GameObject PacifistDisplay;
        public static GameObject PacifistGanger;

        /// <summary>
        /// TheSurvivor must run before SkillSetup, because every skill method looks up components
        /// on PacifistBody, which only TheSurvivor assigns.
        /// </summary>
        internal static void PacifistSetup()
        {
            TheSurvivor();
            SkillSetup();
        }
        internal static void TheSurvivor()
        {
            // InstantiateClone copies the Croco prefab under a new name, so the edits below change
            // the copy and not the base Croco body.
            PacifistBody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody"), "Pacifist_survivor");
            // With hit stun off, SetStateOnHurt on this body is not allowed to put it into a
            // hit-stun state when damaged.
            PacifistBody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            PacifistBody.GetComponent<TarTetherController>();
            PacifistBody.tag = "Player";
            // The skin list becomes a one-element array holding the stock Croco model's second
            // skin (index 1), so the clone offers only that skin and the source must have at least
            // two.
            PacifistBody.GetComponentInChildren<ModelSkinController>().skins = new SkinDef[] { Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().GetComponent<ModelSkinController>().skins[1] };

            PacifistDisplay = Resources.Load<GameObject>("Prefabs/Characterdisplays/CrocoDisplay");

            CharacterBody assaultingsurvivorbody = PacifistBody.GetComponent<CharacterBody>();
            assaultingsurvivorbody.name = "The Pacifist";
            assaultingsurvivorbody.baseNameToken = "The Pacifist";

            // Assigning, not OR-ing, drops any flags inherited from the Croco body and leaves
            // ImmuneToExecutes alone.
            assaultingsurvivorbody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;

            // Base values apply at the first level and each level value is the amount added per
            // level, for example 400 base health with 20 more per level.
            assaultingsurvivorbody.baseMaxHealth = 400;
            assaultingsurvivorbody.levelMaxHealth = 20;
            assaultingsurvivorbody.baseRegen = 6;
            assaultingsurvivorbody.levelRegen = 0.4f;

            assaultingsurvivorbody.baseDamage = 15;
            assaultingsurvivorbody.levelDamage = 2.5f;


            assaultingsurvivorbody.baseArmor = 70;

            assaultingsurvivorbody.baseJumpPower = 15;
            assaultingsurvivorbody.baseCrit = 5;
            assaultingsurvivorbody.levelCrit = 0.75f;

            assaultingsurvivorbody.baseMoveSpeed = 8;
            assaultingsurvivorbody.baseAttackSpeed = 1;

            assaultingsurvivorbody.autoCalculateLevelStats = true;


            // Crosshair and drop pod are read from the unmodified Croco prefab, so the clone
            // matches the stock Croco in both.
            assaultingsurvivorbody.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().crosshairPrefab;
            assaultingsurvivorbody.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;

            // Per-level move speed is borrowed from the Loader body, while base move speed stays
            // the 8 set above.
            assaultingsurvivorbody.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;

            // Adding the component to the prefab means every spawned copy runs ApplyHorns.Start
            // and receives the extra display objects.
            PacifistBody.AddComponent<PackPacifist.ApplyHorns>();

            // The SurvivorDef ties the body prefab to the display prefab, and desiredSortPosition
            // 120 sets where it is placed among survivors.
            SurvivorDef assaultingsurvivor = ScriptableObject.CreateInstance<SurvivorDef>();
            assaultingsurvivor.cachedName = "The_Pacifist";
            assaultingsurvivor.descriptionToken = Environment.NewLine + Environment.NewLine;
            assaultingsurvivor.bodyPrefab = PacifistBody;
            assaultingsurvivor.displayPrefab = PacifistDisplay;
            assaultingsurvivor.outroFlavorToken = Environment.NewLine + Environment.NewLine;
            assaultingsurvivor.desiredSortPosition = 120f;

            // Adding to these two PackLoader lists is the only registration step this class
            // performs for the survivor and its body.
            PackLoader.survivorDefs.Add(assaultingsurvivor);
            PackLoader.bodyPrefabs.Add(PacifistBody);
        }
        internal static void SkillSetup()
        {
            // Every GenericSkill inherited from the Croco clone, including those on child objects,
            // is removed so that the four added by the slot methods are the body's only skills.
            // DestroyImmediate removes them at once, while Destroy would wait until the end of the
            // frame.
            GenericSkill[] components = PacifistBody.GetComponentsInChildren<GenericSkill>();
            for (int i = 0; i < components.Length; i++)
            {
                UnityEngine.Object.DestroyImmediate(components[i]);
            }

            PacifistBody.GetComponent<SkillLocator>();

            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }
        internal static void PrimarySetup()
        {
            SkillLocator component = PacifistBody.GetComponent<SkillLocator>();
            RoR2.Skills.SkillDef primarySkillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
            // The primary fires the game's shotgun state, as the Wild's does.
            primarySkillDef.activationState = new SerializableEntityStateType(typeof(FireShotgun2));
            primarySkillDef.activationStateMachineName = "Weapon";
            // One stock with a 0.5 second recharge, counted from activation since
            // beginSkillCooldownOnSkillEnd is false, lets the shotgun fire about twice a second
            // while held, because mustKeyPress is false.
            primarySkillDef.baseMaxStock = 1;
            primarySkillDef.baseRechargeInterval = 0.5f;
            primarySkillDef.beginSkillCooldownOnSkillEnd = false;
            primarySkillDef.canceledFromSprinting = false;
            primarySkillDef.fullRestockOnAssign = true;
            primarySkillDef.interruptPriority = InterruptPriority.Any;
            primarySkillDef.isCombatSkill = true;
            primarySkillDef.mustKeyPress = false;
            // Firing stops a sprint, but starting a sprint does not cancel the skill because
            // canceledFromSprinting is false.
            primarySkillDef.cancelSprintingOnActivation = true;
            primarySkillDef.rechargeStock = 1;
            primarySkillDef.requiredStock = 1;
            primarySkillDef.stockToConsume = 1;
            // The icon is the default skill icon of the Treebot body's first GenericSkill, so the
            // index depends on the component order on that prefab.
            primarySkillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/TreebotBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            primarySkillDef.skillDescriptionToken = "no more needed to say";
            primarySkillDef.skillName = "SHOTgun";
            primarySkillDef.skillNameToken = "SHOTgun";
            LoadoutAPI.AddSkillDef(primarySkillDef); 
            component.primary = PacifistBody.AddComponent<GenericSkill>();
            RoR2.Skills.SkillFamily newFamily = ScriptableObject.CreateInstance<RoR2.Skills.SkillFamily>();
            // The variants array is sized to one first, so index 0 exists when the variant is
            // written at the end.
            newFamily.variants = new RoR2.Skills.SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            // The new GenericSkill gets its family by writing the private _skillFamily field
            // through R2API's reflection helper SetFieldValue.
            component.primary.SetFieldValue("_skillFamily", newFamily);
            RoR2.Skills.SkillFamily skillFamily = component.primary.skillFamily;
            // The only variant holds the SkillDef, with a viewable node keyed by the name token
            // that is not a folder and has no parent.
            skillFamily.variants[0] = new RoR2.Skills.SkillFamily.Variant
            {
                skillDef = primarySkillDef,
                viewableNode = new ViewablesCatalog.Node(primarySkillDef.skillNameToken, false, null)
            };
        }

        internal static void SecondarySetup()
        {
            SkillLocator component = PacifistBody.GetComponent<SkillLocator>();
            RoR2.Skills.SkillDef secondarySkillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
            // The secondary enters the Hug state from Hug.cs on the same Weapon state machine as
            // the primary.
            secondarySkillDef.activationState = new SerializableEntityStateType(typeof(Hug));
            secondarySkillDef.activationStateMachineName = "Weapon";
            secondarySkillDef.baseMaxStock = 1;
            secondarySkillDef.baseRechargeInterval = 1f;
            // The cooldown begins only when Hug ends. At attack speed 1, Hug lasts 0.5 seconds, so
            // uses come about 1.5 seconds apart.
            secondarySkillDef.beginSkillCooldownOnSkillEnd = true;
            secondarySkillDef.canceledFromSprinting = false;
            secondarySkillDef.fullRestockOnAssign = true;
            secondarySkillDef.interruptPriority = InterruptPriority.PrioritySkill;
            secondarySkillDef.isCombatSkill = true;
            secondarySkillDef.mustKeyPress = false;
            secondarySkillDef.cancelSprintingOnActivation = false;
            secondarySkillDef.rechargeStock = 1;
            secondarySkillDef.requiredStock = 1;
            secondarySkillDef.stockToConsume = 1;
            // Reuses the icon of the stock Croco body's first skill.
            secondarySkillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            secondarySkillDef.skillDescriptionToken = "An AoE Pacifist Acid spreads around enemys";
            secondarySkillDef.skillName = "Pacifist Acid";
            secondarySkillDef.skillNameToken = "Pacifist Acid";
            LoadoutAPI.AddSkillDef(secondarySkillDef);
            component.secondary = PacifistBody.AddComponent<GenericSkill>();
            RoR2.Skills.SkillFamily newFamily = ScriptableObject.CreateInstance<RoR2.Skills.SkillFamily>();
            newFamily.variants = new RoR2.Skills.SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            component.secondary.SetFieldValue("_skillFamily", newFamily);
            component.secondary.skillFamily.variants[0] = new RoR2.Skills.SkillFamily.Variant
            {
                skillDef = secondarySkillDef,
                viewableNode = new ViewablesCatalog.Node(secondarySkillDef.skillNameToken, false, null)
            };
        }

        internal static void UtilitySetup()
        {
            SkillLocator component = PacifistBody.GetComponent<SkillLocator>();
            RoR2.Skills.SkillDef utilitySkillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
            // Enters buffs.Discharge. mustKeyPress means holding the key does not retrigger it,
            // and the skill is not flagged as a combat skill.
            utilitySkillDef.activationState = new SerializableEntityStateType(typeof(buffs.Discharge));
            utilitySkillDef.activationStateMachineName = "Weapon";
            utilitySkillDef.baseMaxStock = 1;
            utilitySkillDef.baseRechargeInterval = 1.5f;
            // The 1.5 second recharge starts only after Discharge ends, and activating the skill
            // stops a sprint.
            utilitySkillDef.beginSkillCooldownOnSkillEnd = true;
            utilitySkillDef.canceledFromSprinting = false;
            utilitySkillDef.fullRestockOnAssign = true;
            utilitySkillDef.interruptPriority = InterruptPriority.PrioritySkill;
            utilitySkillDef.isCombatSkill = false;
            utilitySkillDef.mustKeyPress = true;
            utilitySkillDef.cancelSprintingOnActivation = true;
            utilitySkillDef.rechargeStock = 1;
            utilitySkillDef.requiredStock = 1;
            utilitySkillDef.stockToConsume = 1;
            // Index 3 of the Loader body's GenericSkill components supplies the icon, so that
            // prefab needs at least four of them.
            utilitySkillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponents<GenericSkill>()[3].skillFamily.defaultSkillDef.icon;
            utilitySkillDef.skillDescriptionToken = "The Pacifist Overclocks her cells allowing her to boost her (causing her to overcharge with eletrcity and boost her armor)";
            utilitySkillDef.skillName = "Pacifist overclock";
            utilitySkillDef.skillNameToken = "Pacifist overclock";
            LoadoutAPI.AddSkillDef(utilitySkillDef);
            component.utility = PacifistBody.AddComponent<GenericSkill>();
            RoR2.Skills.SkillFamily newFamily = ScriptableObject.CreateInstance<RoR2.Skills.SkillFamily>();
            newFamily.variants = new RoR2.Skills.SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            component.utility.SetFieldValue("_skillFamily", newFamily);
            component.utility.skillFamily.variants[0] = new RoR2.Skills.SkillFamily.Variant
            {
                skillDef = utilitySkillDef,
                viewableNode = new ViewablesCatalog.Node(utilitySkillDef.skillNameToken, false, null)
            };
        }

        internal static void SpecialSetup()
        {
            SkillLocator component = PacifistBody.GetComponent<SkillLocator>();
            RoR2.Skills.SkillDef specialSkillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
            // Overload runs on the Weapon state machine like the other three slots.
            specialSkillDef.activationState = new SerializableEntityStateType(typeof(Overload));
            specialSkillDef.activationStateMachineName = "Weapon";
            specialSkillDef.baseMaxStock = 1;
            // The 14 second recharge counts from the end of Overload, not from activation.
            specialSkillDef.baseRechargeInterval = 14f;
            specialSkillDef.beginSkillCooldownOnSkillEnd = true;
            specialSkillDef.canceledFromSprinting = false;
            // Unlike the other slots, fullRestockOnAssign is false, so assigning the skill does
            // not refill its stock to full.
            specialSkillDef.fullRestockOnAssign = false;
            specialSkillDef.interruptPriority = InterruptPriority.PrioritySkill;
            specialSkillDef.isCombatSkill = true;
            specialSkillDef.mustKeyPress = false;
            specialSkillDef.cancelSprintingOnActivation = false;
            specialSkillDef.rechargeStock = 1;
            specialSkillDef.requiredStock = 1;
            specialSkillDef.stockToConsume = 1;
            // Uses the default icon of the Merc body's second GenericSkill.
            specialSkillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponents<GenericSkill>()[1].skillFamily.defaultSkillDef.icon;
            specialSkillDef.skillDescriptionToken = "The Pacifist uses her cells to become fully overloaded causing insane amount of AoE (giving her short immunity fire boost and full crit)";
            specialSkillDef.skillName = "Pacifist OVERLOAD";
            specialSkillDef.skillNameToken = "Pacifist OVERLOAD";
            LoadoutAPI.AddSkillDef(specialSkillDef);
            component.special = PacifistBody.AddComponent<GenericSkill>();
            RoR2.Skills.SkillFamily newFamily = ScriptableObject.CreateInstance<RoR2.Skills.SkillFamily>();
            newFamily.variants = new RoR2.Skills.SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            component.special.SetFieldValue("_skillFamily", newFamily);
            component.special.skillFamily.variants[0] = new RoR2.Skills.SkillFamily.Variant
            {
                skillDef = specialSkillDef,
                viewableNode = new ViewablesCatalog.Node(specialSkillDef.skillNameToken, false, null)
            };
        }
        /// <summary>
        /// Runtime component on the body prefab. On Start it finds the model and child locator,
        /// then instantiates the follower prefabs of two item display rule groups defined for this
        /// model.
        /// </summary>
        public class ApplyHorns : MonoBehaviour
        {
            private CharacterModel model;
            private ChildLocator childLocator;
            public void Start()
            {
                // Both lookups search child objects, since the model and its locator sit below the
                // body object.
                this.model = base.GetComponentInChildren<CharacterModel>();
                this.childLocator = base.GetComponentInChildren<ChildLocator>();
                this.AddHorns();
                this.AddHorns2();
            }
            public void AddHorns()
            {
                if (this.model)
                {
                    // Takes the rules this model's own itemDisplayRuleSet defines for AffixRed, so
                    // child names and offsets are the ones set for this model.
                    DisplayRuleGroup hornRules = this.model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed);
                    // At least two rules are required because indexes 0 and 1 are both read. A
                    // group with only one rule adds nothing.
                    if (hornRules.rules.Length > 1)
                    {
                        // Each rule names a child transform. A rule whose child is not found is
                        // skipped while the other rule still applies.
                        Transform transform = this.childLocator.FindChild(hornRules.rules[0].childName);
                        if (transform)
                        {
                            Apply(this.model, hornRules.rules[0].followerPrefab, transform, hornRules.rules[0].localPos, Quaternion.Euler(hornRules.rules[0].localAngles), hornRules.rules[0].localScale);
                        }
                        Transform transform2 = this.childLocator.FindChild(hornRules.rules[1].childName);
                        if (transform2)
                        {
                            Apply(this.model, hornRules.rules[1].followerPrefab, transform2, hornRules.rules[1].localPos, Quaternion.Euler(hornRules.rules[1].localAngles), hornRules.rules[1].localScale);
                        }
                    }
                }
            }
            public void AddHorns2()
            {
                // The same two-rule procedure as AddHorns, using the display group for the
                // IncreaseHealing item.
                DisplayRuleGroup hornRules = this.model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.IncreaseHealing);

                if (hornRules.rules.Length > 1)
                {
                    Transform transform = this.childLocator.FindChild(hornRules.rules[0].childName);
                    if (transform)
                    {
                        Apply(this.model, hornRules.rules[0].followerPrefab, transform, hornRules.rules[0].localPos, Quaternion.Euler(hornRules.rules[0].localAngles), hornRules.rules[0].localScale);
                    }
                    Transform transform2 = this.childLocator.FindChild(hornRules.rules[1].childName);
                    if (transform2)
                    {
                        Apply(this.model, hornRules.rules[1].followerPrefab, transform2, hornRules.rules[1].localPos, Quaternion.Euler(hornRules.rules[1].localAngles), hornRules.rules[1].localScale);
                    }
                }
            }
            public void Apply(CharacterModel characterModel, UnityEngine.GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {
                // The prefab is instantiated as a child of the found transform, so the rule's
                // position, rotation and scale apply relative to that bone.
                GameObject DLC2horn = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(prefab.gameObject, parent);
                DLC2horn.transform.localPosition = localPosition;
                DLC2horn.transform.localRotation = localRotation;
                DLC2horn.transform.localScale = localScale;
                // A LimbMatcher on the new instance, if present, is handed this model's child
                // locator. Instances without one keep the placement set above.
                LimbMatcher component = DLC2horn.GetComponent<LimbMatcher>();
                if (component && this.childLocator)
                {
                    component.SetChildLocator(this.childLocator);
                }
            }
        }
    }
}
