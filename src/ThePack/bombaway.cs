/*
 * A blast centred on the user. On entry the authority fires a BlastAttack at the body's core
 * position for 3 × damageStat in a radius of 10, with no bullet, and spawns an explosion effect
 * there. FixedUpdate returns to the main state once 0.5 s have passed.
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
	public class bombaway : BaseState
	{
		public override void OnEnter()
		{
			base.OnEnter();
			this.duration = this.baseDuration;
			Ray aimRay = base.GetAimRay();
			base.StartAimMode(2f, false);

			if (base.isAuthority)
			{
				BlastAttack blastAttack = new BlastAttack();
				blastAttack.baseForce = 5f;
				// The blast and its effect use the body's core position at the moment of entry,
				// not the aim ray.
				blastAttack.position = this.characterBody.corePosition; 
				// For example, a damageStat of 15 gives a base damage of 45. No crit or damage
				// type is set on this blast.
				blastAttack.baseDamage = 3f * this.damageStat;
				blastAttack.radius = 10f;
				// The team is fixed to Player whatever the owner's team.
				blastAttack.teamIndex = TeamIndex.Player;
				blastAttack.attacker = base.gameObject;
				EffectManager.SpawnEffect(Resources.Load<GameObject>("prefabs/effects/laserturbinebombexplosion"), new EffectData
				{
					origin = this.characterBody.corePosition,
					rotation = Quaternion.LookRotation(this.characterBody.transform.right, Vector3.down),
					scale = 15f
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
