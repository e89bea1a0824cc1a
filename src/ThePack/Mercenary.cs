using EntityStates;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace ThePack
{
    /// <summary>
    /// Skill state that summons an allied Mercenary copy under the "MercPuppet" clone, named
    /// "Puppet Mercenary".
    /// </summary>
    public class Mercenary : BaseState
    {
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
                // Spawns 5 up and 5 along world +Z: a summoner at (0,0,0) gives (0,5,5).
                CharacterMaster characterMaster = new MasterSummon
                {
                    masterPrefab = puppetPrefab ? puppetPrefab : (puppetPrefab = PrefabAPI.InstantiateClone(MasterCatalog.FindMasterPrefab("MercMonsterMaster"), "MercPuppet")),
                    position = base.characterBody.transform.position + Vector3.up * 5f + Vector3.forward * 5f,
                    summonerBodyObject = base.characterBody.gameObject,
                    ignoreTeamMemberLimit = false
                }.Perform();
                if (!characterMaster) return;
                // Stats are recalculated before the name and items are set.
                characterMaster.GetBody().RecalculateStats();
                // Sets the copy's display name.
                characterMaster.GetBody().baseNameToken = "Puppet Mercenary";
                // Items are copied as they stand at the moment of casting.
                characterMaster.inventory.CopyItemsFrom(base.characterBody.inventory);
                // 25 HealthDecay stacks give the copy a limited life.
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
