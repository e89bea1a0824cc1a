/*
 * A short attack state. On entry it briefly adds the AffixRed buff. On the authority only, it
 * fires an armor-ignoring blast and a solar flare effect 10 units ahead along the aim ray.
 * FixedUpdate hands control back to the main state once a duration, shortened by attack speed, has
 * passed.
 */
using EntityStates;
using ThePack;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using static RoR2.BlastAttack;
using RoR2.Audio;

namespace ThePack
{
	public class FireGround : BaseState
    {
		public override void OnEnter()
        {
            base.OnEnter();
			// Faster attacks shorten the state: baseDuration 0.3 at attack speed 1.5 gives 0.2
			// seconds.
			this.duration = this.baseDuration / this.attackSpeedStat;
			Ray aimRay = base.GetAimRay();
            base.characterBody.AddTimedBuff(RoR2.RoR2Content.Buffs.AffixRed, 0.1f);

            if (base.isAuthority)
            {
                
                BlastAttack blastAttack = new BlastAttack();
                blastAttack.radius = 10f;
                blastAttack.procCoefficient = 1f;
                blastAttack.position = base.characterBody.corePosition + (aimRay.direction * 10f);
                blastAttack.attacker = base.gameObject;
                blastAttack.crit = Util.CheckRoll(this.characterBody.crit, this.characterBody.master);
                // Damage grows with the body's damage stat, so a damage stat of 12 gives 18. With
                // no falloff, every target in the 10 unit radius takes the full amount.
                blastAttack.baseDamage = this.damageStat * 1.5f;
                blastAttack.falloffModel = BlastAttack.FalloffModel.None;
                blastAttack.damageType = DamageType.BypassArmor;

                // The team comes from the attacker, so the body's own team is left out of the
                // blast.
                blastAttack.teamIndex = TeamComponent.GetObjectTeam(blastAttack.attacker);
                blastAttack.Fire();
            }
            // Only the authority spawns the effect; it is sent to the other peers.
            if (base.isAuthority) EffectManager.SpawnEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/ExplosionSolarFlare"), new EffectData
            {
                origin = base.characterBody.corePosition + (aimRay.direction * 10f),
                rotation = Quaternion.identity,
                scale = 50f
            }, true);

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
                return;
            }
        }



        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
		public float baseDuration = 0.3f;
		private float duration;
	}
}
