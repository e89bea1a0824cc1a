/*
 * A skill state that summons one ClayBruiserMaster beside the user and copies the user's inventory
 * to it. It then sets the minion's base attack speed to 2, base damage to 5 and per-level damage
 * to 0.5, and adds 25 HealthDecay. It ends after 3 seconds divided by attack speed.
 */
using EntityStates;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace Summonerskills.EntityStates
{
    public class MainSouls4 : BaseState
    {
        private float duration;
        public float baseDuration = 3f;
        public override void OnEnter()
        {
            base.OnEnter();
            // A caster at attack speed 3 is freed after 1 second.
            duration = baseDuration / base.attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            StartAimMode(aimRay);

            // The spawn point uses world up and world right, not the user's facing.
            var spawnResult1 = new MasterSummon
            {
                masterPrefab = MasterCatalog.FindMasterPrefab("ClayBruiserMaster"),
                position = base.characterBody.transform.position + Vector3.up * 5 + Vector3.right * 5,
                rotation = base.characterBody.transform.rotation,
                summonerBodyObject = base.characterBody.gameObject,
                ignoreTeamMemberLimit = false
            }.Perform();
            if (!spawnResult1) return;

            spawnResult1.GetBody().RecalculateStats();
            spawnResult1.inventory.CopyItemsFrom(base.characterBody.inventory);
            spawnResult1.GetBody().baseAttackSpeed = 2;
            spawnResult1.GetBody().baseDamage = 5;
            // Damage grows by 0.5 per level from a base of 5, so a level 5 body has 7 before
            // items.
            spawnResult1.GetBody().levelDamage = 0.5f;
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
