/*
 * An entity state that, on entry, swaps its own master's body for the one named "The Necro"
 * through TransformBody. It then returns to the main state after 0.3 seconds divided by attack
 * speed.
 */
using EntityStates;
using RoR2;
using RoR2.Orbs;
using UnityEngine;

namespace ThePack
{
    public class testing : BaseState
    {
        public float baseDuration = 0.3f;

        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            Ray aimRay = base.GetAimRay();
            base.StartAimMode(aimRay, 2f, false);

            CharacterMaster component = base.characterBody.master;
            // The swap is requested on every instance that enters this state, not only on the
            // authority.
            component.TransformBody("The Necro");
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
