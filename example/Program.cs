// Does the plug-in loader's part on the stand-in (stubs/), then lists the survivors that the game
// received, or plays one of them against enemies straight ahead:
//   dotnet run --project example
//   dotnet run --project example -- "<survivor body name>" [enemy distances...]
//   dotnet run --project example -- --state <full type name> [enemy distances...]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameStandIn;
using RoR2;
using RoR2.CharacterAI;
using ThePack;
using UnityEngine;

new GameObject("ThePack").AddComponent<PackLoader>();
Game.LoadContent();

if (args.Length == 0)
{
    foreach (SurvivorDef survivor in SurvivorCatalog.allSurvivorDefs)
        Console.WriteLine($"{survivor.bodyPrefab.name}: " + string.Join(", ", Game.Slots(survivor.bodyPrefab).Select(slot =>
            string.Join(" / ", slot.skillFamily.variants.Select(v => $"{v.skillDef.skillName} -> {StateName(v.skillDef.activationState.stateType)}")))));
    Console.WriteLine("Masters:");
    foreach (GameObject master in MasterCatalog.allMasters)
        Console.WriteLine($"  {master.name} -> {master.GetComponent<CharacterMaster>().bodyPrefab.name}");
    return 0;
}

bool stateRun = args[0] == "--state";
string bodyName = stateRun ? "The The" : args[0];
Type stateType = stateRun ? typeof(PackLoader).Assembly.GetType(args[1]) : null;
if (stateRun && stateType == null)
{
    Console.WriteLine($"No state {args[1]} in the plug-in.");
    return 1;
}
CharacterMaster player = Game.SpawnSurvivor(bodyName, Vector3.zero, Quaternion.identity);
if (!player)
{
    Console.WriteLine($"No survivor {bodyName}. The survivors are:");
    foreach (SurvivorDef survivor in SurvivorCatalog.allSurvivorDefs) Console.WriteLine("  " + survivor.bodyPrefab.name);
    return 1;
}
float[] distances = args.Skip(stateRun ? 2 : 1).Select(a => float.Parse(a, CultureInfo.InvariantCulture)).DefaultIfEmpty(8f).ToArray();
CharacterBody[] enemies = distances.Select(d => Game.SpawnEnemy(new Vector3(0f, 0f, d))).ToArray();
Game.Step();
foreach (ChildLocator locator in player.GetBody().GetComponentsInChildren<ChildLocator>())
    foreach (Transform bone in locator.bones)
        for (int i = 0; i < bone.childCount; i++) Console.WriteLine($"Attached {bone.GetChild(i).name} under {bone.name}");

var known = new HashSet<CharacterMaster>(Scene.Find<CharacterMaster>());
if (stateRun)
{
    Report($"state {stateType.FullName}", Game.EnterState(player, stateType));
    return 0;
}
string[] slotNames = { "primary", "secondary", "utility", "special" };
for (int slot = 0; slot < 4; slot++)
{
    GenericSkill skill = Game.Slots(player.GetBody().gameObject)[slot];
    // A slot with several variants plays each in turn, picked as the loadout does.
    foreach (var variant in skill.skillFamily.variants)
    {
        skill.SetBaseSkill(variant.skillDef);
        Report($"{slotNames[slot]} {variant.skillDef.skillName}", Game.PlaySkill(player, slot));
        if (skill.skillFamily.variants.Length == 1) break;
    }
}
return 0;

void Report(string pressed, CharacterBody ranOn)
{
    Console.WriteLine($"== {pressed} ran on {ranOn.name}");
    foreach (CharacterBody enemy in enemies)
        Console.WriteLine($"   enemy at {enemy.transform.position.z}: health {enemy.healthComponent.health:0.##}");
    foreach (CharacterMaster ally in Scene.Find<CharacterMaster>().Where(known.Add))
    {
        CharacterBody body = ally.GetBody();
        GameObject leader = ally.GetComponent<BaseAI>()?.leader.gameObject;
        Console.WriteLine($"   ally {body.name} \"{body.baseNameToken}\" ({ally.teamIndex}) health {body.healthComponent.health:0.##}, {ally.inventory}" +
            (leader ? $", follows {leader.name}" : ""));
    }
    Console.WriteLine($"   upward speed of {player.GetBody().name}: {player.GetBody().GetComponent<CharacterMotor>().velocity.y:0.##}");
}

// The game's own states by name, the plug-in's with their namespace.
static string StateName(Type state) => state.Assembly == typeof(PackLoader).Assembly ? state.FullName : state.Name;
