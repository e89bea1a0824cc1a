/*
 * A skill state that plays the first slash sound scaled by attack speed and gives the user a 0.1
 * second AffixRed buff. On the authority client it fires a 7 unit blast centred on the user's
 * core. Five sword swing effects spawn at the core, each with its own random rotation, so the
 * swings overlap at different angles. A landed hit lifts the user's vertical speed to 3 if it was
 * below 2, and FixedUpdate returns to the main state after the scaled duration.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using EntityStates.ParentMonster;
using EntityStates.Croco;
using EntityStates.Engi.EngiWeapon;
using EntityStates.Engi.EngiBubbleShield;
using EntityStates.LemurianMonster;
using EntityStates.BrotherMonster.Weapon;
using EntityStates.Headstompers;
using EntityStates.Engi;

namespace MainSword
{
    public class Special : BaseState
    {
        public float baseDuration = 0.3f;
        private float duration;
        public override void OnEnter()
        {
            base.OnEnter();
            // Duration shrinks with attack speed: 0.3 / 1.2 is 0.25 seconds.
            duration = baseDuration / attackSpeedStat;

            Util.PlayAttackSpeedSound(Slash.slash1Sound, base.gameObject, attackSpeedStat);
            base.characterBody.AddTimedBuff(RoR2Content.Buffs.AffixRed, 0.1f);

            if (base.isAuthority)
            {
                BlastAttack blastAttack = new BlastAttack();
                blastAttack.attacker = base.gameObject;
                // A multiplier of 1 means the blast deals the user's damage stat before any crit.
                blastAttack.baseDamage = damageStat * 1f;
                blastAttack.baseForce = 0f;
                blastAttack.bonusForce = base.characterDirection.forward * 150;
                // The crit roll uses the body's crit chance with no luck bonus, and its result
                // applies to every target of this one blast.
                blastAttack.crit = Util.CheckRoll(this.critStat, 0f, null);
                blastAttack.damageType = DamageType.Generic;
                blastAttack.falloffModel = BlastAttack.FalloffModel.None;
                blastAttack.position = base.characterBody.corePosition + base.characterDirection.forward * 0f;
                blastAttack.damageColorIndex = DamageColorIndex.Default;
                blastAttack.procCoefficient = 1f;
                blastAttack.radius = 7f;
                blastAttack.teamIndex = base.GetTeam();

                // Random.rotationUniform is drawn on each call, so each of the five copies faces a
                // different way.
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/ClaymanSwordSwing"), base.characterBody.corePosition + base.characterDirection.forward * 0f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/ClaymanSwordSwing"), base.characterBody.corePosition + base.characterDirection.forward * 0f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/ClaymanSwordSwing"), base.characterBody.corePosition + base.characterDirection.forward * 0f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/ClaymanSwordSwing"), base.characterBody.corePosition + base.characterDirection.forward * 0f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/ClaymanSwordSwing"), base.characterBody.corePosition + base.characterDirection.forward * 0f, UnityEngine.Random.rotationUniform, false);

                // With no targets hit, the vertical speed is left unchanged.
                if (blastAttack.Fire().hitCount > 0)

                {
                        if (base.characterMotor.velocity.y < 2)
                    {
                        base.characterMotor.velocity.y = 3;
                    }
                }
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
        /// <summary>
        /// Interrupts ranked below PrioritySkill cannot cut this state short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
