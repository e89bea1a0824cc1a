/*
 * A skill state that, on entry, plays a grenade sound scaled by attack speed and gives the user a
 * 0.1 second LoaderPylonPowered buff. On the authority client only, it fires a 7 unit blast
 * centred on the user's core and spawns three lightning nova effects there. If the blast hits
 * anything, the user's upward speed is raised to at least 2, which gives a small hop on landed
 * hits. FixedUpdate then returns the state machine to its main state once the scaled duration has
 * passed.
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
    public class Primary : BaseState
    {
        /// <summary>
        /// Unscaled lock time in seconds; OnEnter divides it by attack speed.
        /// </summary>
        public float baseDuration = 0.3f;
        private float duration;
        public override void OnEnter()
        {
            base.OnEnter();
            // Higher attack speed shortens the state: at attack speed 1.5, 0.3 / 1.5 gives 0.2
            // seconds.
            duration = baseDuration / attackSpeedStat;
            Util.PlayAttackSpeedSound(FireGrenades.attackSoundString, base.gameObject, this.attackSpeedStat);
            base.characterBody.AddTimedBuff(RoR2Content.Buffs.LoaderPylonPowered, 0.1f);

            // The blast, the effects and the velocity change are built and run only where the
            // character has authority.
            if (base.isAuthority)
            {
                BlastAttack blastAttack = new BlastAttack();
                blastAttack.attacker = base.gameObject;
                blastAttack.baseDamage = damageStat * 1f;
                blastAttack.baseForce = 0f;
                // Knockback pushes along the facing direction with magnitude 150, while a
                // baseForce of 0 adds no outward push from the centre.
                blastAttack.bonusForce = base.characterDirection.forward * 150;
                blastAttack.crit = Util.CheckRoll(this.critStat, 0f, null);
                blastAttack.damageType = DamageType.Generic;
                blastAttack.falloffModel = BlastAttack.FalloffModel.None;
                // Adding forward times zero leaves the centre at the core position, so the blast
                // surrounds the user rather than sitting ahead of it.
                blastAttack.position = base.characterBody.corePosition + base.characterDirection.forward * 0f;
                blastAttack.damageColorIndex = DamageColorIndex.Default;
                blastAttack.procCoefficient = 1f;
                blastAttack.radius = 7f;
                blastAttack.teamIndex = base.GetTeam();

                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/LightningStakeNova"), base.characterBody.corePosition + base.characterDirection.forward * 0f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/LightningStakeNova"), base.characterBody.corePosition + base.characterDirection.forward * 0f, UnityEngine.Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/LightningStakeNova"), base.characterBody.corePosition + base.characterDirection.forward * 0f, UnityEngine.Random.rotationUniform, false);

                // Fire resolves the damage at once; hitCount is read here only to decide the hop.
                if (blastAttack.Fire().hitCount > 0)
                {
                    // This only raises vertical speed: a user falling at -5 is set to 2, while one
                    // already rising at 4 keeps 4.
                    if (base.characterMotor.velocity.y < 2)
                    {
                        base.characterMotor.velocity.y = 2;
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
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
