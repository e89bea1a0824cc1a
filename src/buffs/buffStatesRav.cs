/*
 * Two short skill states that give the caster timed buffs on entry and then leave after half a
 * second scaled by attack speed. Cloaking adds three ten-second buffs. Discharge adds two buffs
 * for 1.5 seconds, and only where NetworkServer is active.
 */
using RoR2;
using EntityStates;
using UnityEngine;
using UnityEngine.Networking;
using R2API;

namespace buffs
{
    public class Cloaking : BaseState
    {
        private float duration;
        public float baseDuration = 0.5f;

        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = this.baseDuration / this.attackSpeedStat;
            // Each of the three buffs lasts 10 seconds, far beyond the state's own half-second
            // duration.
            base.characterBody.AddTimedBuff(RoR2Content.Buffs.TeamWarCry, 10f);
            base.characterBody.AddTimedBuff(RoR2Content.Buffs.AffixBlue, 10f);
            base.characterBody.AddTimedBuff(RoR2Content.Buffs.PowerBuff, 10f);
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

    public class Discharge : BaseState
    {
        private float duration;
        public float baseDuration = 0.5f;

        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = this.baseDuration / this.attackSpeedStat;
            // Buffs are added only on the server; on a client this state just runs its timer.
            if (NetworkServer.active)
            {
                // These are 1.5-second buffs, so with attack speed 1 they outlast the 0.5-second
                // state by a full second.
                base.characterBody.AddTimedBuff(RoR2Content.Buffs.LoaderPylonPowered, 1.5f);
                base.characterBody.AddTimedBuff(RoR2Content.Buffs.ArmorBoost, 1.5f);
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
