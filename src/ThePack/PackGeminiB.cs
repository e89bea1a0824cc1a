/*
 * Builds the GeminiB survivor by cloning the game's MageBody prefab and overriding its name,
 * stats, skin, crosshair and pod. It also adds the ApplyDef component, which attaches the AffixRed
 * equipment display to each spawned model. GeminiBSetup runs the steps in order. First,
 * TheSurvivor creates GeminiBBody and queues it and its SurvivorDef in PackLoader's lists. Then
 * SkillSetup strips the inherited skills, and four slot methods each attach a new GenericSkill
 * bound to a one-variant SkillFamily. The slots run FireGround, GeminiB2, FireWall and the game's
 * Bandit2 shotgun state, all on the "Weapon" state machine.
 */
using EntityStates;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace ThePack
{
    public static class PackGeminiB
    {
        /// <summary>
        /// Null until TheSurvivor assigns it. Every setup method after it reads this field, so
        /// calling any of them first throws.
        /// </summary>
        public static GameObject GeminiBBody;
        /// <summary>
        /// Points at the game's own MageDisplay asset, which, unlike the body, is not cloned.
        /// </summary>
        public static GameObject GeminiBDisplay;
        public static GameObject GeminiBGanger;
        internal static void GeminiBSetup()
        {
            TheSurvivor();
            SkillSetup();
        }
        internal static void TheSurvivor()
        {

            // InstantiateClone copies the prefab under a new name, so the edits below change only
            // the copy and leave the game's MageBody as it was.
            GeminiBBody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody"), "GeminiB_survivor");
            // Registering the clone as a network prefab lets it be spawned on every peer.
            PrefabAPI.RegisterNetworkPrefab(GeminiBBody);
            // With hit stun off, SetStateOnHurt does not stun this body when it is hit.
            GeminiBBody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            GeminiBBody.GetComponent<CharacterDirection>().forward = Vector3.forward * 1f;
            GeminiBBody.tag = "Player";


            // Replaces the skin list with one entry, the Mage's skin at index 1, which becomes
            // this body's only skin. The index throws if the Mage's controller holds fewer than
            // two skins.
            GeminiBBody.GetComponentInChildren<ModelSkinController>().skins = new SkinDef[] { Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().GetComponent<ModelSkinController>().skins[1] };

            GeminiBDisplay = Resources.Load<GameObject>("Prefabs/Characterdisplays/MageDisplay");
            CharacterBody main = GeminiBBody.GetComponent<CharacterBody>();
            // BodyCatalog finds bodies by object name, the same kind of string GeminiB2 passes to
            // TransformBody.
            GeminiBBody.name = "The GeminiB";
            main.baseNameToken = "The GeminiB";
            // Level fields add on top of the base values for each level past the first: at level
            // 3, max health is 400 + 2 × 25 = 450 before items.
            main.baseMaxHealth = 400f;
            main.levelMaxHealth = 25f;
            main.baseRegen = 2f;
            main.levelRegen = 0.4f;
            main.baseDamage = 10f;
            main.levelDamage = 1f;
            main.baseArmor = 20f;
            main.baseJumpPower = 10f;
            main.baseCrit = 5f;
            main.levelCrit = 0.75f;
            main.baseMoveSpeed = 8f;
            main.baseAttackSpeed = 1f;
            main.autoCalculateLevelStats = true;
            // The crosshair and drop pod come from CrocoBody, and level move speed from
            // LoaderBody, each read from the game's own prefab.
            main.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().crosshairPrefab;
            main.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
            main.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;

            // Added to the prefab, so every instance spawned from it runs ApplyDef.Start.
            GeminiBBody.AddComponent<ApplyDef>();

            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = "The_GeminiB";
            // The description and outro tokens hold only two line breaks each, not a language key.
            survivorDef.descriptionToken = Environment.NewLine + Environment.NewLine;
            survivorDef.bodyPrefab = GeminiBBody;
            survivorDef.displayPrefab = GeminiBDisplay;

            survivorDef.outroFlavorToken = Environment.NewLine + Environment.NewLine;
            // Sets where the survivor appears on the character select screen; higher values come
            // later.
            survivorDef.desiredSortPosition = 106f;

            // Nothing is registered with the game here; the def and the body are only queued in
            // PackLoader's lists.
            PackLoader.survivorDefs.Add(survivorDef);

            PackLoader.bodyPrefabs.Add(GeminiBBody);
        }
        internal static void SkillSetup()
        {
            // GetComponentsInChildren also catches skills on child objects, so every inherited
            // Mage skill is collected.
            GenericSkill[] genericSkills = GeminiBBody.GetComponentsInChildren<GenericSkill>();
            for (int i = 0; i < genericSkills.Length; i++)
            {
                // DestroyImmediate removes each component at once rather than at the end of the
                // frame. As a result, the GenericSkill components added by the slot methods are
                // the body's only ones.
                UnityEngine.Object.DestroyImmediate(genericSkills[i]);

            }
            SkillLocator component = GeminiBBody.GetComponent<SkillLocator>();
            // Slots are added in this order, so the new GenericSkill components sit on the body as
            // primary, secondary, utility, special.
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }
        internal static void PrimarySetup()
        {
            SkillLocator component = GeminiBBody.GetComponent<SkillLocator>();
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            // The primary runs FireGround. With a zero recharge interval the single stock comes
            // back at once, and mustKeyPress false lets a held key repeat the skill.
            skillDef.activationState = new SerializableEntityStateType(typeof(FireGround));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 0f;
            skillDef.beginSkillCooldownOnSkillEnd = false;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            // Any is the lowest priority, so this skill only breaks into states whose minimum
            // interrupt priority is Any.
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            // The icon is taken from the default skill of the GenericSkill at index 2 on MercBody,
            // so it depends on that prefab's component order.
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponents<GenericSkill>()[2].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "Rips the soul of the enemy making them unable to heal";
            skillDef.skillName = "Soul Ripper";
            skillDef.skillNameToken = "Soul Ripper";
            // Each slot follows the same steps: register the def, add a GenericSkill, and create
            // and register a family with one empty variant. Then it binds the family to the slot
            // and fills variant 0 with the def.
            LoadoutAPI.AddSkillDef(skillDef);
            component.primary = GeminiBBody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            // Reflection writes the private _skillFamily field directly, binding the new family to
            // this slot.
            Reflection.SetFieldValue(component.primary, "_skillFamily", newFamily);
            SkillFamily skillFamily = component.primary.skillFamily;
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };

        }
        internal static void SecondarySetup()
        {
            SkillLocator component = GeminiBBody.GetComponent<SkillLocator>();
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            // The secondary runs GeminiB2. mustKeyPress requires a fresh press for each use, and
            // the 5 second cooldown starts only once GeminiB2 exits.
            skillDef.activationState = new SerializableEntityStateType(typeof(GeminiB2));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 5f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            // PrioritySkill ranks above Skill, so this slot can break into FireGround, FireWall
            // and GeminiB2, which all ask for Skill.
            skillDef.interruptPriority = InterruptPriority.PrioritySkill;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponents<GenericSkill>()[3].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "Summon a mushroom";
            skillDef.skillName = "Shormy";
            skillDef.skillNameToken = "Shroomy";
            LoadoutAPI.AddSkillDef(skillDef);
            component.secondary = GeminiBBody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            Reflection.SetFieldValue(component.secondary, "_skillFamily", newFamily);
            component.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)

            };

        }
        internal static void UtilitySetup()
        {
            SkillLocator component = GeminiBBody.GetComponent<SkillLocator>();
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            // The utility runs FireWall with a 0.5 second cooldown counted from when the state
            // ends. isCombatSkill false means using it does not count as combat for the body.
            skillDef.activationState = new SerializableEntityStateType(typeof(FireWall));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 0.5f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.PrioritySkill;
            skillDef.isCombatSkill = false;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "Summon a Elder lemurian";
            skillDef.skillName = "BigMouth";
            skillDef.skillNameToken = "BigMouth";
            LoadoutAPI.AddSkillDef(skillDef);
            component.utility = GeminiBBody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            Reflection.SetFieldValue(component.utility, "_skillFamily", newFamily);
            component.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };

        }
        internal static void SpecialSetup()
        {
            SkillLocator component = GeminiBBody.GetComponent<SkillLocator>();
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            // The special runs the game's own Bandit2 FireShotgun2 state rather than a state from
            // this namespace.
            skillDef.activationState = new SerializableEntityStateType(typeof(EntityStates.Bandit2.Weapon.FireShotgun2));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 5f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = InterruptPriority.PrioritySkill;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponents<GenericSkill>()[1].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "Summon a Clay brushier";
            skillDef.skillName = "GUNNEM";
            skillDef.skillNameToken = "GUNNEM";
            LoadoutAPI.AddSkillDef(skillDef);
            // Here the family is made before the GenericSkill is added. The order does not matter,
            // because nothing ties the two together until the reflection call.
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            component.special = GeminiBBody.AddComponent<GenericSkill>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            Reflection.SetFieldValue(component.special, "_skillFamily", newFamily);
            component.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)

            };
        }

        /// <summary>
        /// A runtime component that copies the model's AffixRed equipment display onto the body
        /// when it spawns, whether or not the body holds that equipment.
        /// </summary>
        public class ApplyDef : MonoBehaviour
        {
            CharacterModel model;
            ChildLocator childLocator;
            public void Start()
            {
                // Both lookups run once in Start and are cached for AddDef and Apply. Calling
                // AddDef before Start finds no model and does nothing.
                model = GetComponentInChildren<CharacterModel>();
                childLocator = GetComponentInChildren<ChildLocator>();

                AddDef();

            }
            public void AddDef()
            {
                if (model) {
                    // Finds the display rules for the AffixRed equipment in the model's item
                    // display rule set.
                    DisplayRuleGroup displayRuleGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed);
                    // Only the first two rules are used, and only when the group holds more than
                    // one. Each is placed only if its named child transform exists on the model.
                    if (displayRuleGroup.rules.Length > 1)    {
                        Transform transform = this.childLocator.FindChild(displayRuleGroup.rules[0].childName);
                        if (transform)                        {
                            this.Apply(model, displayRuleGroup.rules[0].followerPrefab, transform, displayRuleGroup.rules[0].localPos, Quaternion.Euler(displayRuleGroup.rules[0].localAngles), displayRuleGroup.rules[0].localScale);
                        }
                        Transform secondTransform = this.childLocator.FindChild(displayRuleGroup.rules[1].childName);
                        if (secondTransform)
                        {
                            this.Apply(model, displayRuleGroup.rules[1].followerPrefab, secondTransform, displayRuleGroup.rules[1].localPos, Quaternion.Euler(displayRuleGroup.rules[1].localAngles), displayRuleGroup.rules[1].localScale);
                        }
                    }
                }
            }
            /// <summary>
            /// Instantiates the prefab as a child of parent, then sets local position, rotation and
            /// scale, so these values are relative to that bone rather than the world.
            /// </summary>
            public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(prefab.gameObject, parent);
                gameObject.transform.localPosition = localPosition;
                gameObject.transform.localRotation = localRotation;
                gameObject.transform.localScale = localScale;
                // A LimbMatcher on the prefab is pointed at this model's ChildLocator so it can
                // match the model's limbs. Prefabs without one skip this step.
                LimbMatcher component = gameObject.GetComponent<LimbMatcher>();
                if (component && childLocator)
                {
                    component.SetChildLocator(childLocator);
                }
            }
        }
    }
}
