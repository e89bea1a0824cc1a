/*
 * A skill state that summons one LemurianBruiserMaster beside the user, replaces its base max
 * health, per-level max health and base attack speed, copies the user's inventory to it and adds
 * 25 HealthDecay. The duration is 3 seconds divided by attack speed.
 */
using EntityStates;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace Summonerskills.EntityStates
{
    public class MainSouls3 : BaseState
    {
        private float duration;
        public float baseDuration = 3f;
        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / base.attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            StartAimMode(aimRay);

            var spawnResult1 = new MasterSummon
            {
                masterPrefab = MasterCatalog.FindMasterPrefab("LemurianBruiserMaster"),
                position = base.characterBody.transform.position + Vector3.up * 5 + Vector3.right * 5,
                rotation = base.characterBody.transform.rotation,
                summonerBodyObject = base.characterBody.gameObject,
                ignoreTeamMemberLimit = false
            }.Perform();
            // A failed summon ends OnEnter here, but the timer still runs and the state exits
            // normally.
            if (!spawnResult1) return;

            // Stats are recalculated before the base values below are replaced, so those values
            // reach the computed stats only on the body's next recalculation.
            spawnResult1.GetBody().RecalculateStats();
            spawnResult1.GetBody().baseMaxHealth = 150;
            spawnResult1.GetBody().baseAttackSpeed = 10; 
            // With a base of 150 and 10 per level, a level 3 body has 170 base max health before
            // items.
            spawnResult1.GetBody().levelMaxHealth = 10;
            spawnResult1.inventory.CopyItemsFrom(base.characterBody.inventory);
            spawnResult1.inventory.GiveItem(RoR2.RoR2Content.Items.HealthDecay, 25);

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
            return InterruptPriority.PrioritySkill;
        }
    }
}
