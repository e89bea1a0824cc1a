/*
 * Builds a playable survivor and a matching AI master by cloning the game's Imp body prefab and
 * Acrid monster master prefab, then appends the results to lists held on PackLoader instead of
 * registering them with the game directly. PuppetSetup is the entry point, and it must run
 * TheSurvivor first, because SkillSetup and CreateMaster both read the PuppetBody field that it
 * fills. SkillSetup removes the skill components that came with the clone, then calls four
 * near-identical methods. Each of those adds one skill slot, creates a SkillFamily, attaches it by
 * reflection and fills it with eleven SkillDef variants whose icons are borrowed from existing
 * bodies. The nested ApplyHorns component is added to the body and, at runtime, places the first
 * two AffixRed display rules onto the model.
 */
using System;
using R2API;
using RoR2;
using RoR2.Skills;
using EntityStates;
using UnityEngine;
using R2API.Utils;
using Object = UnityEngine.Object;

namespace ThePack
{
    /// <summary>
    /// Static holder for the three prefabs, so the setup steps can pass them to each other. Calling
    /// PuppetSetup a second time would clone and append a fresh set and overwrite these fields,
    /// leaving the earlier set in PackLoader's lists.
    /// </summary>
    public static class PackPuppeteer
    {
        /// <summary>
        /// Cloned body prefab. It stays null until TheSurvivor runs, and afterwards the skill
        /// methods, the SurvivorDef and CreateMaster all read it.
        /// </summary>
        public static GameObject PuppetBody;
        /// <summary>
        /// Copy of the body's model base object, used as the SurvivorDef display prefab and scaled
        /// to 80 percent.
        /// </summary>
        public static GameObject PuppetDisplay;
        /// <summary>
        /// Master prefab cloned from Acrid's monster master, with its bodyPrefab pointed at
        /// PuppetBody so it spawns this body.
        /// </summary>
        public static GameObject PuppetGanger;

        /// <summary>
        /// Runs the three setup steps in a fixed order. Both later steps dereference PuppetBody, so
        /// moving TheSurvivor after either of them would throw a null reference.
        /// </summary>
        internal static void PuppetSetup()
        {
            // Creates and fills PuppetBody and PuppetDisplay, and queues the SurvivorDef.
            TheSurvivor();
            // Replaces the cloned skills with the four families built below, so it has to follow
            // the clone.
            SkillSetup();
            // Runs last, because the master stores a reference to the finished body prefab.
            CreateMaster();
        }

        /// <summary>
        /// Clones the Imp body into a new networked prefab, changes its flags, stats, crosshair,
        /// pod and sprint values, builds a scaled display copy, and appends a SurvivorDef pointing
        /// at both prefabs to PackLoader's lists.
        /// </summary>
        internal static void TheSurvivor()
        {
            // InstantiateClone makes a separate prefab, so the edits that follow change only the
            // copy and never the Imp body that other code loads from the same path.
            PuppetBody = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/ImpBody"), "Puppeteer_survivor");
            // Registers the clone as a network prefab right after creation, so clients and the
            // host can spawn it under the same identity.
            PrefabAPI.RegisterNetworkPrefab(PuppetBody);

            // SetStateOnHurt comes from the Imp clone. With canBeHitStunned off, hits that would
            // normally hit-stun this body leave its state alone; other effects that component
            // handles are untouched.
            PuppetBody.GetComponent<SetStateOnHurt>().canBeHitStunned = false;


            // Sets the body's Unity tag to Player.
            PuppetBody.tag = "Player";

            // Clones the model base object, which is found through the body's ModelLocator, into a
            // prefab of its own. The final argument is R2API's network registration flag. Because
            // this is a separate object, scaling it below does not resize the in-game model.
            PuppetDisplay = PrefabAPI.InstantiateClone(PuppetBody.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "PupDisplay", true);
            // Shrinks only the display copy to 0.8 on every axis, for example a 1 unit tall model
            // shows 0.8 units tall in character select.
            PuppetDisplay.transform.localScale = Vector3.one * 0.8f;

            CharacterBody charbod = PuppetBody.GetComponent<CharacterBody>();
            // Component.name sets the GameObject's name, so this renames the whole body prefab
            // from "Puppeteer_survivor" to "The Puppeteer". Anything that looks the prefab up by
            // name must use the new value.
            charbod.name = "The Puppeteer";
            // The name token is set to a literal display string instead of a language key.
            charbod.baseNameToken = "The Puppeteer";
            // Plain assignment rather than a bitwise OR, so every flag the Imp body carried is
            // dropped and only HasBackstabPassive remains.
            charbod.bodyFlags = CharacterBody.BodyFlags.HasBackstabPassive;
            // Health, regen, damage and crit get both a base value and a per-level increase here.
            // Armor, jump power and base move speed get only base values, so their per-level
            // fields keep whatever the Imp clone had, except move speed per level, which is copied
            // from Loader further down.
            charbod.baseMaxHealth = 400;
            charbod.levelMaxHealth = 20;
            charbod.baseRegen = 1f;
            charbod.levelRegen = 0.5f;
            charbod.baseDamage = 15;
            charbod.levelDamage = 0.5f;
            charbod.baseArmor = 100;
            // Base jump power only; the per-level jump value is inherited unchanged from the
            // clone.
            charbod.baseJumpPower = 15;
            charbod.baseCrit = 5;
            charbod.levelCrit = 0.5f;
            // Base move speed only; its per-level growth comes from the Loader copy below.
            charbod.baseMoveSpeed = 15;
            // Turns on the body's automatic level-stat option. The explicit per-level numbers
            // above are still written either way.
            charbod.autoCalculateLevelStats = true;
            // Borrows Acrid's crosshair and, on the next line, Acrid's spawn pod. The same prefab
            // is loaded once for each assignment.
            charbod.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().crosshairPrefab;
            charbod.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
            // Copies Loader's per-level move speed and its sprint multiplier, so this body's
            // sprinting and speed growth follow Loader's numbers even though its base speed is set
            // separately.
            charbod.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;
            charbod.sprintingSpeedMultiplier = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().sprintingSpeedMultiplier;
            // Added to the prefab, so every spawned instance runs ApplyHorns.Start and gets the
            // horn pieces attached.
            PuppetBody.AddComponent<ApplyHorns>();

            // In-memory SurvivorDef, created rather than loaded, that ties the body and display
            // prefabs together for character select.
            SurvivorDef puppeteer = ScriptableObject.CreateInstance<SurvivorDef>();
            // Internal name of the SurvivorDef.
            puppeteer.cachedName = "The";
            // The description token is two Environment.NewLine sequences rather than a language
            // key, and the outro token below is the same.
            puppeteer.descriptionToken = Environment.NewLine + Environment.NewLine;
            puppeteer.bodyPrefab = PuppetBody;
            puppeteer.displayPrefab = PuppetDisplay;
            puppeteer.outroFlavorToken = Environment.NewLine + Environment.NewLine;
            // Sort key for this survivor's place among the others in character select.
            puppeteer.desiredSortPosition = 153;

            // Nothing here calls the game's own registration. The SurvivorDef and body only reach
            // the game through whatever PackLoader does with these lists.
            PackLoader.survivorDefs.Add(puppeteer);
            PackLoader.bodyPrefabs.Add(PuppetBody);
        }

        /// <summary>
        /// Strips every GenericSkill that came with the Imp clone, then builds primary, secondary,
        /// utility and special. Each call adds one GenericSkill with its own family of eleven
        /// variants, so the body ends with four skill components and 44 SkillDef instances in
        /// total.
        /// </summary>
        internal static void SkillSetup()
        {
            // GetComponentsInChildren includes the root object itself, so this catches the clone's
            // skill components wherever they sit in the hierarchy.
            GenericSkill[] genericSkills = PuppetBody.GetComponentsInChildren<GenericSkill>();
            for (int i = 0; i < genericSkills.Length; i++)
            {
                // DestroyImmediate removes each component at once. A deferred Destroy would leave
                // the old skills attached until the end of the frame, while the setup methods
                // below are already adding new ones alongside them.
                Object.DestroyImmediate(genericSkills[i]);
            }

            SkillLocator skillLocator = PuppetBody.GetComponent<SkillLocator>();

            // Each of these four calls creates its own GenericSkill, SkillFamily and SkillDefs, so
            // the slots share no objects and their order only decides which component is added
            // first.
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }

        /// <summary>
        /// Adds a fresh GenericSkill as the primary slot and fills its new SkillFamily with eleven
        /// variants. The first is built and placed at index 0, and the other ten are appended by
        /// growing the variants array one element at a time.
        /// </summary>
        internal static void PrimarySetup()
        {
            // Looked up again here, because SkillSetup does not pass its own reference in.
            SkillLocator skillLocator = PuppetBody.GetComponent<SkillLocator>();

            // First variant, and the only one with different stock numbers: it holds one stock,
            // recharges in 0.5 s, and needs and spends none. It sits at index 0, which a new
            // SkillFamily treats as its default because defaultVariantIndex is never set here.
            SkillDef plus = ScriptableObject.CreateInstance<SkillDef>();
            // The skill enters this EntityStates type when activated. The state machine is found
            // on the body by the exact string "Weapon", so every variant here runs on the same
            // machine and interrupts the others through it.
            plus.activationState = new SerializableEntityStateType(typeof(Bandit2));
            plus.activationStateMachineName = "Weapon";
            plus.baseMaxStock = 1;
            plus.baseRechargeInterval = 0.5f;
            // The recharge timer starts when the skill's state ends, not when the skill activates.
            plus.beginSkillCooldownOnSkillEnd = true;
            plus.canceledFromSprinting = false;
            // Refills stock to the maximum whenever this skill is assigned to a slot, for example
            // on spawn or a loadout change.
            plus.fullRestockOnAssign = true;
            // Any is the lowest interrupt priority, so any other state entering the Weapon machine
            // can cut this one short.
            plus.interruptPriority = InterruptPriority.Any;
            plus.isCombatSkill = true;
            // With mustKeyPress off, holding the button keeps re-activating the skill whenever it
            // is ready, instead of needing a fresh press.
            plus.mustKeyPress = false;
            plus.cancelSprintingOnActivation = false;
            plus.rechargeStock = 1;
            plus.requiredStock = 0;
            plus.stockToConsume = 0;
            // Borrows the icon from the default skill of the first GenericSkill on the root of the
            // Bandit2 body. GetComponents does not search children, so the icon depends on
            // component order on that prefab's root.
            plus.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            plus.skillDescriptionToken = "";
            plus.skillName = "Bandit";
            plus.skillNameToken = "Bandit";
            // Registers the SkillDef through R2API's LoadoutAPI so the game's skill catalog knows
            // about it. Each variant below is registered the same way, right after it is
            // configured.
            LoadoutAPI.AddSkillDef(plus);
            // Assigns a new GenericSkill to the primary slot. Its family is not set yet; that
            // happens through reflection below.
            skillLocator.primary = PuppetBody.AddComponent<GenericSkill>();

            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            // Starts the array with exactly one empty slot, which the Bandit2 variant fills. Every
            // later variant grows the array first, so no slot is ever left empty.
            skillFamily.variants = new SkillFamily.Variant[1];
            // The family is registered while it still has one empty variant. The variants filled
            // in afterwards still reach the game, because they are written into this same object.
            LoadoutAPI.AddSkillFamily(skillFamily);
            // GenericSkill exposes skillFamily as read-only, so R2API's Reflection helper writes
            // the private backing field by its exact name "_skillFamily". If that field name
            // differs in the game assembly, this line throws at load.
            Reflection.SetFieldValue(skillLocator.primary, "_skillFamily", skillFamily);
            // Reads the family back through the property, which returns the same instance that was
            // just written, so changes through skill reach the registered family.
            SkillFamily skill = skillLocator.primary.skillFamily;
            // Each variant pairs a SkillDef with a ViewablesCatalog node built from a name token.
            skill.variants[0] = new SkillFamily.Variant
            {
                skillDef = plus,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // From here on, every variant holds no stock, has a zero recharge interval and spends
            // one stock per use. Loader, like Bandit2, neither stops sprinting nor is cancelled by
            // it; Captain through Commando both cancel sprinting on activation and are cancelled
            // by sprinting.
            SkillDef loader = ScriptableObject.CreateInstance<SkillDef>();
            loader.activationState = new SerializableEntityStateType(typeof(Loader));
            loader.activationStateMachineName = "Weapon";
            loader.baseMaxStock = 0;
            loader.baseRechargeInterval = 0f;
            loader.beginSkillCooldownOnSkillEnd = true;
            loader.canceledFromSprinting = false;
            loader.fullRestockOnAssign = true;
            loader.interruptPriority = InterruptPriority.Any;
            loader.isCombatSkill = true;
            loader.mustKeyPress = false;
            loader.cancelSprintingOnActivation = false;
            loader.rechargeStock = 1;
            loader.requiredStock = 0;
            loader.stockToConsume = 1;
            loader.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            loader.skillDescriptionToken = "";
            loader.skillName = "Loader";
            loader.skillNameToken = "Loader";
            LoadoutAPI.AddSkillDef(loader);
            // Array.Resize with ref on the field allocates a larger array, copies the existing
            // entries and stores the new array back into the family's variants field. Here the
            // length goes from 1 to 2.
            Array.Resize(ref skill.variants, skill.variants.Length + 1);
            // Length - 1 is now 1, so Loader becomes the second variant.
            skill.variants[skill.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = loader,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Captain variant. Its icon comes from the Captain body, and it is the first variant
            // set to cancel and be cancelled by sprinting.
            SkillDef captain = ScriptableObject.CreateInstance<SkillDef>();
            captain.activationState = new SerializableEntityStateType(typeof(Captain));
            captain.activationStateMachineName = "Weapon";
            captain.baseMaxStock = 0;
            captain.baseRechargeInterval = 0f;
            captain.beginSkillCooldownOnSkillEnd = true;
            captain.canceledFromSprinting = true;
            captain.fullRestockOnAssign = true;
            captain.interruptPriority = InterruptPriority.Any;
            captain.isCombatSkill = true;
            captain.mustKeyPress = false;
            captain.cancelSprintingOnActivation = true;
            captain.rechargeStock = 1;
            captain.requiredStock = 0;
            captain.stockToConsume = 1;
            captain.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            captain.skillDescriptionToken = "";
            captain.skillName = "Captain";
            captain.skillNameToken = "Captain";
            LoadoutAPI.AddSkillDef(captain);
            // skill2 is just another name for the same SkillFamily instance as skill, since the
            // property returns the one object set by reflection. The same holds for skill3 through
            // skill10 below.
            SkillFamily skill2 = skillLocator.primary.skillFamily;
            // Grows the variants array from 2 to 3 entries.
            Array.Resize(ref skill2.variants, skill2.variants.Length + 1);
            skill2.variants[skill2.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = captain,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Huntress variant; same numbers as Captain, with its icon taken from the Huntress
            // body.
            SkillDef huntress = ScriptableObject.CreateInstance<SkillDef>();
            huntress.activationState = new SerializableEntityStateType(typeof(Huntress));
            huntress.activationStateMachineName = "Weapon";
            huntress.baseMaxStock = 0;
            huntress.baseRechargeInterval = 0f;
            huntress.beginSkillCooldownOnSkillEnd = true;
            huntress.canceledFromSprinting = true;
            huntress.fullRestockOnAssign = true;
            huntress.interruptPriority = InterruptPriority.Any;
            huntress.isCombatSkill = true;
            huntress.mustKeyPress = false;
            huntress.cancelSprintingOnActivation = true;
            huntress.rechargeStock = 1;
            huntress.requiredStock = 0;
            huntress.stockToConsume = 1;
            huntress.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/HuntressBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            huntress.skillDescriptionToken = "";
            huntress.skillName = "Huntress";
            huntress.skillNameToken = "Huntress";
            LoadoutAPI.AddSkillDef(huntress);
            SkillFamily skill3 = skillLocator.primary.skillFamily;
            // Grows the array from 3 to 4, and the next line writes index 3.
            Array.Resize(ref skill3.variants, skill3.variants.Length + 1);
            skill3.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = huntress,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Artificer variant, whose icon is loaded from the MageBody prefab path.
            SkillDef artificer = ScriptableObject.CreateInstance<SkillDef>();
            artificer.activationState = new SerializableEntityStateType(typeof(Artificer));
            artificer.activationStateMachineName = "Weapon";
            artificer.baseMaxStock = 0;
            artificer.baseRechargeInterval = 0f;
            artificer.beginSkillCooldownOnSkillEnd = true;
            artificer.canceledFromSprinting = true;
            artificer.fullRestockOnAssign = true;
            artificer.interruptPriority = InterruptPriority.Any;
            artificer.isCombatSkill = true;
            artificer.mustKeyPress = false;
            artificer.cancelSprintingOnActivation = true;
            artificer.rechargeStock = 1;
            artificer.requiredStock = 0;
            artificer.stockToConsume = 1;
            artificer.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            artificer.skillDescriptionToken = "";
            artificer.skillName = "Artificer";
            artificer.skillNameToken = "Artificer";
            LoadoutAPI.AddSkillDef(artificer);
            SkillFamily skill4 = skillLocator.primary.skillFamily;
            Array.Resize(ref skill4.variants, skill4.variants.Length + 1);
            // The index is read from skill3, but skill3 and skill4 are the same family, so
            // skill3.variants already points to the array just resized to 5. Length - 1 is
            // therefore 4, the new last slot, and the blocks below rely on the same sharing.
            skill4.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = artificer,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Mercenary variant, with its icon loaded from the MercBody path.
            SkillDef merc = ScriptableObject.CreateInstance<SkillDef>();
            merc.activationState = new SerializableEntityStateType(typeof(Mercenary));
            merc.activationStateMachineName = "Weapon";
            merc.baseMaxStock = 0;
            merc.baseRechargeInterval = 0f;
            merc.beginSkillCooldownOnSkillEnd = true;
            merc.canceledFromSprinting = true;
            merc.fullRestockOnAssign = true;
            merc.interruptPriority = InterruptPriority.Any;
            merc.isCombatSkill = true;
            merc.mustKeyPress = false;
            merc.cancelSprintingOnActivation = true;
            merc.rechargeStock = 1;
            merc.requiredStock = 0;
            merc.stockToConsume = 1;
            merc.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            merc.skillDescriptionToken = "";
            merc.skillName = "Mercenary";
            merc.skillNameToken = "Mercenary";
            LoadoutAPI.AddSkillDef(merc);
            SkillFamily skill5 = skillLocator.primary.skillFamily;
            Array.Resize(ref skill5.variants, skill5.variants.Length + 1);
            // After this resize the array has 6 entries, and Mercenary lands at index 5.
            skill5.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = merc,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Variant using the MulT state type, with its icon loaded from the ToolbotBody path.
            SkillDef toolbot = ScriptableObject.CreateInstance<SkillDef>();
            toolbot.activationState = new SerializableEntityStateType(typeof(MulT));
            toolbot.activationStateMachineName = "Weapon";
            toolbot.baseMaxStock = 0;
            toolbot.baseRechargeInterval = 0f;
            toolbot.beginSkillCooldownOnSkillEnd = true;
            toolbot.canceledFromSprinting = true;
            toolbot.fullRestockOnAssign = true;
            toolbot.interruptPriority = InterruptPriority.Any;
            toolbot.isCombatSkill = true;
            toolbot.mustKeyPress = false;
            toolbot.cancelSprintingOnActivation = true;
            toolbot.rechargeStock = 1;
            toolbot.requiredStock = 0;
            toolbot.stockToConsume = 1;
            toolbot.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/ToolbotBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            toolbot.skillDescriptionToken = "";
            toolbot.skillName = "MulT";
            toolbot.skillNameToken = "MulT";
            LoadoutAPI.AddSkillDef(toolbot);
            SkillFamily skill6 = skillLocator.primary.skillFamily;
            Array.Resize(ref skill6.variants, skill6.variants.Length + 1);
            // Array is now 7 long; this variant takes index 6.
            skill6.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = toolbot,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Variant using the Rex state type, with its icon loaded from the TreebotBody path.
            SkillDef rex = ScriptableObject.CreateInstance<SkillDef>();
            rex.activationState = new SerializableEntityStateType(typeof(Rex));
            rex.activationStateMachineName = "Weapon";
            rex.baseMaxStock = 0;
            rex.baseRechargeInterval = 0f;
            rex.beginSkillCooldownOnSkillEnd = true;
            rex.canceledFromSprinting = true;
            rex.fullRestockOnAssign = true;
            rex.interruptPriority = InterruptPriority.Any;
            rex.isCombatSkill = true;
            rex.mustKeyPress = false;
            rex.cancelSprintingOnActivation = true;
            rex.rechargeStock = 1;
            rex.requiredStock = 0;
            rex.stockToConsume = 1;
            rex.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/TreebotBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            rex.skillDescriptionToken = "";
            rex.skillName = "Rex";
            rex.skillNameToken = "Rex";
            LoadoutAPI.AddSkillDef(rex);
            SkillFamily skill7 = skillLocator.primary.skillFamily;
            Array.Resize(ref skill7.variants, skill7.variants.Length + 1);
            // Array is now 8 long; this variant takes index 7.
            skill7.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = rex,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Engineer variant, with its icon loaded from the EngiBody path.
            SkillDef engineer = ScriptableObject.CreateInstance<SkillDef>();
            engineer.activationState = new SerializableEntityStateType(typeof(Engineer));
            engineer.activationStateMachineName = "Weapon";
            engineer.baseMaxStock = 0;
            engineer.baseRechargeInterval = 0f;
            engineer.beginSkillCooldownOnSkillEnd = true;
            engineer.canceledFromSprinting = true;
            engineer.fullRestockOnAssign = true;
            engineer.interruptPriority = InterruptPriority.Any;
            engineer.isCombatSkill = true;
            engineer.mustKeyPress = false;
            engineer.cancelSprintingOnActivation = true;
            engineer.rechargeStock = 1;
            engineer.requiredStock = 0;
            engineer.stockToConsume = 1;
            engineer.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/EngiBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            engineer.skillDescriptionToken = "";
            engineer.skillName = "Engineer";
            engineer.skillNameToken = "Engineer";
            LoadoutAPI.AddSkillDef(engineer);
            SkillFamily skill8 = skillLocator.primary.skillFamily;
            Array.Resize(ref skill8.variants, skill8.variants.Length + 1);
            // Array is now 9 long; this variant takes index 8.
            skill8.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = engineer,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Acrid variant, with its icon loaded from the CrocoBody path, the same prefab the
            // crosshair and pod were borrowed from.
            SkillDef acrid = ScriptableObject.CreateInstance<SkillDef>();
            acrid.activationState = new SerializableEntityStateType(typeof(Acrid));
            acrid.activationStateMachineName = "Weapon";
            acrid.baseMaxStock = 0;
            acrid.baseRechargeInterval = 0f;
            acrid.beginSkillCooldownOnSkillEnd = true;
            acrid.canceledFromSprinting = true;
            acrid.fullRestockOnAssign = true;
            acrid.interruptPriority = InterruptPriority.Any;
            acrid.isCombatSkill = true;
            acrid.mustKeyPress = false;
            acrid.cancelSprintingOnActivation = true;
            acrid.rechargeStock = 1;
            acrid.requiredStock = 0;
            acrid.stockToConsume = 1;
            acrid.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            acrid.skillDescriptionToken = "";
            acrid.skillName = "Acrid";
            acrid.skillNameToken = "Acrid";
            LoadoutAPI.AddSkillDef(acrid);
            SkillFamily skill9 = skillLocator.primary.skillFamily;
            Array.Resize(ref skill9.variants, skill9.variants.Length + 1);
            // Array is now 10 long; this variant takes index 9.
            skill9.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = acrid,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Last variant of the primary family, with its icon loaded from the CommandoBody path.
            SkillDef commando = ScriptableObject.CreateInstance<SkillDef>();
            commando.activationState = new SerializableEntityStateType(typeof(Commando));
            commando.activationStateMachineName = "Weapon";
            commando.baseMaxStock = 0;
            commando.baseRechargeInterval = 0f;
            commando.beginSkillCooldownOnSkillEnd = true;
            commando.canceledFromSprinting = true;
            commando.fullRestockOnAssign = true;
            commando.interruptPriority = InterruptPriority.Any;
            commando.isCombatSkill = true;
            commando.mustKeyPress = false;
            commando.cancelSprintingOnActivation = true;
            commando.rechargeStock = 1;
            commando.requiredStock = 0;
            commando.stockToConsume = 1;
            commando.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            commando.skillDescriptionToken = "";
            commando.skillName = "Commando";
            commando.skillNameToken = "Commando";
            LoadoutAPI.AddSkillDef(commando);
            SkillFamily skill10 = skillLocator.primary.skillFamily;
            Array.Resize(ref skill10.variants, skill10.variants.Length + 1);
            // The final resize makes the array 11 long, and Commando takes index 10, so the
            // primary family ends with 11 variants and index 0 as default.
            skill10.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = commando,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Builds the secondary slot with the same eleven variants, in the same order and with the
        /// same settings as the primary. Every SkillDef and the SkillFamily are new instances, so
        /// editing one slot's variants does not change another slot's.
        /// </summary>
        internal static void SecondarySetup()
        {
            SkillLocator skillLocator = PuppetBody.GetComponent<SkillLocator>();

            // New SkillDef instance, separate from the primary's Bandit2 variant, with one stock,
            // a 0.5 s recharge and no stock spent, at index 0 of the secondary family.
            SkillDef plus = ScriptableObject.CreateInstance<SkillDef>();
            plus.activationState = new SerializableEntityStateType(typeof(Bandit2));
            plus.activationStateMachineName = "Weapon";
            plus.baseMaxStock = 1;
            plus.baseRechargeInterval = 0.5f;
            plus.beginSkillCooldownOnSkillEnd = true;
            plus.canceledFromSprinting = false;
            plus.fullRestockOnAssign = true;
            plus.interruptPriority = InterruptPriority.Any;
            plus.isCombatSkill = true;
            plus.mustKeyPress = false;
            plus.cancelSprintingOnActivation = false;
            plus.rechargeStock = 1;
            plus.requiredStock = 0;
            plus.stockToConsume = 0;
            plus.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            plus.skillDescriptionToken = "";
            plus.skillName = "Bandit";
            plus.skillNameToken = "Bandit";
            LoadoutAPI.AddSkillDef(plus);
            // Goes into the secondary slot. From here on the family is reached through
            // skillLocator.secondary, so the component must be assigned before the reflection call
            // below reads it.
            skillLocator.secondary = PuppetBody.AddComponent<GenericSkill>();

            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(skillFamily);
            // Same private-field write as in the primary setup, here on the secondary
            // GenericSkill.
            Reflection.SetFieldValue(skillLocator.secondary, "_skillFamily", skillFamily);
            SkillFamily skill = skillLocator.secondary.skillFamily;
            // Variant 0 of the secondary family, and therefore its default.
            skill.variants[0] = new SkillFamily.Variant
            {
                skillDef = plus,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Loader variant for the secondary slot: no stock held, one spent per use, and
            // sprinting left alone in both directions.
            SkillDef loader = ScriptableObject.CreateInstance<SkillDef>();
            loader.activationState = new SerializableEntityStateType(typeof(Loader));
            loader.activationStateMachineName = "Weapon";
            loader.baseMaxStock = 0;
            loader.baseRechargeInterval = 0f;
            loader.beginSkillCooldownOnSkillEnd = true;
            loader.canceledFromSprinting = false;
            loader.fullRestockOnAssign = true;
            loader.interruptPriority = InterruptPriority.Any;
            loader.isCombatSkill = true;
            loader.mustKeyPress = false;
            loader.cancelSprintingOnActivation = false;
            loader.rechargeStock = 1;
            loader.requiredStock = 0;
            loader.stockToConsume = 1;
            loader.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            loader.skillDescriptionToken = "";
            loader.skillName = "Loader";
            loader.skillNameToken = "Loader";
            LoadoutAPI.AddSkillDef(loader);
            // Grows the secondary family's variants from 1 to 2.
            Array.Resize(ref skill.variants, skill.variants.Length + 1);
            skill.variants[skill.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = loader,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Captain variant for the secondary slot, cancelled by sprinting and cancelling it on
            // activation.
            SkillDef captain = ScriptableObject.CreateInstance<SkillDef>();
            captain.activationState = new SerializableEntityStateType(typeof(Captain));
            captain.activationStateMachineName = "Weapon";
            captain.baseMaxStock = 0;
            captain.baseRechargeInterval = 0f;
            captain.beginSkillCooldownOnSkillEnd = true;
            captain.canceledFromSprinting = true;
            captain.fullRestockOnAssign = true;
            captain.interruptPriority = InterruptPriority.Any;
            captain.isCombatSkill = true;
            captain.mustKeyPress = false;
            captain.cancelSprintingOnActivation = true;
            captain.rechargeStock = 1;
            captain.requiredStock = 0;
            captain.stockToConsume = 1;
            captain.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            captain.skillDescriptionToken = "";
            captain.skillName = "Captain";
            captain.skillNameToken = "Captain";
            LoadoutAPI.AddSkillDef(captain);
            // Same SkillFamily instance as skill above, read again through the secondary slot's
            // property.
            SkillFamily skill2 = skillLocator.secondary.skillFamily;
            Array.Resize(ref skill2.variants, skill2.variants.Length + 1);
            skill2.variants[skill2.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = captain,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Huntress variant for the secondary slot.
            SkillDef huntress = ScriptableObject.CreateInstance<SkillDef>();
            huntress.activationState = new SerializableEntityStateType(typeof(Huntress));
            huntress.activationStateMachineName = "Weapon";
            huntress.baseMaxStock = 0;
            huntress.baseRechargeInterval = 0f;
            huntress.beginSkillCooldownOnSkillEnd = true;
            huntress.canceledFromSprinting = true;
            huntress.fullRestockOnAssign = true;
            huntress.interruptPriority = InterruptPriority.Any;
            huntress.isCombatSkill = true;
            huntress.mustKeyPress = false;
            huntress.cancelSprintingOnActivation = true;
            huntress.rechargeStock = 1;
            huntress.requiredStock = 0;
            huntress.stockToConsume = 1;
            huntress.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/HuntressBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            huntress.skillDescriptionToken = "";
            huntress.skillName = "Huntress";
            huntress.skillNameToken = "Huntress";
            LoadoutAPI.AddSkillDef(huntress);
            SkillFamily skill3 = skillLocator.secondary.skillFamily;
            Array.Resize(ref skill3.variants, skill3.variants.Length + 1);
            skill3.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = huntress,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Artificer variant for the secondary slot; its icon comes from the MageBody prefab.
            SkillDef artificer = ScriptableObject.CreateInstance<SkillDef>();
            artificer.activationState = new SerializableEntityStateType(typeof(Artificer));
            artificer.activationStateMachineName = "Weapon";
            artificer.baseMaxStock = 0;
            artificer.baseRechargeInterval = 0f;
            artificer.beginSkillCooldownOnSkillEnd = true;
            artificer.canceledFromSprinting = true;
            artificer.fullRestockOnAssign = true;
            artificer.interruptPriority = InterruptPriority.Any;
            artificer.isCombatSkill = true;
            artificer.mustKeyPress = false;
            artificer.cancelSprintingOnActivation = true;
            artificer.rechargeStock = 1;
            artificer.requiredStock = 0;
            artificer.stockToConsume = 1;
            artificer.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            artificer.skillDescriptionToken = "";
            artificer.skillName = "Artificer";
            artificer.skillNameToken = "Artificer";
            LoadoutAPI.AddSkillDef(artificer);
            SkillFamily skill4 = skillLocator.secondary.skillFamily;
            Array.Resize(ref skill4.variants, skill4.variants.Length + 1);
            // skill3 shares the family object with skill4, so its variants length is already 5 and
            // Artificer goes to index 4.
            skill4.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = artificer,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Mercenary variant for the secondary slot.
            SkillDef merc = ScriptableObject.CreateInstance<SkillDef>();
            merc.activationState = new SerializableEntityStateType(typeof(Mercenary));
            merc.activationStateMachineName = "Weapon";
            merc.baseMaxStock = 0;
            merc.baseRechargeInterval = 0f;
            merc.beginSkillCooldownOnSkillEnd = true;
            merc.canceledFromSprinting = true;
            merc.fullRestockOnAssign = true;
            merc.interruptPriority = InterruptPriority.Any;
            merc.isCombatSkill = true;
            merc.mustKeyPress = false;
            merc.cancelSprintingOnActivation = true;
            merc.rechargeStock = 1;
            merc.requiredStock = 0;
            merc.stockToConsume = 1;
            merc.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            merc.skillDescriptionToken = "";
            merc.skillName = "Mercenary";
            merc.skillNameToken = "Mercenary";
            LoadoutAPI.AddSkillDef(merc);
            SkillFamily skill5 = skillLocator.secondary.skillFamily;
            Array.Resize(ref skill5.variants, skill5.variants.Length + 1);
            skill5.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = merc,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // MulT-state variant for the secondary slot, with its icon from ToolbotBody.
            SkillDef toolbot = ScriptableObject.CreateInstance<SkillDef>();
            toolbot.activationState = new SerializableEntityStateType(typeof(MulT));
            toolbot.activationStateMachineName = "Weapon";
            toolbot.baseMaxStock = 0;
            toolbot.baseRechargeInterval = 0f;
            toolbot.beginSkillCooldownOnSkillEnd = true;
            toolbot.canceledFromSprinting = true;
            toolbot.fullRestockOnAssign = true;
            toolbot.interruptPriority = InterruptPriority.Any;
            toolbot.isCombatSkill = true;
            toolbot.mustKeyPress = false;
            toolbot.cancelSprintingOnActivation = true;
            toolbot.rechargeStock = 1;
            toolbot.requiredStock = 0;
            toolbot.stockToConsume = 1;
            toolbot.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/ToolbotBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            toolbot.skillDescriptionToken = "";
            toolbot.skillName = "MulT";
            toolbot.skillNameToken = "MulT";
            LoadoutAPI.AddSkillDef(toolbot);
            SkillFamily skill6 = skillLocator.secondary.skillFamily;
            Array.Resize(ref skill6.variants, skill6.variants.Length + 1);
            skill6.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = toolbot,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Rex-state variant for the secondary slot, with its icon from TreebotBody.
            SkillDef rex = ScriptableObject.CreateInstance<SkillDef>();
            rex.activationState = new SerializableEntityStateType(typeof(Rex));
            rex.activationStateMachineName = "Weapon";
            rex.baseMaxStock = 0;
            rex.baseRechargeInterval = 0f;
            rex.beginSkillCooldownOnSkillEnd = true;
            rex.canceledFromSprinting = true;
            rex.fullRestockOnAssign = true;
            rex.interruptPriority = InterruptPriority.Any;
            rex.isCombatSkill = true;
            rex.mustKeyPress = false;
            rex.cancelSprintingOnActivation = true;
            rex.rechargeStock = 1;
            rex.requiredStock = 0;
            rex.stockToConsume = 1;
            rex.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/TreebotBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            rex.skillDescriptionToken = "";
            rex.skillName = "Rex";
            rex.skillNameToken = "Rex";
            LoadoutAPI.AddSkillDef(rex);
            SkillFamily skill7 = skillLocator.secondary.skillFamily;
            Array.Resize(ref skill7.variants, skill7.variants.Length + 1);
            skill7.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = rex,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Engineer variant for the secondary slot, with its icon from EngiBody.
            SkillDef engineer = ScriptableObject.CreateInstance<SkillDef>();
            engineer.activationState = new SerializableEntityStateType(typeof(Engineer));
            engineer.activationStateMachineName = "Weapon";
            engineer.baseMaxStock = 0;
            engineer.baseRechargeInterval = 0f;
            engineer.beginSkillCooldownOnSkillEnd = true;
            engineer.canceledFromSprinting = true;
            engineer.fullRestockOnAssign = true;
            engineer.interruptPriority = InterruptPriority.Any;
            engineer.isCombatSkill = true;
            engineer.mustKeyPress = false;
            engineer.cancelSprintingOnActivation = true;
            engineer.rechargeStock = 1;
            engineer.requiredStock = 0;
            engineer.stockToConsume = 1;
            engineer.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/EngiBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            engineer.skillDescriptionToken = "";
            engineer.skillName = "Engineer";
            engineer.skillNameToken = "Engineer";
            LoadoutAPI.AddSkillDef(engineer);
            SkillFamily skill8 = skillLocator.secondary.skillFamily;
            Array.Resize(ref skill8.variants, skill8.variants.Length + 1);
            skill8.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = engineer,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Acrid variant for the secondary slot, with its icon from CrocoBody.
            SkillDef acrid = ScriptableObject.CreateInstance<SkillDef>();
            acrid.activationState = new SerializableEntityStateType(typeof(Acrid));
            acrid.activationStateMachineName = "Weapon";
            acrid.baseMaxStock = 0;
            acrid.baseRechargeInterval = 0f;
            acrid.beginSkillCooldownOnSkillEnd = true;
            acrid.canceledFromSprinting = true;
            acrid.fullRestockOnAssign = true;
            acrid.interruptPriority = InterruptPriority.Any;
            acrid.isCombatSkill = true;
            acrid.mustKeyPress = false;
            acrid.cancelSprintingOnActivation = true;
            acrid.rechargeStock = 1;
            acrid.requiredStock = 0;
            acrid.stockToConsume = 1;
            acrid.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            acrid.skillDescriptionToken = "";
            acrid.skillName = "Acrid";
            acrid.skillNameToken = "Acrid";
            LoadoutAPI.AddSkillDef(acrid);
            SkillFamily skill9 = skillLocator.secondary.skillFamily;
            Array.Resize(ref skill9.variants, skill9.variants.Length + 1);
            skill9.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = acrid,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Commando variant, the eleventh and last for the secondary slot.
            SkillDef commando = ScriptableObject.CreateInstance<SkillDef>();
            commando.activationState = new SerializableEntityStateType(typeof(Commando));
            commando.activationStateMachineName = "Weapon";
            commando.baseMaxStock = 0;
            commando.baseRechargeInterval = 0f;
            commando.beginSkillCooldownOnSkillEnd = true;
            commando.canceledFromSprinting = true;
            commando.fullRestockOnAssign = true;
            commando.interruptPriority = InterruptPriority.Any;
            commando.isCombatSkill = true;
            commando.mustKeyPress = false;
            commando.cancelSprintingOnActivation = true;
            commando.rechargeStock = 1;
            commando.requiredStock = 0;
            commando.stockToConsume = 1;
            commando.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            commando.skillDescriptionToken = "";
            commando.skillName = "Commando";
            commando.skillNameToken = "Commando";
            LoadoutAPI.AddSkillDef(commando);
            SkillFamily skill10 = skillLocator.secondary.skillFamily;
            Array.Resize(ref skill10.variants, skill10.variants.Length + 1);
            // Final write at index 10 of an 11-entry array, which completes the secondary family.
            skill10.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = commando,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Builds the utility slot the same way: a new GenericSkill, a new family attached by
        /// reflection, and eleven freshly created SkillDefs, with Bandit2 first and Commando last.
        /// </summary>
        internal static void UtilitySetup()
        {
            SkillLocator skillLocator = PuppetBody.GetComponent<SkillLocator>();

            // Bandit2 variant for utility, the only one here with a nonzero max stock and recharge
            // interval.
            SkillDef plus = ScriptableObject.CreateInstance<SkillDef>();
            plus.activationState = new SerializableEntityStateType(typeof(Bandit2));
            plus.activationStateMachineName = "Weapon";
            plus.baseMaxStock = 1;
            plus.baseRechargeInterval = 0.5f;
            plus.beginSkillCooldownOnSkillEnd = true;
            plus.canceledFromSprinting = false;
            plus.fullRestockOnAssign = true;
            plus.interruptPriority = InterruptPriority.Any;
            plus.isCombatSkill = true;
            plus.mustKeyPress = false;
            plus.cancelSprintingOnActivation = false;
            plus.rechargeStock = 1;
            plus.requiredStock = 0;
            plus.stockToConsume = 0;
            plus.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            plus.skillDescriptionToken = "";
            plus.skillName = "Bandit";
            plus.skillNameToken = "Bandit";
            LoadoutAPI.AddSkillDef(plus);
            // Assigned to the utility slot before the reflection call, which reads the component
            // back through skillLocator.utility.
            skillLocator.utility = PuppetBody.AddComponent<GenericSkill>();

            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(skillFamily);
            // Writes the private family field on the utility GenericSkill, exactly as for the
            // other slots.
            Reflection.SetFieldValue(skillLocator.utility, "_skillFamily", skillFamily);
            SkillFamily skill = skillLocator.utility.skillFamily;
            // Index 0, and therefore the default, of the utility family.
            skill.variants[0] = new SkillFamily.Variant
            {
                skillDef = plus,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Loader variant for utility, with sprint interaction off in both directions.
            SkillDef loader = ScriptableObject.CreateInstance<SkillDef>();
            loader.activationState = new SerializableEntityStateType(typeof(Loader));
            loader.activationStateMachineName = "Weapon";
            loader.baseMaxStock = 0;
            loader.baseRechargeInterval = 0f;
            loader.beginSkillCooldownOnSkillEnd = true;
            loader.canceledFromSprinting = false;
            loader.fullRestockOnAssign = true;
            loader.interruptPriority = InterruptPriority.Any;
            loader.isCombatSkill = true;
            loader.mustKeyPress = false;
            loader.cancelSprintingOnActivation = false;
            loader.rechargeStock = 1;
            loader.requiredStock = 0;
            loader.stockToConsume = 1;
            loader.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            loader.skillDescriptionToken = "";
            loader.skillName = "Loader";
            loader.skillNameToken = "Loader";
            LoadoutAPI.AddSkillDef(loader);
            // Grows the utility variants from 1 to 2; the next line writes index 1.
            Array.Resize(ref skill.variants, skill.variants.Length + 1);
            skill.variants[skill.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = loader,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Captain variant for utility.
            SkillDef captain = ScriptableObject.CreateInstance<SkillDef>();
            captain.activationState = new SerializableEntityStateType(typeof(Captain));
            captain.activationStateMachineName = "Weapon";
            captain.baseMaxStock = 0;
            captain.baseRechargeInterval = 0f;
            captain.beginSkillCooldownOnSkillEnd = true;
            captain.canceledFromSprinting = true;
            captain.fullRestockOnAssign = true;
            captain.interruptPriority = InterruptPriority.Any;
            captain.isCombatSkill = true;
            captain.mustKeyPress = false;
            captain.cancelSprintingOnActivation = true;
            captain.rechargeStock = 1;
            captain.requiredStock = 0;
            captain.stockToConsume = 1;
            captain.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            captain.skillDescriptionToken = "";
            captain.skillName = "Captain";
            captain.skillNameToken = "Captain";
            LoadoutAPI.AddSkillDef(captain);
            // Another reference to the one utility family instance.
            SkillFamily skill2 = skillLocator.utility.skillFamily;
            Array.Resize(ref skill2.variants, skill2.variants.Length + 1);
            skill2.variants[skill2.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = captain,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Huntress variant for utility.
            SkillDef huntress = ScriptableObject.CreateInstance<SkillDef>();
            huntress.activationState = new SerializableEntityStateType(typeof(Huntress));
            huntress.activationStateMachineName = "Weapon";
            huntress.baseMaxStock = 0;
            huntress.baseRechargeInterval = 0f;
            huntress.beginSkillCooldownOnSkillEnd = true;
            huntress.canceledFromSprinting = true;
            huntress.fullRestockOnAssign = true;
            huntress.interruptPriority = InterruptPriority.Any;
            huntress.isCombatSkill = true;
            huntress.mustKeyPress = false;
            huntress.cancelSprintingOnActivation = true;
            huntress.rechargeStock = 1;
            huntress.requiredStock = 0;
            huntress.stockToConsume = 1;
            huntress.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/HuntressBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            huntress.skillDescriptionToken = "";
            huntress.skillName = "Huntress";
            huntress.skillNameToken = "Huntress";
            LoadoutAPI.AddSkillDef(huntress);
            SkillFamily skill3 = skillLocator.utility.skillFamily;
            Array.Resize(ref skill3.variants, skill3.variants.Length + 1);
            skill3.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = huntress,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Artificer variant for utility.
            SkillDef artificer = ScriptableObject.CreateInstance<SkillDef>();
            artificer.activationState = new SerializableEntityStateType(typeof(Artificer));
            artificer.activationStateMachineName = "Weapon";
            artificer.baseMaxStock = 0;
            artificer.baseRechargeInterval = 0f;
            artificer.beginSkillCooldownOnSkillEnd = true;
            artificer.canceledFromSprinting = true;
            artificer.fullRestockOnAssign = true;
            artificer.interruptPriority = InterruptPriority.Any;
            artificer.isCombatSkill = true;
            artificer.mustKeyPress = false;
            artificer.cancelSprintingOnActivation = true;
            artificer.rechargeStock = 1;
            artificer.requiredStock = 0;
            artificer.stockToConsume = 1;
            artificer.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            artificer.skillDescriptionToken = "";
            artificer.skillName = "Artificer";
            artificer.skillNameToken = "Artificer";
            LoadoutAPI.AddSkillDef(artificer);
            SkillFamily skill4 = skillLocator.utility.skillFamily;
            Array.Resize(ref skill4.variants, skill4.variants.Length + 1);
            // Index taken from skill3, which shares the resized array, so this writes index 4 of
            // 5.
            skill4.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = artificer,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Mercenary variant for utility.
            SkillDef merc = ScriptableObject.CreateInstance<SkillDef>();
            merc.activationState = new SerializableEntityStateType(typeof(Mercenary));
            merc.activationStateMachineName = "Weapon";
            merc.baseMaxStock = 0;
            merc.baseRechargeInterval = 0f;
            merc.beginSkillCooldownOnSkillEnd = true;
            merc.canceledFromSprinting = true;
            merc.fullRestockOnAssign = true;
            merc.interruptPriority = InterruptPriority.Any;
            merc.isCombatSkill = true;
            merc.mustKeyPress = false;
            merc.cancelSprintingOnActivation = true;
            merc.rechargeStock = 1;
            merc.requiredStock = 0;
            merc.stockToConsume = 1;
            merc.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            merc.skillDescriptionToken = "";
            merc.skillName = "Mercenary";
            merc.skillNameToken = "Mercenary";
            LoadoutAPI.AddSkillDef(merc);
            SkillFamily skill5 = skillLocator.utility.skillFamily;
            Array.Resize(ref skill5.variants, skill5.variants.Length + 1);
            skill5.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = merc,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // MulT-state variant for utility.
            SkillDef toolbot = ScriptableObject.CreateInstance<SkillDef>();
            toolbot.activationState = new SerializableEntityStateType(typeof(MulT));
            toolbot.activationStateMachineName = "Weapon";
            toolbot.baseMaxStock = 0;
            toolbot.baseRechargeInterval = 0f;
            toolbot.beginSkillCooldownOnSkillEnd = true;
            toolbot.canceledFromSprinting = true;
            toolbot.fullRestockOnAssign = true;
            toolbot.interruptPriority = InterruptPriority.Any;
            toolbot.isCombatSkill = true;
            toolbot.mustKeyPress = false;
            toolbot.cancelSprintingOnActivation = true;
            toolbot.rechargeStock = 1;
            toolbot.requiredStock = 0;
            toolbot.stockToConsume = 1;
            toolbot.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/ToolbotBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            toolbot.skillDescriptionToken = "";
            toolbot.skillName = "MulT";
            toolbot.skillNameToken = "MulT";
            LoadoutAPI.AddSkillDef(toolbot);
            SkillFamily skill6 = skillLocator.utility.skillFamily;
            Array.Resize(ref skill6.variants, skill6.variants.Length + 1);
            skill6.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = toolbot,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Rex-state variant for utility.
            SkillDef rex = ScriptableObject.CreateInstance<SkillDef>();
            rex.activationState = new SerializableEntityStateType(typeof(Rex));
            rex.activationStateMachineName = "Weapon";
            rex.baseMaxStock = 0;
            rex.baseRechargeInterval = 0f;
            rex.beginSkillCooldownOnSkillEnd = true;
            rex.canceledFromSprinting = true;
            rex.fullRestockOnAssign = true;
            rex.interruptPriority = InterruptPriority.Any;
            rex.isCombatSkill = true;
            rex.mustKeyPress = false;
            rex.cancelSprintingOnActivation = true;
            rex.rechargeStock = 1;
            rex.requiredStock = 0;
            rex.stockToConsume = 1;
            rex.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/TreebotBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            rex.skillDescriptionToken = "";
            rex.skillName = "Rex";
            rex.skillNameToken = "Rex";
            LoadoutAPI.AddSkillDef(rex);
            SkillFamily skill7 = skillLocator.utility.skillFamily;
            Array.Resize(ref skill7.variants, skill7.variants.Length + 1);
            skill7.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = rex,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Engineer variant for utility.
            SkillDef engineer = ScriptableObject.CreateInstance<SkillDef>();
            engineer.activationState = new SerializableEntityStateType(typeof(Engineer));
            engineer.activationStateMachineName = "Weapon";
            engineer.baseMaxStock = 0;
            engineer.baseRechargeInterval = 0f;
            engineer.beginSkillCooldownOnSkillEnd = true;
            engineer.canceledFromSprinting = true;
            engineer.fullRestockOnAssign = true;
            engineer.interruptPriority = InterruptPriority.Any;
            engineer.isCombatSkill = true;
            engineer.mustKeyPress = false;
            engineer.cancelSprintingOnActivation = true;
            engineer.rechargeStock = 1;
            engineer.requiredStock = 0;
            engineer.stockToConsume = 1;
            engineer.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/EngiBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            engineer.skillDescriptionToken = "";
            engineer.skillName = "Engineer";
            engineer.skillNameToken = "Engineer";
            LoadoutAPI.AddSkillDef(engineer);
            SkillFamily skill8 = skillLocator.utility.skillFamily;
            Array.Resize(ref skill8.variants, skill8.variants.Length + 1);
            skill8.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = engineer,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Acrid variant for utility.
            SkillDef acrid = ScriptableObject.CreateInstance<SkillDef>();
            acrid.activationState = new SerializableEntityStateType(typeof(Acrid));
            acrid.activationStateMachineName = "Weapon";
            acrid.baseMaxStock = 0;
            acrid.baseRechargeInterval = 0f;
            acrid.beginSkillCooldownOnSkillEnd = true;
            acrid.canceledFromSprinting = true;
            acrid.fullRestockOnAssign = true;
            acrid.interruptPriority = InterruptPriority.Any;
            acrid.isCombatSkill = true;
            acrid.mustKeyPress = false;
            acrid.cancelSprintingOnActivation = true;
            acrid.rechargeStock = 1;
            acrid.requiredStock = 0;
            acrid.stockToConsume = 1;
            acrid.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            acrid.skillDescriptionToken = "";
            acrid.skillName = "Acrid";
            acrid.skillNameToken = "Acrid";
            LoadoutAPI.AddSkillDef(acrid);
            SkillFamily skill9 = skillLocator.utility.skillFamily;
            Array.Resize(ref skill9.variants, skill9.variants.Length + 1);
            skill9.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = acrid,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Commando variant, the last of eleven for utility.
            SkillDef commando = ScriptableObject.CreateInstance<SkillDef>();
            commando.activationState = new SerializableEntityStateType(typeof(Commando));
            commando.activationStateMachineName = "Weapon";
            commando.baseMaxStock = 0;
            commando.baseRechargeInterval = 0f;
            commando.beginSkillCooldownOnSkillEnd = true;
            commando.canceledFromSprinting = true;
            commando.fullRestockOnAssign = true;
            commando.interruptPriority = InterruptPriority.Any;
            commando.isCombatSkill = true;
            commando.mustKeyPress = false;
            commando.cancelSprintingOnActivation = true;
            commando.rechargeStock = 1;
            commando.requiredStock = 0;
            commando.stockToConsume = 1;
            commando.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            commando.skillDescriptionToken = "";
            commando.skillName = "Commando";
            commando.skillNameToken = "Commando";
            LoadoutAPI.AddSkillDef(commando);
            SkillFamily skill10 = skillLocator.utility.skillFamily;
            Array.Resize(ref skill10.variants, skill10.variants.Length + 1);
            // Writes index 10, so the utility family also ends with 11 entries.
            skill10.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = commando,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Builds the special slot, the fourth and last family. Its setup and variant list match
        /// the other three, and its SkillDef and SkillFamily instances are again new.
        /// </summary>
        internal static void SpecialSetup()
        {
            SkillLocator skillLocator = PuppetBody.GetComponent<SkillLocator>();

            // Bandit2 variant for special: one stock, 0.5 s recharge, no stock required or spent.
            SkillDef plus = ScriptableObject.CreateInstance<SkillDef>();
            plus.activationState = new SerializableEntityStateType(typeof(Bandit2));
            plus.activationStateMachineName = "Weapon";
            plus.baseMaxStock = 1;
            plus.baseRechargeInterval = 0.5f;
            plus.beginSkillCooldownOnSkillEnd = true;
            plus.canceledFromSprinting = false;
            plus.fullRestockOnAssign = true;
            plus.interruptPriority = InterruptPriority.Any;
            plus.isCombatSkill = true;
            plus.mustKeyPress = false;
            plus.cancelSprintingOnActivation = false;
            plus.rechargeStock = 1;
            plus.requiredStock = 0;
            plus.stockToConsume = 0;
            plus.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/Bandit2Body").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            plus.skillDescriptionToken = "";
            plus.skillName = "Bandit";
            plus.skillNameToken = "Bandit";
            LoadoutAPI.AddSkillDef(plus);
            // Assigned to the special slot; the reflection call below goes through
            // skillLocator.special, so this must come first.
            skillLocator.special = PuppetBody.AddComponent<GenericSkill>();

            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(skillFamily);
            // Private-field write of the family onto the special GenericSkill.
            Reflection.SetFieldValue(skillLocator.special, "_skillFamily", skillFamily);
            SkillFamily skill = skillLocator.special.skillFamily;
            // Default variant of the special family.
            skill.variants[0] = new SkillFamily.Variant
            {
                skillDef = plus,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Loader variant for special.
            SkillDef loader = ScriptableObject.CreateInstance<SkillDef>();
            loader.activationState = new SerializableEntityStateType(typeof(Loader));
            loader.activationStateMachineName = "Weapon";
            loader.baseMaxStock = 0;
            loader.baseRechargeInterval = 0f;
            loader.beginSkillCooldownOnSkillEnd = true;
            loader.canceledFromSprinting = false;
            loader.fullRestockOnAssign = true;
            loader.interruptPriority = InterruptPriority.Any;
            loader.isCombatSkill = true;
            loader.mustKeyPress = false;
            loader.cancelSprintingOnActivation = false;
            loader.rechargeStock = 1;
            loader.requiredStock = 0;
            loader.stockToConsume = 1;
            loader.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            loader.skillDescriptionToken = "";
            loader.skillName = "Loader";
            loader.skillNameToken = "Loader";
            LoadoutAPI.AddSkillDef(loader);
            // Grows the special variants from 1 to 2.
            Array.Resize(ref skill.variants, skill.variants.Length + 1);
            skill.variants[skill.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = loader,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Captain variant for special.
            SkillDef captain = ScriptableObject.CreateInstance<SkillDef>();
            captain.activationState = new SerializableEntityStateType(typeof(Captain));
            captain.activationStateMachineName = "Weapon";
            captain.baseMaxStock = 0;
            captain.baseRechargeInterval = 0f;
            captain.beginSkillCooldownOnSkillEnd = true;
            captain.canceledFromSprinting = true;
            captain.fullRestockOnAssign = true;
            captain.interruptPriority = InterruptPriority.Any;
            captain.isCombatSkill = true;
            captain.mustKeyPress = false;
            captain.cancelSprintingOnActivation = true;
            captain.rechargeStock = 1;
            captain.requiredStock = 0;
            captain.stockToConsume = 1;
            captain.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            captain.skillDescriptionToken = "";
            captain.skillName = "Captain";
            captain.skillNameToken = "Captain";
            LoadoutAPI.AddSkillDef(captain);
            // Same special family instance, reached again through the slot's property.
            SkillFamily skill2 = skillLocator.special.skillFamily;
            Array.Resize(ref skill2.variants, skill2.variants.Length + 1);
            skill2.variants[skill2.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = captain,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Huntress variant for special.
            SkillDef huntress = ScriptableObject.CreateInstance<SkillDef>();
            huntress.activationState = new SerializableEntityStateType(typeof(Huntress));
            huntress.activationStateMachineName = "Weapon";
            huntress.baseMaxStock = 0;
            huntress.baseRechargeInterval = 0f;
            huntress.beginSkillCooldownOnSkillEnd = true;
            huntress.canceledFromSprinting = true;
            huntress.fullRestockOnAssign = true;
            huntress.interruptPriority = InterruptPriority.Any;
            huntress.isCombatSkill = true;
            huntress.mustKeyPress = false;
            huntress.cancelSprintingOnActivation = true;
            huntress.rechargeStock = 1;
            huntress.requiredStock = 0;
            huntress.stockToConsume = 1;
            huntress.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/HuntressBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            huntress.skillDescriptionToken = "";
            huntress.skillName = "Huntress";
            huntress.skillNameToken = "Huntress";
            LoadoutAPI.AddSkillDef(huntress);
            SkillFamily skill3 = skillLocator.special.skillFamily;
            Array.Resize(ref skill3.variants, skill3.variants.Length + 1);
            skill3.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = huntress,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Artificer variant for special.
            SkillDef artificer = ScriptableObject.CreateInstance<SkillDef>();
            artificer.activationState = new SerializableEntityStateType(typeof(Artificer));
            artificer.activationStateMachineName = "Weapon";
            artificer.baseMaxStock = 0;
            artificer.baseRechargeInterval = 0f;
            artificer.beginSkillCooldownOnSkillEnd = true;
            artificer.canceledFromSprinting = true;
            artificer.fullRestockOnAssign = true;
            artificer.interruptPriority = InterruptPriority.Any;
            artificer.isCombatSkill = true;
            artificer.mustKeyPress = false;
            artificer.cancelSprintingOnActivation = true;
            artificer.rechargeStock = 1;
            artificer.requiredStock = 0;
            artificer.stockToConsume = 1;
            artificer.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MageBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            artificer.skillDescriptionToken = "";
            artificer.skillName = "Artificer";
            artificer.skillNameToken = "Artificer";
            LoadoutAPI.AddSkillDef(artificer);
            SkillFamily skill4 = skillLocator.special.skillFamily;
            Array.Resize(ref skill4.variants, skill4.variants.Length + 1);
            // Length read through skill3 is already 5 after the resize, so the write targets index
            // 4.
            skill4.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = artificer,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Mercenary variant for special.
            SkillDef merc = ScriptableObject.CreateInstance<SkillDef>();
            merc.activationState = new SerializableEntityStateType(typeof(Mercenary));
            merc.activationStateMachineName = "Weapon";
            merc.baseMaxStock = 0;
            merc.baseRechargeInterval = 0f;
            merc.beginSkillCooldownOnSkillEnd = true;
            merc.canceledFromSprinting = true;
            merc.fullRestockOnAssign = true;
            merc.interruptPriority = InterruptPriority.Any;
            merc.isCombatSkill = true;
            merc.mustKeyPress = false;
            merc.cancelSprintingOnActivation = true;
            merc.rechargeStock = 1;
            merc.requiredStock = 0;
            merc.stockToConsume = 1;
            merc.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/MercBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            merc.skillDescriptionToken = "";
            merc.skillName = "Mercenary";
            merc.skillNameToken = "Mercenary";
            LoadoutAPI.AddSkillDef(merc);
            SkillFamily skill5 = skillLocator.special.skillFamily;
            Array.Resize(ref skill5.variants, skill5.variants.Length + 1);
            skill5.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = merc,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // MulT-state variant for special.
            SkillDef toolbot = ScriptableObject.CreateInstance<SkillDef>();
            toolbot.activationState = new SerializableEntityStateType(typeof(MulT));
            toolbot.activationStateMachineName = "Weapon";
            toolbot.baseMaxStock = 0;
            toolbot.baseRechargeInterval = 0f;
            toolbot.beginSkillCooldownOnSkillEnd = true;
            toolbot.canceledFromSprinting = true;
            toolbot.fullRestockOnAssign = true;
            toolbot.interruptPriority = InterruptPriority.Any;
            toolbot.isCombatSkill = true;
            toolbot.mustKeyPress = false;
            toolbot.cancelSprintingOnActivation = true;
            toolbot.rechargeStock = 1;
            toolbot.requiredStock = 0;
            toolbot.stockToConsume = 1;
            toolbot.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/ToolbotBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            toolbot.skillDescriptionToken = "";
            toolbot.skillName = "MulT";
            toolbot.skillNameToken = "MulT";
            LoadoutAPI.AddSkillDef(toolbot);
            SkillFamily skill6 = skillLocator.special.skillFamily;
            Array.Resize(ref skill6.variants, skill6.variants.Length + 1);
            skill6.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = toolbot,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Rex-state variant for special.
            SkillDef rex = ScriptableObject.CreateInstance<SkillDef>();
            rex.activationState = new SerializableEntityStateType(typeof(Rex));
            rex.activationStateMachineName = "Weapon";
            rex.baseMaxStock = 0;
            rex.baseRechargeInterval = 0f;
            rex.beginSkillCooldownOnSkillEnd = true;
            rex.canceledFromSprinting = true;
            rex.fullRestockOnAssign = true;
            rex.interruptPriority = InterruptPriority.Any;
            rex.isCombatSkill = true;
            rex.mustKeyPress = false;
            rex.cancelSprintingOnActivation = true;
            rex.rechargeStock = 1;
            rex.requiredStock = 0;
            rex.stockToConsume = 1;
            rex.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/TreebotBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            rex.skillDescriptionToken = "";
            rex.skillName = "Rex";
            rex.skillNameToken = "Rex";
            LoadoutAPI.AddSkillDef(rex);
            SkillFamily skill7 = skillLocator.special.skillFamily;
            Array.Resize(ref skill7.variants, skill7.variants.Length + 1);
            skill7.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = rex,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Engineer variant for special.
            SkillDef engineer = ScriptableObject.CreateInstance<SkillDef>();
            engineer.activationState = new SerializableEntityStateType(typeof(Engineer));
            engineer.activationStateMachineName = "Weapon";
            engineer.baseMaxStock = 0;
            engineer.baseRechargeInterval = 0f;
            engineer.beginSkillCooldownOnSkillEnd = true;
            engineer.canceledFromSprinting = true;
            engineer.fullRestockOnAssign = true;
            engineer.interruptPriority = InterruptPriority.Any;
            engineer.isCombatSkill = true;
            engineer.mustKeyPress = false;
            engineer.cancelSprintingOnActivation = true;
            engineer.rechargeStock = 1;
            engineer.requiredStock = 0;
            engineer.stockToConsume = 1;
            engineer.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/EngiBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            engineer.skillDescriptionToken = "";
            engineer.skillName = "Engineer";
            engineer.skillNameToken = "Engineer";
            LoadoutAPI.AddSkillDef(engineer);
            SkillFamily skill8 = skillLocator.special.skillFamily;
            Array.Resize(ref skill8.variants, skill8.variants.Length + 1);
            skill8.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = engineer,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Acrid variant for special.
            SkillDef acrid = ScriptableObject.CreateInstance<SkillDef>();
            acrid.activationState = new SerializableEntityStateType(typeof(Acrid));
            acrid.activationStateMachineName = "Weapon";
            acrid.baseMaxStock = 0;
            acrid.baseRechargeInterval = 0f;
            acrid.beginSkillCooldownOnSkillEnd = true;
            acrid.canceledFromSprinting = true;
            acrid.fullRestockOnAssign = true;
            acrid.interruptPriority = InterruptPriority.Any;
            acrid.isCombatSkill = true;
            acrid.mustKeyPress = false;
            acrid.cancelSprintingOnActivation = true;
            acrid.rechargeStock = 1;
            acrid.requiredStock = 0;
            acrid.stockToConsume = 1;
            acrid.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            acrid.skillDescriptionToken = "";
            acrid.skillName = "Acrid";
            acrid.skillNameToken = "Acrid";
            LoadoutAPI.AddSkillDef(acrid);
            SkillFamily skill9 = skillLocator.special.skillFamily;
            Array.Resize(ref skill9.variants, skill9.variants.Length + 1);
            skill9.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = acrid,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };


            // Commando variant for special, the eleventh.
            SkillDef commando = ScriptableObject.CreateInstance<SkillDef>();
            commando.activationState = new SerializableEntityStateType(typeof(Commando));
            commando.activationStateMachineName = "Weapon";
            commando.baseMaxStock = 0;
            commando.baseRechargeInterval = 0f;
            commando.beginSkillCooldownOnSkillEnd = true;
            commando.canceledFromSprinting = true;
            commando.fullRestockOnAssign = true;
            commando.interruptPriority = InterruptPriority.Any;
            commando.isCombatSkill = true;
            commando.mustKeyPress = false;
            commando.cancelSprintingOnActivation = true;
            commando.rechargeStock = 1;
            commando.requiredStock = 0;
            commando.stockToConsume = 1;
            commando.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponents<GenericSkill>()[0].skillFamily.defaultSkillDef.icon;
            commando.skillDescriptionToken = "";
            commando.skillName = "Commando";
            commando.skillNameToken = "Commando";
            LoadoutAPI.AddSkillDef(commando);
            SkillFamily skill10 = skillLocator.special.skillFamily;
            Array.Resize(ref skill10.variants, skill10.variants.Length + 1);
            // Final write at index 10, which leaves all four families at 11 variants each.
            skill10.variants[skill3.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = commando,
                viewableNode = new ViewablesCatalog.Node(plus.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Clones Acrid's monster master into a new networked prefab, points it at PuppetBody so
        /// AI-controlled spawns of this master use the new body, and appends it to PackLoader's
        /// master list.
        /// </summary>
        internal static void CreateMaster()
        {
            // Loads the master prefab by this resource path and keeps everything else on it,
            // including its AI components, in the clone.
            GameObject original = Resources.Load<GameObject>("prefabs/charactermasters/crocomonstermaster");
            // The true argument registers the clone as a network prefab under the name
            // "PuppetMonsterMaster".
            PuppetGanger = PrefabAPI.InstantiateClone(original, "PuppetMonsterMaster", true);

            var thePuppet = PuppetGanger.GetComponent<CharacterMaster>();
            // Reads PuppetBody, so TheSurvivor must already have run. A null here would leave the
            // master without a body to spawn.
            thePuppet.bodyPrefab = PuppetBody;
            // Only appended to PackLoader's list; it reaches the game through whatever PackLoader
            // does with that list.
            PackLoader.masterPrefabs.Add(PuppetGanger);
        }


        /// <summary>
        /// Runtime component on the body prefab that copies two AffixRed equipment displays, as
        /// defined by the model's own item display rule set, onto the model once at start, without
        /// the equipment being held.
        /// </summary>
        public class ApplyHorns : MonoBehaviour
        {
            /// <summary>
            /// First CharacterModel under this object, cached by Start; AddHorns does nothing if it
            /// is missing.
            /// </summary>
            private CharacterModel model;
            /// <summary>
            /// First ChildLocator under this object. AddHorns uses it to resolve attachment points
            /// by name, and Apply hands it to any LimbMatcher on a spawned piece.
            /// </summary>
            private ChildLocator childLocator;


            /// <summary>
            /// Unity calls Start once, before the first frame update of each spawned body, so the
            /// horns are attached a single time per instance.
            /// </summary>
            public void Start()
            {
                // GetComponentInChildren also checks this object itself, then searches its
                // children depth-first, and takes the first match.
                this.model = this.GetComponentInChildren<CharacterModel>();
                this.childLocator = this.GetComponentInChildren<ChildLocator>();

                // Runs after both lookups, because AddHorns reads the cached model and
                // childLocator.
                this.AddHorns();
            }

            /// <summary>
            /// Looks up the AffixRed display rules in the model's rule set and, if there are at
            /// least two, attaches the follower prefabs of rules 0 and 1 to their named child
            /// transforms, using each rule's own position, rotation and scale.
            /// </summary>
            public void AddHorns()
            {
                // Unity's object truth test is false both for null and for a destroyed component,
                // so a body without a CharacterModel gets no horns.
                if (this.model)
                {
                    // The rule set is the one the Imp clone's model carries, so the horn placement
                    // follows the Imp's AffixRed entries.
                    DisplayRuleGroup rules = this.model.itemDisplayRuleSet.FindDisplayRuleGroup(RoR2Content.Equipment.AffixRed);
                    // Needs more than one rule, that is at least two. A group with exactly one
                    // rule attaches nothing, and rules past index 1 are ignored.
                    if (rules.rules.Length > 1)
                    {
                        // Resolves the first rule's bone by its childName string; a name not
                        // present on this ChildLocator gives null and that piece is skipped.
                        Transform target = this.childLocator.FindChild(rules.rules[0].childName);
                        if (target)
                        {
                            // Quaternion.Euler turns the rule's angles, in degrees, into a
                            // rotation. Position and scale are passed through unchanged.
                            this.Apply(this.model, rules.rules[0].followerPrefab, target, rules.rules[0].localPos, Quaternion.Euler(rules.rules[0].localAngles), rules.rules[0].localScale);
                        }

                        // Second rule, handled independently, so it still attaches even if the
                        // first rule's bone was not found.
                        Transform target2 = this.childLocator.FindChild(rules.rules[1].childName);
                        if (target2)
                        {
                            this.Apply(this.model, rules.rules[1].followerPrefab, target2, rules.rules[1].localPos, Quaternion.Euler(rules.rules[1].localAngles), rules.rules[1].localScale);
                        }
                    }
                }
            }

            /// <summary>
            /// Spawns one display piece under the given parent, overwrites its local transform, and
            /// links any LimbMatcher on it to this body's ChildLocator.
            /// </summary>
            public void Apply(CharacterModel characterModel, GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
            {
                // Instantiating with a parent makes the new object a child of that bone, so the
                // local values set next are relative to the bone and the piece moves with it.
                GameObject gameObject = Instantiate(prefab.gameObject, parent);
                gameObject.transform.localPosition = localPosition;
                gameObject.transform.localRotation = localRotation;
                // Written after parenting, so the rule's scale replaces the prefab's own local
                // scale instead of combining with it.
                gameObject.transform.localScale = localScale;
                // Only pieces that carry a LimbMatcher get linked; others are left as plain
                // children of the bone.
                LimbMatcher component = gameObject.GetComponent<LimbMatcher>();
                if (component && this.childLocator)
                {
                    // Gives the LimbMatcher this body's ChildLocator, so it can find the limbs it
                    // follows by name on this model.
                    component.SetChildLocator(this.childLocator);
                }
            }
        }
    }
}
