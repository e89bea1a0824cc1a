// Stand-in for the game's combat (RoR2): blasts, bullets, damage, effects, sounds, rolls,
// summons, target searches and tar tethers. Each writes a log line with what the project computed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    [Flags]
    public enum DamageType
    {
        Generic = 0, NonLethal = 1, BypassArmor = 2, Stun1s = 4, IgniteOnHit = 8, SlowOnHit = 16, Freeze2s = 32,
        Silent = 64, BypassOneShotProtection = 256,
    }

    public enum DamageColorIndex { Default, WeakPoint, SuperBleed, DeathMark, Count }

    public class DamageInfo
    {
        public float damage;
        public GameObject attacker;
        public DamageType damageType;
    }

    public struct LayerIndex
    {
        public static LayerIndex world = new LayerIndex { mask = 1 };
        public LayerMask mask { get; private set; }
    }

    internal static class Targets
    {
        /// <summary>The live bodies of other teams than the one given.</summary>
        public static IEnumerable<CharacterBody> Enemies(TeamIndex team) =>
            CharacterBody.instances.ToArray().Where(b => b && b.healthComponent.alive && b.teamComponent.teamIndex != team);

        public static string Name(GameObject gameObject) => gameObject ? gameObject.name : "nobody";
    }

    public class BlastAttack
    {
        public enum FalloffModel { None, Linear, SweetSpot }

        public struct Result
        {
            public int hitCount;
        }

        public GameObject attacker;
        public Vector3 position, bonusForce;
        public float radius, baseDamage, baseForce, procCoefficient;
        public bool crit;
        public DamageType damageType;
        public FalloffModel falloffModel;
        public DamageColorIndex damageColorIndex;
        public TeamIndex teamIndex;

        /// <summary>Each live body of another team within radius of position takes baseDamage, twice that on a crit.</summary>
        public Result Fire()
        {
            CharacterBody[] hits = Targets.Enemies(teamIndex).Where(b => Vector3.Distance(b.corePosition, position) <= radius).ToArray();
            Debug.Log($"Blast by {Targets.Name(attacker)} at {position} radius {radius} damage {baseDamage:0.##}{(crit ? " crit" : "")} ({damageType}): {hits.Length} hit");
            foreach (CharacterBody hit in hits)
                hit.healthComponent.TakeDamage(new DamageInfo { damage = crit ? 2f * baseDamage : baseDamage, attacker = attacker, damageType = damageType });
            return new Result { hitCount = hits.Length };
        }
    }

    public class BulletAttack
    {
        public enum FalloffModel { None, DefaultBullet, Buckshot }

        public struct BulletHit
        {
            public Vector3 point;
            public HurtBox hitHurtBox;
        }

        public delegate bool HitCallback(ref BulletHit hitInfo);

        public GameObject owner, weapon, tracerEffectPrefab, hitEffectPrefab;
        public Vector3 origin, aimVector;
        public float minSpread, maxSpread, procCoefficient, damage, force, radius, maxDistance = 200f;
        public uint bulletCount = 1;
        public bool isCrit, HitEffectNormal, smartCollision;
        public LayerMask stopperMask;
        public string muzzleName;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
        public FalloffModel falloffModel;
        public HitCallback hitCallback;

        public BulletAttack() => hitCallback = DefaultHitCallback;

        /// <summary>
        /// Per bullet, each live body of another team within radius + 1 of the ray, up to
        /// maxDistance along it, is handed to hitCallback at the ray's nearest point.
        /// </summary>
        public void Fire()
        {
            TeamIndex team = TeamComponent.GetObjectTeam(owner);
            Debug.Log($"{bulletCount} bullet(s) by {Targets.Name(owner)} from {origin} damage {damage:0.##} radius {radius} range {maxDistance}");
            for (int i = 0; i < bulletCount; i++)
            {
                Vector3 direction = Spread(aimVector.normalized);
                foreach (CharacterBody body in Targets.Enemies(team))
                {
                    Vector3 toBody = body.corePosition - origin;
                    float along = Vector3.Dot(toBody, direction);
                    if (along < 0f || along > maxDistance || (toBody - direction * along).magnitude > radius + 1f) continue;
                    var hit = new BulletHit { point = origin + direction * along, hitHurtBox = body.GetComponent<HurtBox>() };
                    hitCallback(ref hit);
                }
            }
        }

        private Vector3 Spread(Vector3 direction)
        {
            float angle = UnityEngine.Random.Range(minSpread, maxSpread);
            if (angle == 0f) return direction;
            Vector3 axis = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), direction) * Vector3.Cross(direction, Vector3.up).normalized;
            return Quaternion.AngleAxis(angle, axis.sqrMagnitude > 0f ? axis : Vector3.right) * direction;
        }

        /// <summary>Deals the bullet's damage to the body that was hit, twice that on a crit.</summary>
        public bool DefaultHitCallback(ref BulletHit hitInfo)
        {
            HealthComponent health = hitInfo.hitHurtBox ? hitInfo.hitHurtBox.healthComponent : null;
            if (health) health.TakeDamage(new DamageInfo { damage = isCrit ? 2f * damage : damage, attacker = owner, damageType = damageType });
            return false;
        }
    }

    public class EffectData
    {
        public Vector3 origin;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
    }

    public static class EffectManager
    {
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit) =>
            Debug.Log($"Effect {Targets.Name(effectPrefab)} at {effectData.origin} scale {effectData.scale}");

        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit) =>
            Debug.Log($"Effect {Targets.Name(effectPrefab)} at {position}");

        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit) =>
            Debug.Log($"Effect {Targets.Name(effectPrefab)} at {Targets.Name(obj)}'s {muzzleName}");
    }

    public static class Util
    {
        public static uint PlaySound(string soundString, GameObject gameObject)
        {
            Debug.Log($"Sound {soundString} on {Targets.Name(gameObject)}");
            return 0;
        }

        public static uint PlayAttackSpeedSound(string soundString, GameObject gameObject, float attackSpeedStat) => PlaySound(soundString, gameObject);

        public static bool CheckRoll(float percentChance, float luck = 0f, CharacterMaster effectOriginMaster = null) =>
            UnityEngine.Random.Range(0f, 100f) < percentChance;

        public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster) => CheckRoll(percentChance, 0f, effectOriginMaster);
    }

    public class MasterSummon
    {
        public GameObject masterPrefab, summonerBodyObject;
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public bool ignoreTeamMemberLimit;
        public TeamIndex? teamIndexOverride;

        /// <summary>The most masters a team holds; a summon that keeps to the limit fails past it.</summary>
        public static int teamMemberLimit = 50;

        /// <summary>Spawns the master and its body at position, on the summoner's team; null when the team is full.</summary>
        public CharacterMaster Perform()
        {
            TeamIndex team = teamIndexOverride ?? TeamComponent.GetObjectTeam(summonerBodyObject);
            if (!ignoreTeamMemberLimit && GameStandIn.Scene.Find<CharacterMaster>().Count(m => m.teamIndex == team) >= teamMemberLimit)
            {
                Debug.Log($"{Targets.Name(summonerBodyObject)} can't summon {masterPrefab.name}: team {team} is full");
                return null;
            }
            CharacterMaster master = Object.Instantiate(masterPrefab).GetComponent<CharacterMaster>();
            master.teamIndex = team;
            Debug.Log($"{Targets.Name(summonerBodyObject)} summons {masterPrefab.name}");
            master.SpawnBody(position, rotation);
            return master;
        }
    }

    public class BullseyeSearch
    {
        public enum SortMode { None, Distance }

        public Vector3 searchOrigin, searchDirection;
        public float maxDistanceFilter = float.PositiveInfinity;
        public TeamMask teamMaskFilter;
        public SortMode sortMode;
        public bool filterByLoS;
        private List<HurtBox> candidates = new List<HurtBox>();

        // There is no level geometry, so every candidate is in line of sight.
        public void RefreshCandidates()
        {
            IEnumerable<CharacterBody> found = CharacterBody.instances.ToArray()
                .Where(b => b && b.healthComponent.alive && teamMaskFilter.HasTeam(b.teamComponent.teamIndex))
                .Where(b => Vector3.Distance(b.corePosition, searchOrigin) <= maxDistanceFilter);
            if (sortMode == SortMode.Distance) found = found.OrderBy(b => Vector3.Distance(b.corePosition, searchOrigin));
            candidates = found.Select(b => b.GetComponent<HurtBox>()).ToList();
        }

        public void FilterOutGameObject(GameObject gameObject) => candidates.RemoveAll(h => h.healthComponent.gameObject == gameObject);

        public IEnumerable<HurtBox> GetResults() => candidates;
    }

    public class TarTetherController : MonoBehaviour
    {
        public GameObject ownerRoot, targetRoot;
        public float breakDistanceSqr, damageCoefficientPerTick, tickInterval, tickTimer;
        public float mulchDistanceSqr, mulchDamageScale, mulchTickIntervalScale, reelSpeed;
        private HealthComponent targetHealthComponent;

        public GameObject NetworkownerRoot { get => ownerRoot; set => ownerRoot = value; }

        public GameObject NetworktargetRoot
        {
            get => targetRoot;
            set
            {
                targetRoot = value;
                targetHealthComponent = value ? value.GetComponent<HealthComponent>() : null;
            }
        }

        /// <summary>Ticks damage to the target every tickInterval while both ends live.</summary>
        private void FixedUpdate()
        {
            if (!ownerRoot || !targetHealthComponent || !targetHealthComponent.alive) return;
            tickTimer -= Time.fixedDeltaTime;
            if (tickTimer > 0f) return;
            tickTimer += tickInterval;
            Debug.Log($"{name} of {ownerRoot.name} ticks on {targetRoot.name}");
            global::IL.RoR2.TarTetherController.Tick(this);
        }

        // The IL hooks on DoDamageTick rewrite this body; its first local is the DamageInfo.
        internal void DoDamageTick()
        {
            DamageInfo damageInfo = new DamageInfo();
            damageInfo.damage = ownerRoot.GetComponent<CharacterBody>().damage * damageCoefficientPerTick;
            damageInfo.attacker = gameObject;
            targetHealthComponent.TakeDamage(damageInfo);
        }
    }
}
