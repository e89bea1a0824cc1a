/*
 * A skill state that on entry plays a grenade sound sped up by attack speed, aims for 2 seconds
 * and briefly adds the AffixRed buff. On the authority only, it spawns three explosion effects and
 * fires a wide igniting blast 10 units ahead. The authority returns to the main state once the
 * duration, shortened by attack speed, runs out.
 */
using EntityStates;
using ThePack;
using RoR2;
using RoR2.UI;
using UnityEngine;

namespace ThePack
{
	public class FireWall : BaseState
    {
        public override void OnEnter()
    {
			base.OnEnter();
			// At attack speed 2, baseDuration 0.3 gives 0.15 seconds.
			this.duration = this.baseDuration / this.attackSpeedStat;
			Ray aimRay = base.GetAimRay();
			base.StartAimMode(aimRay, 2f, false);
        // The sound string is taken from the Engi grenade state, and the call raises its playback
        // rate with attack speed.
        Util.PlayAttackSpeedSound(EntityStates.Engi.EngiWeapon.FireGrenades.attackSoundString, base.gameObject, attackSpeedStat);
        base.characterBody.AddTimedBuff(RoR2.RoR2Content.Buffs.AffixRed, 0.1f);
        if (base.isAuthority)
        {
            BlastAttack blastAttack = new BlastAttack();
            // The radius is 50 around a point 10 units ahead along the aim ray, with no falloff,
            // so every target in reach takes the same hit.
            blastAttack.radius = 50f;
            blastAttack.procCoefficient = 1f;
            blastAttack.position = base.characterBody.corePosition + (aimRay.direction * 10f);
            blastAttack.attacker = base.gameObject;
            blastAttack.crit = Util.CheckRoll(this.characterBody.crit, this.characterBody.master);
            // Base damage is a flat 15 and does not grow with the body's damage stat, unlike the
            // 1.5 times multiplier in FireGround.
            blastAttack.baseDamage = 15f;
            blastAttack.falloffModel = BlastAttack.FalloffModel.None;
            // IgniteOnHit sets the targets it hits on fire.
            blastAttack.damageType = DamageType.IgniteOnHit;
            blastAttack.teamIndex = TeamComponent.GetObjectTeam(blastAttack.attacker);
            blastAttack.damageColorIndex = DamageColorIndex.Default;
            // All three effects sit 10 units along the aim ray, raised by 2, 2 and 5 units, and
            // they are spawned before the blast fires. Passing true sends them to the other peers.
            EffectManager.SpawnEffect(Resources.Load<GameObject>("prefabs/effects/MagmaWormImpactExplosion"), new EffectData
            {
                origin = base.characterBody.corePosition + (Vector3.up * 2f) + (aimRay.direction * 10),
             
                rotation = Quaternion.LookRotation(base.characterBody.transform.right, Vector3.down),
                scale =  50
            }, true);

                  EffectManager.SpawnEffect(Resources.Load<GameObject>("prefabs/effects/WilloWispExplosion"), new EffectData
                  {
                      origin = base.characterBody.corePosition + (Vector3.up * 2f) + (aimRay.direction * 10),

                      rotation = Quaternion.LookRotation(base.characterBody.transform.right, Vector3.down),
                      scale = 100
                  }, true);

                  EffectManager.SpawnEffect(Resources.Load<GameObject>("prefabs/effects/TitanGoldFistEffect"), new EffectData
                  {
                      origin = base.characterBody.corePosition + (Vector3.up * 5f) + (aimRay.direction * 10),

                      rotation = Quaternion.LookRotation(base.characterBody.transform.right, Vector3.down),
                      scale =  100
                  }, true);

            blastAttack.Fire();

        }
    }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Only the authority ends the state, once fixedAge reaches duration.
            if (base.fixedAge >= duration && base.isAuthority)
        {
            outer.SetNextStateToMain();
            return;
        }
    }



    /// <summary>
    /// Reports Skill as the lowest priority a new state must carry to interrupt this one.
    /// </summary>
    public override InterruptPriority GetMinimumInterruptPriority()
    {
        return InterruptPriority.Skill;
    }
		/// <summary>
		/// Length in seconds at attack speed 1; OnEnter divides it by attack speed to set duration.
		/// </summary>
		public float baseDuration = 0.3f;
		private float duration;
	}
}
