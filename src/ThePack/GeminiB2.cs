/*
 * A secondary-skill state. On entry it turns on aim mode for 2 seconds and swaps the body of this
 * character's master for the body named "The GeminiA". After a duration shortened by attack speed,
 * the authority returns the state machine to main.
 */
using EntityStates;
using ThePack;
using RoR2.UI;
using UnityEngine;

namespace ThePack
{
	public class GeminiB2 : BaseState
    {
        public override void OnEnter()
        {
            base.OnEnter();
			this.duration = this.baseDuration / this.attackSpeedStat;
			Ray aimRay = base.GetAimRay();
			base.StartAimMode(aimRay, 2f, false);
			var characterMaster = base.characterBody.master;
			characterMaster.TransformBody("The GeminiA");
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
				return;
			}
		}
			
		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Skill;
		}
		public float baseDuration = 0.3f;
		private float duration;
	}
}
