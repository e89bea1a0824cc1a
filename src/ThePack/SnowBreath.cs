/*
 * Defines a short firing state that plays the minigun fire sound, gives the user the AffixBlue
 * buff for half a second and, on the authoritative instance only, fires a two-bullet hitscan
 * attack. The state ends after 0.5 seconds divided by attack speed and returns to the main state.
 */
using UnityEngine;
using RoR2;
using EntityStates;
using RoR2.Projectile;
using EntityStates.Commando.CommandoWeapon;
using EntityStates.ClayBruiser.Weapon;
using EntityStates.ClayBoss;
using UnityEngine.Networking;
using R2API;

namespace ThePack
{
    public class SnowBreath : BaseState
    {
        private float duration;
        /// <summary>
        /// Field initializers run on every construction of the state, so these Resources.Load calls
        /// repeat for each activation.
        /// </summary>
        public GameObject effectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/Hitspark");
        public GameObject hitEffectPrefab = Resources.Load<GameObject>("prefabs/networkedobjects/IcicleAura");
        public GameObject tracerEffectPrefab = Resources.Load<GameObject>("prefabs/effects/AffixWhiteDelayEffect");
        public float baseDuration = 0.5f;
        public override void OnEnter()
        {
            base.OnEnter();
            // For example, with attack speed 2 the state lasts 0.5 / 2 = 0.25 seconds.
            this.duration = this.baseDuration / this.attackSpeedStat;
            var aimRay = GetAimRay();
            base.StartAimMode(aimRay, 2f, false);
            Util.PlaySound(MinigunFire.fireSound, base.gameObject);
            // The buff is added outside the authority check, so it runs on every instance that
            // enters the state.
            base.characterBody.AddTimedBuff(RoR2Content.Buffs.AffixBlue, 0.5f);
            if (base.isAuthority)
            {
                // Each of the 2 bullets deals 6 × damageStat. With damageStat 6 that is 36 per
                // bullet, or up to 72 if both hit. Spread ranges from 1 degree up to the body's
                // current bloom angle.
                BulletAttack bulletAttack = new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    minSpread = 1f,
                    maxSpread = base.characterBody.spreadBloomAngle,
                    bulletCount = 2U,
                    procCoefficient = 1f,
                    damage = 6f * base.damageStat,
                    force = 2f,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    hitEffectPrefab = hitEffectPrefab,
                    tracerEffectPrefab = tracerEffectPrefab,
                    isCrit = base.RollCrit(),
                    HitEffectNormal = false
                };
                // Only world geometry ends a bullet's path, and bullets stop at 30 units.
                bulletAttack.stopperMask = LayerIndex.world.mask;
                bulletAttack.smartCollision = true;
                bulletAttack.maxDistance = 30f;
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
