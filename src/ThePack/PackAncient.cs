/*
 * Builds a playable survivor by cloning an existing body prefab, registering the clone for
 * networking, overriding its stats and skins, and handing a new SurvivorDef and the body to
 * PackLoader's shared lists. AncientSetup must run TheSurvivor before SkillSetup, because every
 * skill method reads the static AncientBody field and would hit a null reference without it.
 * SkillSetup removes every GenericSkill the clone inherited. Each slot method then builds a
 * SkillDef, adds a fresh GenericSkill, and injects a one-variant SkillFamily into it by
 * reflection. The nested ApplyDef component runs at Start on each spawned body and attaches
 * display objects taken from the model's item display rules.
 */
using System;
using UnityEngine;
using BepInEx;
using R2API;
using EntityStates;
using UnityEngine.Networking;
using R2API.Utils;
using RoR2;

namespace ThePack
{
    /// <summary>
    /// Static holder for one survivor's setup; all state lives in the public static fields below,
    /// so setup is meant to run once per load.
    /// </summary>
    public static class PackAncient
    {
        /// <summary>
        /// The cloned body prefab shared by every setup method; it stays null until TheSurvivor
        /// assigns it.
        /// </summary>
        public static GameObject AncientBody;
        /// <summary>
        /// Loaded straight from Resources, not cloned, so this refers to the game's own display
        /// prefab and any edit to it would also change the source character's display.
        /// </summary>
        public static GameObject AncientDisplay;
        public static GameObject AncientGanger;
        /// <summary>
        /// Order matters: the slot methods in SkillSetup read AncientBody, which only TheSurvivor
        /// sets.
        /// </summary>
        internal static void AncientSetup()
        {
            TheSurvivor();
            SkillSetup();
        }
        internal static void TheSurvivor()
        {
            // Cloning keeps edits off the source prefab; registering the clone as a network prefab
            // is needed so clients can spawn it when the server does.
            AncientBody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody"), "Ancient_survivor");
            PrefabAPI.RegisterNetworkPrefab(AncientBody);

            // Turning off hit stun on SetStateOnHurt means incoming hits cannot interrupt this
            // body with a stun state.
            AncientBody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            AncientBody.tag = "Player";
            // Replaces the clone's skin list with a one-element array holding the source's skin at
            // index 1, so the source body must have at least two skins or this throws
            // IndexOutOfRangeException.
            AncientBody.GetComponentInChildren<ModelSkinController>().skins = new SkinDef[] { Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().GetComponent<ModelSkinController>().skins[1] };
            AncientDisplay = Resources.Load<GameObject>("Prefabs/Characterdisplays/CrocoDisplay");

            var bc = AncientBody.GetComponent<CharacterBody>();
            bc.name = "The Ancient";
            bc.baseNameToken = "The Ancient";
            // Assignment, not a bitwise OR, so every flag copied from the source body is dropped
            // and only ImmuneToExecutes remains.
            bc.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            bc.baseMaxHealth = 400;
            bc.levelMaxHealth = 25;
            bc.baseRegen = 2f;
            bc.levelRegen = 0.4f;
            bc.baseDamage = 5;
            bc.levelDamage = 0.5f;
            bc.baseArmor = 20f;
            bc.baseJumpPower = 15f;
            bc.baseCrit = 5f;
            bc.levelCrit = 0.75f;
            bc.baseMoveSpeed = 15f;
            bc.baseAttackSpeed = 1f;
            bc.autoCalculateLevelStats = true;
            // Crosshair and drop pod are borrowed from the same source body; each Resources.Load
            // call here reloads that asset by path.
            bc.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().crosshairPrefab;
            bc.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
            // Only the per-level move speed comes from a different body, LoaderBody; the base move
            // speed set above stays 15.
            bc.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;


            // ApplyDef is on the prefab itself, so every spawned instance runs its Start and
            // attaches the display objects.
            AncientBody.AddComponent<ApplyDef>();

            // Both description and outro tokens are just two newlines, so no survivor text is
            // provided here.
            SurvivorDef sDef = ScriptableObject.CreateInstance<SurvivorDef>();
            sDef.cachedName = "The_Ancient";
            sDef.descriptionToken = Environment.NewLine + Environment.NewLine;
            sDef.bodyPrefab = AncientBody;
            sDef.displayPrefab = AncientDisplay;
            sDef.outroFlavorToken = Environment.NewLine + Environment.NewLine;
            // Sort key among survivors; the Dancer survivor uses 103.
            sDef.desiredSortPosition = 150;
           

            // Neither the SurvivorDef nor the body is registered here; both are only added to
            // PackLoader's lists for later use.
            PackLoader.survivorDefs.Add(sDef);
            PackLoader.bodyPrefabs.Add(AncientBody);
        }
        internal static void SkillSetup()
        {
            // GetComponentsInChildren also finds skills on child objects, so the loop clears every
            // inherited slot before new ones are added.
            GenericSkill[] SkillComponents = AncientBody.GetComponentsInChildren<GenericSkill>();
            for (int i = 0; i < SkillComponents.Length; i++)
            {
                // DestroyImmediate removes each component at once; a deferred Destroy would leave
                // the old skills in place while the slot methods add new ones.
                GameObject.DestroyImmediate(SkillComponents[i]);
            }

            SkillLocator sLocator = AncientBody.GetComponent<SkillLocator>();

            // Each call adds one GenericSkill, so the body ends up with components in primary,
            // secondary, utility, special order.
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }
        /// <summary>
        /// The four slot methods share one pattern: create and register a SkillDef, add a
        /// GenericSkill, create a SkillFamily whose variant array has one empty slot, register it,
        /// inject it into the skill by reflection, then fill that slot. The array filled at the end
        /// is the same object given to the family before registration, so the registered family
        /// sees the finished variant.
        /// </summary>
        internal static void PrimarySetup()
        {
            SkillLocator sLocator = AncientBody.GetComponent<SkillLocator>();

            RoR2.Skills.SkillDef skillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
            // The state runs on the body's state machine named "Weapon"; all four skills use it,
            // so only one runs at a time and a newer one replaces the current state only if
            // interrupt priority allows.
            skillDef.activationState = new SerializableEntityStateType(typeof(AncientState.Primary));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            // With zero recharge and one stock, and mustKeyPress false below, holding the button
            // keeps re-firing the primary as soon as the Weapon machine allows.
            skillDef.baseRechargeInterval = 0f;
            skillDef.beginSkillCooldownOnSkillEnd = false;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            // Borrows an icon by position: the MercBody GenericSkill at index 2, so this depends
            // on that body's component order.
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponents<GenericSkill>()[2].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "Summon the Gods of Fire";
            skillDef.skillName = "Gods of Fire";
            skillDef.skillNameToken = "Gods of Fire";
            LoadoutAPI.AddSkillDef(skillDef);

            sLocator.primary = AncientBody.AddComponent<GenericSkill>();
            RoR2.Skills.SkillFamily newFamily = ScriptableObject.CreateInstance<RoR2.Skills.SkillFamily>();
            newFamily.variants = new RoR2.Skills.SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            // The skill's family is stored in the private field "_skillFamily", so it is set by
            // reflection rather than through the public skillFamily getter read on the next line.
            Reflection.SetFieldValue<RoR2.Skills.SkillFamily>(sLocator.primary, "_skillFamily", newFamily);
            RoR2.Skills.SkillFamily component2 = sLocator.primary.skillFamily;
            // The viewable node is named with the skill name token.
            component2.variants[0] = new RoR2.Skills.SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
        }
        /// <summary>
        /// Same pattern as PrimarySetup; here the 4-second cooldown starts only when the skill's
        /// state ends, and the button must be pressed again for each use.
        /// </summary>
        internal static void SecondarySetup()
        {
            SkillLocator sLocator = AncientBody.GetComponent<SkillLocator>();

            RoR2.Skills.SkillDef skillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(AncientState.Secondary));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 4f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponents<GenericSkill>()[3].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "Summon the Gods of Poison";
            skillDef.skillName = "Gods of Poison";
            skillDef.skillNameToken = "Gods of Poison";
            LoadoutAPI.AddSkillDef(skillDef);

            sLocator.secondary = AncientBody.AddComponent<GenericSkill>();
            RoR2.Skills.SkillFamily newFamily = ScriptableObject.CreateInstance<RoR2.Skills.SkillFamily>();
            newFamily.variants = new RoR2.Skills.SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            Reflection.SetFieldValue<RoR2.Skills.SkillFamily>(sLocator.secondary, "_skillFamily", newFamily);
            RoR2.Skills.SkillFamily component2 = sLocator.secondary.skillFamily;
            component2.variants[0] = new RoR2.Skills.SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
        }
        /// <summary>
        /// Same pattern; a 40-second cooldown counted from the state's end, and isCombatSkill is
        /// false for this slot.
        /// </summary>
        internal static void UtilitySetup()
        {
            SkillLocator sLocator = AncientBody.GetComponent<SkillLocator>();

            RoR2.Skills.SkillDef skillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(AncientState.Utility));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 40f;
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
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "Summon the God of Ice";
            skillDef.skillName = "God of Ice";
            skillDef.skillNameToken = "God of Ice";
            LoadoutAPI.AddSkillDef(skillDef);

            sLocator.utility = AncientBody.AddComponent<GenericSkill>();
            RoR2.Skills.SkillFamily newFamily = ScriptableObject.CreateInstance<RoR2.Skills.SkillFamily>();
            newFamily.variants = new RoR2.Skills.SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            Reflection.SetFieldValue<RoR2.Skills.SkillFamily>(sLocator.utility, "_skillFamily", newFamily);
            RoR2.Skills.SkillFamily component2 = sLocator.utility.skillFamily;
            component2.variants[0] = new RoR2.Skills.SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
        }
        /// <summary>
        /// Same pattern with a 20-second cooldown; fullRestockOnAssign is false, so assigning the
        /// skill does not refill its single stock.
        /// </summary>
        internal static void SpecialSetup()
        {
            SkillLocator sLocator = AncientBody.GetComponent<SkillLocator>();

            RoR2.Skills.SkillDef skillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(AncientState.special));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 20f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponents<GenericSkill>()[1].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "Summon the Gods of Lightning";
            skillDef.skillName = "Gods of Lightning";
            skillDef.skillNameToken = "Gods of Lightning";
            LoadoutAPI.AddSkillDef(skillDef);

            sLocator.special = AncientBody.AddComponent<GenericSkill>();
            RoR2.Skills.SkillFamily newFamily = ScriptableObject.CreateInstance<RoR2.Skills.SkillFamily>();
            newFamily.variants = new RoR2.Skills.SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            Reflection.SetFieldValue<RoR2.Skills.SkillFamily>(sLocator.special, "_skillFamily", newFamily);
            RoR2.Skills.SkillFamily component2 = sLocator.special.skillFamily;
            component2.variants[0] = new RoR2.Skills.SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Runtime component on each spawned body that attaches display objects from the model's
        /// rule set unconditionally at Start, whether or not the body holds the matching equipment
        /// or item.
        /// </summary>
        public class ApplyDef : MonoBehaviour
        {
            private CharacterModel model;
            private ChildLocator childLocator;

            /// <summary>
            /// Looks up the model and child locator once, then both display methods use these
            /// cached references.
            /// </summary>
            public void Start()
            {
                this.model = base.GetComponentInChildren<CharacterModel>();
                this.childLocator = base.GetComponentInChildren<ChildLocator>();

                AddDef();
                AddDef2();
            }
            public void AddDef()
            {
                // Without a CharacterModel in the children, this method attaches nothing.
                if (model)
                {
                    // Looks up the model's display rules for the AffixBlue equipment.
                    var displayRuleGroup = this.model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixBlue);
                    // Needs at least two rules and uses only the first two: a group with 3 rules
                    // attaches rules[0] and rules[1] and ignores rules[2], while a group with 1
                    // rule attaches nothing.
                    if (displayRuleGroup.rules.Length > 1)
                    {
                        // Each rule names a child transform; if the child locator has no child by
                        // that name, that rule is skipped and the second rule is still tried.
                        var orbTransform = childLocator.FindChild(displayRuleGroup.rules[0].childName);
                        if (orbTransform)
                        {
                            Apply(model, displayRuleGroup.rules[0].followerPrefab, orbTransform,
                           displayRuleGroup.rules[0].localPos, Quaternion.Euler(displayRuleGroup.rules[0].localAngles), displayRuleGroup.rules[0].localScale);
                        }
                        var ChildTransform = childLocator.FindChild(displayRuleGroup.rules[1].childName);
                        if (ChildTransform)
                        {
                            Apply(model, displayRuleGroup.rules[1].followerPrefab, ChildTransform,
                           displayRuleGroup.rules[1].localPos, Quaternion.Euler(displayRuleGroup.rules[1].localAngles), displayRuleGroup.rules[1].localScale);
                        }
                    }
                }
            }
            public void AddDef2()
            {
                // Same two-rule handling as AddDef, for the NovaOnHeal item's display rules.
                var displayRuleGroup = this.model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.NovaOnHeal);
                if (displayRuleGroup.rules.Length > 1)
                {
                    var orbTransform = childLocator.FindChild(displayRuleGroup.rules[0].childName);
                    if (orbTransform)
                    {
                        Apply(model, displayRuleGroup.rules[0].followerPrefab, orbTransform,
                        displayRuleGroup.rules[0].localPos, Quaternion.Euler(displayRuleGroup.rules[0].localAngles), displayRuleGroup.rules[0].localScale);

                    }
                    var ChildTransform = childLocator.FindChild(displayRuleGroup.rules[1].childName);
                    if (ChildTransform)
                    {
                        Apply(model, displayRuleGroup.rules[1].followerPrefab, ChildTransform,
                       displayRuleGroup.rules[1].localPos, Quaternion.Euler(displayRuleGroup.rules[1].localAngles), displayRuleGroup.rules[1].localScale);
                    }
                }
            }
            /// <summary>
            /// Instantiates the prefab under the parent, then sets position, rotation and scale in
            /// the parent's local space, so a rule's offsets are relative to the bone it names.
            /// </summary>
            public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(prefab.gameObject, parent);
                gameObject.transform.localPosition = localPosition;
                gameObject.transform.localRotation = localRotation;
                gameObject.transform.localScale = localScale;
                var limbMatcher = gameObject.GetComponent<LimbMatcher>();
                // Only when the attached object has a LimbMatcher and a child locator was found
                // does the matcher receive this body's child locator.
                if (limbMatcher && this.childLocator)
                {
                    limbMatcher.SetChildLocator(childLocator);
                }
            }
        }


    }
}
