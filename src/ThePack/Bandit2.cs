/*
 * Entity state for one skill cast. On the server it spawns a puppet from a cloned
 * Bandit2MonsterMaster prefab near the caster, renames the spawned body, copies the caster's items
 * into it and adds 25 HealthDecay. After half a second the authoritative instance returns the
 * machine to its main state.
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
    public class Bandit2 : BaseState
    {
        public float baseDuration = 0.5f;
        private float duration;
        // The puppet's master prefab: cloned and registered on the first cast, summoned on every cast.
        private static GameObject puppetPrefab;
        private TemporaryVisualEffect stalk;
        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration;
            Ray aimray = base.GetAimRay();
            base.StartAimMode(aimray);
            if (UnityEngine.Networking.NetworkServer.active)
            {
                // Unity's bool test on the static field also treats a destroyed clone as missing,
                // and a new clone is then made. This puppet spawns 2.5 units up rather than 5: a
                // caster at (0, 0, 0) gives (0, 2.5, 5).
                CharacterMaster characterMaster = new MasterSummon
                {
                    masterPrefab = puppetPrefab ? puppetPrefab : (puppetPrefab = PrefabAPI.InstantiateClone(MasterCatalog.FindMasterPrefab("Bandit2MonsterMaster"), "PuppetBandit")),
                    position = base.characterBody.transform.position + Vector3.forward * 5f + Vector3.up * 2.5f,
                    summonerBodyObject = base.characterBody.gameObject,
                    ignoreTeamMemberLimit = false
                }.Perform();
                if (!characterMaster) return;
                characterMaster.GetBody().RecalculateStats();
                // The name is set on the spawned body only, after spawn; the cloned prefab keeps
                // its own token.
                characterMaster.GetBody().baseNameToken = "<#b800ff>Puppet Bandit";
                characterMaster.inventory.CopyItemsFrom(base.characterBody.inventory);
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
