/*
 * Built the same way as ShockBomb: the authority fires one zero-damage hitscan bullet whose hit
 * callback sets off a blast at the point of impact. Here the blast does 3 × damageStat in a radius
 * of 15 with no bonus force, and it uses its own sound, impact effect, explosion effect and damage
 * type. The state lasts a fixed 0.5 s before returning to the main state. During that time
 * FixedUpdate holds the animator's WeaponIsReady flag on, and OnExit clears it unless the machine
 * is being destroyed.
 */
using EntityStates;
using On;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace ThePack
{
	public class minigunner : BaseState
	{
		public override void OnEnter()
		{
			base.OnEnter();
			this.duration = this.baseDuration;
			Ray aimRay = base.GetAimRay();
			base.StartAimMode(2f, false);
			Util.PlaySound(EntityStates.LunarWisp.SeekingBomb.fireBombSoundString, base.gameObject);
			// Only the authority fires, so each activation gives one shot and one blast.
			if (base.isAuthority)
			{
				BulletAttack bulletAttack = new BulletAttack();
				bulletAttack.owner = base.gameObject;
				bulletAttack.weapon = base.gameObject;
				bulletAttack.origin = aimRay.origin;
				bulletAttack.aimVector = aimRay.direction;
				bulletAttack.minSpread = 0f;
				bulletAttack.maxSpread = 0f;
				bulletAttack.bulletCount = 1U;
				bulletAttack.procCoefficient = 1f;
				// The bullet does no damage and only locates the blast. It is thickened to a
				// 10-unit radius, stopped by world geometry, and reaches at most 200 units.
				bulletAttack.damage = 0f;
				bulletAttack.force = 2f;
				bulletAttack.falloffModel = BulletAttack.FalloffModel.DefaultBullet;
				bulletAttack.hitEffectPrefab = this.hitEffectPrefab;
				bulletAttack.tracerEffectPrefab = this.tracerEffectPrefab;
				bulletAttack.isCrit = base.RollCrit();
				bulletAttack.HitEffectNormal = false;
				bulletAttack.radius = 10f;
				bulletAttack.stopperMask = LayerIndex.world.mask;
				bulletAttack.smartCollision = true;
				bulletAttack.maxDistance = 200f;
				// Runs for each hit. For example, a damageStat of 10 gives a blast base damage of
				// 30. The blast reuses the bullet's one crit roll.
				bulletAttack.hitCallback = delegate(ref BulletAttack.BulletHit info)
				{
					BlastAttack blastAttack = new BlastAttack();
					blastAttack.position = info.point;
					blastAttack.baseForce = 2f;
					blastAttack.radius = 15f;
					blastAttack.baseDamage = 3f * this.damageStat;
					blastAttack.crit = bulletAttack.isCrit;
					blastAttack.damageType = (DamageType)128;
					blastAttack.attacker = base.gameObject;
					blastAttack.procCoefficient = 1f;
					// The team is fixed to Player whatever the owner's team.
					blastAttack.teamIndex = TeamIndex.Player;
					EffectManager.SpawnEffect(Resources.Load<GameObject>("prefabs/effects/omnieffect/omniexplosionvfxarchwispcannonimpact"), new EffectData
					{
						origin = info.point,
						rotation = Quaternion.LookRotation(this.characterBody.transform.right, Vector3.down),
						scale = 15f
					}, true);
					blastAttack.Fire();
					// Returning the default callback's result keeps the bullet's normal hit
					// handling after the blast.
					return bulletAttack.DefaultHitCallback(ref info);
				};
				bulletAttack.Fire();
			}
		}

		public override void OnExit()
		{
			// When the machine is being torn down, the sound and animator changes are skipped.
			if (!base.outer.destroying)
			{
				Util.PlaySound(EntityStates.ClayBruiser.Weapon.MinigunFire.endSound, base.gameObject);
				base.GetModelAnimator().SetBool("WeaponIsReady", false);
			}
			base.OnExit();
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();
			base.GetModelAnimator().SetBool("WeaponIsReady", true);
			if (base.fixedAge >= this.duration && base.isAuthority)
			{
				base.outer.SetNextStateToMain();
			}
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Skill;
		}

		public float baseDuration = 0.5f;

		public GameObject hitEffectPrefab = Resources.Load<GameObject>("prefabs/effects/maulingrockimpact");

		public GameObject tracerEffectPrefab = Resources.Load<GameObject>("prefabs/effects/tracers/tracerclaybruiserminigun");

		private float duration;
	}
}
