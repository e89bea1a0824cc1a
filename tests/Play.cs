using System;
using System.Linq;
using GameStandIn;
using RoR2;
using ThePack;
using UnityEngine;
using Xunit;

// The stand-in's scene and the plug-in's lists are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThePack.Tests
{
    /// <summary>Does the loader's part once, then plays survivors on the stand-in's game part.</summary>
    internal static class Play
    {
        private static readonly Lazy<bool> loaded = new Lazy<bool>(() =>
        {
            new GameObject("ThePack").AddComponent<PackLoader>();
            Game.LoadContent();
            return true;
        });

        public static void Load() => _ = loaded.Value;

        /// <summary>
        /// The survivor at the origin facing +z in an empty scene, after its first step, with the
        /// crit chance given (none by default, so each hit deals its plain damage).
        /// </summary>
        public static CharacterMaster Spawn(string bodyName, float crit = 0f)
        {
            Load();
            Game.Clear();
            CharacterMaster master = Game.SpawnSurvivor(bodyName, Vector3.zero, Quaternion.identity);
            SetCrit(master.GetBody(), crit);
            Game.Step();
            return master;
        }

        public static void SetCrit(CharacterBody body, float crit)
        {
            body.baseCrit = crit;
            body.RecalculateStats();
        }

        /// <summary>An enemy straight ahead, with health enough to take every hit of a test.</summary>
        public static CharacterBody Enemy(float distance)
        {
            CharacterBody enemy = Game.SpawnEnemy(new Vector3(0f, 0f, distance));
            enemy.baseMaxHealth = 100000f;
            enemy.RecalculateStats();
            return enemy;
        }

        public static float Lost(CharacterBody body) => body.maxHealth - body.healthComponent.health;

        public static EntityStateMachine Weapon(CharacterBody body) =>
            body.GetComponents<EntityStateMachine>().Single(m => m.customName == "Weapon");

        /// <summary>Steps the scene for that many seconds.</summary>
        public static void Wait(float seconds)
        {
            for (float time = 0f; time < seconds; time += Time.fixedDeltaTime) Game.Step();
        }
    }
}
