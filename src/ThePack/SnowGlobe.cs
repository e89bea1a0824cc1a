/*
 * Defines an instant skill state. On the authoritative instance it fires a 50-unit blast centred
 * on the user, and on every instance it spawns twelve networked ignite effects around the body.
 * Because baseDuration is 0, the duration is 0, so the authoritative instance returns to the main
 * state on its first FixedUpdate.
 */
using UnityEngine;
using RoR2;
using EntityStates;
using RoR2.Projectile;
using EntityStates.Commando.CommandoWeapon;
using EntityStates.ClayBruiser.Weapon;
using UnityEngine.Networking;
using R2API;

namespace ThePack
{
    public class SnowGlobe : BaseState
    {
        private float duration;
        /// <summary>
        /// Zero divided by any positive attack speed stays 0, so attack speed has no effect on how
        /// long the state lasts.
        /// </summary>
        public float baseDuration = 0;
        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = this.baseDuration / this.attackSpeedStat;
            if (base.isAuthority)
            {
                var blastAttack = new BlastAttack();
                // The blast covers a 50-unit radius around the transform position, not
                // corePosition.
                blastAttack.radius = 50;
                blastAttack.procCoefficient = 1f;
                blastAttack.position = base.transform.position;
                blastAttack.attacker = base.gameObject;
                // Util.CheckRoll rolls the body's crit chance (a percentage) and passes the master
                // along with it.
                blastAttack.crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master);
                // Every target in range takes 1 × damageStat, because FalloffModel.None removes
                // the reduction by distance. With damageStat 10, a target at 49 units takes the
                // same 10 as one at the centre.
                blastAttack.baseDamage = base.damageStat * 1f;
                blastAttack.falloffModel = BlastAttack.FalloffModel.None;
                // Deals damage with DamageType.Silent.
                blastAttack.damageType = DamageType.Silent;
                // The blast's team is read from the attacker, so it carries the user's team.
                blastAttack.teamIndex = TeamComponent.GetObjectTeam(blastAttack.attacker);
                blastAttack.Fire();
            }

            // The effects are created outside the authority check and with transmit set to true.
            // Together they form three rings of four, at 5, 15 and 10 units from corePosition
            // along the world axes, not along the direction the user faces. Each call loads the
            // prefab again.
            EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/HelfireIgniteEffect"), base.characterBody.corePosition + Vector3.back * 5, Quaternion.identity, true);
            EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/HelfireIgniteEffect"), base.characterBody.corePosition + Vector3.forward * 5, Quaternion.identity, true);
            EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/HelfireIgniteEffect"), base.characterBody.corePosition + Vector3.right * 5, Quaternion.identity, true);
            EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/HelfireIgniteEffect"), base.characterBody.corePosition + Vector3.left * 5, Quaternion.identity, true);

            EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/HelfireIgniteEffect"), base.characterBody.corePosition + Vector3.back * 15, Quaternion.identity, true);
            EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/HelfireIgniteEffect"), base.characterBody.corePosition + Vector3.forward * 15, Quaternion.identity, true);
            EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/HelfireIgniteEffect"), base.characterBody.corePosition + Vector3.right * 15, Quaternion.identity, true);
            EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/HelfireIgniteEffect"), base.characterBody.corePosition + Vector3.left * 15, Quaternion.identity, true);

            EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/HelfireIgniteEffect"), base.characterBody.corePosition + Vector3.back * 10, Quaternion.identity, true);
            EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/HelfireIgniteEffect"), base.characterBody.corePosition + Vector3.forward * 10, Quaternion.identity, true);
            EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/HelfireIgniteEffect"), base.characterBody.corePosition + Vector3.right * 10, Quaternion.identity, true);
            EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/HelfireIgniteEffect"), base.characterBody.corePosition + Vector3.left * 10, Quaternion.identity, true);
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // With a duration of 0, this is true on the first tick once fixedAge reaches 0.
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
