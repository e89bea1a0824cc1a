// Stand-in for the game's entity states (EntityStates, RoR2): the state machines that run a body's
// skills, the state base classes, skills, and the plain base of the game states that survivors
// borrow (GameStates.cs). Animations are not simulated.
using System;
using System.Linq;
using EntityStates;
using GameStandIn;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

    public struct SerializableEntityStateType
    {
        private Type type;
        public SerializableEntityStateType(Type stateType) => type = stateType;
        public Type stateType => type;

        internal EntityState Create() => (EntityState)Activator.CreateInstance(type);
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge;

        protected GameObject gameObject => outer.gameObject;
        protected Transform transform => outer.transform;
        /// <summary>
        /// Always true here; in the game it is true only where the object has network authority, so
        /// authority-only branches always run in this stub.
        /// </summary>
        protected bool isAuthority => true;
        protected CharacterBody characterBody => outer.GetComponent<CharacterBody>();
        protected CharacterMotor characterMotor => outer.GetComponent<CharacterMotor>();
        protected CharacterDirection characterDirection => outer.GetComponent<CharacterDirection>();
        protected InputBankTest inputBank => outer.GetComponent<InputBankTest>();

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

        protected static void Destroy(Object obj) => Object.Destroy(obj);

        protected Transform GetModelTransform()
        {
            ModelLocator modelLocator = outer.GetComponent<ModelLocator>();
            return modelLocator ? modelLocator.modelTransform : null;
        }

        protected Animator GetModelAnimator()
        {
            Transform model = GetModelTransform();
            return model ? model.GetComponent<Animator>() : null;
        }

        protected Ray GetAimRay() => inputBank.GetAimRay();
        protected TeamIndex GetTeam() => TeamComponent.GetObjectTeam(gameObject);

        /// <summary>
        /// These bodies are empty, so no animation or aim mode ever plays.
        /// </summary>
        protected void PlayAnimation(string layerName, string animationStateName) { }
        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration) { }
        protected void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration) { }
        protected void StartAimMode(float duration = 2f, bool snap = false) { }
        protected void StartAimMode(Ray aimRay, float duration = 2f, bool snap = false) { }
    }

    public class BaseState : EntityState
    {
        protected float damageStat, attackSpeedStat, critStat;

        public override void OnEnter()
        {
            base.OnEnter();
            damageStat = characterBody.damage;
            attackSpeedStat = characterBody.attackSpeed;
            critStat = characterBody.crit;
        }

        protected bool RollCrit() => Util.CheckRoll(critStat, characterBody.master);
    }
}

namespace RoR2
{
    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType, mainStateType;
        private EntityState nextState;

        public EntityState state { get; private set; }
        public bool destroying { get; private set; }

        /// <summary>True when the machine runs its main state with nothing queued.</summary>
        internal bool inMainState => nextState == null && state?.GetType() == mainStateType.stateType;

        internal static EntityStateMachine FindByCustomName(GameObject gameObject, string customName) =>
            gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);

        private void Awake() => SetState(initialStateType.Create());

        public void SetNextState(EntityState newNextState) => nextState = newNextState;

        public void SetNextStateToMain() => SetNextState(mainStateType.Create());

        public void SetState(EntityState newState)
        {
            nextState = null;
            newState.outer = this;
            if (state != null) Debug.Log($"{name} {customName}: {newState.GetType().FullName}");
            state?.OnExit();
            state = newState;
            newState.OnEnter();
        }

        private void FixedUpdate()
        {
            if (nextState != null) SetState(nextState);
            if (this) state?.FixedUpdate();
        }

        private void OnDestroy()
        {
            destroying = true;
            state?.OnExit();
        }
    }

    public class GenericSkill : MonoBehaviour
    {
        private SkillFamily _skillFamily;
        private SkillDef baseSkill;

        public SkillFamily skillFamily => _skillFamily;
        public SkillDef skillDef => baseSkill ? baseSkill : _skillFamily.defaultSkillDef;

        /// <summary>Picks one of the family's variants, as the loadout does.</summary>
        public void SetBaseSkill(SkillDef skillDef) => baseSkill = skillDef;

        /// <summary>Puts a new activation state on the body's machine of that name.</summary>
        public bool ExecuteIfReady()
        {
            // Stock and cooldown are not checked; the state is queued whenever a machine of that
            // name exists, while the game executes only a ready skill.
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName);
            if (!machine) return false;
            machine.SetNextState(skillDef.activationState.Create());
            return true;
        }
    }
}

namespace GameStandIn
{
    /// <summary>A game state kept plain: it returns to main on its first fixed step.</summary>
    public class PlainState : EntityStates.BaseState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            outer.SetNextStateToMain();
        }
    }

    internal class Idle : EntityStates.EntityState { }

    internal class GenericCharacterMain : EntityStates.EntityState { }
}
