/*
 * A spinning area attack that centres every hit on the body core rather than ahead of it. Entering
 * plays the whirlwind animation, spawns one burst effect and fires a 20-radius blast. Each
 * FixedUpdate tick then fires another identical blast, and exiting adds one more. FixedUpdate
 * overwrites duration with thirdspin on every tick, so the state runs for about 0.2 seconds rather
 * than baseDuration. The number of blasts therefore depends on the fixed timestep: with a
 * 0.02-second step that is roughly ten tick blasts plus the entry and exit ones. Every blast is
 * fired only on the authority.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using RoR2.Audio;

namespace ThePack
{
    public class FlashWound : BaseState
    {
        /// <summary>
        /// Used for the whirlwind animation length and as the starting duration, which the first
        /// FixedUpdate tick replaces with thirdspin.
        /// </summary>
        public float baseDuration = .8f;
        public float SecandDuration = .8f;
        public float secandspin = .2f;
        /// <summary>
        /// The effective length of the state, since FixedUpdate assigns it to duration before the
        /// end check on every tick.
        /// </summary>
        public float thirdspin = .2f;    

        private float duration;


        public override void OnEnter()
        {
            base.OnEnter();
            Ray aimRay = GetAimRay();
            StartAimMode(aimRay, 2f, false);
            duration = baseDuration;
            PlayAnimation("FullBody, Override", "WhirlwindGround", "Whirlwind.playbackRate", baseDuration);

            // The entry blast and its effect come from the authority alone, like the other blasts.
            BlastAttack blastAttack = new BlastAttack();
            blastAttack.radius = 20f;
            blastAttack.procCoefficient = 1f;
            blastAttack.position = base.characterBody.corePosition;
            blastAttack.attacker = base.gameObject;
            blastAttack.crit = Util.CheckRoll(this.characterBody.crit, base.characterBody.master);
            // Each blast deals the damage stat times one, e.g. damageStat 12 gives 12 per target
            // per blast, at full value across the 20 radius.
            blastAttack.baseDamage = 1f * this.damageStat;
            blastAttack.falloffModel = BlastAttack.FalloffModel.None;
            blastAttack.damageType = DamageType.Generic;
            blastAttack.teamIndex = TeamIndex.Player;
            blastAttack.damageColorIndex = DamageColorIndex.DeathMark;

            if (isAuthority) RoR2.EffectManager.SpawnEffect(
                UnityEngine.Resources.Load<GameObject>("prefabs/effects/willowispexplosion"),
                new EffectData
                {
                    origin = base.characterBody.corePosition,
                    rotation = UnityEngine.Quaternion.identity,
                    scale = 100f

                },
                true
            );
            if (isAuthority) blastAttack.Fire();

           
            
        }
  
        public override void OnExit()
        {
            // Exit adds one final blast with the same settings, so a spin that is interrupted
            // still ends with a hit.
            base.OnExit();
            Ray aimRay = GetAimRay();
            StartAimMode(aimRay, 2f, false);
            duration =secandspin;
            BlastAttack blastAttack = new BlastAttack();
            blastAttack.radius = 20f;
            blastAttack.procCoefficient = 1f;
            blastAttack.position = base.characterBody.corePosition;
            blastAttack.attacker = base.gameObject;
            blastAttack.crit = Util.CheckRoll(this.characterBody.crit, base.characterBody.master);
            blastAttack.baseDamage = 1f * this.damageStat;
            blastAttack.falloffModel = BlastAttack.FalloffModel.None;
            blastAttack.damageType = DamageType.Generic;
            blastAttack.teamIndex = TeamIndex.Player;
            blastAttack.damageColorIndex = DamageColorIndex.DeathMark;
            
            if (isAuthority) blastAttack.Fire();
        }                  
        
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Ray aimRay = GetAimRay();
            // Aiming again every tick keeps renewing the 2-second aim mode, so the body keeps
            // facing the aim direction while spinning.
            StartAimMode(aimRay, 2f, false);
            duration = thirdspin ;
            BlastAttack blastAttack = new BlastAttack();
            blastAttack.radius = 20f;
            blastAttack.procCoefficient = 1f;
            blastAttack.position = base.characterBody.corePosition;
            blastAttack.attacker = base.gameObject;
            blastAttack.crit = Util.CheckRoll(this.characterBody.crit, base.characterBody.master);
            blastAttack.baseDamage = 1f * this.damageStat;
            blastAttack.falloffModel = BlastAttack.FalloffModel.None;
            blastAttack.damageType = DamageType.Generic;
            blastAttack.teamIndex = TeamIndex.Player;
            blastAttack.damageColorIndex = DamageColorIndex.DeathMark;
            // The tick's blast fires before the time check, so the tick that ends the state still
            // deals its hit, followed by the one from OnExit.
            if (isAuthority) blastAttack.Fire();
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
