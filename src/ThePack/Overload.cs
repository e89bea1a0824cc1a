/*
 * An entity state that puts two timed buffs on the body for eight seconds when entered, then hands
 * its state machine back to the main state once its age reaches duration. Only the authority ends
 * it, so the buffs can outlast the state.
 */
using RoR2;
using UnityEngine;
using R2API;
using R2API.Utils;
using EntityStates.Bandit2.Weapon;
using static RoR2.SurvivorCatalog;
using static RoR2.GrandParentSunController;
using RoR2.Skills;
using UnityEngine.Networking;
using EntityStates;

namespace ThePack
{
    public class Overload : BaseState
    {
        public float duration;

        public override void OnEnter()
        {
			base.OnEnter ();
            // The buffs are only added on the server, which also runs the state of a client's
            // body.
            if (NetworkServer.active)
            {
			this.characterBody.AddTimedBuff (RoR2.RoR2Content.Buffs.AffixRed, 8f);
			this.characterBody.AddTimedBuff (RoR2.RoR2Content.Buffs.AffixBlue, 8f);
			}
        }
        
        public override void OnExit()
        {
            base.OnExit();

        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // The check runs on every fixed tick, so the state ends on the first tick where
            // fixedAge reaches duration.
            if (this.fixedAge >= duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        /// <summary>
        /// Only interrupts of Skill priority or higher can cut this state short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
