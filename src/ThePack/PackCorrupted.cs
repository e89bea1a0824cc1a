/*
 * Builds a playable character at load time by cloning the Huntress body prefab, retuning its stats
 * and skin, replacing all of its skills, and creating an AI master that drives it; the results go
 * into the survivor, body and master lists on PackLoader. The static CorruptedBody set by
 * TheSurvivor is the shared state that SkillSetup, the four slot setups and CreateMaster all read.
 * That is why CorruptedSetup runs TheSurvivor first. Each slot setup follows one pattern: build a
 * SkillDef, register it with LoadoutAPI, add a GenericSkill to the body, and give that skill a new
 * one-variant SkillFamily. ApplyHorns is added to the body prefab, and when each spawned instance
 * starts it copies chosen item display models onto that instance's bones.
 */
using System;
using System.Linq;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using R2API;
using R2API.Utils;
using System.Runtime.CompilerServices;
using On;
using EntityStates;
using EntityStates.Huntress.HuntressWeapon;
using EntityStates.GrandParentBoss;
using UnityEngine.Assertions;
using EntityStates.Merc;
using EntityStates.VagrantMonster;
using EntityStates.Huntress;
using UnityEngine.Networking;
using MonoMod.Utils;
using Random = System.Random;

namespace ThePack
{
	public static class PackCorrupted
	{
		/// <summary>
		/// Entry point. The order is required because SkillSetup and CreateMaster dereference
		/// CorruptedBody, which stays null until TheSurvivor assigns it.
		/// </summary>
		internal static void CorruptedSetup()
		{
			PackCorrupted.TheSurvivor();
			PackCorrupted.SkillSetup();
			PackCorrupted.CreateMaster();
		}

		internal static void TheSurvivor()
		{
			// InstantiateClone copies the Huntress prefab under a new name, so the edits below
			// change only the copy. RegisterNetworkPrefab lets the copy be spawned over the
			// network.
			PackCorrupted.CorruptedBody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/HuntressBody"), "Corrupted_survivor");
			PrefabAPI.RegisterNetworkPrefab(PackCorrupted.CorruptedBody);
			// Turning off hit stun and freezing on SetStateOnHurt stops damage or freeze effects
			// from forcing the body into those states.
			PackCorrupted.CorruptedBody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
			PackCorrupted.CorruptedBody.GetComponent<SetStateOnHurt>().canBeFrozen = false;
			PackCorrupted.CorruptedBody.tag = "Player";
			// Replaces the skin list with one entry, the Huntress's skin at index 1. This throws
			// if the Huntress has fewer than two skins.
			PackCorrupted.CorruptedBody.GetComponentInChildren<ModelSkinController>().skins = new SkinDef[]
			{
				Resources.Load<GameObject>("Prefabs/CharacterBodies/HuntressBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().GetComponent<ModelSkinController>().skins[1]
			};
			// The display prefab is the Huntress's own and not a clone, so character select shows
			// the unmodified Huntress model.
			PackCorrupted.CorruptedDisplay = Resources.Load<GameObject>("Prefabs/Characterdisplays/HuntressDisplay");
			CharacterBody component = PackCorrupted.CorruptedBody.GetComponent<CharacterBody>();
			component.name = "The Corrupted";
			component.baseNameToken = "The Corrupted";
			// This is an assignment, not an OR, so any flags the Huntress body had are replaced by
			// ImmuneToExecutes alone.
			component.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
			// With autoCalculateLevelStats on, each level value is added once per level past the
			// first. For example, at level 3 max health is 400 + 2 × 20 = 440 before items.
			component.baseMaxHealth = 400f;
			component.levelMaxHealth = 20f;
			component.baseRegen = 5f;
			component.levelRegen = 0.4f;
			component.baseDamage = 5f;
			component.levelDamage = 0.5f;
			component.baseArmor = 70f;
			component.baseJumpPower = 15f;
			component.baseCrit = 5f;
			component.levelCrit = 0.75f;
			component.baseMoveSpeed = 8f;
			component.baseAttackSpeed = 5f;
			component.autoCalculateLevelStats = true;
			// The crosshair and drop pod come from the Croco body, and move-speed growth comes
			// from the Loader body, so these follow whatever those prefabs hold.
			component.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().crosshairPrefab;
			component.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
			component.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;
			// Start on ApplyHorns runs for each spawned instance, not now during setup.
			PackCorrupted.CorruptedBody.AddComponent<PackCorrupted.ApplyHorns>();
			// Name, description and outro tokens are given as literal strings. The definition only
			// takes effect once PackLoader uses survivorDefs.
			SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
			survivorDef.cachedName = "The_Corrupted";
			survivorDef.descriptionToken = "The Coruppted is strong and i hate it\n\n< ! > Has high defense but doesnt heal on kill instead goes into a rage mode \n\n< ! > Shadow Walks around the battlefield to shanks enemies\n\n< ! > Shot soul infused arrows at enemies causing extremely faster reload and damage";
			survivorDef.bodyPrefab = PackCorrupted.CorruptedBody;
			survivorDef.displayPrefab = PackCorrupted.CorruptedDisplay;
			survivorDef.outroFlavorToken = "The Corrupted escaped on a giant storm ";
			// Sets where this survivor appears among the others in the character select order.
			survivorDef.desiredSortPosition = 107f;
			PackLoader.survivorDefs.Add(survivorDef);
			PackLoader.bodyPrefabs.Add(PackCorrupted.CorruptedBody);
		}

		internal static void SkillSetup()
		{
			// Destroys every GenericSkill on the body and its children, so the four setups below
			// create the only skill components. DestroyImmediate removes them at once instead of
			// at the end of the frame, so they are gone before the new ones are added.
			GenericSkill[] components = PackCorrupted.CorruptedBody.GetComponentsInChildren<GenericSkill>();
			for (int i = 0; i < components.Length; i++)
			{
				UnityEngine.Object.DestroyImmediate(components[i]);
			}
			SkillLocator component = PackCorrupted.CorruptedBody.GetComponent<SkillLocator>();
			PackCorrupted.PrimarySetup();
			PackCorrupted.SecondarySetup();
			PackCorrupted.UtilitySetup();
			PackCorrupted.SpecialSetup();
		}

		internal static void PrimarySetup()
		{
			SkillLocator component = PackCorrupted.CorruptedBody.GetComponent<SkillLocator>();
			SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
			// Reuses the Huntress flurry arrow state. With a zero recharge interval and one stock,
			// fire rate depends on how long that state runs, not on a cooldown.
			skillDef.activationState = new SerializableEntityStateType(typeof(FireFlurrySeekingArrow));
			skillDef.activationStateMachineName = "Weapon";
			skillDef.baseMaxStock = 1;
			skillDef.baseRechargeInterval = 0f;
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
			// Takes the icon from variant 1 of the Bandit2 secondary family. This throws if that
			// family has fewer than two variants.
			skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body").GetComponentInChildren<SkillLocator>().secondary.skillFamily.variants[1].skillDef.icon;
			skillDef.skillDescriptionToken = "The Corrupted shot her soul infused arrows";
			skillDef.skillName = "Soul Arrows";
			skillDef.skillNameToken = "Soul Arrows";
			LoadoutAPI.AddSkillDef(skillDef);
			// The new GenericSkill goes on the root object, where the SkillLocator also lives.
			component.primary = PackCorrupted.CorruptedBody.AddComponent<GenericSkill>();
			SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
			skillFamily.variants = new SkillFamily.Variant[1];
			LoadoutAPI.AddSkillFamily(skillFamily);
			// skillFamily is read through a property, so the private _skillFamily field is written
			// by reflection. This must happen before the next statement, which reaches the family
			// through that property.
			component.primary.SetFieldValue<SkillFamily>("_skillFamily", skillFamily);
			// Fills in place the only slot of the array already held by the registered family. The
			// viewable node is keyed by the skill name token.
			component.primary.skillFamily.variants[0] = new SkillFamily.Variant
			{
				skillDef = skillDef,
				viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
			};
		}

		internal static void SecondarySetup()
		{
			SkillLocator component = PackCorrupted.CorruptedBody.GetComponent<SkillLocator>();
			SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
			// Uses the Merc Evis state. Because mustKeyPress is true, holding the key does not
			// repeat the skill, and the one-second cooldown starts only after the state ends.
			skillDef.activationState = new SerializableEntityStateType(typeof(Evis));
			skillDef.activationStateMachineName = "Weapon";
			skillDef.baseMaxStock = 1;
			skillDef.baseRechargeInterval = 1f;
			skillDef.beginSkillCooldownOnSkillEnd = true;
			skillDef.canceledFromSprinting = false;
			skillDef.fullRestockOnAssign = true;
			skillDef.interruptPriority = InterruptPriority.PrioritySkill;
			skillDef.isCombatSkill = true;
			skillDef.mustKeyPress = true;
			skillDef.cancelSprintingOnActivation = false;
			skillDef.rechargeStock = 1;
			skillDef.requiredStock = 1;
			skillDef.stockToConsume = 1;
			skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body").GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[0].skillDef.icon;
			skillDef.skillDescriptionToken = "The Corrupted enters a frenzy attacking all enemys in the area around her";
			skillDef.skillName = "Shadow Walk";
			skillDef.skillNameToken = "Shadow Walk";
			LoadoutAPI.AddSkillDef(skillDef);
			component.secondary = PackCorrupted.CorruptedBody.AddComponent<GenericSkill>();
			SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
			skillFamily.variants = new SkillFamily.Variant[1];
			LoadoutAPI.AddSkillFamily(skillFamily);
			component.secondary.SetFieldValue<SkillFamily>("_skillFamily", skillFamily);
			component.secondary.skillFamily.variants[0] = new SkillFamily.Variant
			{
				skillDef = skillDef,
				viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
			};
		}

		internal static void UtilitySetup()
		{
			SkillLocator component = PackCorrupted.CorruptedBody.GetComponent<SkillLocator>();
			SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
			// BlinkState runs on the same "Weapon" state machine as the other skills, so it cannot
			// overlap an attack on that machine. Marking it non-combat means using it does not
			// count as a combat action.
			skillDef.activationState = new SerializableEntityStateType(typeof(BlinkState));
			skillDef.activationStateMachineName = "Weapon";
			skillDef.baseMaxStock = 1;
			skillDef.baseRechargeInterval = 1f;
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
			// Index 2 picks the third GenericSkill on the Huntress root by component order, so
			// this depends on how those components are ordered.
			skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/HuntressBody").GetComponents<GenericSkill>()[2].skillFamily.defaultSkillDef.icon;
			skillDef.skillDescriptionToken = "The corrupted shifts onward";
			skillDef.skillName = "Shadow Step";
			skillDef.skillNameToken = "Shadow Step";
			LoadoutAPI.AddSkillDef(skillDef);
			component.utility = PackCorrupted.CorruptedBody.AddComponent<GenericSkill>();
			SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
			skillFamily.variants = new SkillFamily.Variant[1];
			LoadoutAPI.AddSkillFamily(skillFamily);
			component.utility.SetFieldValue<SkillFamily>("_skillFamily", skillFamily);
			component.utility.skillFamily.variants[0] = new SkillFamily.Variant
			{
				skillDef = skillDef,
				viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
			};
		}

		internal static void SpecialSetup()
		{
			SkillLocator component = PackCorrupted.CorruptedBody.GetComponent<SkillLocator>();
			SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
			// Unlike the other three skills, this one has a 15-second cooldown and is not fully
			// restocked when assigned.
			skillDef.activationState = new SerializableEntityStateType(typeof(buffs.Cloaking));
			skillDef.activationStateMachineName = "Weapon";
			skillDef.baseMaxStock = 1;
			skillDef.baseRechargeInterval = 15f;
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
			// Index 4 picks the fifth GenericSkill on the Croco root by component order.
			skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponents<GenericSkill>()[4].skillFamily.defaultSkillDef.icon;
			skillDef.skillDescriptionToken = "The Corrupted breaks from her dormant increasing her damage and attack speed";
			skillDef.skillName = "Dormant Breakdown";
			skillDef.skillNameToken = "Dormant Breakdown";
			LoadoutAPI.AddSkillDef(skillDef);
			component.special = PackCorrupted.CorruptedBody.AddComponent<GenericSkill>();
			SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
			skillFamily.variants = new SkillFamily.Variant[1];
			LoadoutAPI.AddSkillFamily(skillFamily);
			component.special.SetFieldValue<SkillFamily>("_skillFamily", skillFamily);
			component.special.skillFamily.variants[0] = new SkillFamily.Variant
			{
				skillDef = skillDef,
				viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
			};
		}

		internal static void CreateMaster()
		{
			// Clones the ClayBruiser master, so its AI setup drives the new body. The final true
			// registers the clone as a network prefab.
			PackCorrupted.Corruptedganger = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/charactermasters/ClayBruiserMaster"), "CorruptedMonsterMaster", true);
			// Pointing bodyPrefab at the Corrupted body makes this master spawn it.
			PackCorrupted.Corruptedganger.GetComponent<CharacterMaster>().bodyPrefab = PackCorrupted.CorruptedBody;
			PackLoader.masterPrefabs.Add(PackCorrupted.Corruptedganger);
		}

		/// <summary>
		/// Assigned by TheSurvivor and read by every later setup step.
		/// </summary>
		public static GameObject CorruptedBody;

		public static GameObject CorruptedDisplay;

		/// <summary>
		/// AI master prefab made by CreateMaster and added to PackLoader.masterPrefabs.
		/// </summary>
		public static GameObject Corruptedganger;

		/// <summary>
		/// Runs per body instance and attaches copies of four item display models, each placed by
		/// the first rule (or, for AffixRed, the first two rules) of that item's display rule
		/// group.
		/// </summary>
		public class ApplyHorns : MonoBehaviour
		{
			private CharacterModel model;
			private ChildLocator childLocator;
			/// <summary>
			/// Caches the model and child locator before the four AddHorns calls, which read both.
			/// Each call checks only the model.
			/// </summary>
			public void Start()
			{
				this.model = base.GetComponentInChildren<CharacterModel>();
				this.childLocator = base.GetComponentInChildren<ChildLocator>();
				AddHorns();
				AddHorns2();
				AddHorns3();
				AddHorns4();
			}
			public void AddHorns()
			{
				if (this.model)
				{
					// Looks up the CritGlasses display rules on this model's rule set and uses
					// only the first rule.
					DisplayRuleGroup displayRuleGroup = this.model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.CritGlasses);

					if (displayRuleGroup.rules.Length != 0)
					{
						// Unlike AddHorns2, the bone found here is passed on without a check.
						// Unity's Instantiate with a null parent puts the copy at the scene root.
						Transform childObject = this.childLocator.FindChild(displayRuleGroup.rules[0].childName);
						this.Apply(this.model, displayRuleGroup.rules[0].followerPrefab, childObject, displayRuleGroup.rules[0].localPos, Quaternion.Euler(displayRuleGroup.rules[0].localAngles), displayRuleGroup.rules[0].localScale);

					}


				}
			}
			public void AddHorns2()
			{
				if (this.model)
				{
					DisplayRuleGroup displayRuleGroup = this.model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed);

					// Needs at least two rules because rules 0 and 1 are both read. Each bone is
					// checked on its own, so a missing one skips only its piece.
					if (displayRuleGroup.rules.Length > 1)
					{
						Transform childObject = this.childLocator.FindChild(displayRuleGroup.rules[0].childName);

						if (childObject)
						{
							this.Apply(this.model, displayRuleGroup.rules[0].followerPrefab, childObject, displayRuleGroup.rules[0].localPos, Quaternion.Euler(displayRuleGroup.rules[0].localAngles), displayRuleGroup.rules[0].localScale);
						}
						Transform secondChildObject = childLocator.FindChild(displayRuleGroup.rules[1].childName);
						if (secondChildObject)
						{
							this.Apply(this.model, displayRuleGroup.rules[1].followerPrefab, secondChildObject, displayRuleGroup.rules[1].localPos, Quaternion.Euler(displayRuleGroup.rules[1].localAngles), displayRuleGroup.rules[1].localScale);

						}


					}
				}
			}

			public void AddHorns3()
			{
				if (this.model)
				{
					// Same single-rule placement, using the GhostOnKill display rules.
					DisplayRuleGroup displayRuleGroup = this.model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.GhostOnKill);

					if (displayRuleGroup.rules.Length != 0)
					{
						Transform childObject = this.childLocator.FindChild(displayRuleGroup.rules[0].childName);
						this.Apply(this.model, displayRuleGroup.rules[0].followerPrefab, childObject, displayRuleGroup.rules[0].localPos, Quaternion.Euler(displayRuleGroup.rules[0].localAngles), displayRuleGroup.rules[0].localScale);

					}


				}
			}
			public void AddHorns4()
			{
				if (this.model)
				{
					// Same single-rule placement, using the Dagger display rules.
					DisplayRuleGroup displayRuleGroup = this.model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Items.Dagger);

					if (displayRuleGroup.rules.Length != 0)
					{
						Transform childObject = this.childLocator.FindChild(displayRuleGroup.rules[0].childName);
						this.Apply(this.model, displayRuleGroup.rules[0].followerPrefab, childObject, displayRuleGroup.rules[0].localPos, Quaternion.Euler(displayRuleGroup.rules[0].localAngles), displayRuleGroup.rules[0].localScale);

					}


				}
			}

			/// <summary>
			/// Instantiating under the parent makes the rule's position, rotation and scale
			/// relative to that bone. If the copy has a LimbMatcher, it is given the body's child
			/// locator so it can find the limbs it follows.
			/// </summary>
			public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(prefab.gameObject, parent);
				gameObject.transform.localPosition = localPosition;
				gameObject.transform.localRotation = localRotation;
				gameObject.transform.localScale = localScale;
				LimbMatcher limbMatcher = gameObject.GetComponent<LimbMatcher>();

				if (limbMatcher && this.childLocator)
				{
					limbMatcher.SetChildLocator(this.childLocator);
				}
			}
		}
	}
}
