// Stand-in for the game's characters (RoR2): bodies with their stats, buffs and health, masters
// with their inventories, teams, models and the parts of a body that the project reads.
using System;
using System.Collections.Generic;
using System.Linq;
using GameStandIn;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    public enum TeamIndex { None = -1, Neutral, Player, Monster }

    public struct TeamMask
    {
        private int mask;

        public static TeamMask GetEnemyTeams(TeamIndex teamIndex) =>
            new TeamMask { mask = ((1 << 3) - 1) & ~(1 << (int)teamIndex) };

        public bool HasTeam(TeamIndex teamIndex) => teamIndex >= 0 && (mask & (1 << (int)teamIndex)) != 0;
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;

        public static TeamIndex GetObjectTeam(GameObject gameObject)
        {
            TeamComponent team = gameObject ? gameObject.GetComponent<TeamComponent>() : null;
            return team ? team.teamIndex : TeamIndex.None;
        }
    }

    public class CharacterBody : MonoBehaviour
    {
        [Flags]
        public enum BodyFlags { None = 0, ImmuneToExecutes = 1, SprintAnyDirection = 2, HasBackstabPassive = 4 }

        public class SiphonOnLowHealthItemBehaviorServer : MonoBehaviour { }

        private struct TimedBuff
        {
            public BuffDef buffDef;
            public float timer;
        }

        /// <summary>The live bodies of the scene.</summary>
        internal static readonly List<CharacterBody> instances = new List<CharacterBody>();

        public string baseNameToken, subtitleNameToken;
        public BodyFlags bodyFlags;
        public float baseMaxHealth, levelMaxHealth, baseRegen, levelRegen, baseDamage, levelDamage, baseArmor;
        public float baseCrit, levelCrit, baseAttackSpeed, baseMoveSpeed, levelMoveSpeed, baseAcceleration, baseJumpPower;
        public float sprintingSpeedMultiplier;
        public bool autoCalculateLevelStats;
        public GameObject crosshairPrefab, preferredPodPrefab;
        public Texture portraitIcon;
        public Color bodyColor;
        public Transform aimOriginTransform;

        private List<TimedBuff> timedBuffs = new List<TimedBuff>();

        public CharacterMaster master { get; internal set; }
        public float maxHealth { get; private set; }
        public float damage { get; private set; }
        public float crit { get; private set; }
        public float attackSpeed { get; private set; }
        public float spreadBloomAngle => 0f;

        public Inventory inventory => master ? master.inventory : null;
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public Vector3 corePosition => transform.position;
        public Vector3 aimOrigin => aimOriginTransform ? aimOriginTransform.position : transform.position;

        private void Awake()
        {
            instances.Add(this);
            RecalculateStats();
        }

        private void OnDestroy() => instances.Remove(this);

        /// <summary>
        /// Stats from the base and level values at level 1, where no level has been gained; a rise
        /// in max health heals by as much.
        /// </summary>
        public void RecalculateStats()
        {
            const float levelsGained = 0f;
            float oldMaxHealth = maxHealth;
            maxHealth = baseMaxHealth + levelMaxHealth * levelsGained;
            damage = baseDamage + levelDamage * levelsGained;
            crit = baseCrit + levelCrit * levelsGained;
            attackSpeed = baseAttackSpeed;
            HealthComponent health = healthComponent;
            if (health) health.health = Mathf.Clamp(health.health + Math.Max(0f, maxHealth - oldMaxHealth), 0f, maxHealth);
        }

        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            timedBuffs.Add(new TimedBuff { buffDef = buffDef, timer = duration });
            Debug.Log($"{name} gains buff {buffDef.name} for {duration} s");
        }

        public bool HasBuff(BuffDef buffDef) => timedBuffs.Any(b => b.buffDef == buffDef);

        private void FixedUpdate()
        {
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                TimedBuff buff = timedBuffs[i];
                buff.timer -= Time.fixedDeltaTime;
                timedBuffs[i] = buff;
                if (buff.timer > 0f) continue;
                timedBuffs.RemoveAt(i);
                Debug.Log($"{name} loses buff {buff.buffDef.name}");
            }
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health;

        public CharacterBody body => GetComponent<CharacterBody>();
        public float fullHealth => body.maxHealth;
        public bool alive => health > 0f;
        public GameObject lastHitAttacker { get; private set; }

        public void TakeDamage(DamageInfo damageInfo)
        {
            if (!alive) return;
            health = Math.Max(0f, health - damageInfo.damage);
            lastHitAttacker = damageInfo.attacker;
            string attacker = damageInfo.attacker ? damageInfo.attacker.name : "nobody";
            Debug.Log($"{name} takes {damageInfo.damage:0.##} ({damageInfo.damageType}) from {attacker}: health {health:0.##}");
        }
    }

    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
    }

    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
        public TeamIndex teamIndex = TeamIndex.Monster;
        private CharacterBody body;

        public Inventory inventory => GetComponent<Inventory>();

        public CharacterBody GetBody() => body ? body : null;

        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            body = Object.Instantiate(bodyPrefab, position, rotation).GetComponent<CharacterBody>();
            body.master = this;
            body.teamComponent.teamIndex = teamIndex;
            Debug.Log($"{name} spawns {body.name} ({teamIndex}) at {position}");
            return body;
        }

        /// <summary>Swaps the body for the body prefab whose GameObject has that name, in its place.</summary>
        public void TransformBody(string bodyName)
        {
            GameObject prefab = BodyCatalog.FindBodyPrefab(bodyName);
            if (!prefab || !body) return;
            Vector3 position = body.transform.position;
            Quaternion rotation = body.transform.rotation;
            Debug.Log($"{name} turns {body.name} into {bodyName}");
            Object.Destroy(body.gameObject);
            bodyPrefab = prefab;
            SpawnBody(position, rotation);
        }
    }

    public class Inventory : MonoBehaviour
    {
        private int[] itemStacks = new int[RoR2Content.Items.all.Count];

        public EquipmentIndex currentEquipmentIndex { get; private set; } = EquipmentIndex.None;

        public int GetItemCount(ItemDef itemDef) => itemStacks[(int)itemDef.itemIndex];

        public void GiveItem(ItemDef itemDef, int count = 1) => GiveItem(itemDef.itemIndex, count);

        public void GiveItem(ItemIndex itemIndex, int count = 1)
        {
            itemStacks[(int)itemIndex] += count;
            Debug.Log($"{name} gets {count} {RoR2Content.Items.all[(int)itemIndex].name}");
        }

        public void CopyItemsFrom(Inventory other) => itemStacks = (int[])other.itemStacks.Clone();

        public void CopyEquipmentFrom(Inventory other) => SetEquipmentIndex(other.currentEquipmentIndex);

        public void SetEquipmentIndex(EquipmentIndex equipmentIndex)
        {
            currentEquipmentIndex = equipmentIndex;
            Debug.Log($"{name} equips {(equipmentIndex == EquipmentIndex.None ? "nothing" : RoR2Content.Equipment.all[(int)equipmentIndex].name)}");
        }

        /// <summary>The equipment and the item stacks held, for the example's report.</summary>
        public override string ToString()
        {
            string equipment = currentEquipmentIndex == EquipmentIndex.None ? "none" : RoR2Content.Equipment.all[(int)currentEquipmentIndex].name;
            var items = RoR2Content.Items.all.Where(d => GetItemCount(d) > 0).Select(d => $"{d.name} x{GetItemCount(d)}");
            return $"equipment {equipment}, items {string.Join(", ", items)}";
        }
    }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary, secondary, utility, special;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform, modelBaseTransform;
    }

    public class CharacterModel : MonoBehaviour
    {
        public ItemDisplayRuleSet itemDisplayRuleSet;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class SkinDef : ScriptableObject { }

    public class ChildLocator : MonoBehaviour
    {
        public Transform[] bones;

        public Transform FindChild(string childName) => bones.FirstOrDefault(b => b && b.name == childName);
    }

    public class LimbMatcher : MonoBehaviour
    {
        public ChildLocator childLocator { get; private set; }

        public void SetChildLocator(ChildLocator locator) => childLocator = locator;
    }

    public class SetStateOnHurt : MonoBehaviour
    {
        public bool canBeHitStunned = true, canBeFrozen = true;
    }

    public class CharacterMotor : MonoBehaviour
    {
        public Vector3 velocity;
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 forward { get => transform.forward; set => transform.rotation = Quaternion.LookRotation(value); }
    }

    public class InputBankTest : MonoBehaviour
    {
        public Vector3 aimDirection;

        public Vector3 aimOrigin => GetComponent<CharacterBody>().aimOrigin;

        private void Awake() => aimDirection = transform.forward;

        public Ray GetAimRay() => new Ray(aimOrigin, aimDirection);

        // There is no level geometry, so the aim ray hits nothing.
        public bool GetAimRaycast(float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = default;
            return false;
        }
    }

    public class HuntressTracker : MonoBehaviour
    {
        public float maxTrackingDistance, maxTrackingAngle, trackerUpdateFrequency;
    }

    public class CaptainSupplyDropController : MonoBehaviour { }

    public class CaptainDefenseMatrixController : MonoBehaviour { }

    public class GrandParentSunController : MonoBehaviour { }

    public class TemporaryVisualEffect : MonoBehaviour { }

    public class ScaleParticleSystemDuration : MonoBehaviour
    {
        public float newDuration;
    }
}

namespace RoR2.CharacterAI
{
    public class BaseAI : MonoBehaviour
    {
        public class Target
        {
            public GameObject gameObject { get; set; }
        }

        public Target leader;

        private void Awake() => leader = new Target();
    }
}
