/*
 * A single hitscan shot that deals no damage itself and instead sets off two blasts where it
 * strikes. On the authority, OnEnter fires a zero-damage, zero-proc bullet that reaches up to 150
 * units. Its hit callback fires a damaging 15-unit blast on the caster's team and a no-damage
 * 8-unit knockback blast tagged as the Monster team. It then spawns an explosion effect and falls
 * back to the default hit handling. FixedUpdate ends the state after an attack-speed-scaled half
 * second.
 */
using RoR2;
using EntityStates;
using UnityEngine;
using R2API;
using R2API.Utils;
using R2API.Networking;

namespace HybridPower
{
    public class BigIron : BaseState
    {
        private float duration;
        public float baseDuration = 0.5f;
        private string muzzleString = "MuzzleSmokebomb";
        public GameObject effectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/Hitspark");
        public GameObject hitEffectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/meteorstrikeimpact");

        public override void OnEnter()
        {
            base.OnEnter();
            // With attack speed 1.5, 0.5 / 1.5 gives about 0.33 seconds.
            duration = this.baseDuration / this.attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            base.StartAimMode(2f, false);
            // The animation gets a fixed playback value of 0.2 that does not change with attack
            // speed.
            base.PlayAnimation("Gesture, Additive", "ThrowSmokebomb", "ThrowSmokebomb.playbackRate", 0.2f);
            // Only the authority fires, so the bullet and its blasts are not repeated on other
            // peers running the state.
            if (base.isAuthority)
            {
                BulletAttack bulletAttack = new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    damageType = DamageType.NonLethal,
                    minSpread = 0f,
                    maxSpread = 0f,
                    bulletCount = 1U,
                    procCoefficient = 0f,
                    damage = 0f,
                    radius = 0.3f,
                    force = 0f,
                    muzzleName = muzzleString,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    tracerEffectPrefab = null,
                    isCrit = base.RollCrit(),
                    HitEffectNormal = false,
                    stopperMask = LayerIndex.world.mask,
                    smartCollision = true,
                    maxDistance = 150f
                };
                // Runs for a bullet hit; a shot that reaches 150 units without hitting anything
                // sets off no blast.
                bulletAttack.hitCallback = delegate (ref BulletAttack.BulletHit info)
                {
                    BlastAttack BlastAttack = new BlastAttack();
                    BlastAttack.position = info.point;
                    BlastAttack.baseForce = 5000f;
                    // Pushes along the aim and upward: a level aim of (0, 0, 1) gives (0, 5000,
                    // 5000).
                    BlastAttack.bonusForce = (aimRay.direction + Vector3.up) * 5000f;
                    BlastAttack.radius = 15f;
                    // Four times the caster's damage stat, so a damage stat of 12 deals 48 before
                    // crit; NonLethal keeps the blast from killing.
                    BlastAttack.baseDamage = (4 * this.damageStat);
                    BlastAttack.crit = bulletAttack.isCrit;
                    BlastAttack.damageType = DamageType.NonLethal;
                    BlastAttack.attacker = this.gameObject;
                    BlastAttack.teamIndex = TeamComponent.GetObjectTeam(this.gameObject);
                    BlastAttack.procCoefficient = 1f;

                    BlastAttack BlastAttack2 = new BlastAttack();
                    BlastAttack2.position = info.point;
                    BlastAttack2.baseForce = 5000f;
                    BlastAttack2.bonusForce = (aimRay.direction + Vector3.up) * 5000f;
                    BlastAttack2.radius = 8f;
                    BlastAttack2.baseDamage = 0;
                    BlastAttack2.damageType = DamageType.NonLethal;
                    BlastAttack2.procCoefficient = 0;
                    BlastAttack2.attacker = this.gameObject;
                    // The Monster team tag aims this zero-damage blast's 5000-force push at bodies
                    // outside that team within 8 units.
                    BlastAttack2.teamIndex = TeamIndex.Monster;

                    EffectManager.SpawnEffect(Resources.Load<GameObject>("prefabs/effects/NullifierExplosion"), new EffectData
                    {
                        origin = info.point,
                        rotation = Quaternion.LookRotation(base.characterBody.transform.right, Vector3.down),
                        scale = 15
                    }, true);
                    BlastAttack.Fire();
                    BlastAttack2.Fire();
                    // Returning the default result keeps the bullet's usual hit handling after the
                    // blasts.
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
