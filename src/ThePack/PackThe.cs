/*
 * Builds a new playable survivor by cloning the Bandit2 body prefab, retuning its stats and
 * handing a SurvivorDef and the body to PackLoader's shared lists. TheSetup is the entry point,
 * and its order matters: TheSurvivor creates TheBody, and SkillSetup and SetupTracker then read
 * components from it. SkillSetup removes every GenericSkill the clone carried, and each slot
 * method then adds a fresh GenericSkill with its own one-variant SkillFamily. Each of those skills
 * reuses an existing entity state and an icon taken from another body prefab. The nested
 * ApplyHorns component, added to the body, attaches display followers from the AffixRed display
 * rule group to the model when it starts.
 */
using System;


using BepInEx;
using System.Security.Permissions;
using System.Security;
using UnityEngine;

using R2API.Networking;
using R2API.Utils;

using R2API;
using R2API.Networking.Interfaces;
using RoR2.Skills;
using EntityStates;
using EntityStates.Bandit2.Weapon;
using EntityStates.Huntress.HuntressWeapon;
using EntityStates.Huntress;
using RoR2.Projectile;
using EntityStates.Treebot.Weapon;
using RoR2;
using EntityStates.Croco;
using UnityEngine.AddressableAssets;
using System.Linq;
using RoR2.Orbs;
using EntityStates.EngiTurret.EngiTurretWeapon;
using static ThePack.PackThe.ApplyHorns;

namespace ThePack

{ 
    public static class PackThe
    {

        /// <summary>
        /// Clone of Bandit2Body made by TheSurvivor; SkillSetup, the four slot methods and
        /// SetupTracker all fetch components from it, so it must be set before any of them runs.
        /// </summary>
        public static GameObject TheBody;

        /// <summary>
        /// Loaded directly rather than cloned, so the selection display is the stock Bandit2
        /// display prefab.
        /// </summary>
        public static GameObject TheDisplay;

        public static GameObject TheGanger;




        #region Character Setup

        /// <summary>
        /// Order is required: SkillSetup and SetupTracker both dereference TheBody, which stays
        /// null until TheSurvivor has run.
        /// </summary>
        internal static void TheSetup()
        {
            TheSurvivor();

            SkillSetup();
            
            SetupTracker();
           
        }
      
        internal static void TheSurvivor()
        {
          
            // InstantiateClone copies the loaded prefab under a new name, and registering it as a
            // network prefab lets the copy be spawned over the network.
            TheBody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body"), "The_survivor");

            PrefabAPI.RegisterNetworkPrefab(TheBody);
            // SetupTracker sets this tracker's range, angle and rate.
            TheBody.AddComponent<HuntressTracker>();
            // With canBeHitStunned off, SetStateOnHurt does not interrupt this body with a stun
            // when it takes a hit.
            TheBody.GetComponent<RoR2.SetStateOnHurt>().canBeHitStunned = false;
            TheBody.tag = "Player";
            // Replaces the whole skin list with a one-element array holding only Bandit2's skin at
            // index 1, so the controller has that single skin; this throws if Bandit2 has fewer
            // than two skins.
            TheBody.GetComponentInChildren<ModelSkinController>().skins = new SkinDef[] { Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().GetComponent<ModelSkinController>().skins[1] };



            TheDisplay = Resources.Load<GameObject>("Prefabs/Characterdisplays/Bandit2Display");
            CharacterBody TheBody2 = TheBody.GetComponent<CharacterBody>();
            TheBody2.name = "The The";
            TheBody2.baseNameToken = "The The";
            // Plain assignment replaces every flag the clone inherited from Bandit2 rather than
            // adding ImmuneToExecutes to them.
            TheBody2.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;

            TheBody2.baseMaxHealth = 400;
            TheBody2.levelMaxHealth = 20;
            TheBody2.baseRegen = 1;
            TheBody2.levelRegen = 0.5f;
            TheBody2.baseDamage = 15;
            TheBody2.levelDamage = 2.5f;
            TheBody2.baseArmor = 100;

            TheBody2.baseJumpPower = 15;
            TheBody2.baseCrit = 5;
            TheBody2.levelCrit = 0.5f;
            TheBody2.baseMoveSpeed = 15;
            TheBody2.autoCalculateLevelStats = true;
            // Crosshair and spawn pod are taken from the CrocoBody prefab, while the next two
            // stats come from LoaderBody, so this body mixes parts from three prefabs.
            TheBody2.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().crosshairPrefab;
            TheBody2.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;


            TheBody2.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;
            TheBody2.sprintingSpeedMultiplier = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().sprintingSpeedMultiplier;
  

            
           
            // Each spawned instance of the body gets its own ApplyHorns, which places the horn
            // displays in its Start.
            TheBody.AddComponent<ApplyHorns>();

            SurvivorDef TheSurv = ScriptableObject.CreateInstance<SurvivorDef>();

            TheSurv.cachedName = "The";
            // Both tokens are just two line breaks, so any screen showing them gets blank text.
            TheSurv.descriptionToken = System.Environment.NewLine + System.Environment.NewLine;
            TheSurv.bodyPrefab = TheBody;
            TheSurv.displayPrefab = TheDisplay;
            TheSurv.outroFlavorToken = System.Environment.NewLine + System.Environment.NewLine;

      
                // The selection list orders survivors by this value, so 101 places it after any
                // survivor with a lower sort position.
                TheSurv.desiredSortPosition = 101f;
            

            // Body and survivor def are only collected here; nothing in this file registers them
            // with the game beyond these lists.
            PackLoader.survivorDefs.Add(TheSurv);
            PackLoader.bodyPrefabs.Add(TheBody);
        }
        /// <summary>
        /// Reads the HuntressTracker that TheSurvivor added; called before TheSurvivor,
        /// GetComponent would return null and the first assignment would throw.
        /// </summary>
        public static void SetupTracker()
        {
            var TheTracker = TheBody.GetComponent<HuntressTracker>();
            TheTracker.maxTrackingDistance = 15f;
            TheTracker.maxTrackingAngle = 15f;
            TheTracker.trackerUpdateFrequency = 15f;
            TheTracker.enabled = true;
        }
        #endregion

        #region Skill Setup

        internal static void SkillSetup()
        {

            // GetComponentsInChildren also catches skills on child objects; DestroyImmediate
            // removes them at once instead of at the end of the frame, so the old components are
            // gone before the slot methods add new ones.
            GenericSkill[] genericSkillComponents = TheBody.GetComponentsInChildren<GenericSkill>();
            for (int i = 0; i < genericSkillComponents.Length; i++)
            {
                UnityEngine.Object.DestroyImmediate(genericSkillComponents[i]);
            }

            // This locator is not used here; each slot method fetches the SkillLocator again.
            SkillLocator TheLocator = TheBody.GetComponent<SkillLocator>();
            

            // Each call adds one GenericSkill and assigns it to its locator slot, so after these
            // four the body holds exactly four skills.
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();

            
 

        }

      
        /// <summary>
        /// Sets the pattern all four slot methods follow: configure a SkillDef, register it, add a
        /// GenericSkill for the slot, build a one-slot SkillFamily, attach it by reflection, then
        /// fill its only variant.
        /// </summary>
        internal static void PrimarySetup()
        {
            SkillLocator TheLocator = TheBody.GetComponent<SkillLocator>();
         

            var TheSlash = ScriptableObject.CreateInstance<SkillDef>();
            // SlashBlade is Bandit2's weapon state, run on the "Weapon" state machine that the
            // cloned body already has.
            TheSlash.activationState = new SerializableEntityStateType(typeof(SlashBlade));
            TheSlash.activationStateMachineName = "Weapon";
            // With requiredStock and stockToConsume both 0, activation never waits on stock, and
            // the 0.5 s recharge starts only when the skill ends.
            TheSlash.baseMaxStock = 0;
            TheSlash.baseRechargeInterval = 0.5f;
            TheSlash.beginSkillCooldownOnSkillEnd = true;
            TheSlash.canceledFromSprinting = false;
            TheSlash.fullRestockOnAssign = true;
            TheSlash.interruptPriority = InterruptPriority.Any;
            TheSlash.isCombatSkill = true;
            TheSlash.mustKeyPress = false;
            TheSlash.cancelSprintingOnActivation = false;
            TheSlash.rechargeStock = 1;
            TheSlash.requiredStock = 0;
            TheSlash.stockToConsume = 0;
            // Borrows the icon of the first variant in Bandit2's secondary family.
            TheSlash.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body").GetComponentInChildren<SkillLocator>().secondary.skillFamily.variants[0].skillDef.icon;
            TheSlash.skillDescriptionToken = "The Slasher Is The The way of making The The attack slash and move around";
            TheSlash.skillName = "The Slasher";
            TheSlash.skillNameToken = "The Slasher";
        
            LoadoutAPI.AddSkillDef(TheSlash);

            TheLocator.primary = TheBody.AddComponent<GenericSkill>();
           
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            
            LoadoutAPI.AddSkillFamily(newFamily);            
            
            // Writes the private field named "_skillFamily" through R2API's reflection helper; the
            // read of skillFamily on the next line then returns newFamily.
            Reflection.SetFieldValue<SkillFamily>(TheLocator.primary, "_skillFamily", newFamily);

            SkillFamily primaryFamily = TheLocator.primary.skillFamily;

            // Fills the single slot the family was created with; the viewable node is named by the
            // skill's name token.
            primaryFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = TheSlash,
                viewableNode = new ViewablesCatalog.Node(TheSlash.skillNameToken, false, null)
            };




        }

        

        internal static void SecondarySetup()
        {

            SkillLocator TheLocator = TheBody.GetComponent<SkillLocator>();


            SkillDef TheBlade = ScriptableObject.CreateInstance<SkillDef>();
            // IdleTracking comes from the Huntress weapon states and pairs with the
            // HuntressTracker that TheSurvivor added and SetupTracker configured.
            TheBlade.activationState = new SerializableEntityStateType(typeof(IdleTracking));
            TheBlade.activationStateMachineName = "Weapon";
            TheBlade.baseMaxStock = 1;
            TheBlade.baseRechargeInterval = 0.5f;
            TheBlade.beginSkillCooldownOnSkillEnd = false;
            TheBlade.canceledFromSprinting = false;
            TheBlade.fullRestockOnAssign = true;
            TheBlade.interruptPriority = InterruptPriority.PrioritySkill;
            TheBlade.isCombatSkill = true;
            TheBlade.mustKeyPress = true;
            TheBlade.cancelSprintingOnActivation = true;
            TheBlade.rechargeStock = 1;
            TheBlade.requiredStock = 1;
            TheBlade.stockToConsume = 1;
            // Index 2 depends on the order of GenericSkill components on HuntressBody; the lookup
            // throws if there are fewer than three.
            TheBlade.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/HuntressBody").GetComponents<GenericSkill>()[2].skillFamily.defaultSkillDef.icon;
            TheBlade.skillDescriptionToken = "The Soul Dagger (The The can Only use The Dagger if The The uses his The Slasher First";
            TheBlade.skillName = "The Soul Dagger";
            TheBlade.skillNameToken = "The Soul Dagger";
            LoadoutAPI.AddSkillDef(TheBlade);



            TheLocator.secondary = TheBody.AddComponent<GenericSkill>();

            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            // Same reflection write as the primary slot, aimed at the new secondary GenericSkill.
            Reflection.SetFieldValue<SkillFamily>(TheLocator.secondary, "_skillFamily", newFamily);
            TheLocator.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = TheBlade,
                viewableNode = new ViewablesCatalog.Node(TheBlade.skillNameToken, false, null)
            };



        }

        internal static void UtilitySetup()
        {

            SkillLocator TheLocator = TheBody.GetComponent<SkillLocator>();


            SkillDef TheShift = ScriptableObject.CreateInstance<SkillDef>();
            // BlinkState comes from the Huntress states; here it runs on the "Weapon" machine, so
            // it competes with the other skills on that machine.
            TheShift.activationState = new SerializableEntityStateType(typeof(BlinkState));
            TheShift.activationStateMachineName = "Weapon";
            TheShift.baseMaxStock = 1;
            TheShift.baseRechargeInterval = 1.5f;
            TheShift.beginSkillCooldownOnSkillEnd = true;
            TheShift.canceledFromSprinting = false;
            TheShift.fullRestockOnAssign = true;
            TheShift.interruptPriority = InterruptPriority.PrioritySkill;
            TheShift.isCombatSkill = false;
            TheShift.mustKeyPress = true;
            TheShift.cancelSprintingOnActivation = true;
            TheShift.rechargeStock = 1;
            TheShift.requiredStock = 1;
            TheShift.stockToConsume = 1;
            // Takes the default icon from the fourth GenericSkill on LoaderBody, by component
            // order.
            TheShift.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponents<GenericSkill>()[3].skillFamily.defaultSkillDef.icon;
            TheShift.skillDescriptionToken = "The The shifts around allowing The The to teleport";
            TheShift.skillName = "The Shift";
            TheShift.skillNameToken = "THe Shift";

          
            LoadoutAPI.AddSkillDef(TheShift);

            LoadoutAPI.AddSkillDef(TheShift);



            // The utility slot gets its own new GenericSkill and family, built the same way as the
            // primary slot.
            TheLocator.utility = TheBody.AddComponent<GenericSkill>();

            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            Reflection.SetFieldValue<SkillFamily>(TheLocator.utility, "_skillFamily", newFamily);
            TheLocator.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = TheShift,
                viewableNode = new ViewablesCatalog.Node(TheShift.skillNameToken, false, null)
            };



        }

        internal static void SpecialSetup()
        {

            SkillLocator TheLocator = TheBody.GetComponent<SkillLocator>();

            SkillDef TheSneeze = ScriptableObject.CreateInstance<SkillDef>();
            // FireDiseaseProjectile is from the Croco states; the skill recharges in 5 s, counted
            // from when the skill ends because beginSkillCooldownOnSkillEnd is true.
            TheSneeze.activationState = new SerializableEntityStateType(typeof(FireDiseaseProjectile));
            TheSneeze.activationStateMachineName = "Weapon";
            TheSneeze.baseMaxStock = 1;
            TheSneeze.baseRechargeInterval = 5f;
            TheSneeze.beginSkillCooldownOnSkillEnd = true;
            TheSneeze.canceledFromSprinting = false;
            TheSneeze.fullRestockOnAssign = false;
            TheSneeze.interruptPriority = InterruptPriority.PrioritySkill;
            TheSneeze.isCombatSkill = true;
            TheSneeze.mustKeyPress = false;
            TheSneeze.cancelSprintingOnActivation = false;
            TheSneeze.rechargeStock = 1;
            TheSneeze.requiredStock = 1;
            TheSneeze.stockToConsume = 1;
            // Index 1 picks the second GenericSkill on CrocoBody by component order.
            TheSneeze.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponents<GenericSkill>()[1].skillFamily.defaultSkillDef.icon;

            TheSneeze.skillDescriptionToken = "The The had a sneeze whops infecting his enemys";
            TheSneeze.skillName = "The Sneeze";
            TheSneeze.skillNameToken = "The Sneeze";
            LoadoutAPI.AddSkillDef(TheSneeze);



            TheLocator.special = TheBody.AddComponent<GenericSkill>();

            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            Reflection.SetFieldValue<SkillFamily>(TheLocator.special, "_skillFamily", newFamily);
            TheLocator.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = TheSneeze,
                viewableNode = new ViewablesCatalog.Node(TheSneeze.skillNameToken, false, null)
            };



        }
        #endregion

        #region tweaks



        /// <summary>
        /// Lives on each body instance and, on Start, copies two display followers from the model's
        /// AffixRed display rules onto the model's child transforms.
        /// </summary>
        public class ApplyHorns : MonoBehaviour
        {
            private CharacterModel model;
            private ChildLocator childLocator;

            /// <summary>
            /// Caches the model and child locator from children first, since AddHorns and Apply
            /// both read them.
            /// </summary>
            public void Start()
            {
                model = GetComponentInChildren<CharacterModel>();
                childLocator = GetComponentInChildren<ChildLocator>();

               

         

                AddHorns();

            }

            /// <summary>
            /// Does nothing without a CharacterModel; otherwise it looks up the AffixRed rule group
            /// and, when that group has at least two rules, places rules 0 and 1, each only if its
            /// named child transform is found.
            /// </summary>
            public void AddHorns()
            {
                if (model)
                {
                    //this is where we choose which identifier from itemdisplayrules to use
                    DisplayRuleGroup horns = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2.RoR2Content.Equipment.AffixRed);

                    // Requiring more than one rule keeps rules[1] in range; a group with zero or
                    // one rule places nothing, and any rules past the second are never placed.
                    if (horns.rules.Length > 1)
                    {
                        //now we need a transform for the horns to parent under.
                        //use childLocator.FindChild() to do that.
                        Transform horn = childLocator.FindChild(horns.rules[0].childName);

                        if (horn)
                            Apply(model, horns.rules[0].followerPrefab, horn, horns.rules[0].localPos, Quaternion.Euler(horns.rules[0].localAngles), horns.rules[0].localScale);

                        Transform secondHorn = childLocator.FindChild(horns.rules[1].childName);
                        if (secondHorn)
                            Apply(model, horns.rules[1].followerPrefab, secondHorn, horns.rules[1].localPos, Quaternion.Euler(horns.rules[1].localAngles), horns.rules[1].localScale);
                    }

                }

            }
            //finnally, the actual instantiation and positioning of the displays
            public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {

                // Instantiating with a parent means the local position, rotation and scale set
                // below are relative to the bone that the rule names.
                GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(prefab.gameObject, parent);

                gameObject.transform.localPosition = localPosition;
                gameObject.transform.localRotation = localRotation;
                gameObject.transform.localScale = localScale;

                // A LimbMatcher on the follower gets the cached child locator so it can find the
                // limbs it follows; the follower is still kept when either is missing.
                LimbMatcher component = gameObject.GetComponent<LimbMatcher>();
                if (component && childLocator)
                {
                    component.SetChildLocator(childLocator);
                }

            }

        }

        #endregion
    }
}
