/*
 * A skill state that plays the grenade attack sound and gives the user a 0.1 second
 * LoaderPylonPowered buff. On the authority client it fires a 15 unit blast centred 10 units along
 * the aim ray from the user's core, with a lightning impact effect at the same spot. A hit lifts
 * the user's vertical speed to at least 2. The state ends after 0.8 seconds divided by attack
 * speed.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using EntityStates.Engi.EngiWeapon;
namespace thunderclap
{
    public class Primary : BaseState
    {
        public float baseDuration = 0.8f;
        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / base.attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            StartAimMode(aimRay);

            Util.PlayAttackSpeedSound(FireGrenades.attackSoundString, base.gameObject, this.attackSpeedStat);

            base.characterBody.AddTimedBuff(RoR2Content.Buffs.LoaderPylonPowered, 0.1f);

            if (base.isAuthority)
            {
                BlastAttack blastAttack = new BlastAttack();
                blastAttack.attacker = base.gameObject;
                // Twice the damage stat with no falloff, so every target within the radius takes
                // the full amount.
                blastAttack.baseDamage = 2f * damageStat;
                blastAttack.baseForce = 0f;
                // The push uses world axes, giving (0, 10, -10), so it points the same way
                // whichever way the user faces.
                blastAttack.bonusForce = (Vector3.up + Vector3.back) * 10f;
                blastAttack.crit = Util.CheckRoll(this.critStat, 0f, null);
                blastAttack.damageType = DamageType.Generic;
                blastAttack.falloffModel = BlastAttack.FalloffModel.None;
                // With the centre 10 units ahead and a radius of 15, the blast reaches 25 units
                // ahead of the core and 5 units behind it along the aim line.
                blastAttack.position = base.characterBody.corePosition + aimRay.direction * 10f;
                blastAttack.damageColorIndex = DamageColorIndex.Default;
                blastAttack.procCoefficient = 1f;
                blastAttack.radius = 15f;
                blastAttack.teamIndex = base.GetTeam();

                // The true flag sends the effect to other clients, and a scale of 0.5 shrinks it.
                EffectManager.SpawnEffect(Resources.Load<GameObject>("Prefabs/Effects/ImpactEffects/LightningStrikeImpact"), new EffectData
                {
                    origin = base.characterBody.corePosition + aimRay.direction * 10f,
                    rotation = Quaternion.identity,
                    scale = 0.5f
                }, true);

                if (blastAttack.Fire().hitCount > 0)
                {


                    // A user falling at -3 is set to 2, while one already rising at 4 is left
                    // alone.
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
