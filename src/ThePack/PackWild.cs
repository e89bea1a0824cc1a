/*
 * Builds a playable survivor by cloning the Bandit2 body, setting its stats and skin, and swapping
 * its skills for four families that each hold one variant. A cloned ClayBruiser master is also
 * made to spawn the same body. WildSetup fixes the order: TheSurvivor assigns WildBody, and the
 * skill methods and CreateMaster then read and change that static. The finished survivor def, body
 * and master are handed off through PackLoader's survivorDefs, bodyPrefabs and masterPrefabs
 * lists. ApplyHorns rides on the body and, on each spawned instance, attaches two item display
 * pieces to the model.
 */
using RoR2;
using System;
using UnityEngine;
using R2API;
using R2API.Utils;
using EntityStates.Bandit2.Weapon;
using static RoR2.SurvivorCatalog;
using static RoR2.GrandParentSunController;
using RoR2.Skills;
using UnityEngine.Networking;
using EntityStates;
using Path = System.IO.Path;
using buffs;

namespace ThePack
{
    public static class PackWild
    {

		/// <summary>
		/// The cloned body prefab shared by every setup method; it stays null until TheSurvivor
		/// runs.
		/// </summary>
		public static GameObject WildBody;
		/// <summary>
		/// The stock Bandit2 display prefab, loaded as is rather than cloned.
		/// </summary>
		public static GameObject WildDisplay;
		/// <summary>
		/// The AI master clone whose bodyPrefab points at WildBody.
		/// </summary>
		public static GameObject WildGanger;
		/// <summary>
		/// TheSurvivor must come first, because SkillSetup and CreateMaster dereference WildBody.
		/// </summary>
		internal static void WildSetup()
		{
		TheSurvivor();
		SkillSetup();
		CreateMaster();
		}

		internal static void TheSurvivor()
		{
			
			// Cloning leaves the game's Bandit2 prefab untouched, and registering the clone as a
			// network prefab lets it be spawned over the network.
			WildBody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body"), "Wild_survivor");
			PrefabAPI.RegisterNetworkPrefab(WildBody);
			// With this off, hits no longer put the body into the hurt stun state.
			WildBody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;

			WildBody.tag = "Player";

			// The skin list is replaced with a single entry, the Bandit2 skin at index 1, so only
			// that skin is offered.
			WildBody.GetComponentInChildren<ModelSkinController>().skins = new SkinDef[]{
			Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().GetComponent<ModelSkinController>().skins[1]
			};

            WildDisplay = Resources.Load<GameObject>("Prefabs/Characterdisplays/Bandit2Display");  
            CharacterBody component = WildBody.GetComponent<CharacterBody>();
            component.name = "The Wild";
            component.baseNameToken = "The Wild";
            // Assigning the flags replaces any flags Bandit2 had and leaves only ImmuneToExecutes.
            component.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            component.baseMaxHealth = 400;
			component.levelMaxHealth = 20;
            component.baseRegen = 6f;
            component.levelRegen = 0.4f;
            component.baseDamage = 7;
            component.levelDamage = 1.5f;
            component.baseArmor = 70;
            component.baseJumpPower = 15f;
            component.baseCrit = 5;
            component.levelCrit = 0.75f;
            component.baseMoveSpeed = 8;
            component.baseAttackSpeed = 1f;
			component.autoCalculateLevelStats = true;
			// The crosshair and drop pod are borrowed from CrocoBody, and per-level move speed
			// growth from LoaderBody; each Resources.Load fetches the source prefab again.
			component.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().crosshairPrefab;
			component.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
			component.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;


			// Added to the body root, so its Start runs on each spawned instance of the body.
			WildBody.AddComponent<ApplyHorns>();
			SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
			survivorDef.cachedName = "The_Wild";
			// The description and outro tokens are just two line breaks each.
			survivorDef.descriptionToken = Environment.NewLine + Environment.NewLine;
			survivorDef.bodyPrefab = WildBody;
			survivorDef.displayPrefab = WildDisplay;
			survivorDef.outroFlavorToken = Environment.NewLine + Environment.NewLine;
			// Sets where the survivor is placed among the others by sort position.
			survivorDef.desiredSortPosition = 101f;
			PackLoader.survivorDefs.Add(survivorDef);
			PackLoader.bodyPrefabs.Add(WildBody);
		}

		internal static void SkillSetup()
		{
            // GetComponentsInChildren also finds skill components on child objects, so all of the
            // Bandit2 skills are removed.
            GenericSkill[] componentsInChildren = WildBody.GetComponentsInChildren<GenericSkill>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				// DestroyImmediate removes each skill right away, whereas Destroy waits until the
				// end of the frame; the new GenericSkill components added below therefore never
				// sit next to the old ones.
				UnityEngine.Object.DestroyImmediate(componentsInChildren[i]);
			}
			SkillLocator component = WildBody.GetComponent<SkillLocator>();
            // Each setup adds one new GenericSkill to the root and points the matching
            // SkillLocator slot at it.
            PrimarySetup();
			SecondarySetup();
			UtilitySetup();
			SpecialSetup();
		}
		internal static void PrimarySetup()
		{

			SkillLocator component = WildBody.GetComponent<SkillLocator>();

            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            // Runs on the "Weapon" state machine. With one stock, a 0.5 second recharge that
            // starts on activation and mustKeyPress off, holding the button fires again each time
            // the stock returns.
            skillDef.activationState = new SerializableEntityStateType(typeof(EntityStates.Bandit2.Weapon.FireShotgun2));
            skillDef.activationStateMachineName = "Weapon";
			skillDef.baseMaxStock = 1;
			skillDef.baseRechargeInterval = 0.5f;
			skillDef.beginSkillCooldownOnSkillEnd = false;
			skillDef.canceledFromSprinting = false;
			skillDef.fullRestockOnAssign = true;
			skillDef.interruptPriority = InterruptPriority.Any;
			skillDef.isCombatSkill = true;
			skillDef.mustKeyPress = false;
			skillDef.cancelSprintingOnActivation = true;
			skillDef.rechargeStock = 1;
			skillDef.requiredStock = 1;
			skillDef.stockToConsume = 1;
			// The icon is taken from the default skill of the first GenericSkill on TreebotBody;
			// the index follows the order of the components on that prefab.
			skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/TreebotBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
			skillDef.skillDescriptionToken = "no more needed to say";
			skillDef.skillName = "SHOTgun";
			skillDef.skillNameToken = "SHOTgun";
			// Registers the def with R2API's loadout handling before it is placed in a family.
			LoadoutAPI.AddSkillDef(skillDef);

			component.primary = WildBody.AddComponent<GenericSkill>();
			SkillFamily newFamily1 = ScriptableObject.CreateInstance<SkillFamily>();
			// The variants array starts with one empty slot, which is filled in once the family is
			// attached.
			newFamily1.variants = new SkillFamily.Variant[1];
			LoadoutAPI.AddSkillFamily(newFamily1);
			// R2API's reflection helper writes the GenericSkill's _skillFamily field by name.
			Reflection.SetFieldValue<SkillFamily>(component.primary, "_skillFamily", newFamily1);
			SkillFamily primary = component.primary.skillFamily;
			// The family object registered above is the same reference, so filling its slot here
			// also changes the registered family.
			primary.variants[0] = new SkillFamily.Variant { skillDef = skillDef, viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null) };
		}

        internal static void SecondarySetup()
        {
			SkillLocator component = WildBody.GetComponent<SkillLocator>();

            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
			// The recharge of 5 seconds begins only when the state ends, because
			// beginSkillCooldownOnSkillEnd is set.
			skillDef.activationState = new SerializableEntityStateType(typeof(EntityStates.Croco.FireDiseaseProjectile));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 5f;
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
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = "An AoE Wild Acid spreads around enemys";
            skillDef.skillName = "Wild Acid";
            skillDef.skillNameToken = "Wild Acid";
            LoadoutAPI.AddSkillDef(skillDef);

            component.secondary = WildBody.AddComponent<GenericSkill>();
            SkillFamily newFamily2 = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily2.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily2);
            Reflection.SetFieldValue<SkillFamily>(component.secondary, "_skillFamily", newFamily2);
            component.secondary.skillFamily.variants[0] = new SkillFamily.Variant { skillDef = skillDef, viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null) };
        }

		internal static void UtilitySetup()
		{
			SkillLocator component = WildBody.GetComponent<SkillLocator>();

			SkillDef newSkill = ScriptableObject.CreateInstance<SkillDef>();
			// Runs the Discharge state. mustKeyPress means each use needs a fresh press, and
			// isCombatSkill is false for this utility.
			newSkill.activationState = new SerializableEntityStateType(typeof(buffs.Discharge));
            newSkill.activationStateMachineName = "Weapon";
            newSkill.baseMaxStock = 1;
			newSkill.baseRechargeInterval = 1.5f;
            newSkill.beginSkillCooldownOnSkillEnd = true;
            newSkill.canceledFromSprinting = false;
            newSkill.fullRestockOnAssign = true;
			newSkill.interruptPriority = InterruptPriority.PrioritySkill;
            newSkill.isCombatSkill = false;
            newSkill.mustKeyPress = true;
			newSkill.cancelSprintingOnActivation = true;
			newSkill.rechargeStock = 1;
            newSkill.requiredStock = 1;
            newSkill.stockToConsume = 1;
            // The icon comes from the default skill of the GenericSkill at index 3 on LoaderBody.
            newSkill.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponents<GenericSkill>()[3].skillFamily.defaultSkillDef.icon;
            newSkill.skillDescriptionToken = "The Wild Overclocks her cells allowing her to boost her (causing her to overcharge with eletrcity and boost her armor)";
            newSkill.skillName = "Wild overclock";
            newSkill.skillNameToken = "Wild overclock";
			LoadoutAPI.AddSkillDef(newSkill);

            component.utility = WildBody.AddComponent<GenericSkill>();
            SkillFamily newFamily3 = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily3.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily3);
            Reflection.SetFieldValue<SkillFamily>(component.utility, "_skillFamily", newFamily3);
            component.utility.skillFamily.variants[0] = new SkillFamily.Variant { skillDef = newSkill, viewableNode = new ViewablesCatalog.Node(newSkill.skillNameToken, false, null) };
		}
        
        internal static void SpecialSetup()
        {
			SkillLocator component = WildBody.GetComponent<SkillLocator>();

			SkillDef newSkill = ScriptableObject.CreateInstance<SkillDef>();
			// Activates the Overload state, which adds the timed buffs.
			newSkill.activationState = new SerializableEntityStateType(typeof(Overload));
			newSkill.activationStateMachineName = "Weapon";
			newSkill.baseMaxStock = 1;
			// The 14 second recharge starts when Overload ends.
			newSkill.baseRechargeInterval = 14f;
			newSkill.beginSkillCooldownOnSkillEnd = true;
			newSkill.canceledFromSprinting = false;
			// With full restock off, assigning the skill does not refill its stock to full.
			newSkill.fullRestockOnAssign = false;
			newSkill.interruptPriority = InterruptPriority.PrioritySkill;
			newSkill.isCombatSkill = false;
			newSkill.mustKeyPress = false;
			newSkill.cancelSprintingOnActivation = false;
			newSkill.rechargeStock = 1;
			newSkill.requiredStock = 1;
			newSkill.stockToConsume = 1;
			// The icon comes from the default skill of the GenericSkill at index 1 on MercBody.
			newSkill.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponents<GenericSkill>()[1].skillFamily.defaultSkillDef.icon;
			newSkill.skillDescriptionToken = "The WIld uses her cells to become fully overloaded causing insane amount of AoE (giving her short immunity fire boost and full crit)";
			newSkill.skillName = "Wild OVERLOAD";
			newSkill.skillNameToken = "Wild OVERLOAD";
			LoadoutAPI.AddSkillDef(newSkill);

			component.special = WildBody.AddComponent<GenericSkill>();
			SkillFamily newFamily4 = ScriptableObject.CreateInstance<SkillFamily>();
			newFamily4.variants = new SkillFamily.Variant[1];
			LoadoutAPI.AddSkillFamily(newFamily4);
			Reflection.SetFieldValue<SkillFamily>(component.special, "_skillFamily", newFamily4);
			component.special.skillFamily.variants[0] = new SkillFamily.Variant { skillDef = newSkill, viewableNode = new ViewablesCatalog.Node(newSkill.skillNameToken, false, null) };
		}
		
		internal static void CreateMaster()
		{
			// The third argument also registers the clone as a network prefab. Pointing bodyPrefab
			// at WildBody makes this AI master spawn the survivor body instead of the clay one.
			WildGanger = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/charactermasters/ClayBruiserMaster"), "WildMonsterMaster", true);
			WildGanger.GetComponent<CharacterMaster>().bodyPrefab = WildBody;
			PackLoader.masterPrefabs.Add(WildGanger);
		}

		  /// <summary>
		  /// Copies the first two display rules of the NovaOnHeal item onto this model, so the
		  /// pieces show without the item being held.
		  /// </summary>
		  public class ApplyHorns : MonoBehaviour
    {
        private CharacterModel model;
        private ChildLocator childLocator;
        public void Start()
        {
            // The model and locator are looked up in the children because the model sits below the
            // body root.
            model = GetComponentInChildren<CharacterModel>();
            childLocator = GetComponentInChildren<ChildLocator>();
            AddHorns();
        }
        public void AddHorns()
        {
            DisplayRuleGroup rulegroup = model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.NovaOnHeal);
            // Nothing is added unless the group has at least two rules, which keeps the index of 1
            // in range; a group with a single rule adds nothing.
            if (rulegroup.rules.Length > 1)
            {
                // Each rule names a child transform by its ChildLocator name. A name that isn't
                // found gives a null that fails the check below, and only that piece is skipped.
                Transform parent = childLocator.FindChild(rulegroup.rules[0].childName);

                if (parent)
                {
                    Apply(model, rulegroup.rules[0].followerPrefab, parent, rulegroup.rules[0].localPos, Quaternion.Euler(rulegroup.rules[0].localAngles), rulegroup.rules[0].localScale);
                }

                Transform secondParent = childLocator.FindChild(rulegroup.rules[1].childName);
                if (secondParent)
                {
                    Apply(model, rulegroup.rules[1].followerPrefab, secondParent, rulegroup.rules[1].localPos, Quaternion.Euler(rulegroup.rules[1].localAngles), rulegroup.rules[1].localScale);
                }

            }
        }

        /// <summary>
        /// Places the prefab copy under parent using the rule's local position, rotation and scale.
        /// </summary>
        public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
        {
            GameObject g = Instantiate(prefab.gameObject, parent);
            g.transform.localPosition = localPosition;
            g.transform.localRotation = localRotation;
            g.transform.localScale = localScale;
            LimbMatcher limbMatcher = g.GetComponent<LimbMatcher>();
            // A LimbMatcher on the copy gets the cached child locator so it can find the limbs it
            // should follow; this is skipped when either one is missing.
            if (limbMatcher && childLocator)
            {
                limbMatcher.SetChildLocator(childLocator);
            }
        }
    }
}
}
