/*
 * Builds a playable character and a matching AI master during setup by cloning the game's existing
 * prefabs, overriding their stats, replacing every skill, and queuing the results on PackLoader's
 * shared lists. ThunderSetup fixes the order: TheSurvivor must run first, because SkillSetup and
 * CreateMaster both dereference the static ThunderBody that it assigns. SkillSetup strips the
 * inherited GenericSkill components. Four setup methods then each build one SkillDef and a
 * one-variant SkillFamily and attach them to a new GenericSkill in one SkillLocator slot. Clap2,
 * Primary2 and Primary3 are the entity states those SkillDefs activate. ApplyDef runs on each
 * spawned body to attach item display models.
 */
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using RoR2;
using EntityStates;
using R2API;
using R2API.Utils;
using System;
using EntityStates.Huntress;
using RoR2.Skills;

namespace ThePack
{
    /// <summary>
    /// The static fields here are shared by every setup method and stay null until the method that
    /// fills them has run.
    /// </summary>
    public static class PackThunder
    {
        /// <summary>
        /// Clone of LoaderBody created in TheSurvivor, then read by SkillSetup, each skill setup
        /// method and CreateMaster.
        /// </summary>
        public static GameObject ThunderBody;
        /// <summary>
        /// Loaded directly rather than cloned, so this reference points at the original
        /// LoaderDisplay prefab itself.
        /// </summary>
        public static GameObject ThunderDisplay;
        /// <summary>
        /// AI master clone from CreateMaster whose bodyPrefab points at ThunderBody.
        /// </summary>
        public static GameObject Thunderganger;


		//This is where you set up the stats for your survivor, setup skills and so forth in their respective functions
		internal static void ThunderSetup()
        {
			TheSurvivor();
            SkillSetup();

            //For non survivors
            CreateMaster();
        }

        //The main part of your survivor. Stats for health, damage, and so forth, as well as creating the prefab and so forth
        internal static void TheSurvivor()
        {
			//Loading the bodyprefab
			ThunderBody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody"), "Thunder_survivor");

            // Registers the clone with R2API's prefab registry so it can be spawned over the
            // network like the built-in bodies.
            PrefabAPI.RegisterNetworkPrefab(ThunderBody);

            // With both flags off, the body's SetStateOnHurt will not push it into the hit-stun or
            // frozen states when it is damaged.
            ThunderBody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            ThunderBody.GetComponent<SetStateOnHurt>().canBeFrozen = false;

            ThunderBody.tag = "Player";

            // Replaces the clone's skin list with a single entry: the skin at index 1 of the
            // original LoaderBody model. The clone therefore has one selectable skin, and the
            // original must have at least two skins or the indexer throws during setup.
            ThunderBody.GetComponentInChildren<ModelSkinController>().skins = new SkinDef[]
            {
                Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().GetComponent<ModelSkinController>().skins[1]
            };


            ThunderDisplay = Resources.Load<GameObject>("Prefabs/Characterdisplays/LoaderDisplay");

            // All stat fields below are written onto the clone's CharacterBody, and the original
            // LoaderBody prefab is left as loaded.
            CharacterBody charBody = ThunderBody.GetComponent<CharacterBody>();

            // Setting a component's name renames its GameObject, so the clone is renamed from
            // "Thunder_survivor" to "The Thunder" here. The name token is a literal display string
            // rather than a language key.
            charBody.name = "The Thunder";
            charBody.baseNameToken = "The Thunder";
            // Plain assignment replaces any flags the cloned LoaderBody carried, so
            // ImmuneToExecutes is the only flag left set.
            charBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            charBody.baseMaxHealth = 400f;
            charBody.levelMaxHealth = 20f;
            charBody.baseRegen = 5f;
            charBody.levelRegen = 0.4f;
            charBody.baseDamage = 6f;
            charBody.levelDamage = 1f;
            charBody.baseArmor = 70f;
            charBody.baseJumpPower = 15f;
            charBody.baseCrit = 5f;
            charBody.levelCrit = 0.75f;
            charBody.baseMoveSpeed = 10f;
            // The attack speed is set to five; Primary3 divides its duration by the attack speed
            // stat, so this value shortens that state directly.
            charBody.baseAttackSpeed = 5f;
            charBody.autoCalculateLevelStats = true;
			// The crosshair and per-level move speed come from the original LoaderBody, and the
			// drop pod comes from CrocoBody. Each line loads the prefab again through
			// Resources.Load.
			charBody.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().crosshairPrefab;
			charBody.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
            charBody.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;
            // Adding ApplyDef to the prefab means every body instance spawned from it runs
            // ApplyDef.Start once.
            ThunderBody.AddComponent<ApplyDef>();

            // Both text tokens are just two line breaks, so the survivor shows no description or
            // outro text. desiredSortPosition only orders this entry against the sort values of
            // the other survivors.
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = "The_Thunder";
            survivorDef.descriptionToken = Environment.NewLine + Environment.NewLine;
            survivorDef.bodyPrefab = ThunderBody;
            survivorDef.displayPrefab = ThunderDisplay;
            survivorDef.outroFlavorToken = Environment.NewLine + Environment.NewLine;
            survivorDef.desiredSortPosition = 119f;

            // Nothing here registers the def or the body with the game directly; they are only
            // appended to PackLoader's lists, which PackLoader must consume after this runs.
            PackLoader.survivorDefs.Add(survivorDef);
            PackLoader.bodyPrefabs.Add(ThunderBody);
        }

        //Attaches item display models to the body's character model
        public class ApplyDef : MonoBehaviour
        {
            /// <summary>
            /// The first CharacterModel found under the body, found in Start. It may be null, and
            /// each AddDef method checks it before reading the model's item display rule set.
            /// </summary>
            private CharacterModel model;

            /// <summary>
            /// Resolves the bone names in display rules to Transforms; it is also handed to any
            /// LimbMatcher on an attached display.
            /// </summary>
            private ChildLocator childLocator;

            /// <summary>
            /// Runs once after the body spawns. The four AddDef calls are independent, and their
            /// order only affects the order in which the display objects are created.
            /// </summary>
            public void Start()
            {
                this.model = base.GetComponentInChildren<CharacterModel>();
                this.childLocator = base.GetComponentInChildren<ChildLocator>();

                this.AddDef();
                this.AddDef2();
                this.AddDef3();
                this.AddDef4();
            }

            /// <summary>
            /// Looks up the CritGlasses rule group in the model's own display rule set and attaches
            /// only the first rule's prefab at the bone it names. An empty group attaches nothing.
            /// </summary>
            public void AddDef()
            {
                if ((UnityEngine.Object)this.model)
                {
                    DisplayRuleGroup dr1 = this.model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.CritGlasses);
                    if (dr1.rules.Length != 0)
                    {
                        Transform transform = this.childLocator.FindChild(dr1.rules[0].childName);
                        this.Apply(this.model, dr1.rules[0].followerPrefab, transform, dr1.rules[0].localPos, Quaternion.Euler(dr1.rules[0].localAngles), dr1.rules[0].localScale);
                    }
                }
            }

            /// <summary>
            /// The AffixRed group is used only when it has at least two rules. Rules 0 and 1 are
            /// attached separately, each only if its bone name resolves, so a group with one rule
            /// attaches nothing.
            /// </summary>
            public void AddDef2()
            {
                if ((UnityEngine.Object)this.model)
                {
                    DisplayRuleGroup drg = this.model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed);

                    if (drg.rules.Length > 1)
                    {
                        // head
                        Transform transform = this.childLocator.FindChild(drg.rules[0].childName);
                        if ((UnityEngine.Object)transform)
                        {
                            this.Apply(this.model, drg.rules[0].followerPrefab, transform, drg.rules[0].localPos, Quaternion.Euler(drg.rules[0].localAngles), drg.rules[0].localScale);
                        }

                        // tail
                        Transform tailTransform = this.childLocator.FindChild(drg.rules[1].childName);
                        if ((UnityEngine.Object)tailTransform)
                        {
                            this.Apply(this.model, drg.rules[1].followerPrefab, tailTransform, drg.rules[1].localPos, Quaternion.Euler(drg.rules[1].localAngles), drg.rules[1].localScale);
                        }
                    }
                }
            }
            /// <summary>
            /// Same first-rule pattern as AddDef, for GhostOnKill.
            /// </summary>
            public void AddDef3()
            {
                if ((UnityEngine.Object)this.model)
                {
                    DisplayRuleGroup dr1 = this.model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.GhostOnKill);
                    if (dr1.rules.Length != 0)
                    {
                        Transform transform = this.childLocator.FindChild(dr1.rules[0].childName);
                        this.Apply(this.model, dr1.rules[0].followerPrefab, transform, dr1.rules[0].localPos, Quaternion.Euler(dr1.rules[0].localAngles), dr1.rules[0].localScale);
                    }
                }
            }
            /// <summary>
            /// Same first-rule pattern as AddDef, for Dagger.
            /// </summary>
            public void AddDef4()
            {
                if ((UnityEngine.Object)this.model)
                {
                    DisplayRuleGroup dr1 = this.model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.Dagger);
                    if (dr1.rules.Length != 0)
                    {
                        Transform transform = this.childLocator.FindChild(dr1.rules[0].childName);
                        this.Apply(this.model, dr1.rules[0].followerPrefab, transform, dr1.rules[0].localPos, Quaternion.Euler(dr1.rules[0].localAngles), dr1.rules[0].localScale);
                    }
                }
            }

            /// <summary>
            /// Instantiates the prefab as a child of the bone, so the position, rotation and scale
            /// are applied in that bone's local space. The new object then follows the bone as it
            /// animates.
            /// </summary>
            public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {
                GameObject instance = UnityEngine.Object.Instantiate<GameObject>(prefab.gameObject, parent);
                instance.transform.localPosition = localPosition;
                instance.transform.localRotation = localRotation;
                instance.transform.localScale = localScale;

                // A display that carries a LimbMatcher is given the body's ChildLocator so it can
                // find the limbs it matches. A display without one, or a body without a locator,
                // skips this step.
                LimbMatcher limbMatcher = instance.GetComponent<LimbMatcher>();
                if ((bool)limbMatcher && (bool)this.childLocator)
                {
                    limbMatcher.SetChildLocator(this.childLocator);
                }
            }
        }

        //Your basic, primary, secondary, utility, and special skills
        //  Create all the skills first
        //		Then create skill families for them, and add them as variants
        internal static void SkillSetup()
        {
            // Every GenericSkill the clone inherited from LoaderBody that GetComponentsInChildren
            // returns is destroyed immediately, not at frame end. This leaves only the four
            // components added by the setup methods below.
            GenericSkill[] sks = ThunderBody.GetComponentsInChildren<GenericSkill>();

            for(int i = 0; i < sks.Length; i++)
            {
                UnityEngine.Object.DestroyImmediate(sks[i]);
            }

            SkillLocator skillLocator = ThunderBody.GetComponent<SkillLocator>();

            // Each call adds one GenericSkill to the root and assigns one SkillLocator slot:
            // primary, secondary, utility, then special.
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }

        /// <summary>
        /// Primary uses Primary3 on the "Weapon" state machine. One stock with a zero recharge
        /// interval and mustKeyPress false let the skill fire again as soon as its state ends while
        /// the button is held.
        /// </summary>
        internal static void PrimarySetup()
        {
            SkillLocator skillLocator = ThunderBody.GetComponent<SkillLocator>();

            SkillDef primarySkillDef = ScriptableObject.CreateInstance<SkillDef>();
            primarySkillDef.activationState = new SerializableEntityStateType(typeof(Primary3));
            primarySkillDef.activationStateMachineName = "Weapon";
            primarySkillDef.baseMaxStock = 1;
            primarySkillDef.baseRechargeInterval = 0f;
            primarySkillDef.beginSkillCooldownOnSkillEnd = false;
            primarySkillDef.canceledFromSprinting = false;
            primarySkillDef.fullRestockOnAssign = true;
            primarySkillDef.interruptPriority = InterruptPriority.Any;
            primarySkillDef.isCombatSkill = true;
            primarySkillDef.mustKeyPress = false;
            primarySkillDef.cancelSprintingOnActivation = true;
            primarySkillDef.rechargeStock = 1;
            primarySkillDef.requiredStock = 1;
            primarySkillDef.stockToConsume = 1;
            // The icon is borrowed from Bandit2Body's secondary family at variant index 1, so that
            // family must have at least two variants.
            primarySkillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body").GetComponentInChildren<SkillLocator>().secondary.skillFamily.variants[1].skillDef.icon;
            primarySkillDef.skillDescriptionToken = "The Thunder blow her energy cor onward";
            primarySkillDef.skillName = "Beam of energy";
            primarySkillDef.skillNameToken = "Beam of energy";
            // Registers the def through R2API so the skill catalog includes it alongside the
            // built-in skills.
            LoadoutAPI.AddSkillDef(primarySkillDef);

            skillLocator.primary = ThunderBody.AddComponent<GenericSkill>();
            SkillFamily newFam1 = ScriptableObject.CreateInstance<SkillFamily>();
            // The family starts with one empty variant slot, which is filled after the family has
            // been attached to the GenericSkill.
            newFam1.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFam1);

            // Writes the family into the GenericSkill's "_skillFamily" field by name through
            // reflection. If that field name is wrong, the error appears only at runtime.
            Reflection.SetFieldValue<SkillFamily>(skillLocator.primary, "_skillFamily", newFam1);

            // Reads the family back through the GenericSkill, which returns newFam1, so the
            // variant written below lands in the same array.
            SkillFamily primaryFamily = skillLocator.primary.skillFamily;

            // Variant 0 pairs the def with a viewable node named after its name token, and that
            // node is not hidden.
            primaryFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = primarySkillDef,
                viewableNode = new ViewablesCatalog.Node(primarySkillDef.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// The local is named primarySkillDef here as in every setup method, but it holds the
        /// secondary def, which activates Primary2. The one-second cooldown starts when the state
        /// ends, and each use needs a fresh key press.
        /// </summary>
        internal static void SecondarySetup()
        {
            SkillLocator skillLocator = ThunderBody.GetComponent<SkillLocator>();

            SkillDef primarySkillDef = ScriptableObject.CreateInstance<SkillDef>();
            primarySkillDef.activationState = new SerializableEntityStateType(typeof(Primary2));
            primarySkillDef.activationStateMachineName = "Weapon";
            primarySkillDef.baseMaxStock = 1;
            primarySkillDef.baseRechargeInterval = 1f;
            primarySkillDef.beginSkillCooldownOnSkillEnd = true;
            primarySkillDef.canceledFromSprinting = false;
            primarySkillDef.fullRestockOnAssign = true;
            primarySkillDef.interruptPriority = InterruptPriority.PrioritySkill;
            primarySkillDef.isCombatSkill = true;
            primarySkillDef.mustKeyPress = true;
            primarySkillDef.cancelSprintingOnActivation = false;
            primarySkillDef.rechargeStock = 1;
            primarySkillDef.requiredStock = 1;
            primarySkillDef.stockToConsume = 1;
            // The icon is taken from Bandit2Body's utility family at variant index 0.
            primarySkillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body").GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[0].skillDef.icon;
            primarySkillDef.skillDescriptionToken = "The Thunder emits an intese lightning strike";
            primarySkillDef.skillName = "ThunderClap";
            primarySkillDef.skillNameToken = "ThunderClap";
            LoadoutAPI.AddSkillDef(primarySkillDef);

            skillLocator.secondary = ThunderBody.AddComponent<GenericSkill>();
            SkillFamily newFam1 = ScriptableObject.CreateInstance<SkillFamily>();
            newFam1.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFam1);

            Reflection.SetFieldValue<SkillFamily>(skillLocator.secondary, "_skillFamily", newFam1);

            skillLocator.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = primarySkillDef,
                viewableNode = new ViewablesCatalog.Node(primarySkillDef.skillNameToken, false, null)
            };
        }
        /// <summary>
        /// Same structure as SecondarySetup, but isCombatSkill is false and activation cancels
        /// sprinting. The state runs on the same "Weapon" machine as the attacks.
        /// </summary>
        internal static void UtilitySetup()
        {
            //Utility. A blink that reuses the Huntress blink entity state
            SkillLocator skillLocator = ThunderBody.GetComponent<SkillLocator>();

            SkillDef primarySkillDef = ScriptableObject.CreateInstance<SkillDef>();
            primarySkillDef.activationState = new SerializableEntityStateType(typeof(BlinkState));
            primarySkillDef.activationStateMachineName = "Weapon";
            primarySkillDef.baseMaxStock = 1;
            primarySkillDef.baseRechargeInterval = 1f;
            primarySkillDef.beginSkillCooldownOnSkillEnd = true;
            primarySkillDef.canceledFromSprinting = false;
            primarySkillDef.fullRestockOnAssign = true;
            primarySkillDef.interruptPriority = InterruptPriority.PrioritySkill;
            primarySkillDef.isCombatSkill = false;
            primarySkillDef.mustKeyPress = true;
            primarySkillDef.cancelSprintingOnActivation = true;
            primarySkillDef.rechargeStock = 1;
            primarySkillDef.requiredStock = 1;
            primarySkillDef.stockToConsume = 1;
            // Relies on component order: the third GenericSkill on the HuntressBody root supplies
            // the icon of its default skill.
            primarySkillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/HuntressBody").GetComponents<GenericSkill>()[2].skillFamily.defaultSkillDef.icon;
            primarySkillDef.skillDescriptionToken = "The Thunder shifts onward";
            primarySkillDef.skillName = "EnergyCurrent";
            primarySkillDef.skillNameToken = "Energy Corrent";
            LoadoutAPI.AddSkillDef(primarySkillDef);

            skillLocator.utility = ThunderBody.AddComponent<GenericSkill>();
            SkillFamily newFam1 = ScriptableObject.CreateInstance<SkillFamily>();
            newFam1.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFam1);

            Reflection.SetFieldValue<SkillFamily>(skillLocator.utility, "_skillFamily", newFam1);

            skillLocator.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = primarySkillDef,
                viewableNode = new ViewablesCatalog.Node(primarySkillDef.skillNameToken, false, null)
            };
        }
        /// <summary>
        /// The special activates Clap2 with a 15-second cooldown that starts when the state ends.
        /// Because fullRestockOnAssign is false, assigning the skill does not refill its stock.
        /// </summary>
        internal static void SpecialSetup()
        {
            SkillLocator skillLocator = ThunderBody.GetComponent<SkillLocator>();

            SkillDef primarySkillDef = ScriptableObject.CreateInstance<SkillDef>();
            primarySkillDef.activationState = new SerializableEntityStateType(typeof(Clap2));
            primarySkillDef.activationStateMachineName = "Weapon";
            primarySkillDef.baseMaxStock = 1;
            primarySkillDef.baseRechargeInterval = 15f;
            primarySkillDef.beginSkillCooldownOnSkillEnd = true;
            primarySkillDef.canceledFromSprinting = false;
            primarySkillDef.fullRestockOnAssign = false;
            primarySkillDef.interruptPriority = InterruptPriority.PrioritySkill;
            primarySkillDef.isCombatSkill = true;
            primarySkillDef.mustKeyPress = false;
            primarySkillDef.cancelSprintingOnActivation = false;
            primarySkillDef.rechargeStock = 1;
            primarySkillDef.requiredStock = 1;
            primarySkillDef.stockToConsume = 1;
            // Relies on component order: the fifth GenericSkill on the CrocoBody root supplies the
            // icon of its default skill.
            primarySkillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponents<GenericSkill>()[4].skillFamily.defaultSkillDef.icon;
            primarySkillDef.skillDescriptionToken = "The Thunder infuse herself with electrigty to gain more power";
            primarySkillDef.skillName = "Electric Infusion";
            primarySkillDef.skillNameToken = "Electric Infusion";
            LoadoutAPI.AddSkillDef(primarySkillDef);

            skillLocator.special = ThunderBody.AddComponent<GenericSkill>();
            SkillFamily newFam1 = ScriptableObject.CreateInstance<SkillFamily>();
            newFam1.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFam1);

            Reflection.SetFieldValue<SkillFamily>(skillLocator.special, "_skillFamily", newFam1);

            skillLocator.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = primarySkillDef,
                viewableNode = new ViewablesCatalog.Node(primarySkillDef.skillNameToken, false, null)
            };
        }

        internal static void CreateMaster()
        {
            // The third argument registers the clone for networking. The clone keeps whatever AI
            // components the ClayBruiserMaster prefab carries, and those now drive ThunderBody.
            Thunderganger = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/charactermasters/ClayBruiserMaster"), "ThunderMonsterMaster", true);
            Thunderganger.GetComponent<CharacterMaster>().bodyPrefab = ThunderBody;
            PackLoader.masterPrefabs.Add(Thunderganger);

        }
    }

    //This is the code for your skills as they're made.
    public class Clap2 : BaseState
    {
        /// <summary>
        /// A fixed one second. Unlike Primary3, this duration is not divided by attack speed.
        /// </summary>
        public float baseDuration = 1f;
        public GameObject effectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/Hitspark");
        /// <summary>
        /// Spawned where the exit bullet hits.
        /// </summary>
        public GameObject hitEffectPrefab = Resources.Load<GameObject>("Prefabs/Effects/ImpactEffects/LightningStrikeImpact");
        private float duration;

        /// <summary>
        /// Plays the gesture for the state's full duration. On the authority, it spawns a nova
        /// effect (networked, scale 100) at the body's core and fires a blast with zero base damage
        /// there. The damaging hit comes later, in OnExit.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = this.baseDuration;
            Ray aimRay = base.GetAimRay();
            bool authority = base.isAuthority;
            base.PlayAnimation("Gesture, Additive", "FireSideWeapon", "FireSideWeapon.playbackRate", duration);
            if (authority)
            {
                BlastAttack blastAttack = new BlastAttack();
                blastAttack.position = base.characterBody.corePosition;
                blastAttack.baseDamage = 0f;
                blastAttack.damageType = DamageType.Generic;
                blastAttack.attacker = base.gameObject;
                blastAttack.procCoefficient = 1f;
                blastAttack.teamIndex = TeamIndex.Player;
              
                // The final true transmits the effect, so other players see it even though only
                // the authority runs this block.
                EffectManager.SpawnEffect(Resources.Load<GameObject>("prefabs/effects/vagrantnovaexplosion"), new EffectData
                {
                    origin = base.characterBody.corePosition,

                    rotation = Quaternion.LookRotation(base.characterBody.transform.right, Vector3.down),
                    scale = 100
                }, true);
                blastAttack.Fire();

            }
        }

        /// <summary>
        /// The damaging hit is placed in OnExit, which runs on any state change, so it fires
        /// whether the state times out or is interrupted. For example, a damage stat of 6 makes the
        /// bullet deal 15 × 6 = 90 before a crit.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            this.duration = this.baseDuration;
            Ray aimRay = base.GetAimRay();
               
            if (base.isAuthority)
            {
                // A single bullet along the aim ray with a radius of 50 and no spread. It is
                // stopped by world geometry and travels at most 20 units, as set below.
                BulletAttack bulletAttack = new BulletAttack
                {
                    owner = base.gameObject,

                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    minSpread = 0f,
                    maxSpread = 0f,
                    bulletCount = 1U,
                    procCoefficient = 1f,
                    damage = 15f * this.damageStat,
                    radius = 50f,
                    hitEffectPrefab = this.hitEffectPrefab,
                    force = 2f,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    isCrit = base.RollCrit(),
                    HitEffectNormal = false
                };
                bulletAttack.stopperMask = LayerIndex.world.mask;
                bulletAttack.damageType = (DamageType)16777216;
                bulletAttack.smartCollision = true;
                bulletAttack.maxDistance = 20f;
                bulletAttack.Fire();
            }
        }
        /// <summary>
        /// Only the authority ends the state, after the fixed age reaches the duration. Other
        /// instances leave it when the network state changes.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.fixedAge >= duration && base.isAuthority)
            {
                // Copies duration back into baseDuration; both already hold the same value because
                // OnEnter copied it.
                this.baseDuration = duration;
                this.outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// A new skill on this machine can cut the state short only if its SkillDef priority is at
        /// least Skill. The primary's Any cannot, but PrioritySkill can.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
    public class Primary2 : BaseState
    {
        /// <summary>
        /// A fixed 0.8 seconds that is not scaled by attack speed.
        /// </summary>
        public float baseDuration = 0.8f;
        public float chain1 = 0.2f;
        public float chain2 = 0.2f;
        public GameObject hitEffectPrefab = Resources.Load<GameObject>("Prefabs/Effects/ImpactEffects/LightningStrikeImpact");
        private float duration;

        /// <summary>
        /// The first of two identical bullets: one here and one in OnExit. Each deals 4 ×
        /// damageStat, within a radius of 10 out to 20 units, and rolls its own crit. A damage stat
        /// of 6 gives 24 per bullet, so 48 in total before crits.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration;
            Ray aimRay = GetAimRay();

            if (base.isAuthority)
            {
                BulletAttack bulletAttack = new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    minSpread = 0f,
                    maxSpread = 0f,
                    bulletCount = 1U,
                    procCoefficient = 1f,
                    damage = 4f * this.damageStat,
                    damageType = (DamageType)128,
                    damageColorIndex = (DamageColorIndex)7,
                    radius = 10f,
                    hitEffectPrefab = this.hitEffectPrefab,
                    force = 2f,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    isCrit = base.RollCrit(),
                    HitEffectNormal = false
                };
                bulletAttack.stopperMask = LayerIndex.world.mask;
                bulletAttack.smartCollision = true;
                bulletAttack.maxDistance = 20f;
                bulletAttack.Fire();
            }
        }

        /// <summary>
        /// OnExit runs on timeout or on interruption, so one activation always fires its second
        /// bullet.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            duration = baseDuration;
            Ray aimRay = GetAimRay();
            if (base.isAuthority)
            {
                BulletAttack bulletAttack = new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    damageType = (DamageType)128,
                    minSpread = 0f,
                    maxSpread = 0f,
                    bulletCount = 1U,
                    procCoefficient = 1f,
                    damage = 4f * this.damageStat,
                    radius = 10f,
                    hitEffectPrefab = this.hitEffectPrefab,
                    force = 2f,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    isCrit = base.RollCrit(),
                    HitEffectNormal = false
                };
                bulletAttack.stopperMask = LayerIndex.world.mask;
                bulletAttack.smartCollision = true;
                bulletAttack.maxDistance = 20f;
                bulletAttack.Fire();
            }
        }

        /// <summary>
        /// After 0.8 seconds of fixed age, the authority returns the machine to its main state,
        /// which triggers the second bullet in OnExit.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.fixedAge >= duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
    public class Primary3 : BaseState
    {
        /// <summary>
        /// This base duration is divided by attack speed. With the body's base attack speed of 5
        /// and no items, the state lasts 0.3 / 5 = 0.06 seconds.
        /// </summary>
        public float baseDuration = 0.3f;
        private float duration;
        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = this.baseDuration / this.attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            // Keeps the body turned toward the aim direction for 2 seconds after each swing.
            base.StartAimMode(aimRay, 2f, false);
            bool authority = base.isAuthority;
            
            if (authority)
            {
                // A 12-unit sphere around the body's core; multiplying the aim direction by 0
                // leaves the position at the core. There is no falloff, so every target in range
                // takes the full damage stat, and the crit is rolled from critStat.
                BlastAttack blastAttack = new BlastAttack
                {
                    attacker = base.gameObject,
                    baseDamage = this.damageStat * 1f,
                    baseForce = 0f,
                    crit = Util.CheckRoll(this.critStat, 0f, null),
                    damageType = DamageType.SlowOnHit,
                    falloffModel = BlastAttack.FalloffModel.None,
                    position = base.characterBody.corePosition + aimRay.direction * 0,
                    damageColorIndex = DamageColorIndex.Default,
                    procCoefficient = 1f,
                    radius = 12f,
                    teamIndex = base.GetTeam()
                };
                
                // Twelve lightning impacts are spaced one unit apart along the aim direction,
                // covering the same 12-unit reach as the blast radius. Because the last argument
                // is false they are not transmitted, and since only the authority runs this block,
                // other players do not see them.
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/ImpactLightning"), base.characterBody.corePosition + aimRay.direction * 1f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/ImpactLightning"), base.characterBody.corePosition + aimRay.direction * 2f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/ImpactLightning"), base.characterBody.corePosition + aimRay.direction * 3f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/ImpactLightning"), base.characterBody.corePosition + aimRay.direction * 4f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/ImpactLightning"), base.characterBody.corePosition + aimRay.direction * 5f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/ImpactLightning"), base.characterBody.corePosition + aimRay.direction * 6f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/ImpactLightning"), base.characterBody.corePosition + aimRay.direction * 7f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/ImpactLightning"), base.characterBody.corePosition + aimRay.direction * 8f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/ImpactLightning"), base.characterBody.corePosition + aimRay.direction * 9f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/ImpactLightning"), base.characterBody.corePosition + aimRay.direction * 10f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/ImpactLightning"), base.characterBody.corePosition + aimRay.direction * 11f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/ImpactLightning"), base.characterBody.corePosition + aimRay.direction * 12f, UnityEngine.Random.rotationUniform, false);
             
                // If the blast hits anything, vertical velocity is raised to at least 2. A body
                // falling at -8 is set to 2, while one already rising at 5 is left unchanged,
                // which gives a small lift on each hit.
                if (blastAttack.Fire().hitCount > 0)
                {
                    if(base.characterMotor.velocity.y < 2f)
                    {
                        base.characterMotor.velocity.y = 2f;
                    }

                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        /// <summary>
        /// Ends the state on the authority once the short, attack-speed-scaled duration has passed.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (base.fixedAge >= duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// The primary's own priority is Any, below Skill, so a held primary waits for this state
        /// to finish before firing again.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
