/*
 * Defines an entity state that fires one wide, short-range bullet and turns each hit into an
 * explosion. On the authority, the bullet's hitCallback runs per hit: it fires a 15-unit igniting
 * BlastAttack at the hit point and spawns a large explosion effect. It then hands the hit to the
 * bullet's default handling, so the bullet still does its own damage. FixedUpdate ends the state
 * after 0.5 s divided by attack speed.
 */
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace ThePack
{
    public class NUKE : BaseState
    {
        public float baseDuration = 0.5f;
        private float duration;
        public GameObject effectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/Hitspark");

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / base.attackSpeedStat;
            Ray aimRay = GetAimRay();
            StartAimMode(aimRay);
            PlayAnimation("Gesture, Additive", "IdleHarpoons");
            if (base.isAuthority)
            {
                // The bullet deals 5 × damageStat, reaches 20 units and sweeps a 50-unit radius.
                // Its crit roll is made here and reused by every blast.
                BulletAttack bulletAttack = new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    minSpread = 0f,
                    maxSpread = 0f,
                    bulletCount = 1u,
                    procCoefficient = 1f,
                    damage = 5f * base.damageStat,
                    damageType = DamageType.Generic,
                    force = 3f,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    isCrit = RollCrit(),
                    HitEffectNormal = false,
                    stopperMask = LayerIndex.world.mask,
                    smartCollision = true,
                    maxDistance = 20f,
                    radius = 50f

                };
                // The callback runs for each bullet hit. Returning DefaultHitCallback keeps the
                // normal bullet damage, so each hit yields bullet plus blast. Example: at
                // damageStat 25 that is 125 + 100.
                bulletAttack.hitCallback = delegate (ref BulletAttack.BulletHit info)
                {
                    BlastAttack blastAttack = new BlastAttack();
                    blastAttack.position = info.point;
                    blastAttack.radius = 15f;
                    blastAttack.baseDamage = 4f * base.damageStat;
                    // Copying the bullet's roll keeps the blast and the bullet in agreement on
                    // whether they crit.
                    blastAttack.crit = bulletAttack.isCrit;
                    blastAttack.damageType = DamageType.IgniteOnHit;
                    blastAttack.attacker = base.gameObject;
                    // The blast's team is fixed to Player rather than read from the attacker's
                    // body.
                    blastAttack.teamIndex = TeamIndex.Player;
                    blastAttack.procCoefficient = 1f;
                    // The effect is loaded and spawned per hit at scale 100, oriented from the
                    // body's right vector. The final true argument transmits it to other clients.
                    EffectManager.SpawnEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/TarballExplosion"), new EffectData
                    {
                        origin = info.point,
                        rotation = Quaternion.LookRotation(base.characterBody.transform.right, Vector3.down),
                        scale = 100f
                    }, true);
                    blastAttack.Fire();
                    return bulletAttack.DefaultHitCallback(ref info);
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
            // Only the authority leaves the state once fixedAge reaches the scaled duration.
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
