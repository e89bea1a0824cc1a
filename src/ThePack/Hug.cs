/*
 * An entity state for a single hitscan shot. On entry it scales its duration by attack speed and
 * plays a slash gesture on two animation layers. Only on the authoritative instance does it fire
 * one bullet along the aim ray. FixedUpdate then returns the state machine to its main state once
 * that duration has passed. PackPacifist's secondary skill activates this state on the Weapon
 * state machine.
 */
using EntityStates;
using RoR2;
using UnityEngine;

namespace ThePack
{
    public class Hug : BaseState
    {
        public float baseDuration = 0.5f;
        public float animationduration = 5f;

        public GameObject effectPrefab = Resources.Load<GameObject>("prefabs/effects/FirePillarEffect");
        public GameObject hitEffectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/TarballExplosion");

        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            // Higher attack speed shortens the state: at attackSpeedStat 2, 0.5 / 2 gives 0.25
            // seconds before FixedUpdate hands control back.
            duration = baseDuration / attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            base.StartAimMode(aimRay, 2f, false);
            // The same clip is crossfaded on both gesture layers, with duration feeding the
            // playback-rate parameter so the swing speeds up along with attack speed.
            base.PlayCrossfade("Gesture, Additive", "Slash3", "Slash.playbackRate", duration, animationduration);
            base.PlayCrossfade("Gesture, Override", "Slash3", "Slash.playbackRate", duration, animationduration);

            // Only the authority builds and fires the bullet, so the shot is resolved once and not
            // by every instance running the state.
            if (base.isAuthority)
            {
                // Damage is twice damageStat, spread can reach the body's current bloom angle, and
                // crit is rolled once for this single bullet.
                BulletAttack bulletAttack = new BulletAttack()
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    minSpread = 0f,
                    maxSpread = characterBody.spreadBloomAngle,
                    bulletCount = (uint)1,
                    procCoefficient = 1f,
                    damageType = DamageType.BypassOneShotProtection,
                    damageColorIndex = DamageColorIndex.DeathMark,
                    damage = 2f * damageStat,
                    force = 0f,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    hitEffectPrefab = hitEffectPrefab,
                    isCrit = base.RollCrit(),
                    HitEffectNormal = false
                };
                // World geometry stops the bullet, and maxDistance caps its reach at 150 units.
                bulletAttack.stopperMask = LayerIndex.world.mask;
                bulletAttack.smartCollision = true;
                bulletAttack.maxDistance = 150f;
                bulletAttack.Fire();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority advances the machine, once fixedAge reaches the
            // attack-speed-scaled duration.
            if (base.fixedAge >= duration && base.isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// Reports Skill as the minimum priority, which the state machine compares against an
        /// incoming state's priority before letting it interrupt.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
