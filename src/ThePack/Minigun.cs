/*
 * Defines a short entity state that fires one hitscan shot each time it is entered. The length is
 * 0.1 s divided by attack speed. The authority fires a bullet with a meteor-strike hit effect and
 * no tracer. FixedUpdate returns to the main state when the time is up.
 */
using EntityStates;
using RoR2;
using UnityEngine;

namespace ThePack
{
    public class minigun : BaseState
    {
        public float baseDuration = 0.1f;

        private float duration;

        public GameObject effectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/Hitspark");

        public GameObject hitEffectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/meteorstrikeimpact");

        public override void OnEnter()
        {
            base.OnEnter();
            // Example: at attackSpeedStat 2 the state lasts 0.05 s.
            duration = baseDuration / base.attackSpeedStat;
            Ray aimRay = GetAimRay();
            StartAimMode(aimRay);
            // The playback-rate argument is duration × 1.1, so the gesture scales with attack
            // speed; at attackSpeedStat 1 it is 0.11.
            PlayAnimation("Gesture, Override", "FireShotgun", "FireShotgun.playbackRate", duration * 1.1f);
            if (base.isAuthority)
            {
                // Deals twice damageStat with zero spread. The hit radius of 40 is larger than the
                // 30-unit maxDistance, so the shot sweeps a wide volume over a short reach. It
                // stops on world geometry.
                new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    minSpread = 0f,
                    maxSpread = 0f,
                    bulletCount = 1u,
                    procCoefficient = 1f,
                    damage = 2f * base.damageStat,
                    force = 3f,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    hitEffectPrefab = hitEffectPrefab,
                    isCrit = RollCrit(),
                    HitEffectNormal = false,
                    stopperMask = LayerIndex.world.mask,
                    smartCollision = true,
                    maxDistance = 30f,
                    radius = 40f
                }.Fire();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority moves the state machine on, once fixedAge reaches the scaled
            // duration.
            if (base.fixedAge >= duration && base.isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
