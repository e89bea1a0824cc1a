/*
 * Entity state for one skill cast. The server summons a puppet from a cloned EngiMonsterMaster
 * prefab and renames it. The puppet gets the caster's items and equipment plus 25 HealthDecay. The
 * state lasts half a second before the authoritative instance returns to the main state.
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
    public class Engineer : BaseState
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
            // Runs only on the server.
            if (UnityEngine.Networking.NetworkServer.active)
            {
                // The spawn point is the caster's position plus (0, 5, 5) in world axes, so the
                // caster's facing does not move it.
                CharacterMaster characterMaster = new MasterSummon
                {
                    masterPrefab = puppetPrefab ? puppetPrefab : (puppetPrefab = PrefabAPI.InstantiateClone(MasterCatalog.FindMasterPrefab("EngiMonsterMaster"), "PuppetEngie")),
                    position = base.characterBody.transform.position + Vector3.up * 5f + Vector3.forward * 5f,
                    summonerBodyObject = base.characterBody.gameObject,
                    ignoreTeamMemberLimit = false
                }.Perform();
                if (!characterMaster) return;
                characterMaster.GetBody().RecalculateStats();
                characterMaster.GetBody().baseNameToken = "<#b800ff>Puppet Enigneer";
                characterMaster.inventory.CopyItemsFrom(base.characterBody.inventory);
                // Besides the items, the caster's equipment is copied too.
                characterMaster.inventory.CopyEquipmentFrom(base.characterBody.inventory);
                // This is added last, so the 25 decay stacks come on top of what the copies set.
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
                // Only the authority changes state; other instances wait for the synced change.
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
