/*
 * A one-shot hitscan attack whose bullet carries no damage of its own; the real hit comes from a
 * small blast at the impact point. OnEnter plays the gesture and a sound on each peer running the
 * state. Then only the authority fires a single bullet up to 250 units. Its hit callback fires an
 * armor-bypassing blast, a muzzle flash and two impact effects before the default hit handling.
 * FixedUpdate returns to the main state once the duration passes.
 */
using RoR2;
using EntityStates;
using UnityEngine;

namespace HybridPower
{
    /// <summary>
    /// Fixed one-second shot that does not scale with attack speed.
    /// </summary>
    public class laser : BaseState
    {
        private float duration;
        private float baseDuration = 1f;
        private float animationDur = 0.5f;
        private string muzzleString = "MuzzleShotgun";
        /// <summary>
        /// Tracer drawn along the bullet's path; the muzzle flash prefab below is used only on a
        /// hit.
        /// </summary>
        public GameObject tracerEffectPrefab = Resources.Load<GameObject>("prefabs/effects/tracers/TracerEmbers");
        public GameObject MuzzleEffectPrefab = Resources.Load<GameObject>("prefabs/effects/muzzleflashes/muzzleflash1");

        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = this.baseDuration;
            Ray aimRay = base.GetAimRay();
            base.StartAimMode(2f, false);
            // The animation is stretched over the full state duration of one second.
            base.PlayAnimation("Gesture, Additive", "FireMainWeapon", "FireMainWeapon.playbackRate", this.duration);
            // Played outside the authority check, so each peer running the state hears it.
            RoR2.Util.PlaySound(EntityStates.ClayBruiser.Weapon.MinigunFire.fireSound, base.gameObject);
            if (base.isAuthority)
            {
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
                    radius = 0.2f,
                    muzzleName = muzzleString,
                    force = 2f,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    tracerEffectPrefab = tracerEffectPrefab,
                    isCrit = base.RollCrit(),
                    HitEffectNormal = false,
                    stopperMask = LayerIndex.world.mask,
                    smartCollision = true,
                    maxDistance = 250f
                };
                // Called for a hit; a miss within 250 units produces no blast, no flash and no
                // impact effects.
                bulletAttack.hitCallback = delegate (ref BulletAttack.BulletHit info)
                {
                    BlastAttack blastAttack = new BlastAttack();
                    blastAttack.position = info.point;
                    blastAttack.baseForce = 2f;
                    blastAttack.radius = 3f;
                    // BypassArmor lets the blast ignore the target's armor; with a damage stat of
                    // 15 it deals 15 in a 3-unit radius.
                    blastAttack.damageType = DamageType.BypassArmor;
                    blastAttack.baseDamage = 1 * this.damageStat;
                    blastAttack.crit = bulletAttack.isCrit;
                    blastAttack.attacker = this.gameObject;
                    blastAttack.procCoefficient = 1f;
                    blastAttack.teamIndex = TeamComponent.GetObjectTeam(this.gameObject);

                    // The muzzle flash sits inside the hit callback, so it appears only when the
                    // bullet hits something.
                    EffectManager.SimpleMuzzleFlash(MuzzleEffectPrefab, base.gameObject, this.muzzleString, false);
                    EffectManager.SpawnEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/woundslashimpact"), new EffectData
                    {
                        origin = info.point,
                        rotation = Quaternion.identity,
                        scale = 15
                    }, true);
                    EffectManager.SpawnEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/pulverizedeffect"), new EffectData
                    {
                        origin = info.point,
                        rotation = Quaternion.identity,
                        scale = 15
                    }, true);
                    blastAttack.Fire();
                    // Keeps the bullet's normal hit processing after the blast has fired.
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
            // Only the authority asks the state machine to return to its main state.
            if (base.fixedAge >= duration && base.isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
    }
}
