// Stand-in for the game's asset catalog: the prefabs, displays, effects and icons that
// Resources.Load finds by path. Bodies and masters are built from one plain template; effects,
// displays and icons are blank placeholders named after their path.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Skills;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameStandIn
{
    internal static class Assets
    {
        private static readonly string[] bodyNames =
        {
            "Bandit2", "Captain", "ClayBruiser", "Commando", "Croco", "ElectricWorm", "Engi", "Grandparent", "GreaterWisp",
            "Heretic", "Huntress", "Imp", "Lemurian", "LemurianBruiser", "Loader", "Mage", "Merc", "MiniMushroom", "Toolbot",
            "Treebot", "WispSoul",
        };

        private static readonly string[] masterNames =
        {
            "Bandit2MonsterMaster", "CaptainMonsterMaster", "ClayBruiserMaster", "CommandoMonsterMaster", "CrocoMonsterMaster",
            "ElectricWormMaster", "EngiMonsterMaster", "GrandparentMaster", "GreaterWispMaster", "HuntressMonsterMaster",
            "LemurianBruiserMaster", "LoaderMonsterMaster", "MageMonsterMaster", "MercMonsterMaster", "MiniMushroomMaster",
            "ToolbotMonsterMaster", "TreebotMonsterMaster", "WispSoulMaster",
        };

        private static readonly string[] bones = { "Head", "Chest", "Pelvis", "HandL", "HandR", "MuzzleLeft", "MuzzleRight" };

        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path, Type type)
        {
            string key = path.ToLowerInvariant() + "|" + type.Name;
            if (!loaded.TryGetValue(key, out Object asset)) loaded[key] = asset = Make(path, type);
            return asset;
        }

        /// <summary>A blank prefab: not live, so it takes no part in the scene.</summary>
        public static GameObject Prefab(string name) => new GameObject(name, false);

        private static Object Make(string originalPath, Type type)
        {
            string path = originalPath.ToLowerInvariant(), name = originalPath.Substring(originalPath.LastIndexOf('/') + 1);
            string leaf = name.ToLowerInvariant(), folder = path.Substring(0, path.Length - leaf.Length);
            if (path.StartsWith("textures/") && (type == typeof(Sprite) || type == typeof(Texture)))
            {
                var icon = (Object)Activator.CreateInstance(type);
                icon.name = name;
                return icon;
            }
            if (type != typeof(GameObject)) return null;
            switch (folder)
            {
                case "prefabs/characterbodies/":
                    string body = bodyNames.FirstOrDefault(n => (n + "body").Equals(leaf, StringComparison.OrdinalIgnoreCase));
                    return body == null ? null : Body(body);
                case "prefabs/charactermasters/":
                    string master = masterNames.FirstOrDefault(n => n.Equals(leaf, StringComparison.OrdinalIgnoreCase));
                    return master == null ? null : Master(master);
                case "prefabs/networkedobjects/" when leaf == "tartether":
                    GameObject tether = Prefab("TarTether");
                    tether.AddComponent<TarTetherController>();
                    return tether;
            }
            return path.StartsWith("prefabs/effects/") || path.StartsWith("prefabs/characterdisplays/") || path.StartsWith("prefabs/networkedobjects/")
                ? Prefab(name)
                : null;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject child = Prefab(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private static GameObject Body(string name)
        {
            GameObject root = Prefab(name + "Body");
            GameObject modelBase = Child(root, "ModelBase");
            GameObject model = Child(modelBase, "mdl" + name);
            // Every body gets the same seven bones; in the game each model's ChildLocator lists
            // the child names of that model.
            model.AddComponent<ChildLocator>().bones = bones.Select(b => Child(model, b).transform).ToArray();
            model.AddComponent<CharacterModel>().itemDisplayRuleSet = DisplayRules();
            model.AddComponent<ModelSkinController>().skins = new[] { Named<SkinDef>(name + "Default"), Named<SkinDef>(name + "Alt") };
            model.AddComponent<Animator>();

            ModelLocator modelLocator = root.AddComponent<ModelLocator>();
            modelLocator.modelTransform = model.transform;
            modelLocator.modelBaseTransform = modelBase.transform;

            CharacterBody body = root.AddComponent<CharacterBody>();
            body.baseNameToken = name.ToUpperInvariant() + "_BODY_NAME";
            body.baseMaxHealth = 110f;
            body.levelMaxHealth = 33f;
            body.baseRegen = 1f;
            body.baseDamage = 12f;
            body.levelDamage = 2.4f;
            body.baseAttackSpeed = 1f;
            body.baseCrit = 1f;
            body.baseMoveSpeed = 7f;
            body.levelMoveSpeed = 0.2f;
            body.baseJumpPower = 15f;
            body.sprintingSpeedMultiplier = 1.45f;
            body.crosshairPrefab = Prefab(name + "Crosshair");
            body.preferredPodPrefab = Prefab(name + "Pod");
            body.aimOriginTransform = Child(root, "AimOrigin").transform;

            SkillLocator skillLocator = root.AddComponent<SkillLocator>();
            // Every body gets five slots, the fifth outside the locator, each family holding two
            // variants; the game's bodies carry their own counts of GenericSkill components and
            // variants.
            GenericSkill[] skills = Enumerable.Range(0, 5).Select(i => Skill(root, name + "Skill" + i)).ToArray();
            skillLocator.primary = skills[0];
            skillLocator.secondary = skills[1];
            skillLocator.utility = skills[2];
            skillLocator.special = skills[3];

            // Only these two state machines exist on every body, with empty main states.
            StateMachine(root, "Body", typeof(GenericCharacterMain));
            StateMachine(root, "Weapon", typeof(Idle));
            root.AddComponent<SetStateOnHurt>();
            root.AddComponent<CharacterMotor>();
            root.AddComponent<CharacterDirection>();
            root.AddComponent<InputBankTest>();
            root.AddComponent<TeamComponent>();
            root.AddComponent<HurtBox>().healthComponent = root.AddComponent<HealthComponent>();
            if (name == "Captain")
            {
                root.AddComponent<CaptainSupplyDropController>();
                root.AddComponent<CaptainDefenseMatrixController>();
            }
            return root;
        }

        // Two variants a family: the Necro's primary takes its icon from a second variant.
        private static GenericSkill Skill(GameObject root, string name)
        {
            GenericSkill skill = root.AddComponent<GenericSkill>();
            SkillFamily family = Named<SkillFamily>(name + "Family");
            family.variants = new[] { Variant(name), Variant(name + "Alt") };
            skill.SetFieldValue("_skillFamily", family);
            return skill;
        }

        private static SkillFamily.Variant Variant(string name)
        {
            SkillDef skillDef = Named<SkillDef>(name);
            skillDef.skillName = name;
            skillDef.icon = new Sprite { name = name + "Icon" };
            return new SkillFamily.Variant { skillDef = skillDef };
        }

        private static void StateMachine(GameObject root, string name, Type mainState)
        {
            EntityStateMachine machine = root.AddComponent<EntityStateMachine>();
            machine.customName = name;
            machine.initialStateType = machine.mainStateType = new SerializableEntityStateType(mainState);
        }

        private static GameObject Master(string name)
        {
            GameObject root = Prefab(name);
            string body = name.Replace("MonsterMaster", "").Replace("Master", "");
            root.AddComponent<CharacterMaster>().bodyPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/" + body + "Body");
            root.AddComponent<Inventory>();
            root.AddComponent<BaseAI>();
            return root;
        }

        private static readonly Dictionary<Object, GameObject> followers = new Dictionary<Object, GameObject>();

        /// <summary>
        /// Each displayed item and equipment gets two rules on two different bones. Equipment
        /// followers carry a LimbMatcher.
        /// </summary>
        private static ItemDisplayRuleSet DisplayRules()
        {
            var ruleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            Object[] shown =
            {
                RoR2Content.Equipment.AffixRed, RoR2Content.Equipment.AffixBlue, RoR2Content.Equipment.AffixPoison,
                RoR2Content.Items.NovaOnHeal, RoR2Content.Items.CritGlasses, RoR2Content.Items.GhostOnKill, RoR2Content.Items.Dagger,
                RoR2Content.Items.IncreaseHealing, RoR2Content.Items.Talisman, RoR2Content.Items.BonusGoldPackOnKill,
                RoR2Content.Items.BarrierOnOverHeal,
            };
            for (int i = 0; i < shown.Length; i++)
            {
                if (!followers.TryGetValue(shown[i], out GameObject follower))
                {
                    followers[shown[i]] = follower = Prefab("Display" + shown[i].name);
                    if (shown[i] is EquipmentDef) follower.AddComponent<LimbMatcher>();
                }
                ruleSet.groups[shown[i]] = new DisplayRuleGroup
                {
                    rules = new[] { Rule(follower, bones[i % bones.Length], i, -1f), Rule(follower, bones[(i + 1) % bones.Length], i, 1f) },
                };
            }
            return ruleSet;
        }

        private static ItemDisplayRule Rule(GameObject follower, string bone, int index, float side) => new ItemDisplayRule
        {
            followerPrefab = follower,
            childName = bone,
            localPos = new Vector3(0.1f * side, 0.1f * (index + 1), 0f),
            localAngles = new Vector3(0f, 15f * index, 0f),
            localScale = Vector3.one * 0.5f,
        };

        private static T Named<T>(string name) where T : ScriptableObject, new()
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }
    }
}
