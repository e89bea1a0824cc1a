/*
 * Builds a playable survivor at load time by cloning the clay bruiser body and master prefabs. It
 * tunes the clone's model, stats and display, and replaces its skills with four new single-variant
 * skill families. GunnerSetup fixes the order of the steps: TheSurvivor must create CannonBody
 * before SkillSetup rebuilds its skills, and before CreateMaster points the cloned master at it.
 * The results are handed over through PackLoader's survivorDefs, bodyPrefabs and masterPrefabs
 * lists. ApplyHorns is added to the body prefab; when an instance starts, it attaches display
 * models taken from existing item and equipment display rules.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;
using R2API;
using R2API.Utils;

namespace ThePack
{
    public static class PackCannoneer
    {
        /// <summary>
        /// Set by TheSurvivor. SkillSetup and CreateMaster both read it, so both must run after
        /// TheSurvivor.
        /// </summary>
        public static GameObject CannonBody;
        /// <summary>
        /// Clone of the body's model base, used as the survivor's display prefab.
        /// </summary>
        public static GameObject CannonDisplay;
        /// <summary>
        /// Cloned master whose bodyPrefab is set to CannonBody by CreateMaster.
        /// </summary>
        public static GameObject CannonUmbra;

        internal static void GunnerSetup()
        {
            TheSurvivor();
            SkillSetup();
            CreateMaster();
        }

        internal static void TheSurvivor()
        {
            CannonBody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/characterbodies/claybruiserbody"), "Cannoneer_survivor");
            // The model base is scaled to 1.5 and moved by the prefab root's forward vector. The
            // aim origin is then shifted 0.15 up and 0.8 forward in its own local space.
            CannonBody.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.localScale = Vector3.one * 1.5f;
            CannonBody.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.Translate(new Vector3(0f, 0f, 0f) + CannonBody.transform.forward);
            CannonBody.GetComponent<CharacterBody>().aimOriginTransform.Translate(new Vector3(0f, 0.15f, 0.8f));
            // The edits after registration change the same prefab object that was registered here.
            PrefabAPI.RegisterNetworkPrefab(CannonBody);

            // Turns off hit-stun on the clone's SetStateOnHurt, so ordinary hits do not push it
            // into a stun state.
            CannonBody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;

            CannonBody.tag = "Player";

            // The display clones the already scaled model base, then shrinks its own root to 0.6
            // and gets a NetworkIdentity.
            CannonDisplay = PrefabAPI.InstantiateClone(CannonBody.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "CannonDisplay", true);
            CannonDisplay.transform.localScale = Vector3.one * 0.6f;
            CannonDisplay.AddComponent<NetworkIdentity>();

            // autoCalculateLevelStats adds the per-level values on top of the base ones for each
            // level past the first. For example, max health is 550 at level 1 and 550 + 20 × 4 =
            // 630 at level 5, and damage goes from 8 to 18.
            CharacterBody bodyComponent = CannonBody.GetComponent<RoR2.CharacterBody>();
            bodyComponent.name = "The Cannoneer";
            bodyComponent.baseNameToken = "The Cannoneer";
            bodyComponent.bodyFlags = CharacterBody.BodyFlags.SprintAnyDirection;
            bodyComponent.portraitIcon = Resources.Load<Texture>("textures/itemicons/texbehemothicon");

            bodyComponent.baseMaxHealth = 550f;
            bodyComponent.levelMaxHealth = 20f;
            bodyComponent.baseRegen = 0f;
            bodyComponent.levelRegen = 0.1f;
            bodyComponent.baseDamage = 8f;
            bodyComponent.levelDamage = 2.5f;
            bodyComponent.baseArmor = 70f;
            bodyComponent.baseJumpPower = 15f;
            bodyComponent.baseCrit = 5f;
            bodyComponent.levelCrit = 0.75f;
            bodyComponent.baseMoveSpeed = 10f;
            bodyComponent.sprintingSpeedMultiplier = 2f;
            bodyComponent.baseAttackSpeed = 1f;
            bodyComponent.autoCalculateLevelStats = true;
            // The crosshair and drop pod are copied from the Croco body prefab, and the per-level
            // move speed from the Loader body, read from the loaded prefabs at setup time.
            bodyComponent.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().crosshairPrefab;
            bodyComponent.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
            bodyComponent.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;

            CannonBody.AddComponent<ApplyHorns>();

            // The description and outro tokens are just two newlines each. desiredSortPosition 101
            // sets where the survivor sorts among the other SurvivorDefs.
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = "The_Canooneer";
            survivorDef.descriptionToken = System.Environment.NewLine + System.Environment.NewLine;
            survivorDef.bodyPrefab = CannonBody;
            survivorDef.displayPrefab = CannonDisplay;
            survivorDef.outroFlavorToken = System.Environment.NewLine + System.Environment.NewLine;
            survivorDef.desiredSortPosition = 101f;


            // The survivor def and body are added to PackLoader's shared lists instead of being
            // registered here.
            PackLoader.survivorDefs.Add(survivorDef);
            PackLoader.bodyPrefabs.Add(CannonBody);
        }
        internal static void SkillSetup()
        {
            // Every GenericSkill inherited from the cloned body, including those on child objects,
            // is removed first. They are destroyed immediately rather than at the end of the
            // frame, so the four components added below are the only skills on the prefab.
            GenericSkill[] componentsInChildren = CannonBody.GetComponentsInChildren<GenericSkill>();
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                UnityEngine.Object.DestroyImmediate(componentsInChildren[i]);
            }
            // Each setup function below points one SkillLocator slot at a new GenericSkill on the
            // body root.
            SkillLocator component = CannonBody.GetComponent<SkillLocator>();
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
            // All four local functions follow the same steps. Build a SkillDef and register it,
            // add a GenericSkill, make a one-slot SkillFamily and register it, inject it into the
            // GenericSkill, then fill the slot with the SkillDef.
            void PrimarySetup()
            {
                SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
                // Primary: one stock with a 0.5-second recharge that starts when the skill ends.
                // It can be held down because mustKeyPress is false, and it runs in the Weapon
                // state machine.
                skillDef.activationState = new SerializableEntityStateType(typeof(minigunner));
                skillDef.activationStateMachineName = "Weapon";
                skillDef.baseMaxStock = 1;
                skillDef.baseRechargeInterval = 0.5f;
                skillDef.beginSkillCooldownOnSkillEnd = true;
                skillDef.canceledFromSprinting = false;
                skillDef.fullRestockOnAssign = true;
                skillDef.interruptPriority = InterruptPriority.PrioritySkill;
                skillDef.isCombatSkill = true;
                skillDef.mustKeyPress = false;
                skillDef.cancelSprintingOnActivation = false;
                skillDef.rechargeStock = 1;
                skillDef.requiredStock = 1;
                skillDef.stockToConsume = 1;
                skillDef.icon = Resources.Load<Sprite>("textures/achievementicons/textotalmoneycollectedicon");
                skillDef.skillDescriptionToken = "shot a a cannon in enemys direction";
                skillDef.skillName = "mini cannon";
                skillDef.skillNameToken = "mini cannon";
                LoadoutAPI.AddSkillDef(skillDef);
                component.primary = CannonBody.AddComponent<GenericSkill>();
                SkillFamily newfamily = ScriptableObject.CreateInstance<SkillFamily>();
                newfamily.variants = new SkillFamily.Variant[1];
                LoadoutAPI.AddSkillFamily(newfamily);
                // The family is written straight into the private _skillFamily field by
                // reflection. The next statement reads component.primary.skillFamily and fills
                // variant 0 of this same newfamily.
                Reflection.SetFieldValue<SkillFamily>(component.primary, "_skillFamily", newfamily);
                // Variant 0 is the only entry. Its viewable node is named by the skill name token.
                component.primary.skillFamily.variants[0] = new SkillFamily.Variant
                {
                    skillDef = skillDef,
                    viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
                };
            }
            void SecondarySetup()
            {
                SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
                skillDef.activationState = new SerializableEntityStateType(typeof(ShockBomb));
                skillDef.activationStateMachineName = "Weapon";
                skillDef.baseMaxStock = 1;
                skillDef.baseRechargeInterval = 2.5f;
                skillDef.beginSkillCooldownOnSkillEnd = true;
                skillDef.canceledFromSprinting = false;
                skillDef.fullRestockOnAssign = true;
                skillDef.interruptPriority = InterruptPriority.PrioritySkill;
                skillDef.isCombatSkill = true;
                skillDef.mustKeyPress = false;
                skillDef.cancelSprintingOnActivation = false;
                skillDef.rechargeStock = 1;
                skillDef.requiredStock = 1;
                skillDef.stockToConsume = 1;
                // The icon is borrowed from the default skill of the first GenericSkill component
                // on the Croco body prefab.
                skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
                skillDef.skillDescriptionToken = "shots a loving cannon ball that deal extra damage to enemys on low health";
                skillDef.skillName = "blow your load and hit the road";
                skillDef.skillNameToken = "blow your load and hit the road";
                LoadoutAPI.AddSkillDef(skillDef);
                component.secondary = CannonBody.AddComponent<GenericSkill>();
                SkillFamily newfamily = ScriptableObject.CreateInstance<SkillFamily>();
                newfamily.variants = new SkillFamily.Variant[1];
                LoadoutAPI.AddSkillFamily(newfamily);
                Reflection.SetFieldValue<SkillFamily>(component.secondary, "_skillFamily", newfamily);
                component.secondary.skillFamily.variants[0] = new SkillFamily.Variant
                {
                    skillDef = skillDef,
                    viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
                };
            }
            void UtilitySetup()
            {
                SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
                // Utility runs the Huntress blink state with a recharge interval of 0. It needs a
                // fresh key press each time, cancels sprinting and is not flagged as a combat
                // skill.
                skillDef.activationState = new SerializableEntityStateType(typeof(global::EntityStates.Huntress.BlinkState));
                skillDef.activationStateMachineName = "Weapon";
                skillDef.baseMaxStock = 1;
                skillDef.baseRechargeInterval = 0f;
                skillDef.beginSkillCooldownOnSkillEnd = true;
                skillDef.canceledFromSprinting = false;
                skillDef.fullRestockOnAssign = true;
                skillDef.interruptPriority = InterruptPriority.PrioritySkill;
                skillDef.isCombatSkill = false;
                skillDef.mustKeyPress = true;
                skillDef.cancelSprintingOnActivation = true;
                skillDef.rechargeStock = 1;
                skillDef.requiredStock = 1;
                skillDef.stockToConsume = 1;
                // The icon comes from the GenericSkill at index 3 on the Loader body prefab.
                skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponents<GenericSkill>()[3].skillFamily.defaultSkillDef.icon;
                skillDef.skillDescriptionToken = "The Gunner Overclocks her cells allowing her to boost her (causing her to overcharge with eletrcity and boost her armor)";
                skillDef.skillName = "Wild overclock";
                skillDef.skillNameToken = "Wild overclock";
                LoadoutAPI.AddSkillDef(skillDef);
                component.utility = CannonBody.AddComponent<GenericSkill>();
                SkillFamily newfamily = ScriptableObject.CreateInstance<SkillFamily>();
                newfamily.variants = new SkillFamily.Variant[1];
                LoadoutAPI.AddSkillFamily(newfamily);
                Reflection.SetFieldValue<SkillFamily>(component.utility, "_skillFamily", newfamily);
                component.utility.skillFamily.variants[0] = new SkillFamily.Variant
                {
                    skillDef = skillDef,
                    viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
                };
            }
            void SpecialSetup()
            {
                SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
                skillDef.activationState = new SerializableEntityStateType(typeof(NecroStuff.M2));
                skillDef.activationStateMachineName = "Weapon";
                skillDef.baseMaxStock = 1;
                // Special recharges over 5 seconds. fullRestockOnAssign is false, so assigning the
                // skill does not refill its stock at once.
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
                skillDef.icon = Resources.Load<Sprite>("textures/itemicons/texsiphononlowhealthicon");
                skillDef.skillDescriptionToken = "The Gunner uses her cells to become fully overloaded causing insane amount of AoE (giving her short immunity fire boost and full crit)";
                skillDef.skillName = "Wild OVERLOAD";
                skillDef.skillNameToken = "Wild OVERLOAD";
                LoadoutAPI.AddSkillDef(skillDef);
                component.special = CannonBody.AddComponent<GenericSkill>();
                SkillFamily newfamily = ScriptableObject.CreateInstance<SkillFamily>();
                newfamily.variants = new SkillFamily.Variant[1];
                LoadoutAPI.AddSkillFamily(newfamily);
                Reflection.SetFieldValue<SkillFamily>(component.special, "_skillFamily", newfamily);
                component.special.skillFamily.variants[0] = new SkillFamily.Variant
                {
                    skillDef = skillDef,
                    viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
                };
            }
        }
        internal static void CreateMaster()
        {
            // Only bodyPrefab is changed on the cloned master, so it keeps every other component
            // of the clay bruiser master.
            CannonUmbra = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/charactermasters/ClayBruiserMaster"), "GunnerMonsterMaster");
            CannonUmbra.GetComponent<CharacterMaster>().bodyPrefab = CannonBody;
            PackLoader.masterPrefabs.Add(CannonUmbra);
        }

        /// <summary>
        /// Runs on every spawned body instance. Start looks up the model and child locator once,
        /// then attaches both horn sets.
        /// </summary>
        public class ApplyHorns : MonoBehaviour
        {
            private CharacterModel model;

            private ChildLocator childLocator;
            public void Start()
            {
                // Both lookups search the instance's children, where the model under the model
                // base lives.
                model = base.GetComponentInChildren<CharacterModel>();
                childLocator = GetComponentInChildren<ChildLocator>();
                AddHorns();
                AddHorns2();
            }

            public void AddHorns()
            {
                if (model)
                {
                    // Takes the display rules that this model's item display rule set has for the
                    // AffixRed equipment. Only the first two rules are used, and only when the
                    // group has two or more rules; a group with a single rule adds nothing.
                    DisplayRuleGroup equipDisplayRuleGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed);

                    if (equipDisplayRuleGroup.rules.Length > 1)
                    {
                        // Each rule's childName is resolved through the child locator. A rule
                        // whose child is missing is skipped, while the other rule can still apply.
                        Transform transform = childLocator.FindChild(equipDisplayRuleGroup.rules[0].childName);
                        if (transform)
                        {
                            Apply(model, equipDisplayRuleGroup.rules[0].followerPrefab, transform, equipDisplayRuleGroup.rules[0].localPos, Quaternion.Euler(equipDisplayRuleGroup.rules[0].localAngles), equipDisplayRuleGroup.rules[0].localScale);
                        }
                        if (childLocator.FindChild(equipDisplayRuleGroup.rules[1].childName))
                        {
                            Apply(model, equipDisplayRuleGroup.rules[1].followerPrefab, childLocator.FindChild(equipDisplayRuleGroup.rules[1].childName), equipDisplayRuleGroup.rules[1].localPos, Quaternion.Euler(equipDisplayRuleGroup.rules[1].localAngles), equipDisplayRuleGroup.rules[1].localScale);
                        }
                    }
                }
            }

            public void AddHorns2()
            {
                // Same two-rule procedure as AddHorns, applied to the IncreaseHealing item's
                // display rules.
                DisplayRuleGroup equipDisplayRuleGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.IncreaseHealing);

                if (equipDisplayRuleGroup.rules.Length > 1)
                {
                    Transform transform = childLocator.FindChild(equipDisplayRuleGroup.rules[0].childName);
                    if (transform)
                    {
                        Apply(model, equipDisplayRuleGroup.rules[0].followerPrefab, transform, equipDisplayRuleGroup.rules[0].localPos, Quaternion.Euler(equipDisplayRuleGroup.rules[0].localAngles), equipDisplayRuleGroup.rules[0].localScale);
                    }
                    if (childLocator.FindChild(equipDisplayRuleGroup.rules[1].childName))
                    {
                        Apply(model, equipDisplayRuleGroup.rules[1].followerPrefab, childLocator.FindChild(equipDisplayRuleGroup.rules[1].childName), equipDisplayRuleGroup.rules[1].localPos, Quaternion.Euler(equipDisplayRuleGroup.rules[1].localAngles), equipDisplayRuleGroup.rules[1].localScale);
                    }
                }
            }

            /// <summary>
            /// Creates one display instance under parent and sets its local position, rotation and
            /// scale from the rule. If the prefab carries a LimbMatcher, it is given this body's
            /// child locator.
            /// </summary>
            public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(prefab.gameObject, parent);
                gameObject.transform.localPosition = localPosition;
                gameObject.transform.localRotation = localRotation;
                gameObject.transform.localScale = localScale;
                LimbMatcher component1 = gameObject.GetComponent<LimbMatcher>();
                // Returns without that wiring when either the LimbMatcher or the childLocator is
                // missing; the instance stays attached either way.
                if (!component1 || !childLocator)
                    return;
                component1.SetChildLocator(childLocator);
            }

        }
    }
}
