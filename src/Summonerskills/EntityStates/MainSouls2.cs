/*
 * A skill state that summons one MiniMushroomMaster 5 units up and 5 units along world right from
 * the user, copies the user's inventory onto it and adds 25 HealthDecay. If the summon fails,
 * OnEnter returns early and nothing else changes, but the state still ends after 3 seconds divided
 * by attack speed.
 */
using EntityStates;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;


namespace Summonerskills.EntityStates
{
    public class MainSouls2 : BaseState
    {
        private float duration;
        public float baseDuration = 3f;

        public override void OnEnter()
        {
            base.OnEnter();
            // At attack speed 1.5 the caster is held for 2 seconds.
            duration = baseDuration / base.attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            StartAimMode(aimRay);

            // The offset uses world axes, so the spawn spot does not turn with the user.
            var spawnResult1 = new MasterSummon
            {
                masterPrefab = MasterCatalog.FindMasterPrefab("MiniMushroomMaster"),
                position = base.characterBody.transform.position + Vector3.up * 5 + Vector3.right * 5,
                rotation = base.characterBody.transform.rotation,
                summonerBodyObject = base.characterBody.gameObject,
                ignoreTeamMemberLimit = false
            }.Perform();
            if (!spawnResult1) return;

            spawnResult1.GetBody().RecalculateStats();
            spawnResult1.inventory.CopyItemsFrom(base.characterBody.inventory);
            // Given after the copy, so the 25 stacks add to any HealthDecay the user already
            // carried.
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
