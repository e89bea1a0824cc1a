/*
 * A skill state that plays the minigun fire sound and gives the user a 1 second LoaderPylonPowered
 * buff. On the authority client it fires a single burst of 100 bullets along the aim ray. Each
 * bullet deals six times the damage stat, spreads between 1 and 25 degrees, stops on world
 * geometry and shows a lightning strike impact. The state returns to main after 0.5 seconds
 * divided by attack speed.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using EntityStates.ClayBruiser.Weapon;
namespace thunderclap
{
    public class claps : BaseState
    {
        public float baseDuration = 0.5f;
        public GameObject effectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/Hitspark");
        public GameObject hitEffectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/lightningstrikeimpact");
        private float duration;
        public override void OnEnter()
        {
            base.OnEnter();
            // At attack speed 2 this is 0.25 seconds.
            duration = baseDuration / base.attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            StartAimMode(aimRay);
            Util.PlaySound(MinigunFire.fireSound, base.gameObject);
            // This buff lasts 1 second, ten times the 0.1 used by the blast states.
            base.characterBody.AddTimedBuff(RoR2Content.Buffs.LoaderPylonPowered, 1f);
            if (base.isAuthority)
            {
                // With 100 bullets at 6 times the stat each, a burst that landed every bullet on
                // one target would deal 600 times the damage stat; one crit roll covers the whole
                // burst.
                BulletAttack bulletAttack = new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    minSpread = 1f,
                    maxSpread = 25f,
                    bulletCount = 100u,
                    procCoefficient = 1f,
                    damage = 6f * damageStat,
                    force = 2f,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    hitEffectPrefab = hitEffectPrefab,
                    isCrit = base.RollCrit(),
                    HitEffectNormal = false,
                    stopperMask = (LayerIndex.world.mask),
                    smartCollision = true,
                    maxDistance = 200f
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
