/*
 * A skill state that, on the authority client, fires five bullets along the aim ray with spread
 * from 5 degrees up to the body's current spread bloom. Each bullet deals the user's damage stat
 * and shows an imp swipe impact. The user also gets a 0.1 second AffixPoison buff on entry. The
 * state returns to main after 0.5 seconds divided by attack speed.
 */
using EntityStates;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace Summonerskills.EntityStates
{
    public class MainSouls : BaseState
    {
        public float baseDuration = 0.5f;
        /// <summary>
        /// As a field initializer, this load runs each time the state object is constructed.
        /// </summary>
        public GameObject hitEffectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/ImpactImpSwipe");
        private float duration;
        public override void OnEnter()
        {
            base.OnEnter();
            // At attack speed 1.25 the state lasts 0.4 seconds.
            duration = baseDuration / base.attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            StartAimMode(aimRay);
            base.characterBody.AddTimedBuff(RoR2Content.Buffs.AffixPoison, 0.1f);

            if (base.isAuthority)
            {
                // Bullets stop only on world geometry, travel up to 300 units and lose damage with
                // distance under the default falloff; one crit roll covers all five.
                BulletAttack bulletAttack = new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    minSpread = 5f,
                    maxSpread = base.characterBody.spreadBloomAngle,
                    bulletCount = 5u,
                    procCoefficient = 1f,
                    damage = 1f * damageStat,
                    force = 3f,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    hitEffectPrefab = hitEffectPrefab,
                    isCrit = base.RollCrit(),
                    HitEffectNormal = false,
                    stopperMask = (LayerIndex.world.mask),
                    smartCollision = true,
                    maxDistance = 300f
                };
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
            if (base.fixedAge >= duration && base.isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
