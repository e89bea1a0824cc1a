/*
 * An entity state that sets off a close-range blast around the body. On entry it scales its
 * duration by attack speed, plays a sound and grants a very short buff. On the authority only, it
 * fires an armor-bypassing BlastAttack centred on the body's core, with two tar explosion effects
 * placed ahead along the aim ray. If the blast hits anything, the body's upward speed is raised to
 * at least 2. FixedUpdate returns to the main state once the duration elapses.
 */
using EntityStates;
using RoR2;
using RoR2.Orbs;
using UnityEngine;

namespace ThePack
{
    public class main2 : BaseState
    {
        public float baseDuration = 0.3f;

        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            // At attack speed 1.5, 0.3 / 1.5 gives a 0.2 second state.
            duration = baseDuration / attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            base.StartAimMode(aimRay, 2f, false);
            // The sound is borrowed from the Engi grenade state and its pitch follows attack speed.
            RoR2.Util.PlayAttackSpeedSound(EntityStates.Engi.EngiWeapon.FireGrenades.attackSoundString, base.gameObject, attackSpeedStat);

            // The 0.1 second LoaderPylonPowered buff is added on every instance that enters the
            // state, not only the authority.
            this.characterBody.AddTimedBuff(RoR2Content.Buffs.LoaderPylonPowered, 0.1f);

            if (base.isAuthority)
            {
                BlastAttack blastAttack = new BlastAttack();

                blastAttack.attacker = base.gameObject;
                // Damage is double damageStat with no falloff, so every target in the 12 unit
                // radius takes the same amount. Knockback comes only from bonusForce, 150 along
                // the aim direction.
                blastAttack.baseDamage = this.damageStat * 2f;
                blastAttack.baseForce = 0f;
                blastAttack.bonusForce = aimRay.direction * 150f;
                // Crit is rolled from critStat with zero luck and no master.
                blastAttack.crit = Util.CheckRoll(this.critStat, 0f, null);
                blastAttack.damageType = DamageType.BypassArmor;
                blastAttack.falloffModel = BlastAttack.FalloffModel.None;
                // Multiplying the direction by 0 leaves the centre exactly at the core position.
                blastAttack.position = base.characterBody.corePosition + (aimRay.direction * 0f);
                blastAttack.damageColorIndex = DamageColorIndex.Default;
                blastAttack.procCoefficient = 1f;
                blastAttack.radius = 12f;
                blastAttack.teamIndex = base.GetTeam();

                // The effects sit 11 and 12 units along the aim ray, at the edge of the blast
                // radius, and are spawned with the transmit argument false.
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/TarballExplosion"), base.characterBody.corePosition + (aimRay.direction * 11f), Random.rotationUniform, false);
                EffectManager.SimpleEffect(Resources.Load<GameObject>("prefabs/effects/impacteffects/TarballExplosion"), base.characterBody.corePosition + (aimRay.direction * 12f), Random.rotationUniform, false);

                // When the hit count is positive, upward velocity is raised to at least 2. For
                // example, -8 becomes 2, while 5 stays 5.
                if (blastAttack.Fire().hitCount > 0)
                {
                    if (base.characterMotor.velocity.y < 2f)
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
            return InterruptPriority.Skill;
        }
    }
}
