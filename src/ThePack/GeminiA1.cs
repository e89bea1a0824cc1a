/*
 * Defines a skill state that turns the user's master into the "The GeminiB" body as soon as it is
 * entered. Once a duration scaled by attack speed has passed, the state returns the state machine
 * to its main state.
 */
using UnityEngine;
using RoR2;
using EntityStates;
using RoR2.Projectile;
using EntityStates.Commando.CommandoWeapon;
using EntityStates.ClayBoss;
using EntityStates.ClayBruiser.Weapon;
using UnityEngine.Networking;
using R2API;

namespace ThePack
{
    public class geminiA1 : BaseState
    {
        private float duration;
        public float baseDuration = 0.3f;
        public override void OnEnter()
        {
            base.OnEnter();
            // The duration shrinks with attack speed: 0.3 / 1.5 attack speed = 0.2 seconds.
            this.duration = this.baseDuration / this.attackSpeedStat;
            var aimRay = GetAimRay();
            base.StartAimMode(aimRay, 2f, false);

            CharacterMaster expr_22 = base.characterBody.master;
            // This looks up the body by its name string, so that name must match the name of a
            // registered body prefab.
            expr_22.TransformBody("The GeminiB");
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
