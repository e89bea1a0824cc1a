/*
 * A cannon shot. A single hitscan bullet that deals no damage of its own travels up to 200 units
 * along the aim ray. Where it hits, its callback fires a 15-radius igniting blast and spawns an
 * explosion effect. Entering sets the animator's WeaponIsReady flag, exiting clears it, and
 * FixedUpdate ends the state after baseDuration seconds. The bullet, and so the blast, exist only
 * on the authority.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using RoR2.Audio;
using System.Security.Authentication.ExtendedProtection;

namespace ThePack
{
    public class kaboom : BaseState
    {

        public float baseDuration = .5f;

        private float animationDur = .2f;

        /// <summary>
        /// Impact effect the bullet spawns at its hit point, in addition to the explosion effect
        /// spawned by the hit callback.
        /// </summary>
        public GameObject hitEffectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/iceringexplosion");


        private float duration;


        public override void OnEnter()
        {
            base.OnEnter();
            base.GetModelAnimator().SetBool("WeaponIsReady", true);
            duration = baseDuration;
            Ray aimRay = GetAimRay();
            StartAimMode(2f, false);
            // The playback length is the literal 0.2, not the state duration, so the gesture runs
            // on a shorter timescale than the 0.5-second state.
            PlayAnimation("Gesture, Additive", "ThrowSmokebomb", "ThrowSmokebomb.playbackRate", .2f);
            if (isAuthority)
            {
                // The bullet only carries the hit: damage is 0 and it stops only on world
                // geometry. Zero spread keeps it on the aim line, and isCrit is rolled once here.
                BulletAttack bulletAttack = new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    minSpread = 0f,
                    maxSpread = 0f,
                    bulletCount = 1U,
                    procCoefficient = 1f,
                    damage = 0f,
                    force = 2f,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    hitEffectPrefab = hitEffectPrefab,
                    isCrit = base.RollCrit(),
                    HitEffectNormal = false,
                    stopperMask = LayerIndex.world.mask,
                    smartCollision = true,
                    maxDistance = 200f
                };

                // Runs for each hit the bullet registers, so a shot with no hit within 200 units
                // produces no blast.
                bulletAttack.hitCallback = delegate (ref BulletAttack.BulletHit info)
                {
                    BlastAttack attack = new BlastAttack();
                    attack.position = info.point;
                    attack.baseForce = 2f;
                    attack.radius = 15f;
                    // Six times the damage stat, e.g. damageStat 10 gives 60. Crit reuses the
                    // bullet's roll, so the shot and the blast agree.
                    attack.baseDamage = 6f * this.damageStat;
                    attack.crit = bulletAttack.isCrit;
                    attack.damageType = DamageType.IgniteOnHit;
                    attack.attacker = base.gameObject;
                    attack.procCoefficient = 1f;
                    attack.teamIndex = TeamIndex.Player;
                    EffectManager.SpawnEffect(UnityEngine.Resources.Load<GameObject>("prefabs/effects/omnieffect/omniexplosionvfxarchwispcannonimpact"),
                    new EffectData
                    {
                        origin = info.point,
                        rotation = UnityEngine.Quaternion.LookRotation(characterBody.transform.right, Vector3.down),
                        scale = 15f
                    },
                    true
                    );
                    attack.Fire();
                    // Passes the hit on to the default handling and returns its result to the
                    // bullet.
                    return bulletAttack.DefaultHitCallback(ref info);
                };
                bulletAttack.Fire();
            }
        }

        public override void OnExit()
        {
            // Skipped while the state machine is being destroyed, so the flag is only cleared on
            // an ordinary exit.
            if (!outer.destroying) base.GetModelAnimator().SetBool("WeaponIsReady", false);
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (this.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
