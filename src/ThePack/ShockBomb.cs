/*
 * A one-shot hitscan weapon state. On entry the authoritative side fires one zero-damage bullet,
 * and its hit callback sets off a blast at the point of impact. All damage comes from that blast:
 * 4 × damageStat in a radius of 15, plus extra force along the aim direction. FixedUpdate keeps
 * the animator's WeaponIsReady flag on. After baseDuration the state returns to the main state,
 * and OnExit clears the flag and plays an end sound unless the state machine is being destroyed.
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
	public class ShockBomb : BaseState
	{
		public override void OnEnter()
		{
			base.OnEnter();
			// The duration is copied as is, so it stays 0.5 s whatever the attack speed.
			this.duration = this.baseDuration;
			Ray aimRay = base.GetAimRay();
			base.StartAimMode(2f, false);
			Util.PlaySound(EntityStates.Mage.Weapon.FireLaserbolt.attackString, base.gameObject);
			// Only the authority fires, so the shot and its blast happen once and not on every
			// client.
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
				// The bullet does no damage itself and only finds where the blast goes. Its
				// 10-unit radius thickens the ray, and the world stopper mask makes terrain stop
				// it, within 200 units.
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
				// Runs for each hit. For example, a damageStat of 12 gives a blast base damage of
				// 48. The crit flag is copied from the bullet's one roll, so the blast crits
				// together with the shot.
				bulletAttack.hitCallback = delegate(ref BulletAttack.BulletHit info)
				{
					BlastAttack blastAttack = new BlastAttack();
					blastAttack.position = info.point;
					blastAttack.baseForce = 2f;
					blastAttack.bonusForce = aimRay.direction * 200f;
					blastAttack.radius = 15f;
					blastAttack.baseDamage = 4f * this.damageStat;
					blastAttack.crit = bulletAttack.isCrit;
					blastAttack.damageType = (DamageType)524288;
					blastAttack.attacker = base.gameObject;
					blastAttack.procCoefficient = 1f;
					// The team is fixed to Player whatever the owner's team.
					blastAttack.teamIndex = TeamIndex.Player;
					EffectManager.SpawnEffect(Resources.Load<GameObject>("prefabs/effects/laserturbinebombexplosion"), new EffectData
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
			// When the machine is being destroyed, the sound and animator changes are skipped.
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
			// Set on every tick so the animator keeps the weapon-ready pose while the state lasts.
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

		public GameObject hitEffectPrefab = Resources.Load<GameObject>("prefabs/effects/omnieffect/omniimpactvfxlightning");

		public GameObject tracerEffectPrefab = Resources.Load<GameObject>("prefabs/effects/tracers/tracerclaybruiserminigun");

		private float duration;
	}
}
