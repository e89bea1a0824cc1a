/*
 * Defines a playable character for Risk of Rain 2 by cloning the game's MageBody prefab, setting
 * its stats again, replacing its four skill slots with new single-variant skill families, and
 * adding an AI master that uses the same body. NecroSetup runs the body step first because skill
 * setup and master creation both read the NecroBody field that step fills. The survivor def, body
 * and master are added to PackLoader's lists. An ApplyDef component on the body attaches item
 * display models when each spawned body starts. NecroPrimay is the primary's entity state: it
 * fires a zero-damage hitscan on enter and again on exit, and a hit turns into a radius-15 blast.
 */
using BepInEx;
using BepInEx.Configuration;
using Path = System.IO.Path;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using System;
using UnityEngine;
using UnityEngine.Networking;
using Random = System.Random;
using EntityStates;
using EntityStates.Commando;
using EntityStates.Commando.CommandoWeapon;
using EntityStates.Captain.Weapon;
using R2API;
using NecroStuff;

namespace ThePack
{
    /// <summary>
    /// Holds the shared prefabs as static fields so the separate setup methods can reach the same
    /// objects.
    /// </summary>
    public static class PackNecro
    {
        /// <summary>
        /// Clone of MageBody. It stays null until TheSurvivor runs, and every skill setup method
        /// and CreateMaster dereference it.
        /// </summary>
        public static GameObject NecroBody;
        /// <summary>
        /// Loaded straight from Resources with no InstantiateClone call, unlike the body and
        /// master.
        /// </summary>
        public static GameObject NecroDisplay;
        /// <summary>
        /// AI master clone whose bodyPrefab is pointed at NecroBody by CreateMaster.
        /// </summary>
        public static GameObject NecroGanger;

        /// <summary>
        /// The order is required: SkillSetup and CreateMaster both use NecroBody, which TheSurvivor
        /// assigns.
        /// </summary>
        internal static void NecroSetup()
        {
            TheSurvivor();
            SkillSetup();
            CreateMaster();
        }

        internal static void TheSurvivor()
        {
            // Cloned under a new name so the game's own MageBody asset is not edited, then
            // registered as a network prefab so spawned copies can be networked.
            NecroBody = R2API.PrefabAPI.InstantiateClone((Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody")), "Necro_survivor");
            R2API.PrefabAPI.RegisterNetworkPrefab(NecroBody);

            //SetStateOnHurt
            SetStateOnHurt ssOh = NecroBody.GetComponent<SetStateOnHurt>();
            // With hit stun off, a stunning hit does not push the body into the hurt state.
            ssOh.canBeHitStunned = false;

            //Tag
            NecroBody.tag = "Player";

            //Skins
            ModelSkinController skins = NecroBody.GetComponentInChildren<ModelSkinController>();
            // The new skin list holds a single entry, taken from index 1 of Mage's skin list, so
            // Mage must have at least two skins or this throws.
            SkinDef[] newSkins = new SkinDef[]
            {
                Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().GetComponent<ModelSkinController>().skins[1]
            };
            // Replaces the whole array, so every other Mage skin becomes unavailable to this body.
            skins.skins = newSkins;

            //Sprite
            NecroDisplay = (Resources.Load<GameObject>("Prefabs/Characterdisplays/MageDisplay"));

            //CharacterBody info
            CharacterBody bodyInfo = NecroBody.GetComponent<CharacterBody>();
            // The same literal text is used for the object name and both tokens.
            bodyInfo.name = "The Necro";
            bodyInfo.baseNameToken = "The Necro";
            bodyInfo.subtitleNameToken = "The Necro";
            // Assigning the flag replaces any flags copied from Mage, leaving ImmuneToExecutes as
            // the only one.
            bodyInfo.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            bodyInfo.baseMaxHealth = 400f;
            // If the per-level values apply as set, a level 3 body would have 400 + 2 × 25 = 450
            // max health.
            bodyInfo.levelMaxHealth = 25f;
            bodyInfo.baseRegen = 0.3f;
            bodyInfo.levelRegen = 0f;
            bodyInfo.baseDamage = 7f;
            // Example: with base 7 and level 1.2, a level 5 body would deal 7 + 4 × 1.2 = 11.8
            // base damage, before the auto-calculation flag below is taken into account.
            bodyInfo.levelDamage = 1.2f;
            bodyInfo.baseArmor = 20f;
            bodyInfo.baseJumpPower = 15f;
            bodyInfo.baseCrit = 5f;
            bodyInfo.levelCrit = 0.75f;
            bodyInfo.baseMoveSpeed = 10f;
            bodyInfo.baseAttackSpeed = 1f;
            bodyInfo.autoCalculateLevelStats = true;
            // Borrows the crosshair and the spawn pod from CrocoBody, and the per-level move speed
            // from LoaderBody. Each line loads its prefab again by path.
            bodyInfo.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().crosshairPrefab;
            bodyInfo.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
            bodyInfo.levelMoveSpeed = (Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed);


            //Def
            NecroBody.AddComponent<PackNecro.ApplyDef>();

            SurvivorDef necroSurvivor = ScriptableObject.CreateInstance<SurvivorDef>();
            necroSurvivor.cachedName = "The_Necro";
            // The description is just two line breaks, so the select screen shows no description
            // text.
            necroSurvivor.descriptionToken = Environment.NewLine + Environment.NewLine;
            necroSurvivor.bodyPrefab = NecroBody;
            necroSurvivor.displayPrefab = NecroDisplay;
            necroSurvivor.outroFlavorToken = "REE";
            // Decides where this survivor sorts among the others on character select.
            necroSurvivor.desiredSortPosition = 105f;
            // Only queued in PackLoader's lists here. The code that registers them with the game
            // reads those lists.
            PackLoader.survivorDefs.Add(necroSurvivor);
            PackLoader.bodyPrefabs.Add(NecroBody);
        }

        /// <summary>
        /// Clears every GenericSkill under the body, then builds the four new slots.
        /// DestroyImmediate is used because Unity's Destroy waits until the end of the frame, which
        /// would leave the old Mage skills on the prefab next to the new ones.
        /// </summary>
        internal static void SkillSetup()
        {
            //Remove old base skills
            GenericSkill[] skills = NecroBody.GetComponentsInChildren<GenericSkill>();
            foreach (GenericSkill skill in skills)
            {
                GameObject.DestroyImmediate(skill);
            }

            SkillLocator skillLocator = NecroBody.GetComponent<SkillLocator>();
            //AddingS kills
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();

        }

        //1st skill/////////////////////////////////////////////////////////////////////////////////////////
        internal static void PrimarySetup()
        {
            SkillLocator skillLocatorComponent = NecroBody.GetComponent<SkillLocator>();
            // Every slot follows the same pattern: build a SkillDef, register it, add a
            // GenericSkill, build a one-variant SkillFamily, register it, attach it by reflection,
            // then fill variant 0.
            SkillDef necroPrimary = ScriptableObject.CreateInstance<SkillDef>();
            // Runs NecroPrimay on the body's "Weapon" state machine. The other skills below share
            // that machine, so only one of them can run at a time.
            necroPrimary.activationState = new EntityStates.SerializableEntityStateType(typeof(NecroPrimay));
            necroPrimary.activationStateMachineName = "Weapon";
            necroPrimary.baseMaxStock = 1;
            // One stock refills every second, and the cooldown starts as soon as the skill fires,
            // not when its state ends.
            necroPrimary.baseRechargeInterval = 1f;
            necroPrimary.beginSkillCooldownOnSkillEnd = false;
            necroPrimary.canceledFromSprinting = false;
            necroPrimary.fullRestockOnAssign = true;
            // Any is the lowest priority, so other skills can interrupt this activation request.
            necroPrimary.interruptPriority = EntityStates.InterruptPriority.Any;
            necroPrimary.isCombatSkill = true;
            // Because no fresh key press is needed, holding the button fires again each time the
            // stock returns.
            necroPrimary.mustKeyPress = false;
            necroPrimary.cancelSprintingOnActivation = true;
            necroPrimary.rechargeStock = 1;
            necroPrimary.requiredStock = 1;
            necroPrimary.stockToConsume = 1;
            // Takes the icon from variant 1 of Bandit2's secondary family, so that family needs at
            // least two variants.
            necroPrimary.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body").GetComponentInChildren<SkillLocator>().secondary.skillFamily.variants[1].skillDef.icon;
            necroPrimary.skillDescriptionToken = "summons two souless wisps to attack for you";
            necroPrimary.skillName = "souless";
            necroPrimary.skillNameToken = "souless";

            LoadoutAPI.AddSkillDef(necroPrimary);

            // The new component goes on the body root. GetComponentsInChildren above found the old
            // skills, and those are already destroyed.
            skillLocatorComponent.primary = NecroBody.AddComponent<GenericSkill>();
            var newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            // The array starts with a null entry, which must be filled before the family is used.
            newFamily.variants = new SkillFamily.Variant[1];

            LoadoutAPI.AddSkillFamily(newFamily);
            // Writes the private _skillFamily field by reflection through R2API's SetFieldValue,
            // since the skillFamily property read on the next line only returns it.
            skillLocatorComponent.primary.SetFieldValue("_skillFamily", newFamily);
            SkillFamily skinFamily = skillLocatorComponent.primary.skillFamily;
            // Fills the single variant. The viewable node reuses the skill name token and is not
            // unlocked by default.
            skinFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = necroPrimary,
                viewableNode = new ViewablesCatalog.Node(necroPrimary.skillNameToken, false, null)
            };
        }




        //2nd skill/////////////////////////////////////////////////////////////////////////////////////////
        internal static void SecondarySetup()
        {
            SkillLocator skillLocatorComponent = NecroBody.GetComponent<SkillLocator>();
            SkillDef necroSecondary = ScriptableObject.CreateInstance<SkillDef>();
            // Runs the M2 state with a 2.5 second cooldown.
            necroSecondary.activationState = new EntityStates.SerializableEntityStateType(typeof(M2));
            necroSecondary.activationStateMachineName = "Weapon";
            necroSecondary.baseMaxStock = 1;
            necroSecondary.baseRechargeInterval = 2.5f;
            necroSecondary.beginSkillCooldownOnSkillEnd = false;
            necroSecondary.canceledFromSprinting = false;
            necroSecondary.fullRestockOnAssign = true;
            // PrioritySkill is above the Skill level that NecroPrimay reports, so this secondary
            // can cut the primary short.
            necroSecondary.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            necroSecondary.isCombatSkill = true;
            // Needs a fresh press for each use, unlike the primary, and does not stop sprinting.
            necroSecondary.mustKeyPress = true;
            necroSecondary.cancelSprintingOnActivation = false;
            necroSecondary.rechargeStock = 1;
            necroSecondary.requiredStock = 1;
            necroSecondary.stockToConsume = 1;
            // Reads the icon from the fourth GenericSkill component on the MageBody root, so it
            // depends on the order of Mage's components.
            necroSecondary.icon = (Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody")).GetComponents<GenericSkill>()[3].skillFamily.defaultSkillDef.icon;
            necroSecondary.skillDescriptionToken = "burst a leeching teathers at nearby enemys to heal you";
            necroSecondary.skillName = "Soul Siphon";
            necroSecondary.skillNameToken = "Soul Siphon";

            LoadoutAPI.AddSkillDef(necroSecondary);

            skillLocatorComponent.secondary = NecroBody.AddComponent<GenericSkill>();
            var newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];

            LoadoutAPI.AddSkillFamily(newFamily);
            // Same reflection step as the primary. Without it, skillFamily on the new component
            // would have no family to return.
            skillLocatorComponent.secondary.SetFieldValue("_skillFamily", newFamily);
            SkillFamily secondaryFamily = skillLocatorComponent.secondary.skillFamily;
            secondaryFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = necroSecondary,
                viewableNode = new ViewablesCatalog.Node(necroSecondary.skillNameToken, false, null)
            };
        }





        //3rd skill/////////////////////////////////////////////////////////////////////////////////////////
        internal static void UtilitySetup()
        {
            SkillLocator skillLocatorComponent = NecroBody.GetComponent<SkillLocator>();
            SkillDef necroUtility = ScriptableObject.CreateInstance<SkillDef>();
            // Reuses the game's CastSmokescreenNoDelay state.
            necroUtility.activationState = new EntityStates.SerializableEntityStateType(typeof(CastSmokescreenNoDelay));
            necroUtility.activationStateMachineName = "Weapon";
            necroUtility.baseMaxStock = 1;
            necroUtility.baseRechargeInterval = 2f;
            // The 2 second cooldown only starts once the state ends, so a longer state delays the
            // next use.
            necroUtility.beginSkillCooldownOnSkillEnd = true;
            necroUtility.canceledFromSprinting = false;
            necroUtility.fullRestockOnAssign = true;
            necroUtility.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            // Marked as not a combat skill, unlike the other three.
            necroUtility.isCombatSkill = false;
            necroUtility.mustKeyPress = true;
            necroUtility.cancelSprintingOnActivation = true;
            necroUtility.rechargeStock = 1;
            necroUtility.requiredStock = 1;
            necroUtility.stockToConsume = 1;
            // Icon is the default skill of the first GenericSkill component on LoaderBody.
            necroUtility.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            necroUtility.skillDescriptionToken = "Turns you into a windy ghost for short duration";
            necroUtility.skillName = "Ghost Walk";
            necroUtility.skillNameToken = "Ghost Walk";

            LoadoutAPI.AddSkillDef(necroUtility);

            skillLocatorComponent.utility = NecroBody.AddComponent<GenericSkill>();
            var newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            
            LoadoutAPI.AddSkillFamily(newFamily);
            // Attaches the family by reflection, as in the other slots, before variant 0 is
            // filled.
            skillLocatorComponent.utility.SetFieldValue("_skillFamily", newFamily);
            SkillFamily utilityFamily = skillLocatorComponent.utility.skillFamily;
            utilityFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = necroUtility,
                viewableNode = new ViewablesCatalog.Node(necroUtility.skillNameToken, false, null)
            };
        }






        //4th skill/////////////////////////////////////////////////////////////////////////////////////////
        internal static void SpecialSetup()
        {
            SkillLocator skillLocatorComponent = NecroBody.GetComponent<SkillLocator>();
            SkillDef necroSpecial = ScriptableObject.CreateInstance<SkillDef>();
            // Runs the R state with a 20 second cooldown that starts when the state ends.
            necroSpecial.activationState = new EntityStates.SerializableEntityStateType(typeof(R));
            necroSpecial.activationStateMachineName = "Weapon";
            necroSpecial.baseMaxStock = 1;
            necroSpecial.baseRechargeInterval = 20f;
            necroSpecial.beginSkillCooldownOnSkillEnd = true;
            necroSpecial.canceledFromSprinting = false;
            // The only slot that does not fill its stock when assigned.
            necroSpecial.fullRestockOnAssign = false;
            necroSpecial.interruptPriority = EntityStates.InterruptPriority.PrioritySkill;
            necroSpecial.isCombatSkill = true;
            necroSpecial.mustKeyPress = false;
            necroSpecial.cancelSprintingOnActivation = false;
            necroSpecial.rechargeStock = 1;
            necroSpecial.requiredStock = 1;
            necroSpecial.stockToConsume = 1;
            // The icon is loaded as a Sprite directly from the item icon textures, not taken from
            // another body's skill.
            necroSpecial.icon = Resources.Load<Sprite>("textures/itemicons/textalismanicon");
            necroSpecial.skillDescriptionToken = "summons a Eleder lemurian to shred surranding enemys to dust";
            necroSpecial.skillName = "Rotten God";
            necroSpecial.skillNameToken = "Rotten God";

            LoadoutAPI.AddSkillDef(necroSpecial);

            skillLocatorComponent.special = NecroBody.AddComponent<GenericSkill>();
            var newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];

            LoadoutAPI.AddSkillFamily(newFamily);
            // Same reflection step as the other three slots.
            skillLocatorComponent.special.SetFieldValue("_skillFamily", newFamily);
            SkillFamily specialFamily = skillLocatorComponent.special.skillFamily;
            specialFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = necroSpecial,
                viewableNode = new ViewablesCatalog.Node(necroSpecial.skillNameToken, false, null)
            };
        }

       

        





        //Master Setup/////////////////////////////////////////////////////////////////////////////////////////
        internal static void CreateMaster()
        {
            // Clones the game's Acrid monster master by path. The third argument registers the
            // clone as a network prefab.
            NecroGanger = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/charactermasters/crocomonstermaster"), "NecroMonsterMaster", true);
            // Points the AI master at the custom body. This relies on TheSurvivor having run
            // first, or it would store null.
            NecroGanger.GetComponent<CharacterMaster>().bodyPrefab = NecroBody;
            // Queued for PackLoader like the body and survivor def.
            PackLoader.masterPrefabs.Add(NecroGanger);
        }


        //Attachments/////////////////////////////////////////////////////////////////////////////////////////
        public class ApplyDef : MonoBehaviour
        {
            /// <summary>
            /// Both fields are filled in Start, and Apply and every AddDef method use them.
            /// </summary>
            private CharacterModel model;
            private ChildLocator childLocator;
            /// <summary>
            /// Runs once per spawned body. It caches the model and child locator, then attaches six
            /// item displays permanently, whether or not the body holds those items.
            /// </summary>
            public void Start()
            {
                model = base.GetComponentInChildren<CharacterModel>();
                childLocator = base.GetComponentInChildren<ChildLocator>();
                AddDef();
                AddDef2();
                AddDef3();
                AddDef4();
                AddDef5();
                AddDef6();
            }

            /// <summary>
            /// Uses the NovaOnHeal display rules and only acts when there are at least two, taking
            /// the first two as a left and right pair. Each side is attached only if its named
            /// child is found.
            /// </summary>
            public void AddDef()
            {

                // Reads the rule group from the model's own display rule set, which comes from the
                // cloned Mage body.
                DisplayRuleGroup displayRules = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.NovaOnHeal);

                if (displayRules.rules.Length > 1)
                {
                    var leftDef = displayRules.rules[0];
                    var rightDef = displayRules.rules[1];
                    Transform leftChild = childLocator.FindChild(leftDef.childName);
                    if (leftChild)
                    {
                        Apply(model, leftDef.followerPrefab, leftChild, leftDef.localPos, Quaternion.Euler(leftDef.localAngles), leftDef.localScale);
                    }
                    Transform rightChild = childLocator.FindChild(rightDef.childName);
                    if (rightChild)
                    {
                        Apply(model, rightDef.followerPrefab, rightChild, rightDef.localPos, Quaternion.Euler(rightDef.localAngles), rightDef.localScale);
                    }
                }
            }

            /// <summary>
            /// Attaches the first Talisman display rule when the model exists and the group has any
            /// rules.
            /// </summary>
            public void AddDef2()
            {
                if (model)
                {
                    DisplayRuleGroup displayRuleGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.Talisman);
                    if (displayRuleGroup.rules.Length != 0)
                    {
                        var displayRules = displayRuleGroup.rules[0];
                        // This child lookup is passed to Apply without a found check, unlike
                        // AddDef.
                        Transform childTransform = childLocator.FindChild(displayRules.childName);
                        Apply(model, displayRules.followerPrefab, childTransform, displayRules.localPos, Quaternion.Euler(displayRules.localAngles), displayRules.localScale);
                    }
                }
            }
            /// <summary>
            /// Attaches the first BonusGoldPackOnKill display rule, using the same checks as
            /// AddDef2.
            /// </summary>
            public void AddDef3()
            {
                if (model)
                {
                    DisplayRuleGroup displayRuleGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.BonusGoldPackOnKill);
                    if (displayRuleGroup.rules.Length != 0)
                    {
                        var displayRules = displayRuleGroup.rules[0];
                        Transform childTransform = childLocator.FindChild(displayRules.childName);
                        Apply(model, displayRules.followerPrefab, childTransform, displayRules.localPos, Quaternion.Euler(displayRules.localAngles), displayRules.localScale);
                    }
                }
            }

            /// <summary>
            /// Attaches the first GhostOnKill display rule, using the same checks as AddDef2.
            /// </summary>
            public void AddDef4()
            {
                if (model)
                {
                    DisplayRuleGroup displayRuleGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.GhostOnKill);
                    if (displayRuleGroup.rules.Length != 0)
                    {
                        var displayRules = displayRuleGroup.rules[0];
                        Transform childTransform = childLocator.FindChild(displayRules.childName);
                        Apply(model, displayRules.followerPrefab, childTransform, displayRules.localPos, Quaternion.Euler(displayRules.localAngles), displayRules.localScale);
                    }
                }
            }

            /// <summary>
            /// Attaches the first CritGlasses display rule, using the same checks as AddDef2.
            /// </summary>
            public void AddDef5()
            {
                if (model)
                {
                    DisplayRuleGroup displayRuleGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.CritGlasses);
                    if (displayRuleGroup.rules.Length != 0)
                    {
                        var displayRules = displayRuleGroup.rules[0];
                        Transform childTransform = childLocator.FindChild(displayRules.childName);
                        Apply(model, displayRules.followerPrefab, childTransform, displayRules.localPos, Quaternion.Euler(displayRules.localAngles), displayRules.localScale);
                    }
                }
            }

            /// <summary>
            /// The only lookup that uses an equipment entry: the first AffixPoison display rule.
            /// </summary>
            public void AddDef6()
            {
                if (model)
                {
                    DisplayRuleGroup displayRuleGroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixPoison);
                    if (displayRuleGroup.rules.Length != 0)
                    {
                        var displayRules = displayRuleGroup.rules[0];
                        Transform childTransform = childLocator.FindChild(displayRules.childName);
                        Apply(model, displayRules.followerPrefab, childTransform, displayRules.localPos, Quaternion.Euler(displayRules.localAngles), displayRules.localScale);
                    }
                }
            }


            /// <summary>
            /// Instantiates the display prefab as a child of the given transform and sets its local
            /// position, rotation and scale.
            /// </summary>
            public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {
                var go2 = UnityEngine.Object.Instantiate<GameObject>(prefab.gameObject, parent);
                go2.transform.localPosition = localPosition;
                go2.transform.localRotation = localRotation;
                go2.transform.localScale = localScale;
                // A LimbMatcher on the display needs the body's child locator to follow its limbs.
                // The handoff only happens when both are present.
                var limbmatcher = go2.GetComponent<LimbMatcher>();
                if (limbmatcher && childLocator)
                {
                    limbmatcher.SetChildLocator(childLocator);
                }
            }

        }

    }

    //1st skill
    public class NecroPrimay : BaseState
    {
        /// <summary>
        /// Unscaled state length. At attack speed 2, OnEnter turns 0.5 into 0.25 seconds.
        /// </summary>
        public float baseDuration = 0.5f;

        private float duration;
        /// <summary>
        /// Plays the gauntlet animation over the scaled duration and keeps aim mode for 2 seconds.
        /// Only the authority fires the hitscan.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            // Example: attackSpeedStat 1.25 gives 0.5 / 1.25 = 0.4 seconds.
            this.duration = baseDuration / attackSpeedStat;

            Ray aimRay = base.GetAimRay();

            base.PlayAnimation("Gesture Right, Additive", "FireGauntletRight", "FireGauntlet.playbackRate", this.duration);
            base.StartAimMode(2f, false);

            // Firing is gated on authority so that only the controlling side fires the shot.
            if (base.isAuthority)
            {

                /////////////////////////////////////////////////////////////////////////////////////////////////
                //Leftclick
                BulletAttack bulletAttack = new BulletAttack
                {

                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,

                    damageType = DamageType.Generic,
                    minSpread = 0f,
                    maxSpread = 0f,
                    bulletCount = 1,
                    procCoefficient = 1,
                    damage = 0f,
                    force = 0f,

                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    isCrit = base.RollCrit(),
                    HitEffectNormal = false,

                    stopperMask = LayerIndex.world.mask,
                    smartCollision = true,
                    maxDistance = 300f,
                };
                // Replaces the bullet's hit handling. Each hit sets off a blast at the hit point,
                // then runs the default callback and returns its result to the bullet.
                bulletAttack.hitCallback = delegate (ref BulletAttack.BulletHit info)
                {
                    // The blast uses the crit roll the bullet already made. Example: damageStat 7
                    // gives 4 × 7 = 28 base damage in a radius of 15, and it stuns for 1 second.
                    BlastAttack heresyBlastAttack = new BlastAttack
                    {
                        position = info.point,
                        baseForce = 5f,
                        radius = 15,
                        baseDamage = 4f * this.damageStat,
                        crit = bulletAttack.isCrit,
                        damageType = DamageType.Stun1s,
                        teamIndex = TeamComponent.GetObjectTeam(this.gameObject),
                        attacker = this.gameObject,

                        procCoefficient = 1f,
                    };
                    // The effect scale of 15 matches the blast radius. The final true makes
                    // EffectManager send the effect over the network.
                    EffectManager.SpawnEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/BeetleGuardGroundSlam"), new EffectData
                    {
                        origin = info.point,
                        rotation = Quaternion.identity,
                        scale = 15f,
                    }, true);
                    heresyBlastAttack.Fire();
                    return bulletAttack.DefaultHitCallback(ref info);

                };
                bulletAttack.Fire();


            }
        }
        /// <summary>
        /// Fires a second shot when the state ends, so each activation hits twice. This blast uses
        /// no stun and launches targets with a 1000 base force plus 2000 upward.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            this.duration = baseDuration / attackSpeedStat;

            Ray aimRay = base.GetAimRay();

            base.PlayAnimation("Gesture, Additive", "FireWall");
            base.StartAimMode(2f, false);

            if (base.isAuthority)
            {
                /////////////////////////////////////////////////////////////////////////////////////////////////
                //Leftclick
                BulletAttack bulletAttack = new BulletAttack
                {

                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,

                    damageType = DamageType.Generic,
                    minSpread = 0f,
                    maxSpread = 0f,
                    bulletCount = 1,
                    procCoefficient = 1,
                    damage = 0f,
                    force = 0f,

                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    isCrit = base.RollCrit(),
                    HitEffectNormal = false,

                    stopperMask = LayerIndex.world.mask,
                    smartCollision = true,
                    maxDistance = 300f,
                };
                bulletAttack.hitCallback = delegate (ref BulletAttack.BulletHit info)
                {
                    // Damage matches the entry blast, at 4 × damageStat, but with Generic damage
                    // type.
                    BlastAttack heresyBlastAttack = new BlastAttack
                    {
                        position = info.point,
                        baseForce = 1000f,
                        bonusForce = Vector3.up * 2000f,
                        radius = 15,
                        baseDamage = 4f * this.damageStat,
                        crit = bulletAttack.isCrit,
                        damageType = DamageType.Generic,
                        teamIndex = TeamComponent.GetObjectTeam(this.gameObject),
                        attacker = this.gameObject,

                        procCoefficient = 1f,
                    };
                    // Uses the titan fist effect at scale 15, again matching the blast radius.
                    EffectManager.SpawnEffect(Resources.Load<GameObject>("prefabs/effects/titanfisteffect"), new EffectData
                    {
                        origin = info.point,
                        rotation = Quaternion.identity,
                        scale = 15f,
                    }, true);
                    heresyBlastAttack.Fire();
                    return bulletAttack.DefaultHitCallback(ref info);

                };
                bulletAttack.Fire();


            }
        }

        /// <summary>
        /// The authority leaves the state once fixedAge reaches the scaled duration, which also
        /// triggers the OnExit shot.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if ((base.fixedAge >= this.duration) && base.isAuthority)
            {
                baseDuration = duration;
                this.outer.SetNextStateToMain();
                return;
            }
        }

        /// <summary>
        /// Reports Skill, so an interrupt must come at Skill or higher to end this state early. The
        /// other three slots request PrioritySkill, which meets that level.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
