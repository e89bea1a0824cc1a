/*
 * Defines a primary-fire entity state that charges and fires one straight hitscan beam per
 * activation. OnEnter works out a duration from attack speed and plays a charge gesture. It spawns
 * a charge effect on each muzzle the model's ChildLocator provides, then, on the authority only,
 * fires a single bullet. FixedUpdate hands control back to the main state once that duration has
 * elapsed. OnExit clears the gesture and destroys the charge effects that OnEnter created.
 */
using EntityStates;
using RoR2;
using UnityEngine;

namespace ThePack
{
    public class Gazling : BaseState
    {
        /// <summary>
        /// Length of the state at an attack speed of 1. OnEnter divides it by attackSpeedStat, so
        /// an attack speed of 2 gives 0.15 s.
        /// </summary>
        public float baseDuration = 0.3f;

        /// <summary>
        /// Passed to each charge effect's ScaleParticleSystemDuration. It is not divided by attack
        /// speed, so the effect's length stays fixed while the state gets shorter.
        /// </summary>
        public float animationduration = 0.1f;

        /// <summary>
        /// Set once in OnEnter and read every tick by FixedUpdate to decide when to leave the
        /// state.
        /// </summary>
        private float duration;

        public GameObject effectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/Hitspark");

        public GameObject hitEffectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/magmaorbexplosion");

        public GameObject tracerEffectPrefab = Resources.Load<GameObject>("prefabs/effects/tracers/tracerwisp");

        /// <summary>
        /// Stays null when the left muzzle or the charge prefab is missing. OnExit passes it to
        /// Destroy either way.
        /// </summary>
        private GameObject chargeLeftInstance;

        private GameObject chargeRightInstance;

        public override void OnEnter()
        {
            base.OnEnter();
            // Example: baseDuration 0.3 at attackSpeedStat 1.5 gives 0.2 s.
            duration = baseDuration / base.attackSpeedStat;
            Ray aimRay = GetAimRay();
            StartAimMode(aimRay);
            Transform modelTransform = GetModelTransform();
            PlayAnimation("Gesture, Additive", "ChargeGrenades");
            // The cast to UnityEngine.Object makes the check use Unity's bool conversion, which
            // treats a destroyed object as missing as well as a null one.
            if ((bool)(Object)modelTransform)
            {
                ChildLocator component = modelTransform.GetComponent<ChildLocator>();
                if ((bool)(Object)component)
                {
                    Transform transform = component.FindChild("MuzzleLeft");
                    if ((bool)(Object)transform && (bool)(Object)EntityStates.Engi.EngiWeapon.ChargeGrenades.chargeEffectPrefab)
                    {
                        chargeLeftInstance = Object.Instantiate(EntityStates.Engi.EngiWeapon.ChargeGrenades.chargeEffectPrefab, transform.position, transform.rotation);
                        // Parenting to the muzzle makes the effect follow the muzzle while the
                        // state runs.
                        chargeLeftInstance.transform.parent = transform;
                        ScaleParticleSystemDuration component2 = chargeLeftInstance.GetComponent<ScaleParticleSystemDuration>();
                        if ((bool)(Object)component2)
                        {
                            component2.newDuration = animationduration;
                        }
                    }
                    Transform transform2 = component.FindChild("MuzzleRight");
                    if ((bool)(Object)transform2 && (bool)(Object)EntityStates.Engi.EngiWeapon.ChargeGrenades.chargeEffectPrefab)
                    {
                        chargeRightInstance = Object.Instantiate(EntityStates.Engi.EngiWeapon.ChargeGrenades.chargeEffectPrefab, transform2.position, transform2.rotation);
                        chargeRightInstance.transform.parent = transform2;
                        ScaleParticleSystemDuration component3 = chargeRightInstance.GetComponent<ScaleParticleSystemDuration>();
                        if ((bool)(Object)component3)
                        {
                            component3.newDuration = animationduration;
                        }
                    }
                }
            }
            // Gating on authority means only the controlling instance fires the bullet.
            if (base.isAuthority)
            {
                // Zero spread and one bullet send the shot exactly along the aim ray. Damage is
                // twice damageStat, so 50 at a damageStat of 25. The 2-unit radius thickens the
                // hit test along a 300-unit range, and stopperMask halts the shot on world
                // geometry.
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
                    tracerEffectPrefab = tracerEffectPrefab,
                    hitEffectPrefab = hitEffectPrefab,
                    isCrit = RollCrit(),
                    HitEffectNormal = false,
                    stopperMask = LayerIndex.world.mask,
                    smartCollision = true,
                    maxDistance = 300f,
                    radius = 2f
                }.Fire();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            PlayAnimation("Gesture, Additive", "Empty");
            Util.PlaySound(EntityStates.Engi.EngiWeapon.ChargeGrenades.chargeLoopStopSoundString, base.gameObject);
            Destroy(chargeLeftInstance);
            Destroy(chargeRightInstance);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Both conditions must hold, so only the authority ends the state, and only after the
            // scaled duration has passed.
            if (base.fixedAge >= duration && base.isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// Only interrupts of Skill priority or higher can cut this state short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
