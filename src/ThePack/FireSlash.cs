/*
 * A two-stage melee skill state. Entering turns the body toward the aim ray and plays the first
 * ground swing. On the authority it then spawns three effects and fires a wide igniting blast 10
 * units ahead of the body. Leaving the state plays the second swing and fires a smaller freezing
 * blast with upward knockback at the same spot. OnExit runs however the state ends, so the second
 * blast fires both when FixedUpdate ends the state after duration and when another state
 * interrupts it sooner. Each blast reads characterBody and the aim ray fresh when it fires.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using RoR2.Audio;
using System.Security.Authentication.ExtendedProtection;

namespace ThePack
{
    public class FireSlash : BaseState
    {

        /// <summary>
        /// Seconds the state lasts, and also the length passed to both swing animations.
        /// FixedUpdate compares fixedAge against the copy held in duration.
        /// </summary>
        public float baseDuration = .8f;

        public float SecandDuration = .8f;



        public GameObject hitEffectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/igniteexplosionvfx");
        /// <summary>
        /// Set from baseDuration in OnEnter, before any FixedUpdate tick reads it.
        /// </summary>
        private float duration;


        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration;

            // Read once here; it drives both the aim-mode facing and the blast position.
            Ray aimRay = GetAimRay();

            // Keeps the character turned toward the aim direction for 2 seconds, so the swing and
            // the blast line up with where the player is looking.
            StartAimMode(aimRay, 2f, false);
            PlayAnimation("FullBody, Override", "GroundLight1", "GroundLight.playbackRate", baseDuration);

            // Only the authority builds the blast, fires it and spawns the effects. Each
            // SpawnEffect call passes true so the effect is sent to the other clients too.
            if (isAuthority)
            {
                BlastAttack attack = new BlastAttack();
                attack.radius = 50f;
                attack.procCoefficient = 1f;
                // The centre is 10 units along the aim direction from the body core. For example,
                // a core at (0,1,0) aiming along +x gives (10,1,0).
                attack.position = characterBody.corePosition + aimRay.direction * 10f;
                attack.attacker = base.gameObject;
                // The crit chance is rolled once for the whole blast, so every target hit shares
                // the same crit result.
                attack.crit = Util.CheckRoll(this.characterBody.crit, base.characterBody.master);
                // Damage is four times the damage stat, e.g. damageStat 12 gives 48.
                // FalloffModel.None keeps that full value across the whole 50-unit radius.
                attack.baseDamage = 4f * this.damageStat;
                attack.falloffModel = BlastAttack.FalloffModel.None;
                attack.damageType = DamageType.IgniteOnHit;
                attack.teamIndex = TeamIndex.Player;
                attack.damageColorIndex = DamageColorIndex.WeakPoint;
                // All three effects share the blast's horizontal offset and are lifted 2 or 5
                // units above the core. Each is rotated to look along the body's right axis, with
                // down as its up-vector.
                EffectManager.SpawnEffect(
                    UnityEngine.Resources.Load<GameObject>("prefabs/effects/MagmaWormImpactExplosion"),
                    new EffectData
                    {
                        origin = base.characterBody.corePosition + Vector3.up * 2f + aimRay.direction * 10f,
                        rotation = UnityEngine.Quaternion.LookRotation(characterBody.transform.right, Vector3.down),
                        scale = 50f

                    },
                    true
                );
                EffectManager.SpawnEffect(
                    UnityEngine.Resources.Load<GameObject>("prefabs/effects/WilloWispExplosion"),
                    new EffectData
                    {
                        origin = base.characterBody.corePosition + Vector3.up * 2f + aimRay.direction * 10f,
                        rotation = UnityEngine.Quaternion.LookRotation(characterBody.transform.right, Vector3.down),
                        scale = 100f

                    },
                    true
                );
                EffectManager.SpawnEffect(
                    UnityEngine.Resources.Load<GameObject>("prefabs/effects/TitanGoldFistEffect"),
                    new EffectData
                    {
                        origin = base.characterBody.corePosition + Vector3.up * 5f + aimRay.direction * 10f,
                        rotation = UnityEngine.Quaternion.LookRotation(characterBody.transform.right, Vector3.down),
                        scale = 100f

                    },
                    true
                );

                attack.Fire();
            }
        }

        public override void OnExit()
        {
            // base.OnExit runs first, and characterBody and the aim ray are still read afterwards
            // to place the second blast.
            base.OnExit();

            duration = baseDuration;

            Ray aimRay = GetAimRay();

            StartAimMode(aimRay, 2f, false);
            // The second swing uses the same layer and playback parameter as the first, with
            // baseDuration as its length.
            PlayAnimation("FullBody, Override", "GroundLight2", "GroundLight.playbackRate", baseDuration);

            if (isAuthority)
            {
                BlastAttack attack = new BlastAttack();
                // This blast is smaller than the first (radius 15 instead of 50). It adds 1000
                // base force and a fixed 2000 upward bonus force, so targets are pushed and
                // lifted. Damage stays at four times the damage stat, but the damage type becomes
                // freeze.
                attack.radius = 15f;
                attack.baseForce = 1000f;
                attack.bonusForce = Vector3.up * 2000f;
                attack.procCoefficient = 1f;
                attack.position = characterBody.corePosition + aimRay.direction * 10f;
                attack.attacker = base.gameObject;
                attack.crit = Util.CheckRoll(this.characterBody.crit, base.characterBody.master);
                attack.baseDamage = 4f * this.damageStat;
                attack.falloffModel = BlastAttack.FalloffModel.None;
                attack.damageType = DamageType.Freeze2s;
                attack.teamIndex = TeamIndex.Player;
                attack.damageColorIndex = DamageColorIndex.SuperBleed;
                EffectManager.SpawnEffect(
                    UnityEngine.Resources.Load<GameObject>("prefabs/effects/MagmaWormImpactExplosion"),
                    new EffectData
                    {
                        origin = base.characterBody.corePosition + Vector3.up * 2f + aimRay.direction * 10f,
                        rotation = UnityEngine.Quaternion.LookRotation(characterBody.transform.right, Vector3.down),
                        scale = 15f

                    },
                    true
                );
                EffectManager.SpawnEffect(
                    UnityEngine.Resources.Load<GameObject>("prefabs/effects/WilloWispExplosion"),
                    new EffectData
                    {
                        origin = base.characterBody.corePosition + Vector3.up * 2f + aimRay.direction * 10f,
                        rotation = UnityEngine.Quaternion.LookRotation(characterBody.transform.right, Vector3.down),
                        scale = 100f

                    },
                    true
                );
                EffectManager.SpawnEffect(
                    UnityEngine.Resources.Load<GameObject>("prefabs/effects/JellyfishNova"),
                    new EffectData
                    {
                        origin = base.characterBody.corePosition + Vector3.up * 5f + aimRay.direction * 10f,
                        rotation = UnityEngine.Quaternion.LookRotation(characterBody.transform.right, Vector3.down),
                        scale = 25f

                    },
                    true
                );
                // Unlike the other effects, this one sits at body-core height with no lift and no
                // rotation.
                EffectManager.SpawnEffect(
                    UnityEngine.Resources.Load<GameObject>("prefabs/effects/impacteffects/BeetleGuardGroundSlam"),
                    new EffectData
                    {
                        origin = base.characterBody.corePosition + aimRay.direction * 10f,
                        rotation = Quaternion.identity,
                        scale = 100f

                    },
                    true
                );

                attack.Fire();
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority advances the state machine. With baseDuration 0.8 it does so on
            // the first fixed tick at or after 0.8 seconds, and that exit then runs OnExit and its
            // blast.
            if (this.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        /// <summary>
        /// Reported to the state machine as the lowest interrupt priority allowed to cut this state
        /// short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
