/*
 * Builds a playable survivor from a clone of MageBody and gives it four custom skills.
 * SummonerSetup runs the two halves in order. TheSurvivor clones and registers the body, sets its
 * stats, skin, crosshair and pod, attaches ApplyDef, and adds a SurvivorDef and the body to
 * PackLoader's lists. SkillSetup then strips the inherited GenericSkill components and builds one
 * SkillDef and one single-variant SkillFamily per slot. All of this writes to the static
 * SummonerBody, which later steps read, and at runtime ApplyDef attaches the model's AffixBlue
 * display objects to each spawned body.
 */
using R2API;
using RoR2;
using System;
using UnityEngine;
using UnityEngine.Networking;
using EntityStates;
using RoR2.Skills;
using RoR2.ContentManagement;
using Summonerskills.EntityStates;

namespace ThePack
{
    /// <summary>
    /// Static holder for the survivor's prefabs; TheSurvivor fills the fields and every skill setup
    /// method reads SummonerBody.
    /// </summary>
    public static class PackSummoner
    {
        //survivor fields
        public static GameObject SummonerBody;
        /// <summary>
        /// The stock MageDisplay prefab, used unchanged as the character-select display.
        /// </summary>
        public static GameObject SummonerDisplay;
        public static GameObject SummonerGanger;

        #region setup
        /// <summary>
        /// Order matters: SkillSetup reads SummonerBody, which is null until TheSurvivor has
        /// assigned it.
        /// </summary>
        internal static void SummonerSetup()
        {
            TheSurvivor();
            SkillSetup();
        }
        #endregion

        #region surv
        /// <summary>
        /// Attached to the survivor body prefab, so each spawned body runs it once at Start.
        /// </summary>
        public class ApplyDef : MonoBehaviour
        {
            private CharacterModel model;
            private ChildLocator childLocator;
            public void Start()
            {
                // Both lookups search the whole child tree, since the model and its locator sit on
                // child objects.
                model = this.GetComponentInChildren<CharacterModel>();
                childLocator = this.GetComponentInChildren<ChildLocator>();
                AddDef();
            }

            public void AddDef()
            {
                if ((bool)model)
                {
                    // Looks up the display rules that the model's rule set holds for the AffixBlue
                    // equipment.
                    DisplayRuleGroup equipment = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixBlue);
                    // At least two rules are needed because the first two are read by index; with
                    // one rule or none, nothing is attached.
                    if (equipment.rules.Length > 1)
                    {
                        // Each rule names a child transform, and a rule whose child this model
                        // lacks is skipped.
                        Transform t = childLocator.FindChild(equipment.rules[0].childName);
                        if ((bool)t)
                        {
                            // The stored angles are Euler degrees, so they are turned into a
                            // rotation before use.
                            Apply(model, equipment.rules[0].followerPrefab, t, equipment.rules[0].localPos, Quaternion.Euler(equipment.rules[0].localAngles), equipment.rules[0].localScale);
                        }
                        Transform t2 = childLocator.FindChild(equipment.rules[1].childName);
                        if ((bool)t2)
                        {
                            Apply(model, equipment.rules[1].followerPrefab, t2, equipment.rules[1].localPos, Quaternion.Euler(equipment.rules[1].localAngles), equipment.rules[1].localScale);
                        }
                    }
                }
            }

            /// <summary>
            /// Instantiates the prefab under parent and sets its local placement. Where the prefab
            /// has a LimbMatcher, it is pointed at this model's ChildLocator so it can follow the
            /// model's limbs.
            /// </summary>
            public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {
                GameObject obj = GameObject.Instantiate<GameObject>(prefab.gameObject, parent);
                obj.transform.localPosition = localPosition;
                obj.transform.localRotation = localRotation;
                obj.transform.localScale = localScale;
                LimbMatcher matcher = obj.GetComponent<LimbMatcher>();
                if ((bool)matcher && (bool)childLocator)
                {
                    matcher.SetChildLocator(childLocator);
                }
            }
        }

        /// <summary>
        /// Clones the stock MageBody under a new name and adjusts the clone in place.
        /// </summary>
        internal static void TheSurvivor()
        {
            SummonerBody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody"), "Summoner_survivor");
            // The clone is registered as a network prefab so it can be spawned on clients.
            PrefabAPI.RegisterNetworkPrefab(SummonerBody);
            // Hits no longer put the body into a stun state.
            SummonerBody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            SummonerBody.tag = "Player";
            // The skin list becomes a one-element array holding the stock MageBody's skin at index
            // 1, so only that skin is offered.
            SummonerBody.GetComponentInChildren<ModelSkinController>().skins = new SkinDef[] { Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().GetComponent<ModelSkinController>().skins[1] };
            SummonerDisplay = Resources.Load<GameObject>("Prefabs/Characterdisplays/MageDisplay");
            CharacterBody characterbody = SummonerBody.GetComponent<CharacterBody>();
            characterbody.name = "The Summoner";
            characterbody.baseNameToken = $"The Summoner";
            // Plain assignment replaces any flags the cloned body carried with ImmuneToExecutes
            // alone.
            characterbody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            characterbody.baseMaxHealth = 400f;
            characterbody.levelMaxHealth = 25f;
            characterbody.baseRegen = 2f;
            characterbody.levelRegen = 0.4f;
            characterbody.baseDamage = 5f;
            characterbody.levelDamage = 0.5f;
            characterbody.baseArmor = 20f;
            characterbody.baseJumpPower = 10f;
            characterbody.baseCrit = 5f;
            characterbody.levelCrit = 0.75f;
            characterbody.baseMoveSpeed = 8f;
            characterbody.baseAttackSpeed = 1f;
            characterbody.autoCalculateLevelStats = true;
            // The crosshair and spawn pod are taken from the stock CrocoBody, and the per-level
            // move speed from LoaderBody.
            characterbody.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().crosshairPrefab;
            characterbody.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
            characterbody.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;
            SummonerBody.AddComponent<ApplyDef>();
            SurvivorDef survivorDefSurib = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDefSurib.cachedName = "The_Summoner";
            // The description and outro tokens each hold only two line breaks.
            survivorDefSurib.descriptionToken =  Environment.NewLine + Environment.NewLine;
            survivorDefSurib.bodyPrefab = SummonerBody;
            survivorDefSurib.displayPrefab = SummonerDisplay;
            survivorDefSurib.outroFlavorToken = Environment.NewLine + Environment.NewLine;
            // Sets the survivor's place in the character-select order.
            survivorDefSurib.desiredSortPosition = 106f;
            // The SurvivorDef and body prefab are handed to PackLoader's lists rather than
            // registered here.
            PackLoader.survivorDefs.Add(survivorDefSurib);
            PackLoader.bodyPrefabs.Add(SummonerBody);
        }
        #endregion

        #region skill
        /// <summary>
        /// Removes every GenericSkill inherited from MageBody, then builds the four slots.
        /// DestroyImmediate takes effect at once, so the old components are gone before the new
        /// ones are added.
        /// </summary>
        internal static void SkillSetup()
        {
            GenericSkill[] componentsInChildren = SummonerBody.GetComponentsInChildren<GenericSkill>();
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                GameObject.DestroyImmediate(componentsInChildren[i]);
            }
            SkillLocator component = SummonerBody.GetComponent<SkillLocator>();
            // Each setup adds its own GenericSkill and fills its own SkillLocator slot.
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }

        /// <summary>
        /// Primary slot: a MainSouls state on the Weapon machine with one charge and a 5 s recharge
        /// that starts at activation. Because mustKeyPress is false, a held button fires again each
        /// time the skill recharges.
        /// </summary>
        internal static void PrimarySetup()
        {
            SkillLocator component = SummonerBody.GetComponent<SkillLocator>();
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(MainSouls));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 5f;
            skillDef.beginSkillCooldownOnSkillEnd = false;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            // A skill can start only if the Weapon machine's current state has a minimum interrupt
            // priority at or below this value. Any is the lowest, so the primary cannot cut into a
            // state that returns Skill.
            skillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            // The icon is borrowed from the default skill of the third GenericSkill on MercBody,
            // so it depends on that prefab's component order.
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponents<GenericSkill>()[2].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "Rips the soul of the enemy making them unable to heal";
            skillDef.skillName = "Soul Ripper";
            skillDef.skillNameToken = "Soul Ripper";
            // The skill is registered with LoadoutAPI so the skill catalog includes it.
            LoadoutAPI.AddSkillDef(skillDef);
            component.primary = SummonerBody.AddComponent<GenericSkill>();
            // A fresh family with room for exactly one variant; the array is filled only after the
            // family is attached.
            var newFam = ScriptableObject.CreateInstance<SkillFamily>();
            newFam.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFam);
            // GenericSkill exposes its family read-only, so reflection writes the private
            // _skillFamily field directly.
            R2API.Utils.Reflection.SetFieldValue<SkillFamily>(component.primary, "_skillFamily", newFam);
            SkillFamily skillFamily = component.primary.skillFamily;
            // The variant's viewable node is named after the skill's name token and has no parent
            // node.
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Secondary slot: MainSouls2 with one charge and a 5 s recharge. The cooldown starts only
        /// when the skill's state ends, and each use needs a fresh key press.
        /// </summary>
        internal static void SecondarySetup()
        {
            SkillLocator component = SummonerBody.GetComponent<SkillLocator>();
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(MainSouls2));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 5f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            // PrioritySkill lets this skill start over Weapon states whose minimum priority is at
            // or below it, such as states returning Skill.
            skillDef.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            // The icon comes from the default skill of MageBody's fourth GenericSkill.
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponents<GenericSkill>()[3].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "Summon a mushroom";
            skillDef.skillName = "Shormy";
            skillDef.skillNameToken = "Shroomy";
            LoadoutAPI.AddSkillDef(skillDef);
            component.secondary = SummonerBody.AddComponent<GenericSkill>();
            var newFam = ScriptableObject.CreateInstance<SkillFamily>();
            newFam.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFam);
            R2API.Utils.Reflection.SetFieldValue<SkillFamily>(component.secondary, "_skillFamily", newFam);
            // The family object was just assigned, so this reads the same array created above.
            component.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Utility slot: MainSouls3 with the same timing as the secondary. It is not flagged as a
        /// combat skill, and it stops sprinting when used.
        /// </summary>
        internal static void UtilitySetup()
        {
            SkillLocator component = SummonerBody.GetComponent<SkillLocator>();
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(MainSouls3));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 5f;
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
            // The icon comes from the default skill of LoaderBody's first GenericSkill.
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "Summon a Elder lemurian";
            skillDef.skillName = "BigMouth";
            skillDef.skillNameToken = "BigMouth";
            LoadoutAPI.AddSkillDef(skillDef);
            component.utility = SummonerBody.AddComponent<GenericSkill>();
            var newFam = ScriptableObject.CreateInstance<SkillFamily>();
            newFam.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFam);
            R2API.Utils.Reflection.SetFieldValue<SkillFamily>(component.utility, "_skillFamily", newFam);
            component.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Special slot: MainSouls4 with one charge and a 5 s cooldown that starts when its state
        /// ends. With fullRestockOnAssign false the slot is not refilled when the skill is
        /// assigned, and holding the key retriggers it.
        /// </summary>
        internal static void SpecialSetup()
        {
            SkillLocator component = SummonerBody.GetComponent<SkillLocator>();
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(MainSouls4));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 5f;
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
            // The icon comes from the default skill of CaptainBody's second GenericSkill.
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponents<GenericSkill>()[1].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "Summon a Clay brushier";
            skillDef.skillName = "GUNNEM";
            skillDef.skillNameToken = "GUNNEM";
            LoadoutAPI.AddSkillDef(skillDef);
            component.special = SummonerBody.AddComponent<GenericSkill>();
            var newFam = ScriptableObject.CreateInstance<SkillFamily>();
            newFam.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFam);
            R2API.Utils.Reflection.SetFieldValue<SkillFamily>(component.special, "_skillFamily", newFam);
            component.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
        }
        #endregion
    }
}
