/*
 * Entity state for one skill cast. It spawns a LoaderMonsterMaster near the caster as its summon
 * and gives it the caster's items and 25 HealthDecay. After half a second the authoritative
 * instance returns to the main state.
 */
using EntityStates;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace ThePack
{
    public class Loader : BaseState
    {
        public float baseDuration = 0.5f;
        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration;
            Ray aimray = base.GetAimRay();
            base.StartAimMode(aimray);
            // The offset uses world axes: a caster at (4, 0, -1) gets the summon at (4, 5, 4).
            CharacterMaster characterMaster = new MasterSummon
            {
                masterPrefab = MasterCatalog.FindMasterPrefab("LoaderMonsterMaster"),
                position = base.characterBody.transform.position + Vector3.up * 5f + Vector3.forward * 5f,
                summonerBodyObject = base.characterBody.gameObject,
                ignoreTeamMemberLimit = false
            }.Perform();
            // If Perform produced no master, which the applied team limit can cause, the rest is
            // skipped.
            if (!characterMaster) return;
            characterMaster.GetBody().RecalculateStats();
            characterMaster.inventory.CopyItemsFrom(base.characterBody.inventory);
            characterMaster.inventory.GiveItem(RoR2Content.Items.HealthDecay.itemIndex, 25);
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.fixedAge >= duration) // this is how you make states end
            {
                if (base.isAuthority)
                {
                    outer.SetNextStateToMain();
                }
            }
        }

        /// <summary>
        /// Returning Skill lets a state of Skill priority or higher interrupt this one.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() // override this if you want your state to be interrupted
        {
            return InterruptPriority.Skill;
        }
    }
}
