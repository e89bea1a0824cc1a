// Stand-in for the game's part around the plug-in: loading the content from the registered
// providers, spawning a survivor with its master and enemy bodies, pressing skills and stepping
// the scene. The example and the tests call it.
using System;
using System.Linq;
using EntityStates;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameStandIn
{
    public static class Game
    {
        public static void LoadContent() => ContentManager.LoadContent();

        /// <summary>A player master on the player team, with the survivor's body at the point.</summary>
        public static CharacterMaster SpawnSurvivor(string bodyName, Vector3 position, Quaternion rotation)
        {
            SurvivorDef survivor = SurvivorCatalog.allSurvivorDefs.FirstOrDefault(s => s.bodyPrefab.name == bodyName);
            if (!survivor) return null;
            var masterObject = new GameObject("PlayerMaster");
            masterObject.AddComponent<Inventory>();
            CharacterMaster master = masterObject.AddComponent<CharacterMaster>();
            master.teamIndex = TeamIndex.Player;
            master.bodyPrefab = survivor.bodyPrefab;
            master.SpawnBody(position, rotation);
            return master;
        }

        /// <summary>An enemy body on the monster team at the point, facing the origin's side.</summary>
        public static CharacterBody SpawnEnemy(Vector3 position)
        {
            GameObject prefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/LemurianBody");
            CharacterBody enemy = Object.Instantiate(prefab, position, Quaternion.LookRotation(-position)).GetComponent<CharacterBody>();
            enemy.teamComponent.teamIndex = TeamIndex.Monster;
            Debug.Log($"Enemy {enemy.name} at {position}");
            return enemy;
        }

        /// <summary>A body's skill slots 0 to 3: primary, secondary, utility, special.</summary>
        public static GenericSkill[] Slots(GameObject body)
        {
            SkillLocator skills = body.GetComponent<SkillLocator>();
            return new[] { skills.primary, skills.secondary, skills.utility, skills.special };
        }

        /// <summary>Presses skill slot 0 to 3.</summary>
        public static bool Press(CharacterBody body, int slot) => Slots(body.gameObject)[slot].ExecuteIfReady();

        /// <summary>Presses a slot and steps until the Weapon machine of the master's body is back in main (at most 5 s).</summary>
        public static CharacterBody PlaySkill(CharacterMaster master, int slot) => RunWeapon(master, body => Press(body, slot));

        /// <summary>Enters a state on the Weapon machine and steps it back to main (at most 5 s).</summary>
        public static CharacterBody EnterState(CharacterMaster master, Type stateType) =>
            RunWeapon(master, body => Weapon(body).SetNextState((EntityState)Activator.CreateInstance(stateType)));

        public static void Step() => Scene.Step();

        public static void Clear() => Scene.Clear();

        private static EntityStateMachine Weapon(CharacterBody body) => EntityStateMachine.FindByCustomName(body.gameObject, "Weapon");

        // Keeps playing the master's current body, which a skill may swap for another.
        private static CharacterBody RunWeapon(CharacterMaster master, Action<CharacterBody> start)
        {
            CharacterBody body = master.GetBody();
            start(body);
            for (float time = 0f; time < 5f; time += Time.fixedDeltaTime)
            {
                Step();
                if (Weapon(master.GetBody()).inMainState) break;
            }
            return body;
        }
    }
}
