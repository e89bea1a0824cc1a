/*
 * Builds a playable survivor by cloning the MercBody prefab, restyling the clone and giving it
 * four new skill slots. TheSurvivor fills the two public fields and queues the body and a new
 * SurvivorDef on PackLoader's lists. SkillSetup then works only on MentalBody, so it needs
 * TheSurvivor to have run. Each AddSkill call creates a SkillDef and a one-variant SkillFamily,
 * registers both through LoadoutAPI, and attaches them to a new GenericSkill on the body.
 */
using System;
using UnityEngine;
using R2API;
using R2API.Utils;
using EntityStates;
using RoR2;
using RoR2.Skills;

namespace ThePack
{
    /// <summary>
    /// Builds The Mental: a survivor cloned from MercBody whose kit is the MainSword states.
    /// </summary>
    public static class PackMental
    {
        /// <summary>
        /// Both stay null until TheSurvivor runs; MentalDisplay is Merc's own display asset, not a
        /// copy.
        /// </summary>
        public static GameObject MentalBody;
        public static GameObject MentalDisplay;

        internal static void MentalSetup()
        {
            // The skills are attached to MentalBody, so the body must be cloned first.
            TheSurvivor();
            SkillSetup();
        }

        internal static void TheSurvivor()
        {
            // The clone keeps every MercBody component, so anything not overwritten below, such as
            // state machines and model, is Merc's.
            MentalBody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody"), "Mental_survivor");
            PrefabAPI.RegisterNetworkPrefab(MentalBody);

            // Damage can no longer push this body into the hit-stun state.
            MentalBody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
            MentalBody.tag = "Player";
            // Keeps MercBody's second skin as the only one.
            MentalBody.GetComponentInChildren<ModelSkinController>().skins = new SkinDef[] { Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().GetComponent<ModelSkinController>().skins[1] };
            // Loaded, not cloned, so any change made to this object would also change Merc's
            // display.
            MentalDisplay = Resources.Load<GameObject>("Prefabs/Characterdisplays/MercDisplay");

            // The same stat block as the BladeDancer, which clones the same body.
            var bc = MentalBody.GetComponent<CharacterBody>();
            // Setting a component's name renames its GameObject, so the prefab becomes "The
            // Mental" instead of the "Mental_survivor" given to InstantiateClone.
            bc.name = "The Mental";
            bc.baseNameToken = "The Mental";
            // Plain assignment replaces every flag the clone inherited from Merc instead of adding
            // one.
            bc.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            bc.baseMaxHealth = 400;
            bc.levelMaxHealth = 20;
            bc.baseRegen = 6;
            bc.levelRegen = 1;
            bc.baseDamage = 8;
            bc.levelDamage = 1.5f;
            bc.baseArmor = 100f;
            bc.baseJumpPower = 15f;
            bc.baseCrit = 5f;
            bc.levelCrit = 0.75f;
            bc.baseMoveSpeed = 8;
            bc.baseAttackSpeed = 10f;
            bc.autoCalculateLevelStats = true;
            bc.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/HereticBody").GetComponent<CharacterBody>().crosshairPrefab;
            bc.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;

            SurvivorDef sDef = ScriptableObject.CreateInstance<SurvivorDef>();
            sDef.cachedName = "The_Mental";
            sDef.descriptionToken = Environment.NewLine + Environment.NewLine;
            sDef.bodyPrefab = MentalBody;
            sDef.displayPrefab = MentalDisplay;
            sDef.outroFlavorToken = Environment.NewLine + Environment.NewLine;
            sDef.desiredSortPosition = 108f;

            // Nothing is handed to the game here; the def and body only join PackLoader's lists.
            PackLoader.survivorDefs.Add(sDef);
            PackLoader.bodyPrefabs.Add(MentalBody);
        }

        internal static void SkillSetup()
        {
            // The inherited skills go at once, so the four slots below are the only ones.
            foreach (GenericSkill skill in MentalBody.GetComponentsInChildren<GenericSkill>())
            {
                UnityEngine.Object.DestroyImmediate(skill);
            }

            SkillLocator sLocator = MentalBody.GetComponent<SkillLocator>();
            sLocator.primary = AddSkill(typeof(MainSword.Primary), "Mind Cut", "A blast around the blade that lifts The Mental on a hit", 0);
            sLocator.secondary = AddSkill(typeof(MainSword.Secondary), "Mind Sweep", "A wider blast around the blade that lifts The Mental on a hit", 1);
            // Unlike the other slots, this uses a game state, not one of the plug-in's MainSword
            // states.
            sLocator.utility = AddSkill(typeof(EntityStates.Huntress.BlinkState), "Mind Step", "The Mental blinks away", 2);
            sLocator.special = AddSkill(typeof(MainSword.Special), "Mind Break", "A burst of blades around The Mental that lifts it on a hit", 3);
        }

        /// <summary>
        /// One slot: a SkillDef on the "Weapon" machine in a one-variant family, with the icon of
        /// MercBody's skill at the same index.
        /// </summary>
        private static GenericSkill AddSkill(Type state, string skillName, string description, int iconIndex)
        {
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(state);
            // The state is queued on the body's EntityStateMachine whose customName is "Weapon".
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 1;
            // One stock, and because the cooldown starts on activation rather than on skill end,
            // the skill can be used again 0.5 s after it starts.
            skillDef.baseRechargeInterval = 0.5f;
            skillDef.beginSkillCooldownOnSkillEnd = false;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.PrioritySkill;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            // Reads the original MercBody prefab, not the stripped clone; iconIndex picks by
            // component order, so Mind Step, at 2, gets the icon of Merc's third GenericSkill.
            skillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponents<GenericSkill>()[iconIndex].skillFamily.defaultSkillDef.icon;
            skillDef.skillDescriptionToken = description;
            skillDef.skillName = skillName;
            skillDef.skillNameToken = skillName;
            LoadoutAPI.AddSkillDef(skillDef);

            GenericSkill slot = MentalBody.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            // The only variant stays empty until it is filled below through slot.skillFamily,
            // which by then is this same family.
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            // skillFamily has only a getter, so the private field is set by reflection.
            Reflection.SetFieldValue<SkillFamily>(slot, "_skillFamily", newFamily);
            slot.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            return slot;
        }
    }
}
