/*
 * A skill state built like the other sword states, but with an 11 unit blast, a lunar shard fire
 * sound, a 0.1 second AffixWhite buff on the user and two disease impact effects. On the authority
 * client the blast fires at the user's core. A landed hit lifts the user's vertical speed to 3
 * whenever it was below 2. The state ends after 0.3 seconds divided by attack speed.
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
using EntityStates.ClayBruiser.Weapon;

namespace MainSword
{
    public class Secondary : BaseState
    {
        public float baseDuration = 0.3f;
        private float duration;
        public override void OnEnter()
        {
            base.OnEnter();
            // At attack speed 2 the state lasts 0.15 seconds.
            duration = baseDuration / attackSpeedStat;

            Util.PlayAttackSpeedSound(FireLunarShards.fireSound, base.gameObject, attackSpeedStat);
            base.characterBody.AddTimedBuff(RoR2Content.Buffs.AffixWhite, 0.1f);

            if (base.isAuthority)
            {
                BlastAttack blastAttack = new BlastAttack();
                blastAttack.attacker = base.gameObject;
                blastAttack.baseDamage = damageStat * 1f;
                blastAttack.baseForce = 0f;
                blastAttack.bonusForce = base.characterDirection.forward * 150;
                blastAttack.crit = Util.CheckRoll(this.critStat, 0f, null);
                blastAttack.damageType = DamageType.Generic;
                blastAttack.falloffModel = BlastAttack.FalloffModel.None;
                blastAttack.position = base.characterBody.corePosition + base.characterDirection.forward * 0f;
                blastAttack.damageColorIndex = DamageColorIndex.Default;
                blastAttack.procCoefficient = 1f;
                // A radius of 11 reaches farther than the 7 used by the other sword states, and
                // with no falloff every target inside it takes full damage.
                blastAttack.radius = 11f;
                blastAttack.teamIndex = base.GetTeam();

                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/CrocoDiseaseImpactEffect"), base.characterBody.corePosition + base.characterDirection.forward * 0f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/CrocoDiseaseImpactEffect"), base.characterBody.corePosition + base.characterDirection.forward * 0f, UnityEngine.Random.rotationUniform, false);

                if (blastAttack.Fire().hitCount > 0)

                {
                    
                        // The threshold is 2 but the value set is 3: a vertical speed of 1.5
                        // becomes 3, while 2.5 is left alone because it is not below 2.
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
            // The timer is compared only on the authority, and the transition goes back to the
            // machine's main state.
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
