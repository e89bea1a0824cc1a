using EntityStates;
using R2API;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace ThePack
{
    /// <summary>
    /// Skill state that summons an allied Huntress copy next to the summoner, hands it the
    /// summoner's items and makes it lose health over time.
    /// </summary>
    public class Huntress : BaseState
    {
        /// <summary>
        /// Seconds the state lasts before it hands control back to the main state.
        /// </summary>
        public float baseDuration = 0.5f;
        private float duration;
        // The puppet's master prefab: cloned and registered on the first cast, summoned on every cast.
        private static GameObject puppetPrefab;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration;
            Ray aimray = base.GetAimRay();
            base.StartAimMode(aimray);
            // The summon is only created on the server, which also runs the state of a client's
            // body.
            if (UnityEngine.Networking.NetworkServer.active)
            {
                // Spawns 5 units up and 5 units along world +Z from the summoner, whichever
                // way the summoner faces: a summoner at (0,0,0) gives (0,5,5).
                CharacterMaster characterMaster = new MasterSummon
                {
                    masterPrefab = puppetPrefab ? puppetPrefab : (puppetPrefab = PrefabAPI.InstantiateClone(MasterCatalog.FindMasterPrefab("HuntressMonsterMaster"), "HuntressPuppet")),
                    position = base.characterBody.transform.position + Vector3.up * 5f + Vector3.forward * 5f,
                    summonerBodyObject = base.characterBody.gameObject,
                    ignoreTeamMemberLimit = false
                }.Perform();
                if (!characterMaster) return;
                // Stats are recalculated before the items below are added.
                characterMaster.GetBody().RecalculateStats();
                characterMaster.GetBody().baseNameToken = "Puppet Huntress";
                // The copy gets the summoner's items as they are at the moment of casting.
                characterMaster.inventory.CopyItemsFrom(base.characterBody.inventory);
                // 25 stacks of HealthDecay make the copy lose health steadily, so it expires
                // on its own.
                characterMaster.inventory.GiveItem(RoR2Content.Items.HealthDecay.itemIndex, 25);
            }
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

        public override InterruptPriority GetMinimumInterruptPriority() // override this if you want your state to be interrupted
        {
            return InterruptPriority.Skill;
        }
    }
}
