/*
 * A skill state that plays the magma worm death sound and, on the server only, summons one
 * LemurianBruiserMaster 8 units above the user's core and 8 units along the aim direction. The
 * summoned body's model is scaled to 1.2, and its base stats, portrait and name tokens are
 * replaced before its stats are recalculated. Its inventory takes the user's items, plus 50
 * HealthDecay, 4 GhostOnKill and the AffixPoison equipment. The state ends after 2 seconds divided
 * by attack speed.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using EntityStates.MagmaWorm;
using UnityEngine.Networking;

namespace NecroStuff
{
    public class R : BaseState
    {
        public float baseDuration = 2f;
        private float duration;
        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            StartAimMode(aimRay);

            //Spawn minion
            Util.PlaySound(DeathState.deathSoundString, base.gameObject);
            // Summoning is limited to the server, so clients running this state only play the
            // sound and wait out the duration.
            if (NetworkServer.active)
            {
                // Aiming level puts the summon 8 units up and 8 units ahead of the core; aiming
                // straight down cancels the height and places it at core level.
                CharacterMaster damagedoner = new MasterSummon
                {
                    masterPrefab = MasterCatalog.FindMasterPrefab("LemurianBruiserMaster"),
                    position = base.characterBody.corePosition + Vector3.up * 8 + aimRay.direction * 8,
                    rotation = base.characterBody.transform.rotation,
                    summonerBodyObject = base.characterBody.gameObject,
                    ignoreTeamMemberLimit = false
                }.Perform();
                if (!damagedoner) return;
                // Scales the visual model by 1.2 on every axis.
                damagedoner.GetBody().GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.localScale = Vector3.one * 1.2f;
                damagedoner.GetBody().GetComponent<ChildLocator>();
                damagedoner.GetBody().baseDamage = 25;
                damagedoner.GetBody().baseMoveSpeed = 10;
                damagedoner.GetBody().baseMaxHealth = 400;
                damagedoner.GetBody().levelMaxHealth = 25;
                damagedoner.GetBody().baseAttackSpeed = 10;
                damagedoner.GetBody().portraitIcon = Resources.Load<Texture>("textures/itemicons/textalismanicon");
                damagedoner.GetBody().baseNameToken = "<#79eb00>ROTTEN GOD";
                damagedoner.GetBody().subtitleNameToken = "<#79eb00>ROTTEN GOD";
                // Recalculation comes after the base values are replaced, so the new damage, speed
                // and health feed into the computed stats.
                damagedoner.GetBody().RecalculateStats();
                damagedoner.inventory.CopyItemsFrom(base.characterBody.inventory);
                damagedoner.inventory.GiveItem(RoR2.RoR2Content.Items.HealthDecay, 50);
                damagedoner.inventory.SetEquipmentIndex(RoR2.RoR2Content.Equipment.AffixPoison.equipmentIndex);
                damagedoner.inventory.GiveItem(RoR2.RoR2Content.Items.GhostOnKill, 4);
            }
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
