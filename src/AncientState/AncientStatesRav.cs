/*
 * Four skill states that call allied monsters into play near the caster. Primary, Secondary and
 * special summon two of one kind; Utility summons one. All the summoning happens once in OnEnter:
 * each summon's base stats are rewritten, the caster's items are copied onto it, HealthDecay
 * stacks are added so it dies off by itself, the caster becomes its AI leader, and it is given an
 * elite affix equipment. FixedUpdate only waits out a short delay scaled by attack speed, then the
 * authority returns the machine to its main state. The states share no data, and each new entry
 * spawns a fresh set.
 */
using RoR2;
using EntityStates;
using UnityEngine;
using RoR2.CharacterAI;


namespace AncientState
{
    /// <summary>
    /// Summons two LemurianBruiserMaster allies that carry the red affix equipment. Entering the
    /// state again spawns another pair and leaves the earlier one in place.
    /// </summary>
    public class Primary : BaseState
    {
        /// <summary>
        /// Seconds the state lasts, fixed at entry from baseDuration and the caster's attack speed.
        /// </summary>
        private float duration;
        public float baseDuration = 0.5f;

        public override void OnEnter()
        {
            base.OnEnter();
            // Higher attack speed shortens the state: with baseDuration 0.5 and attackSpeedStat
            // 1.25 it ends after 0.4 seconds, and at 2.0 after 0.25.
            this.duration = this.baseDuration / this.attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            // Turns the caster toward its aim direction for two seconds; the ray is used for
            // nothing else here.
            base.StartAimMode(aimRay, 2f, false);
            // Perform gives no master when the summon fails (a full team, or a peer that is not
            // the server); the state then summons nothing more.
            CharacterMaster characterMaster = new MasterSummon
            {
                masterPrefab = RoR2.MasterCatalog.FindMasterPrefab("LemurianBruiserMaster"),
                position = base.characterBody.transform.position + (Vector3.up * 5f) + (Vector3.right * 5f),
                rotation = base.characterBody.transform.rotation,
                summonerBodyObject = base.characterBody.gameObject,
                ignoreTeamMemberLimit = false,
                teamIndexOverride = TeamIndex.Player
            }.Perform();
            // After this early return the state still runs its timer and leaves normally, because
            // FixedUpdate does not depend on the summon.
            if (!characterMaster) return;
            // Stats are recalculated before the base fields are rewritten, so the values written
            // below are read only by a later recalculation, not by this one.
            characterMaster.GetBody().RecalculateStats();
            characterMaster.GetBody().baseDamage = 20f;
            characterMaster.GetBody().baseAcceleration = 100f;
            characterMaster.GetBody().baseMoveSpeed = 7f;
            characterMaster.GetBody().baseMaxHealth = 300f;
            // levelMaxHealth is added for each level above the first, so at level 5 the summon has
            // 300 + 4 × 25 = 400 maximum health before item bonuses.
            characterMaster.GetBody().levelMaxHealth = 25f;
            characterMaster.GetBody().baseAttackSpeed = 7f;
            // Copies the caster's item stacks onto the summon. The copy comes before the
            // HealthDecay stacks so that it cannot replace them.
            characterMaster.inventory.CopyItemsFrom(base.characterBody.inventory);
            // HealthDecay drains maximum health divided by the stack count each second, so 25
            // stacks give the summon roughly 25 seconds to live when nothing else heals it.
            characterMaster.inventory.GiveItem(RoR2.RoR2Content.Items.HealthDecay.itemIndex, 25);
            // Makes the caster's body the leader target of the summon's AI. GetComponent must find
            // a BaseAI on the master, or this line throws.
            characterMaster.gameObject.GetComponent<BaseAI>().leader.gameObject = (base.characterBody.gameObject);
            // The red affix equipment gives the summon that elite aspect for as long as it holds
            // it.
            characterMaster.inventory.SetEquipmentIndex(RoR2.RoR2Content.Equipment.AffixRed.equipmentIndex);

            // The second summon uses the same spawn point as the first: 5 units up and 5 along
            // world X from the caster. A caster at (10, 0, 3) therefore places both at (15, 5, 3).
            CharacterMaster characterMaster2 = new MasterSummon
            {
                masterPrefab = RoR2.MasterCatalog.FindMasterPrefab("LemurianBruiserMaster"),
                position = base.characterBody.transform.position + (Vector3.up * 5f) + (Vector3.right * 5f),
                rotation = base.characterBody.transform.rotation,
                summonerBodyObject = base.characterBody.gameObject,
                ignoreTeamMemberLimit = false,
                teamIndexOverride = TeamIndex.Player
            }.Perform();
            // If this summon fails, the first one stays in play, already configured.
            if (!characterMaster2) return;
            characterMaster2.GetBody().RecalculateStats();
            characterMaster2.GetBody().baseDamage = 20f;
            characterMaster2.GetBody().baseAcceleration = 100f;
            characterMaster2.GetBody().baseMoveSpeed = 7f;
            characterMaster2.GetBody().baseMaxHealth = 300f;
            characterMaster2.GetBody().levelMaxHealth = 25f;
            characterMaster2.GetBody().baseAttackSpeed = 7f;
            characterMaster2.inventory.CopyItemsFrom(base.characterBody.inventory);
            characterMaster2.inventory.GiveItem(RoR2.RoR2Content.Items.HealthDecay.itemIndex, 25);
            characterMaster2.gameObject.GetComponent<BaseAI>().leader.gameObject = (base.characterBody.gameObject);
            characterMaster2.inventory.SetEquipmentIndex(RoR2.RoR2Content.Equipment.AffixRed.equipmentIndex);
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority moves the state machine on. fixedAge counts seconds since entry,
            // so with a 0.4-second duration the switch comes on the first fixed step at or past
            // 0.4.
            if (base.fixedAge >= duration && base.isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// Only an interrupt of Skill priority or higher can cut this state short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }

    /// <summary>
    /// Same flow as Primary, but the pair summoned is GreaterWispMaster with the poison affix
    /// equipment; stats and item handling use Primary's values.
    /// </summary>
    public class Secondary : BaseState
    {
        private float duration;
        public float baseDuration = 0.5f;

        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = this.baseDuration / this.attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            base.StartAimMode(aimRay, 2f, false);
            // FindMasterPrefab looks the prefab up by name on every entry into the state.
            CharacterMaster characterMaster = new MasterSummon
            {
                masterPrefab = RoR2.MasterCatalog.FindMasterPrefab("GreaterWispMaster"),
                position = base.characterBody.transform.position + (Vector3.up * 5f) + (Vector3.right * 5f),
                rotation = base.characterBody.transform.rotation,
                summonerBodyObject = base.characterBody.gameObject,
                ignoreTeamMemberLimit = false,
                teamIndexOverride = TeamIndex.Player
            }.Perform();
            if (!characterMaster) return;
            characterMaster.GetBody().RecalculateStats();
            characterMaster.GetBody().baseDamage = 20f;
            characterMaster.GetBody().baseAcceleration = 100f;
            characterMaster.GetBody().baseMoveSpeed = 7f;
            characterMaster.GetBody().baseMaxHealth = 300f;
            characterMaster.GetBody().levelMaxHealth = 25f;
            // The base fields set here are the starting point for the summon's next stat
            // recalculation, not for the one already done above.
            characterMaster.GetBody().baseAttackSpeed = 7f;
            characterMaster.inventory.CopyItemsFrom(base.characterBody.inventory);
            // Also 25 stacks, so the wisps run out of health on the same rough 25-second clock as
            // Primary's lemurians.
            characterMaster.inventory.GiveItem(RoR2.RoR2Content.Items.HealthDecay.itemIndex, 25);
            characterMaster.gameObject.GetComponent<BaseAI>().leader.gameObject = (base.characterBody.gameObject);
            characterMaster.inventory.SetEquipmentIndex(RoR2.RoR2Content.Equipment.AffixPoison.equipmentIndex);

            CharacterMaster characterMaster2 = new MasterSummon
            {
                masterPrefab = RoR2.MasterCatalog.FindMasterPrefab("GreaterWispMaster"),
                position = base.characterBody.transform.position + (Vector3.up * 5f) + (Vector3.right * 5f),
                rotation = base.characterBody.transform.rotation,
                summonerBodyObject = base.characterBody.gameObject,
                ignoreTeamMemberLimit = false,
                teamIndexOverride = TeamIndex.Player
            }.Perform();
            if (!characterMaster2) return;
            characterMaster2.GetBody().RecalculateStats();
            characterMaster2.GetBody().baseDamage = 20f;
            characterMaster2.GetBody().baseAcceleration = 100f;
            characterMaster2.GetBody().baseMoveSpeed = 7f;
            characterMaster2.GetBody().baseMaxHealth = 300f;
            characterMaster2.GetBody().levelMaxHealth = 25f;
            characterMaster2.GetBody().baseAttackSpeed = 7f;
            characterMaster2.inventory.CopyItemsFrom(base.characterBody.inventory);
            characterMaster2.inventory.GiveItem(RoR2.RoR2Content.Items.HealthDecay.itemIndex, 25);
            characterMaster2.gameObject.GetComponent<BaseAI>().leader.gameObject = (base.characterBody.gameObject);
            // The second wisp also gets the poison affix, so both wisps carry the same equipment.
            characterMaster2.inventory.SetEquipmentIndex(RoR2.RoR2Content.Equipment.AffixPoison.equipmentIndex);
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Same timed exit as Primary: a caster with attack speed 2 leaves after 0.25 seconds.
            if (base.fixedAge >= duration && base.isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }

    /// <summary>
    /// Summons a single GrandparentMaster with the white affix equipment and higher base values
    /// than the other states.
    /// </summary>
    public class Utility : BaseState
    {
        private float duration;
        public float baseDuration = 0.5f;

        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = this.baseDuration / this.attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            base.StartAimMode(aimRay, 2f, false);
            // There is only one summon, so a failed Perform simply ends OnEnter with nothing
            // spawned.
            CharacterMaster characterMaster = new MasterSummon
            {
                masterPrefab = RoR2.MasterCatalog.FindMasterPrefab("GrandparentMaster"),
                position = base.characterBody.transform.position + (Vector3.up * 5f) + (Vector3.right * 5f),
                rotation = base.characterBody.transform.rotation,
                summonerBodyObject = base.characterBody.gameObject,
                ignoreTeamMemberLimit = false,
                teamIndexOverride = TeamIndex.Player
            }.Perform();
            if (!characterMaster) return;
            characterMaster.GetBody().RecalculateStats();
            // Base damage 200 is ten times the lemurian and wisp value, and goes with 600 base
            // health and a base speed of 15.
            characterMaster.GetBody().baseDamage = 200f;
            characterMaster.GetBody().baseAcceleration = 100f;
            characterMaster.GetBody().baseMoveSpeed = 15f;
            characterMaster.GetBody().baseMaxHealth = 600f;
            characterMaster.GetBody().levelMaxHealth = 25f;
            characterMaster.GetBody().baseAttackSpeed = 15f;
            characterMaster.inventory.CopyItemsFrom(base.characterBody.inventory);
            // 35 HealthDecay stacks give this larger summon about 35 seconds before its health
            // runs out, longer than the 25 seconds of the pairs.
            characterMaster.inventory.GiveItem(RoR2.RoR2Content.Items.HealthDecay.itemIndex, 35);
            characterMaster.gameObject.GetComponent<BaseAI>().leader.gameObject = (base.characterBody.gameObject);
            // The white affix equipment gives the summon that elite aspect while it holds it.
            characterMaster.inventory.SetEquipmentIndex(RoR2.RoR2Content.Equipment.AffixWhite.equipmentIndex);
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.fixedAge >= duration && base.isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }

    /// <summary>
    /// Summons two ElectricWormMaster allies, each scaled up twenty times, with the blue affix
    /// equipment and the shortest HealthDecay lifespan of the four states.
    /// </summary>
    public class special : BaseState
    {
        private float duration;
        public float baseDuration = 0.5f;

        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = this.baseDuration / this.attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            base.StartAimMode(aimRay, 2f, false);
            CharacterMaster characterMaster = new MasterSummon
            {
                masterPrefab = RoR2.MasterCatalog.FindMasterPrefab("ElectricWormMaster"),
                position = base.characterBody.transform.position + (Vector3.up * 5f) + (Vector3.right * 5f),
                rotation = base.characterBody.transform.rotation,
                summonerBodyObject = base.characterBody.gameObject,
                ignoreTeamMemberLimit = false,
                teamIndexOverride = TeamIndex.Player
            }.Perform();
            if (!characterMaster) return;
            // Scales the model base by 20 on every axis, so a unit-scale model becomes (20, 20,
            // 20). The stats are set separately below.
            characterMaster.GetBody().GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.localScale = Vector3.one * 20f;
            characterMaster.GetBody().RecalculateStats();
            characterMaster.GetBody().baseDamage = 200f;
            characterMaster.GetBody().baseAcceleration = 100f;
            characterMaster.GetBody().baseMoveSpeed = 15f;
            // Health stays at 300 here, while damage and speed match Utility's 200 and 15.
            characterMaster.GetBody().baseMaxHealth = 300f;
            characterMaster.GetBody().levelMaxHealth = 25f;
            characterMaster.GetBody().baseAttackSpeed = 7f;
            characterMaster.inventory.CopyItemsFrom(base.characterBody.inventory);
            // Only 15 HealthDecay stacks, so each worm lasts around 15 seconds.
            characterMaster.inventory.GiveItem(RoR2.RoR2Content.Items.HealthDecay.itemIndex, 15);
            characterMaster.gameObject.GetComponent<BaseAI>().leader.gameObject = (base.characterBody.gameObject);
            characterMaster.inventory.SetEquipmentIndex(RoR2.RoR2Content.Equipment.AffixBlue.equipmentIndex);

            // The second worm spawns at the same point as the first and gets the same scale and
            // settings.
            CharacterMaster characterMaster2 = new MasterSummon
            {
                masterPrefab = RoR2.MasterCatalog.FindMasterPrefab("ElectricWormMaster"),
                position = base.characterBody.transform.position + (Vector3.up * 5f) + (Vector3.right * 5f),
                rotation = base.characterBody.transform.rotation,
                summonerBodyObject = base.characterBody.gameObject,
                ignoreTeamMemberLimit = false,
                teamIndexOverride = TeamIndex.Player
            }.Perform();
            if (!characterMaster2) return;
            characterMaster2.GetBody().GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.localScale = Vector3.one * 20f;
            characterMaster2.GetBody().RecalculateStats();
            characterMaster2.GetBody().baseDamage = 200f;
            characterMaster2.GetBody().baseAcceleration = 100f;
            characterMaster2.GetBody().baseMoveSpeed = 15f;
            characterMaster2.GetBody().baseMaxHealth = 300f;
            characterMaster2.GetBody().levelMaxHealth = 25f;
            characterMaster2.GetBody().baseAttackSpeed = 7f;
            characterMaster2.inventory.CopyItemsFrom(base.characterBody.inventory);
            characterMaster2.inventory.GiveItem(RoR2.RoR2Content.Items.HealthDecay.itemIndex, 15);
            characterMaster2.gameObject.GetComponent<BaseAI>().leader.gameObject = (base.characterBody.gameObject);
            characterMaster2.inventory.SetEquipmentIndex(RoR2.RoR2Content.Equipment.AffixBlue.equipmentIndex);
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Exit timing is the same attack-speed-scaled 0.5 seconds as in the other three
            // states.
            if (base.fixedAge >= duration && base.isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// Skill priority, as in the other states: weaker interrupts cannot end the summon state
        /// early.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
