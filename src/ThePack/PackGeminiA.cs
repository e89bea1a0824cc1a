/*
 * Builds a playable survivor by cloning the stock MageBody prefab, setting its stats and adding it
 * to PackLoader's survivor and body lists. GeminiASetup has to run TheSurvivor before SkillSetup,
 * because every skill method reads GeminiABody, which is null until TheSurvivor sets it.
 * SkillSetup removes the cloned Mage skills and then fills the four slots in the same way each
 * time: one SkillDef that points at an entity state, and a new single-variant SkillFamily attached
 * through reflection. The nested ApplyDef component runs on every spawned instance of the body and
 * attaches copies of two AffixBlue display models to it.
 */
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using System;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using UnityEngine;
using static ThePack.PackLoader;

namespace ThePack
{
    public static class PackGeminiA
    {
        /// <summary>
        /// The cloned body prefab. TheSurvivor assigns it, and every skill setup method and the
        /// SurvivorDef use it.
        /// </summary>
        public static GameObject GeminiABody;
        /// <summary>
        /// The stock Mage display asset is used exactly as loaded and is not cloned.
        /// </summary>
        public static GameObject GeminiADisplay;
        public static GameObject GeminiAGanger;
        internal static void GeminiASetup()
        {
            TheSurvivor();
            SkillSetup();
        }

        internal static void TheSurvivor()
        {
            // Copies the Mage body under a new name. The copy is registered as a network prefab so
            // that networked spawns can resolve it.
            GeminiABody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody"), "GeminiA_survivor");
            PrefabAPI.RegisterNetworkPrefab(GeminiABody);
            // With this set, SetStateOnHurt will not put this body into hit-stun.
            GeminiABody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            GeminiABody.tag = "Player";
            GeminiADisplay = Resources.Load<GameObject>("Prefabs/Characterdisplays/MageDisplay");
            CharacterBody character = GeminiABody.GetComponent<CharacterBody>();
            character.name = "The GeminiA";
            character.baseNameToken = "The GeminiA";
            character.baseMaxHealth = 400;
            character.levelMaxHealth = 25;
            character.baseRegen = 2;
            character.levelRegen = 0.4f;
            character.baseDamage = 6f;
            character.levelDamage = 0.25f;
            character.baseArmor = 20f;
            character.baseJumpPower = 10f;
            character.baseCrit = 5f;
            character.levelCrit = 0.75f;
            character.baseMoveSpeed = 8f;
            character.baseAttackSpeed = 1f;
            character.autoCalculateLevelStats = true;
            // The crosshair and drop pod are taken from CrocoBody, and the level move-speed growth
            // from LoaderBody. Only values are read from those prefabs; nothing on them is
            // changed.
            character.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().crosshairPrefab;
            character.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
            character.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;
            // Because the component is added to the prefab, every instance of the body runs
            // ApplyDef.Start when it spawns.
            GeminiABody.AddComponent<ApplyDef>();




            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = "The_GeminiA";
            survivorDef.descriptionToken = Environment.NewLine + Environment.NewLine;
            survivorDef.bodyPrefab = GeminiABody;
            survivorDef.displayPrefab = GeminiADisplay;
            survivorDef.outroFlavorToken = Environment.NewLine + Environment.NewLine;
            // Sets where this survivor appears in the selection ordering relative to other
            // SurvivorDefs.
            survivorDef.desiredSortPosition = 106f;
            // survivorDefs and bodyPrefabs are PackLoader's shared lists, brought in here with
            // using static.
            survivorDefs.Add(survivorDef);
            bodyPrefabs.Add(GeminiABody);
        }

        internal static void SkillSetup()
        {
            // GetComponentsInChildren also returns skills on child objects. DestroyImmediate
            // removes the Mage's GenericSkills right away instead of at the end of the frame, so
            // they are gone before the new GenericSkills are added below.
            var Skills = GeminiABody.GetComponentsInChildren<GenericSkill>();
            for (int i = 0; i < Skills.Length; i++)
            {
                UnityEngine.Object.DestroyImmediate(Skills[i]);
            }
            SkillLocator component = GeminiABody.GetComponent<SkillLocator>();
            // Each setup method adds its own GenericSkill to the root object and assigns it to one
            // SkillLocator slot.
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }

        /// <summary>
        /// Primary slot: runs SnowBreath on the "Weapon" state machine. A recharge of 0, one stock
        /// and mustKeyPress false let a held button start it again each time the previous use ends.
        /// </summary>
        internal static void PrimarySetup()
        {
            SkillLocator component = GeminiABody.GetComponent<SkillLocator>();
            SkillDef AIO2 = ScriptableObject.CreateInstance<SkillDef>();
            AIO2.activationState = new EntityStates.SerializableEntityStateType(typeof(SnowBreath));
            AIO2.activationStateMachineName = "Weapon";
            AIO2.baseMaxStock = 1;
            AIO2.baseRechargeInterval = 0;
            AIO2.beginSkillCooldownOnSkillEnd = false;
            AIO2.canceledFromSprinting = false;
            AIO2.fullRestockOnAssign = true;
            // InterruptPriority.Any lets any other skill on the "Weapon" machine cut this one
            // short.
            AIO2.interruptPriority = InterruptPriority.Any;
            AIO2.isCombatSkill = true;
            AIO2.mustKeyPress = false;
            AIO2.cancelSprintingOnActivation = true;
            AIO2.rechargeStock = 1;
            AIO2.requiredStock = 1;
            AIO2.stockToConsume = 1;
            // Borrows an icon from the third GenericSkill (index 2) on MercBody. The index depends
            // on the order of components on that prefab.
            AIO2.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponents<GenericSkill>()[2].skillFamily.defaultSkillDef.icon;
            AIO2.skillDescriptionToken = "Rips the soul of the enemy making them unable to heal";
            AIO2.skillName = "Soul Ripper";
            AIO2.skillNameToken = "Soul Ripper";
            // The SkillDef is registered with LoadoutAPI before it is placed in a family.
            LoadoutAPI.AddSkillDef(AIO2);


            component.primary = GeminiABody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            // Writes the private _skillFamily field by name through reflection, because the family
            // has to be attached to the freshly added GenericSkill.
            component.primary.SetFieldValue("_skillFamily", newFamily);
            SkillFamily skillFamily4 = component.primary.skillFamily;
            // skillFamily4 is the same object as newFamily, so this fills the one-element variants
            // array created above. The ViewablesCatalog node is keyed by the skill's name token.
            skillFamily4.variants[0] = new SkillFamily.Variant
            {
                skillDef = AIO2,
                viewableNode = new ViewablesCatalog.Node(AIO2.skillNameToken, false, null)
            };
        }
        /// <summary>
        /// Secondary slot: runs geminiA1. mustKeyPress means every use needs a new press, and
        /// beginSkillCooldownOnSkillEnd means the 5 second recharge only starts after the state
        /// ends.
        /// </summary>
        internal static void SecondarySetup()
        {
            SkillLocator component = GeminiABody.GetComponent<SkillLocator>();
            SkillDef AIO1 = ScriptableObject.CreateInstance<SkillDef>();
            AIO1.activationState = new EntityStates.SerializableEntityStateType(typeof(geminiA1));
            AIO1.activationStateMachineName = "Weapon";
            AIO1.baseMaxStock = 1;
            AIO1.baseRechargeInterval = 5;
            AIO1.beginSkillCooldownOnSkillEnd = true;
            AIO1.canceledFromSprinting = false;
            AIO1.fullRestockOnAssign = true;
            AIO1.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            AIO1.isCombatSkill = true;
            AIO1.mustKeyPress = true;
            AIO1.cancelSprintingOnActivation = false;
            AIO1.rechargeStock = 1;
            AIO1.requiredStock = 1;
            AIO1.stockToConsume = 1;
            // Borrows the icon of MageBody's GenericSkill at index 3.
            AIO1.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponents<GenericSkill>()[3].skillFamily.defaultSkillDef.icon;
            AIO1.skillDescriptionToken = "Summon a mushroom";
            AIO1.skillName = "Shormy";
            AIO1.skillNameToken = "Shroomy";
            LoadoutAPI.AddSkillDef(AIO1);
            component.secondary = GeminiABody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            // Uses the same reflection assignment and single-variant family as the primary slot.
            component.secondary.SetFieldValue("_skillFamily", newFamily);
            component.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = AIO1,
                viewableNode = new ViewablesCatalog.Node(AIO1.skillNameToken, false, null)
            };
        }
        /// <summary>
        /// Utility slot: runs SnowGlobe with a 0.5 second recharge. It is flagged as a non-combat
        /// skill, and fullRestockOnAssign is false.
        /// </summary>
        internal static void UtilitySetup()
        {
            SkillLocator component = GeminiABody.GetComponent<SkillLocator>();
            SkillDef AIO5 = ScriptableObject.CreateInstance<SkillDef>();
            AIO5.activationState = new EntityStates.SerializableEntityStateType(typeof(SnowGlobe));
            AIO5.activationStateMachineName = "Weapon";
            AIO5.baseMaxStock = 1;
            AIO5.baseRechargeInterval = .5f;
            AIO5.beginSkillCooldownOnSkillEnd = false;
            AIO5.canceledFromSprinting = false;
            AIO5.fullRestockOnAssign = false;
            AIO5.interruptPriority = InterruptPriority.PrioritySkill;
            AIO5.isCombatSkill = false;
            AIO5.mustKeyPress = false;
            AIO5.cancelSprintingOnActivation = false;
            AIO5.rechargeStock = 1;
            AIO5.requiredStock = 1;
            AIO5.stockToConsume = 1;
            // Borrows the icon of LoaderBody's first GenericSkill.
            AIO5.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            AIO5.skillDescriptionToken = "Summon a Elder lemurian";
            AIO5.skillName = "BigMouth";
            AIO5.skillNameToken = "BigMouth";
            LoadoutAPI.AddSkillDef(AIO5);
            component.utility = GeminiABody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            component.utility.SetFieldValue("_skillFamily", newFamily);
            component.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = AIO5,
                viewableNode = new ViewablesCatalog.Node(AIO5.skillNameToken, false, null)
            };
        }
        /// <summary>
        /// Special slot: runs the game's own Bandit2 FireShotgun2 state directly, with a 5 second
        /// recharge that starts after the state ends.
        /// </summary>
        internal static void SpecialSetup()
        {
            SkillLocator component = GeminiABody.GetComponent<SkillLocator>();
            SkillDef AIO6 = ScriptableObject.CreateInstance<SkillDef>();
            AIO6.activationState = new EntityStates.SerializableEntityStateType(typeof(EntityStates.Bandit2.Weapon.FireShotgun2));
            AIO6.activationStateMachineName = "Weapon";
            AIO6.baseMaxStock = 1;
            AIO6.baseRechargeInterval = 5;
            AIO6.beginSkillCooldownOnSkillEnd = true;
            AIO6.canceledFromSprinting = false;
            AIO6.fullRestockOnAssign = false;
            AIO6.interruptPriority = InterruptPriority.PrioritySkill;
            AIO6.isCombatSkill = true;
            AIO6.mustKeyPress = false;
            AIO6.cancelSprintingOnActivation = false;
            AIO6.rechargeStock = 1;
            AIO6.requiredStock = 1;
            AIO6.stockToConsume = 1;
            // Borrows the icon of CaptainBody's GenericSkill at index 1.
            AIO6.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponents<GenericSkill>()[1].skillFamily.defaultSkillDef.icon;
            AIO6.skillDescriptionToken = "Summon a Clay brushier";
            AIO6.skillName = "GUNNEM";
            AIO6.skillNameToken = "GUNNEM";
            LoadoutAPI.AddSkillDef(AIO6);
            component.special = GeminiABody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            component.special.SetFieldValue("_skillFamily", newFamily);
            component.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = AIO6,
                viewableNode = new ViewablesCatalog.Node(AIO6.skillNameToken, false, null)
            };
        }
        /// <summary>
        /// Runs on each spawned body. It finds the CharacterModel and ChildLocator under the
        /// instance and attaches copies of AffixBlue display prefabs to the model.
        /// </summary>
        public class ApplyDef : MonoBehaviour
        {
            private CharacterModel model;
            private ChildLocator childLocator;
            public void Start()
            {
                model = GetComponentInChildren<CharacterModel>();
                childLocator = GetComponentInChildren<ChildLocator>();
                // AddDef needs model and childLocator, so it has to run after both lookups.
                AddDef();
            }

            public void AddDef()
            {
                // If no CharacterModel is found under the object, nothing is attached.
                if (model)
                {
                    // Reads the display rules that the model's own item display rule set defines
                    // for the AffixBlue equipment.
                    DisplayRuleGroup itemDisplay = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixBlue);
                    // Only rules 0 and 1 are used, and only when there are at least two of them.
                    // With exactly one rule nothing is attached, and with three rules the third is
                    // ignored.
                    if (itemDisplay.rules.Length > 1)
                    {
                        // The rule's childName selects a bone from the ChildLocator. If that name
                        // is not found, only this copy is skipped.
                        Transform ganger1 = childLocator.FindChild(itemDisplay.rules[0].childName);
                        if (ganger1)
                        {
                            Apply(model, itemDisplay.rules[0].followerPrefab, ganger1, itemDisplay.rules[0].localPos, Quaternion.Euler(itemDisplay.rules[0].localAngles), itemDisplay.rules[0].localScale);
                        }
                        Transform ganger2 = childLocator.FindChild(itemDisplay.rules[1].childName);
                        if (ganger2)
                        {
                            Apply(model, itemDisplay.rules[1].followerPrefab, ganger2, itemDisplay.rules[1].localPos, Quaternion.Euler(itemDisplay.rules[1].localAngles), itemDisplay.rules[1].localScale);
                        }
                    }
                }
            }

            public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {
                // Clones the follower prefab as a child of the bone, then applies the rule's local
                // position, rotation and scale relative to that bone.
                GameObject gameObject = GameObject.Instantiate(prefab.gameObject, parent);
                gameObject.transform.localPosition = localPosition;
                gameObject.transform.localRotation = localRotation;
                gameObject.transform.localScale = localScale;
                LimbMatcher component = gameObject.GetComponent<LimbMatcher>();
                // A LimbMatcher on the copy is given this body's ChildLocator so that it can
                // follow this model's limbs. Copies without a LimbMatcher are left as placed.
                if (component && childLocator)
                {
                    component.SetChildLocator(childLocator);
                }
            }
        }
    }
}
