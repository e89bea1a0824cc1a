/*
 * A skill state that summons two WispSoulMaster minions for the user, each placed 5 units up and 5
 * units along world right from the user's position. After each summon, the minion body's base
 * stats are overwritten. Its inventory then receives the user's items plus 50 HealthDecay, 5
 * GhostOnKill and 5 Thorns. If the first summon fails, OnEnter returns before trying the second.
 * The state lasts 2 seconds divided by attack speed.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using EntityStates.BrotherMonster.Weapon;
using UnityEngine.Networking;
namespace NecroStuff
{
    public class Primary : BaseState
    {
        public float baseDuration = 2f;
        private float duration;
        public override void OnEnter()
        {
            base.OnEnter();
            // At attack speed 1 the caster is held for 2 seconds; at attack speed 2 it is held for
            // 1 second.
            duration = baseDuration / attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            StartAimMode(aimRay);

            //Spawn minion
            CharacterMaster damagedoner = new MasterSummon
            {
                masterPrefab = MasterCatalog.FindMasterPrefab("WispSoulMaster"),
                position = base.characterBody.transform.position + Vector3.up * 5 + Vector3.right * 5,
                rotation = base.characterBody.transform.rotation,
                summonerBodyObject = base.characterBody.gameObject,
                ignoreTeamMemberLimit = false
            }.Perform();
            // A missing master ends OnEnter here, so the second summon is skipped too.
            if (!damagedoner) return;
            damagedoner.GetBody().RecalculateStats();
            damagedoner.GetBody().baseDamage = 5;
            damagedoner.GetBody().baseAcceleration = 100;
            damagedoner.GetBody().baseMoveSpeed = 10;
            damagedoner.GetBody().baseMaxHealth = 150;
            damagedoner.GetBody().levelMaxHealth = 25;
            damagedoner.GetBody().baseAttackSpeed = 14;
            // The extra stacks are given after the copy, so they add to whatever counts were
            // copied from the user.
            damagedoner.inventory.CopyItemsFrom(base.characterBody.inventory);
            damagedoner.inventory.GiveItem(RoR2.RoR2Content.Items.HealthDecay, 50);
            damagedoner.inventory.GiveItem(RoR2.RoR2Content.Items.GhostOnKill, 5);
            damagedoner.inventory.GiveItem(RoR2.RoR2Content.Items.Thorns, 5);
            // The second minion spawns at the same offset as the first and gets identical stats
            // and items.
            CharacterMaster damagedoner1 = new MasterSummon
            {
                masterPrefab = MasterCatalog.FindMasterPrefab("WispSoulMaster"),
                position = base.characterBody.transform.position + Vector3.up * 5 + Vector3.right * 5,
                rotation = base.characterBody.transform.rotation,
                summonerBodyObject = base.characterBody.gameObject,
                ignoreTeamMemberLimit = false
            }.Perform();
            // If only this second summon fails, the first minion stays fully set up.
            if (!damagedoner1) return;
            damagedoner1.GetBody().RecalculateStats();
            damagedoner1.GetBody().baseDamage = 5;
            damagedoner1.GetBody().baseAcceleration = 100;
            damagedoner1.GetBody().baseMoveSpeed = 10;
            damagedoner1.GetBody().baseMaxHealth = 150;
            damagedoner1.GetBody().levelMaxHealth = 25;
            damagedoner1.GetBody().baseAttackSpeed = 14;
            damagedoner1.inventory.CopyItemsFrom(base.characterBody.inventory);
            damagedoner1.inventory.GiveItem(RoR2.RoR2Content.Items.HealthDecay, 50);
            damagedoner1.inventory.GiveItem(RoR2.RoR2Content.Items.GhostOnKill, 5);
            damagedoner1.inventory.GiveItem(RoR2.RoR2Content.Items.Thorns, 5);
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
