/*
 * A single slam. Entering plays the titan charge-fist sound and the third ground swing animation.
 * On the authority it then fires a 50-radius igniting blast 10 units along the aim direction, with
 * two effects spawned above that point. FixedUpdate ends the state once fixedAge reaches
 * baseDuration, and exiting does nothing beyond the base class.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using RoR2.Audio;
using System.Security.Authentication.ExtendedProtection;

namespace ThePack
{
    public class SwordSlam : BaseState
    {

        public float baseDuration = .8f;
        private float duration;


        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration;

            Ray aimRay = GetAimRay();

            // The sound plays on every instance running the state, while the blast and effects
            // below come only from the authority.
            Util.PlaySound(EntityStates.TitanMonster.FireFist.chargeFistAttackSoundString, base.gameObject);
            PlayAnimation("FullBody, Override", "GroundLight3", "GroundLight.playbackRate", baseDuration);

            if (isAuthority)
            {
                BlastAttack attack = new BlastAttack();
                attack.radius = 50f;
                attack.procCoefficient = 1f;
                // Same placement as the slash states: the core plus ten units of aim direction,
                // with full damage across the radius.
                attack.position = characterBody.corePosition + aimRay.direction * 10f;
                attack.attacker = base.gameObject;
                attack.crit = Util.CheckRoll(this.characterBody.crit, base.characterBody.master);
                // Five times the damage stat, e.g. damageStat 10 gives 50 to each target in range.
                attack.baseDamage = 5f * this.damageStat;
                attack.falloffModel = BlastAttack.FalloffModel.None;
                attack.damageType = DamageType.IgniteOnHit;
                attack.teamIndex = TeamIndex.Player;
                attack.damageColorIndex = DamageColorIndex.DeathMark;
                EffectManager.SpawnEffect(
                    UnityEngine.Resources.Load<GameObject>("prefabs/effects/impacteffects/TarballExplosion"),
                    new EffectData
                    {
                        origin = base.characterBody.corePosition + Vector3.up * 2f + aimRay.direction * 10f,
                        rotation = UnityEngine.Quaternion.LookRotation(characterBody.transform.right, Vector3.down),
                        scale = 100f

                    },
                    true
                );
                // This effect is lifted 5 units and rotated to look along the body's up axis, with
                // back as its up-vector.
                EffectManager.SpawnEffect(
                    UnityEngine.Resources.Load<GameObject>("prefabs/effects/GrandparentPreSpawnEffect"),
                    new EffectData
                    {
                        origin = base.characterBody.corePosition + Vector3.up * 5f + aimRay.direction * 10f,
                        rotation = UnityEngine.Quaternion.LookRotation(characterBody.transform.up, Vector3.back),
                        scale = 100f

                    },
                    true
                );

                attack.Fire();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority moves the state machine on, after 0.8 seconds with the default
            // baseDuration.
            if (this.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
