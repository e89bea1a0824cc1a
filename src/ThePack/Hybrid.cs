/*
 * Builds a playable character and an AI-controlled master by cloning the game's Bandit2 assets,
 * overwriting its stats, swapping its skill slots for four new single-choice skill families, and
 * adding the results to PackLoader's lists. HybridSetup needs its calls in order: TheSurvivor
 * fills HybridBody, and both SkillSetup and CreateMaster read that field. The ApplyHorns component
 * added to the body copies two item-display attachments onto the model when it starts. Past is the
 * entity state behind the special skill: it fires one bullet from the authority side and then
 * returns to the main state.
 */
using System;
using BepInEx;
using BepInEx.Configuration;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;
using EntityStates;


namespace ThePack
{
    public static class PackHybrid
    {
        /// <summary>
        /// Shared between the setup methods: TheSurvivor creates it, and every skill setup method
        /// and CreateMaster then read it, so it stays null until TheSurvivor has run.
        /// </summary>
        public static GameObject HybridBody;
        public static GameObject HybridDisplay;
        public static GameObject HybridGanger;
        internal static void HybridSetup()
        {
            TheSurvivor();
            SkillSetup();
            CreateMaster();
        }
        internal static void TheSurvivor()
        {
            // Clones Bandit2Body under a new name, so the edits below change the copy and leave
            // the stock Bandit2 alone. It is then registered as a network prefab, so networked
            // spawning can refer to it.
            HybridBody = R2API.PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body"), "Hybrid_survivor");
            PrefabAPI.RegisterNetworkPrefab(HybridBody);

            // Turns off hit stun on the body's SetStateOnHurt, so taking damage does not push the
            // body into a stunned state.
            HybridBody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            HybridBody.tag = "Player";

            // Replaces the clone's skin list with a one-element array holding the stock Bandit2
            // model's second skin. Index 1 has to exist on that model for this line to work.
            HybridBody.GetComponentInChildren<ModelSkinController>().skins = new SkinDef[] { Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().GetComponent<ModelSkinController>().skins[1] };
            // The stock Bandit2 display prefab is used as-is, not cloned, so the selection screen
            // shows Bandit2's display object.
            HybridDisplay = Resources.Load<GameObject>("Prefabs/Characterdisplays/Bandit2Display");
            CharacterBody bodyComponent = HybridBody.GetComponent<CharacterBody>();
            bodyComponent.name = "The Hybrid";
            bodyComponent.baseNameToken = "The Hybrid";
            // This is a plain assignment, not a bitwise OR, so any flags inherited from Bandit2
            // are dropped and only ImmuneToExecutes is left.
            bodyComponent.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            bodyComponent.bodyColor = Color.magenta;
            bodyComponent.portraitIcon = Resources.Load<Texture>("textures/achievementicons/texcrocokillscavengericon");
            bodyComponent.baseMaxHealth = 600;
            bodyComponent.levelMaxHealth = 50;
            bodyComponent.baseRegen = 5f;
            bodyComponent.levelRegen = 0.5f;
            bodyComponent.baseDamage = 7f;
            bodyComponent.levelDamage = 5;
            bodyComponent.baseArmor = 70;
            bodyComponent.baseJumpPower = 15;
            bodyComponent.baseCrit = 10;
            bodyComponent.levelCrit = 0.5f;
            bodyComponent.baseMoveSpeed = 12f;
            bodyComponent.baseAttackSpeed = 0.5f;
            bodyComponent.autoCalculateLevelStats = true;
            // The crosshair and drop-pod prefab come from CrocoBody, and the per-level move speed
            // comes from LoaderBody. These are read from freshly loaded stock prefabs, not from
            // the clone.
            bodyComponent.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().crosshairPrefab;
            bodyComponent.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
            bodyComponent.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;
            // Added to the body's root object; ApplyHorns then searches that object's children for
            // the CharacterModel and ChildLocator.
            HybridBody.AddComponent<ApplyHorns>();

            // The description and outro tokens are just two line breaks each. desiredSortPosition
            // sets where this survivor sits relative to others in the selection ordering.
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = "The_Hybrid";
            survivorDef.descriptionToken = Environment.NewLine + Environment.NewLine;
            survivorDef.bodyPrefab = HybridBody;
            survivorDef.displayPrefab = HybridDisplay;
            survivorDef.outroFlavorToken = Environment.NewLine + Environment.NewLine;
            survivorDef.desiredSortPosition = 102f;
            PackLoader.survivorDefs.Add(survivorDef);
            PackLoader.bodyPrefabs.Add(HybridBody);
        }
        internal static void SkillSetup()
        {
            // Removes every GenericSkill inherited from Bandit2 before the four setup methods add
            // new ones. DestroyImmediate removes them straight away rather than at the end of the
            // frame, so the clone never holds old and new slots together. The skill icons are read
            // from stock prefabs loaded through Resources, not from this clone, so destroying
            // these components does not affect them.
            GenericSkill[] componentsInChildren = HybridBody.GetComponentsInChildren<GenericSkill>();
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                UnityEngine.Object.DestroyImmediate(componentsInChildren[i]);
            }

            SkillLocator SkillLocator = HybridBody.GetComponent<SkillLocator>();

            // The call order sets the order in which the new GenericSkill components are added to
            // the body: primary, secondary, utility, special.
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }

        /// <summary>
        /// Creates the primary SkillDef and registers it with LoadoutAPI. It then adds a new
        /// GenericSkill, stores it in the locator's primary slot, creates a one-variant
        /// SkillFamily, registers that, and writes it into the slot's private _skillFamily field by
        /// reflection. Finally it fills variant 0 with the SkillDef. The other three setup methods
        /// follow the same steps for their own slots. The laser state runs on the "Weapon" state
        /// machine; with a 0.1 s recharge and mustKeyPress false, holding the button keeps
        /// activating it as fast as stock and the state's own length allow.
        /// </summary>
        internal static void PrimarySetup()
        {
            SkillLocator SkillLocator = HybridBody.GetComponent<SkillLocator>();

            SkillDef primary = ScriptableObject.CreateInstance<SkillDef>();

            primary.activationState = new SerializableEntityStateType(typeof(HybridPower.laser));
            primary.activationStateMachineName = "Weapon";
            primary.baseMaxStock = 1;
            primary.baseRechargeInterval = 0.1f;
            primary.beginSkillCooldownOnSkillEnd = false;
            primary.canceledFromSprinting = false;
            primary.fullRestockOnAssign = true;
            primary.interruptPriority = InterruptPriority.Any;
            primary.isCombatSkill = true;
            primary.mustKeyPress = false;
            primary.cancelSprintingOnActivation = true;
            primary.rechargeStock = 1;
            primary.requiredStock = 1;
            primary.stockToConsume = 1;
            // The icon is taken from the default skill of the first GenericSkill on the stock
            // Bandit2 prefab, so it depends on the order of that prefab's components.
            primary.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            primary.skillDescriptionToken = "no more needed to say";
            primary.skillName = "Thompsonn submachine";
            primary.skillNameToken = "Thompson submachine";

            LoadoutAPI.AddSkillDef(primary);

            SkillLocator.primary = HybridBody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            // The array is created with one empty entry; that entry is filled only after the
            // family has been bound to the slot, further down.
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);


            // Binds the family to the slot by setting its private field by name. The string has to
            // match that field's name exactly.
            Reflection.SetFieldValue<SkillFamily>(SkillLocator.primary, "_skillFamily", newFamily);
            // Reading the family back through the property gives the same newFamily object, so the
            // variant written next ends up in the registered family.
            SkillFamily primaryFamily = SkillLocator.primary.skillFamily;
            // The viewable node is named after the skill name token, with false and null as its
            // other two arguments.
            primaryFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = primary,
                viewableNode = new ViewablesCatalog.Node(primary.skillNameToken, false, null)
            };
        }
        /// <summary>
        /// Follows the same pattern as PrimarySetup, using the BigIron state. Because
        /// beginSkillCooldownOnSkillEnd is true, the 1.5 s cooldown only starts once the state
        /// ends. mustKeyPress requires a new press for each use, and PrioritySkill lets it
        /// interrupt states whose minimum interrupt priority is at or below that level.
        /// </summary>
        internal static void SecondarySetup()
        {
            SkillLocator SkillLocator = HybridBody.GetComponent<SkillLocator>();

            SkillDef secondary = ScriptableObject.CreateInstance<SkillDef>();

            secondary.activationState = new SerializableEntityStateType(typeof(HybridPower.BigIron));
            secondary.activationStateMachineName = "Weapon";
            secondary.baseMaxStock = 1;
            secondary.baseRechargeInterval = 1.5f;
            secondary.beginSkillCooldownOnSkillEnd = true;
            secondary.canceledFromSprinting = false;
            secondary.fullRestockOnAssign = true;
            secondary.interruptPriority = InterruptPriority.PrioritySkill;
            secondary.isCombatSkill = true;
            secondary.mustKeyPress = true;
            secondary.cancelSprintingOnActivation = false;
            secondary.rechargeStock = 1;
            secondary.requiredStock = 1;
            secondary.stockToConsume = 1;
            // The icon comes from the third GenericSkill (index 2) on the stock TreebotBody
            // prefab.
            secondary.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/TreebotBody").GetComponents<GenericSkill>()[2].skillFamily.defaultSkillDef.icon;
            secondary.skillDescriptionToken = "Hybrid uses his body power to unleash a magnetic force that launch enemys away from him";
            secondary.skillName = "Force of Nature";
            secondary.skillNameToken = "Force of Nature";

            LoadoutAPI.AddSkillDef(secondary);

            SkillLocator.secondary = HybridBody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);


            Reflection.SetFieldValue<SkillFamily>(SkillLocator.secondary, "_skillFamily", newFamily);
            SkillLocator.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondary,
                viewableNode = new ViewablesCatalog.Node(secondary.skillNameToken, false, null)
            };
        }
        /// <summary>
        /// Follows the same pattern, putting the Huntress blink state on this body's "Weapon"
        /// machine, the same machine the other three skills use. isCombatSkill is false, so this
        /// skill is not flagged as combat. The 0.5 s cooldown starts when the blink ends.
        /// </summary>
        internal static void UtilitySetup()
        {
            SkillLocator SkillLocator = HybridBody.GetComponent<SkillLocator>();

            SkillDef utility = ScriptableObject.CreateInstance<SkillDef>();

            utility.activationState = new SerializableEntityStateType(typeof(EntityStates.Huntress.BlinkState));
            utility.activationStateMachineName = "Weapon";
            utility.baseMaxStock = 1;
            utility.baseRechargeInterval = 0.5f;
            utility.beginSkillCooldownOnSkillEnd = true;
            utility.canceledFromSprinting = false;
            utility.fullRestockOnAssign = true;
            utility.interruptPriority = InterruptPriority.PrioritySkill;
            utility.isCombatSkill = false;
            utility.mustKeyPress = true;
            utility.cancelSprintingOnActivation = true;
            utility.rechargeStock = 1;
            utility.requiredStock = 1;
            utility.stockToConsume = 1;
            // The icon comes from the second GenericSkill (index 1) on the stock CommandoBody
            // prefab.
            utility.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponents<GenericSkill>()[1].skillFamily.defaultSkillDef.icon;
            utility.skillDescriptionToken = "Hybrid uses his phase shift drive to teleport in the direction you desire";
            utility.skillName = "Phase Shift";
            utility.skillNameToken = "Phase Shift";

            LoadoutAPI.AddSkillDef(utility);

            SkillLocator.utility = HybridBody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);


            Reflection.SetFieldValue<SkillFamily>(SkillLocator.utility, "_skillFamily", newFamily);
            SkillLocator.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = utility,
                viewableNode = new ViewablesCatalog.Node(utility.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Follows the same pattern, binding the Past state below. The 3 s cooldown counts from the
        /// end of the state, fullRestockOnAssign is false so the stock is not refilled when the
        /// skill is assigned, and mustKeyPress false lets holding the button trigger it again.
        /// </summary>
        internal static void SpecialSetup()
        {
            SkillLocator SkillLocator = HybridBody.GetComponent<SkillLocator>();

            SkillDef special = ScriptableObject.CreateInstance<SkillDef>();

            special.activationState = new SerializableEntityStateType(typeof(Past));
            special.activationStateMachineName = "Weapon";
            special.baseMaxStock = 1;
            special.baseRechargeInterval = 3f;
            special.beginSkillCooldownOnSkillEnd = true;
            special.canceledFromSprinting = false;
            special.fullRestockOnAssign = false;
            special.interruptPriority = InterruptPriority.PrioritySkill;
            special.isCombatSkill = true;
            special.mustKeyPress = false;
            special.cancelSprintingOnActivation = false;
            special.rechargeStock = 1;
            special.requiredStock = 1;
            special.stockToConsume = 1;
            // The icon comes from the second GenericSkill (index 1) on the stock MercBody prefab.
            special.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponents<GenericSkill>()[1].skillFamily.defaultSkillDef.icon;
            special.skillDescriptionToken = "Hybrid OVERLOAD his cooler core to blast icecicles causing overheat";
            special.skillName = "BlastFromThePast";
            special.skillNameToken = "BlastFromThePast";

            LoadoutAPI.AddSkillDef(special);

            SkillLocator.special = HybridBody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);


            Reflection.SetFieldValue<SkillFamily>(SkillLocator.special, "_skillFamily", newFamily);
            SkillLocator.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = special,
                viewableNode = new ViewablesCatalog.Node(special.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Clones the ClayBruiser master and points its bodyPrefab at HybridBody, so this master
        /// spawns the Hybrid body with ClayBruiser's master setup. The true argument registers the
        /// clone as a network prefab. HybridBody must already be set at this point, otherwise
        /// bodyPrefab would be null.
        /// </summary>
        internal static void CreateMaster()
        {
            HybridGanger = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/charactermasters/ClayBruiserMaster"), "HybridMonsterMaster", true);
            HybridGanger.GetComponent<CharacterMaster>().bodyPrefab = HybridBody;
            PackLoader.masterPrefabs.Add(HybridGanger);
        }

        /// <summary>
        /// When the body starts, this component attaches two instances taken from the model's own
        /// display rules for the AffixRed equipment.
        /// </summary>
        public class ApplyHorns : MonoBehaviour
        {
            private CharacterModel model;
            private ChildLocator childLocator;

            public void Start()
            {
                this.model = base.GetComponentInChildren<CharacterModel>();
                this.childLocator = base.GetComponentInChildren<ChildLocator>();
                AddHorns1();

            }
            /// <summary>
            /// Looks up the AffixRed rule group in the model's item display rule set. Only when it
            /// holds at least two rules are rules 0 and 1 each attached to the child they name; any
            /// rules beyond the second are ignored. A child name the ChildLocator cannot resolve is
            /// skipped, so a missing bone drops that one attachment and does not fail.
            /// </summary>
            public void AddHorns1()
            {
                if (model)
                {
                    DisplayRuleGroup rules = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed);
                    if (rules.rules.Length > 1)
                    {
                        Transform modelTransform = childLocator.FindChild(rules.rules[0].childName);
                        if (modelTransform)
                        {
                            Apply(model, rules.rules[0].followerPrefab, modelTransform, rules.rules[0].localPos, Quaternion.Euler(rules.rules[0].localAngles), rules.rules[0].localScale);
                        }
                        if (childLocator.FindChild(rules.rules[1].childName))
                        {
                            Apply(model, rules.rules[1].followerPrefab, childLocator.FindChild(rules.rules[1].childName), rules.rules[1].localPos, Quaternion.Euler(rules.rules[1].localAngles), rules.rules[1].localScale);
                        }
                    }
                }
            }

            /// <summary>
            /// Instantiates the prefab as a child of parent, then sets the local position, rotation
            /// and scale so the attachment sits where the rule describes relative to that bone. If
            /// the instance has a LimbMatcher, it is given the body's ChildLocator so it can track
            /// limbs on this model.
            /// </summary>
            public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(prefab.gameObject, parent);
                gameObject.transform.localPosition = localPosition;
                gameObject.transform.localRotation = localRotation;
                gameObject.transform.localScale = localScale;
                LimbMatcher component = gameObject.GetComponent<LimbMatcher>();
                if (component && childLocator)
                {
                    component.SetChildLocator(childLocator);
                }
            }
        }


    }


    /// <summary>
    /// Entity state for the special skill. On entry it plays a throw gesture, and on the authority
    /// side it fires one ice-ring bullet that ignites what it hits. Once its attack-speed-scaled
    /// duration has passed, it returns the state machine to the main state.
    /// </summary>
    public class Past : BaseState
    {
        /// <summary>
        /// Divided by attack speed when the state is entered. For example, the body's base attack
        /// speed of 0.5 with no bonuses gives 0.5 / 0.5 = 1 s.
        /// </summary>
        public float baseDuration = 0.5f;
        private float duration;

        private float animationDur = 0.2f;

        /// <summary>
        /// Set by a field initializer, so this load runs each time a Past state object is
        /// constructed.
        /// </summary>
        public GameObject hitEffectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/iceringexplosion");


        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            Ray aimRay = GetAimRay();
            // Keeps the character facing the aim direction for 2 s, which is longer than the state
            // itself at normal attack speed.
            StartAimMode(2f, false);
            // The playback rate parameter stretches the gesture over the computed duration, so
            // faster attack speed plays it faster.
            PlayAnimation("Gesture, Additive", "ThrowSmokebomb", "ThrowSmokebomb.playbackRate", duration);
            // Only the instance with authority fires the bullet; the gesture above plays on every
            // instance. Damage is 6 times the body's damage stat, so with the base damage of 7
            // that is 42 before crits. The 50-unit radius and 50-unit max distance make a wide,
            // short shot, and the world layer mask stops it at terrain.
            if (isAuthority)
            {
                new BulletAttack
                {
                    owner = gameObject,
                    weapon = gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    minSpread = 0f,
                    maxSpread = 0f,
                    bulletCount = 1U,
                    procCoefficient = 1f,
                    damage = 6f * damageStat,
                    radius = 50,
                    damageType = DamageType.IgniteOnHit,
                    force = 2f,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    hitEffectPrefab = hitEffectPrefab,
                    isCrit = RollCrit(),
                    stopperMask = LayerIndex.world.mask,
                    smartCollision = true,
                    HitEffectNormal = false,
                    maxDistance = 50
                }.Fire();
            }
        }
        public override void OnExit()
        {
            base.OnExit();
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority switches back to the main state after duration has elapsed.
            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
        /// <summary>
        /// A new state may interrupt this one only if its interrupt priority is at least Skill. The
        /// primary's Any is lower, so it cannot cut this short, while the secondary and utility, at
        /// PrioritySkill, can.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
