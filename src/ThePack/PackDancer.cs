/*
 * Builds a second playable survivor from a cloned body prefab, using the same pattern as the
 * Ancient setup: override stats and skins, replace all four skill slots, and hand a SurvivorDef
 * and the body to PackLoader. DancerSetup then adds CreateMaster, which clones a master prefab and
 * points it at the new body. All three steps read the static DancerBody field, so TheSurvivor must
 * run first. Skill slots use the state types named in each SkillDef, one of them the Huntress
 * BlinkState. The nested ApplyDef attaches one item's display objects to each spawned body at
 * Start.
 */
using System;
using UnityEngine;
using BepInEx;
using R2API;
using R2API.Utils;
using EntityStates;
using UnityEngine.Networking;
using MonoMod;
using RoR2.Skills;
using RoR2.UI;
using RoR2;
using On;
namespace ThePack
{
    /// <summary>
    /// Static holder for this survivor's setup; its public static fields carry state between the
    /// three setup steps.
    /// </summary>
    public static class PackDancer
    {
        /// <summary>
        /// Cloned body prefab; null until TheSurvivor runs, and CreateMaster copies this reference
        /// into the master.
        /// </summary>
        public static GameObject DancerBody;
        public static GameObject DancerDisplay;
        /// <summary>
        /// Set only by CreateMaster.
        /// </summary>
        public static GameObject DancerGanger;
        /// <summary>
        /// CreateMaster must come after TheSurvivor, or it would assign a null bodyPrefab to the
        /// master.
        /// </summary>
        internal static void DancerSetup()
        {
            TheSurvivor();
            SkillSetup();
            CreateMaster();
        }

        internal static void TheSurvivor()
        {
            // Cloned and network-registered so edits stay off the source prefab and clients can
            // spawn the new body.
            DancerBody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody"), "Dancer_survivor");
            PrefabAPI.RegisterNetworkPrefab(DancerBody);

            DancerBody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            DancerBody.tag = "Player";
            // Keeps only the source body's skin at index 1, which must exist or this throws
            // IndexOutOfRangeException.
            DancerBody.GetComponentInChildren<ModelSkinController>().skins = new SkinDef[] { Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().GetComponent<ModelSkinController>().skins[1] };
            DancerDisplay = Resources.Load<GameObject>("Prefabs/Characterdisplays/MercDisplay");

            var bc = DancerBody.GetComponent<CharacterBody>();
            bc.name = "The BladeDancer";
            bc.baseNameToken = "The BladeDancer";
            // Assignment drops every flag copied from the source body, leaving only
            // ImmuneToExecutes.
            bc.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            // Portrait is loaded by texture path; Resources.Load returns null if nothing exists at
            // that path.
            bc.portraitIcon = Resources.Load<Texture>("textures/achievementicons/texmerccompletetrialwithfullhealthicon");
            bc.bodyColor = Color.red;
            bc.baseMaxHealth = 400;
            bc.levelMaxHealth = 20;
            bc.baseRegen = 6;
            bc.levelRegen = 1;
            bc.baseDamage = 8;
            bc.levelDamage = 1.5f;
            bc.baseArmor = 100f;
            bc.baseJumpPower = 15f;
            bc.baseCrit = 5f;
            bc.levelCrit = 0.75f;
            bc.baseMoveSpeed = 8;
            // Base attack speed is 10, ten times the value the Ancient body uses.
            bc.baseAttackSpeed = 10f;
            bc.autoCalculateLevelStats = true;
            // The crosshair comes from HereticBody and the drop pod from CrocoBody, not from the
            // cloned body.
            bc.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/HereticBody").GetComponent<CharacterBody>().crosshairPrefab;
            bc.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;



            // Added to the prefab so every spawned instance runs ApplyDef.Start.
            DancerBody.AddComponent<ApplyDef>();

            SurvivorDef sDef = ScriptableObject.CreateInstance<SurvivorDef>();
            sDef.cachedName = "The_BladeDancer";
            sDef.descriptionToken = Environment.NewLine + Environment.NewLine;
            sDef.bodyPrefab = DancerBody;
            sDef.displayPrefab = DancerDisplay;
            sDef.outroFlavorToken = Environment.NewLine + Environment.NewLine;
            // Sort key among survivors; the Ancient uses 150.
            sDef.desiredSortPosition = 103;

           

            // Only added to PackLoader's lists; no registration with the game happens here.
            PackLoader.survivorDefs.Add(sDef);
            PackLoader.bodyPrefabs.Add(DancerBody);
        }
        internal static void SkillSetup()
        {
            // Removes every inherited GenericSkill, children included, at once, so the slot
            // methods start from a body with no skills.
            GenericSkill[] SkillComponents = DancerBody.GetComponentsInChildren<GenericSkill>();
            for (int i = 0; i < SkillComponents.Length; i++)
            {
                GameObject.DestroyImmediate(SkillComponents[i]);
            }

            SkillLocator sLocator = DancerBody.GetComponent<SkillLocator>();

            // Each call adds one GenericSkill, giving primary, secondary, utility, special
            // component order.
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
            
        }
        /// <summary>
        /// Builds a SkillDef, adds a GenericSkill, and injects a one-variant SkillFamily by
        /// reflection; the other three slot methods follow the same pattern. The 1.5-second
        /// cooldown starts at activation, since beginSkillCooldownOnSkillEnd is false, and each use
        /// needs a new key press.
        /// </summary>
        internal static void PrimarySetup()
        {
            SkillLocator sLocator = DancerBody.GetComponent<SkillLocator>();

            RoR2.Skills.SkillDef skillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(FireSlash));
            // All four skills share the "Weapon" state machine, so they cannot run at once;
            // interrupt priority decides whether a new one replaces the running state.
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 1.5f;
            skillDef.beginSkillCooldownOnSkillEnd = false;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            // Icons here load a Sprite by path instead of borrowing another body's skill icon; a
            // missing path yields null.
            skillDef.icon = Resources.Load<Sprite>("textures/itemicons/texdaggericon");
            skillDef.skillDescriptionToken = "Slams a sword into the ground first hit blast enemys in range secand hit blast with chance to petrify them";
            skillDef.skillName = "Sword Slash";
            skillDef.skillNameToken = "Sword Slash";
            LoadoutAPI.AddSkillDef(skillDef);

            sLocator.primary = DancerBody.AddComponent<GenericSkill>();
            RoR2.Skills.SkillFamily newFamily = ScriptableObject.CreateInstance<RoR2.Skills.SkillFamily>();
            newFamily.variants = new RoR2.Skills.SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            // The family goes into the private field "_skillFamily" by reflection; the variant
            // slot is filled afterwards through the same array the registered family already
            // holds.
            Reflection.SetFieldValue<RoR2.Skills.SkillFamily>(sLocator.primary, "_skillFamily", newFamily);
            RoR2.Skills.SkillFamily component2 = sLocator.primary.skillFamily;
            component2.variants[0] = new RoR2.Skills.SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
        }
        /// <summary>
        /// Same pattern; a 2-second cooldown from activation, and activating it cancels sprinting.
        /// </summary>
        internal static void SecondarySetup()
        {
            SkillLocator sLocator = DancerBody.GetComponent<SkillLocator>();

            RoR2.Skills.SkillDef skillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(SwordSlam));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval =2f;
            skillDef.beginSkillCooldownOnSkillEnd = false;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Resources.Load<Sprite>("textures/achievementicons/texcaptainsupplydropfinaleicon");
            skillDef.skillDescriptionToken = "Creates a massive flame gate dealing huge damage to every enemy around the blade dancer";
            skillDef.skillName = "Nether Gate";
            skillDef.skillNameToken = "Nether Gate";
            LoadoutAPI.AddSkillDef(skillDef);

            sLocator.secondary = DancerBody.AddComponent<GenericSkill>();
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
        /// Uses the game's Huntress BlinkState as the activation state, run on the Weapon machine
        /// like the other slots; its 0.5-second cooldown is counted from the state's end.
        /// </summary>
        internal static void UtilitySetup()
        {
            SkillLocator sLocator = DancerBody.GetComponent<SkillLocator>();

            RoR2.Skills.SkillDef skillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(EntityStates.Huntress.BlinkState));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 0.5f;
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
            skillDef.icon = Resources.Load<Sprite>("textures/achievementicons/texrepeatfirstteleportericon");
            skillDef.skillDescriptionToken = "hells gateway the fastest but shortest way to travel onward";
            skillDef.skillName = "Getaway";
            skillDef.skillNameToken = "Getaway";
            LoadoutAPI.AddSkillDef(skillDef);

            sLocator.utility = DancerBody.AddComponent<GenericSkill>();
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
        /// Same pattern; a 1.5-second cooldown counted from the state's end, and
        /// fullRestockOnAssign false means assigning the skill does not refill its stock.
        /// </summary>
        internal static void SpecialSetup()
        {
            SkillLocator sLocator = DancerBody.GetComponent<SkillLocator>();

            RoR2.Skills.SkillDef skillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(FlashWound));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 1.5f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Resources.Load<Sprite>("textures/achievementicons/texfinduniquenewtstatuesicon");
            skillDef.skillDescriptionToken = "The Blade dancer screams in agony granting him healing and bleeding enemys";
            skillDef.skillName = "Screams of Agony";
            skillDef.skillNameToken = "Screams of Agony";
            LoadoutAPI.AddSkillDef(skillDef);

            sLocator.special = DancerBody.AddComponent<GenericSkill>();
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
        /// Clones a master prefab with network registration requested by the third argument, so no
        /// separate RegisterNetworkPrefab call is made. Only bodyPrefab is replaced, so the clone
        /// keeps the source master's other components while spawning this body.
        /// </summary>
        internal static void CreateMaster()
        {
            DancerGanger = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/charactermasters/ClayBruiserMaster"), "BladeMonsterMaster", true);
            DancerGanger.GetComponent<CharacterMaster>().bodyPrefab = DancerBody;
            PackLoader.masterPrefabs.Add(DancerGanger);
        }
        /// <summary>
        /// Runtime component that attaches the BarrierOnOverHeal display objects at Start, whether
        /// or not the body holds that item.
        /// </summary>
        public class ApplyDef : MonoBehaviour
        {
            private CharacterModel model;
            private ChildLocator childLocator;
            /// <summary>
            /// Caches the model and child locator used by AddDef and Apply.
            /// </summary>
            public void Start()
            {
                this.model = base.GetComponentInChildren<CharacterModel>();
                this.childLocator = base.GetComponentInChildren<ChildLocator>();

                AddDef();
            }
            public void AddDef()
            {
                // Reads the display rules for BarrierOnOverHeal from this body's model rule set.
                var displayRuleGroup = this.model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.BarrierOnOverHeal);
                // Needs at least two rules and uses only rules[0] and rules[1]; a group with one
                // rule attaches nothing, and a third or later rule is ignored.
                if (displayRuleGroup.rules.Length > 1)
                {
                    // A rule whose named child is not found is skipped; the other rule is still
                    // tried.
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
            /// Parents a new instance under the bone and applies the rule's offsets in local space;
            /// a LimbMatcher on the instance gets this body's child locator when both exist.
            /// </summary>
            public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate(prefab.gameObject, parent);
                gameObject.transform.localPosition = localPosition;
                gameObject.transform.localRotation = localRotation;
                gameObject.transform.localScale = localScale;
                var limbMatcher = gameObject.GetComponent<LimbMatcher>();
                if (limbMatcher && this.childLocator)
                {
                    limbMatcher.SetChildLocator(childLocator);
                }
            }
        }
    }
}
