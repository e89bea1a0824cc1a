/*
 * Checks the summoning skills of the Puppeteer, Summoner and Ancient, and how summon states behave
 * at the team limit. Summoned compares the scene's masters before and after one skill call, so
 * each test sees only what that call created. Summons are expected to be on the player team and to
 * carry the caster's Dagger count plus a set HealthDecay count. Each skill has its own bodies,
 * stats and elite equipment. The limit test lowers MasterSummon.teamMemberLimit to leave a given
 * amount of room, restores it in finally, and requires the weapon machine to be back in main.
 */
using System.Collections.Generic;
using System.Linq;
using GameStandIn;
using RoR2;
using RoR2.CharacterAI;
using Xunit;
using Items = RoR2.RoR2Content.Items;
using Equipment = RoR2.RoR2Content.Equipment;

namespace ThePack.Tests
{
    public class SummonTests
    {
        /// <summary>Plays the slot and gives the masters that it summoned.</summary>
        private static CharacterMaster[] Summoned(CharacterMaster caster, int slot)
        {
            // This snapshot is taken before the skill, so Except keeps only the masters that
            // appear after it.
            CharacterMaster[] before = Scene.Find<CharacterMaster>();
            Game.PlaySkill(caster, slot);
            return Scene.Find<CharacterMaster>().Except(before).ToArray();
        }

        [Fact]
        public void EachPuppeteerVariantSummonsItsPuppetWithTheCastersItems()
        {
            CharacterMaster puppeteer = Play.Spawn("The Puppeteer");
            puppeteer.inventory.GiveItem(Items.Dagger, 3);
            puppeteer.inventory.SetEquipmentIndex(Equipment.AffixBlue.equipmentIndex);
            SkillLocator skills = puppeteer.GetBody().GetComponent<SkillLocator>();
            GenericSkill primary = skills.primary;
            var puppets = new List<string>();
            // The secondary, utility and special slots must list the same state types in the same
            // order as the primary, so looping over the primary covers all four slots.
            Assert.All(new[] { skills.secondary, skills.utility, skills.special }, slot => Assert.Equal(
                primary.skillFamily.variants.Select(v => v.skillDef.activationState.stateType), slot.skillFamily.variants.Select(v => v.skillDef.activationState.stateType)));

            foreach (var variant in primary.skillFamily.variants)
            {
                // The primary's skill is swapped for each variant in turn, so slot 0 plays that
                // variant.
                primary.SetBaseSkill(variant.skillDef);
                CharacterMaster puppet = Summoned(puppeteer, 0).Single();
                // Each puppet copies the caster's three Daggers and gets 25 HealthDecay on the
                // player team.
                Assert.Equal((TeamIndex.Player, 3, 25), (puppet.teamIndex, puppet.inventory.GetItemCount(Items.Dagger), puppet.inventory.GetItemCount(Items.HealthDecay)));
                // Only the variant named Engineer passes on the caster's AffixBlue; every other
                // puppet has no equipment.
                Assert.Equal(variant.skillDef.skillName == "Engineer" ? Equipment.AffixBlue.equipmentIndex : EquipmentIndex.None, puppet.inventory.currentEquipmentIndex);
                // Records body name, spawn position and name token. The Bandit puppet appears at
                // height 2.5, the others at 5, all 5 ahead.
                puppets.Add($"{puppet.GetBody().name} {puppet.GetBody().transform.position} {puppet.GetBody().baseNameToken}");
            }

            // The expected list follows variant order. Some puppets keep the game's default name
            // token and others get a tagged name.
            Assert.Equal(new[]
            {
                "Bandit2Body (0, 2.5, 5) <#b800ff>Puppet Bandit", "LoaderBody (0, 5, 5) LOADER_BODY_NAME",
                "CaptainBody (0, 5, 5) <#b800ff>Puppet Captain", "HuntressBody (0, 5, 5) Puppet Huntress", "MageBody (0, 5, 5) MAGE_BODY_NAME",
                "MercBody (0, 5, 5) Puppet Mercenary", "ToolbotBody (0, 5, 5) TOOLBOT_BODY_NAME", "TreebotBody (0, 5, 5) TREEBOT_BODY_NAME",
                "EngiBody (0, 5, 5) <#b800ff>Puppet Enigneer", "CrocoBody (0, 5, 5) CROCO_BODY_NAME", "CommandoBody (0, 5, 5) <#b800ff>Puppet Commando",
            }, puppets);
        }

        [Fact]
        public void TheSummonerShootsSoulsAndSummonsThreeAlliesWithItsItems()
        {
            CharacterMaster summoner = Play.Spawn("The Summoner");
            CharacterBody body = summoner.GetBody(), enemy = Play.Enemy(3f);
            summoner.inventory.GiveItem(Items.Dagger, 2);

            // The primary summons nothing but hits the enemy 3 ahead for 5 times damage.
            Assert.Empty(Summoned(summoner, 0));
            Assert.Equal(5 * body.damage, Play.Lost(enemy));
            // Slots 1 to 3 must each summon exactly one ally; Single throws otherwise.
            CharacterBody[] allies = new[] { 1, 2, 3 }.Select(slot => Summoned(summoner, slot).Single().GetBody()).ToArray();

            Assert.Equal(new[] { "MiniMushroomBody", "LemurianBruiserBody", "ClayBruiserBody" }, allies.Select(a => a.name));
            // Each ally copies the caster's two Daggers and gets 25 HealthDecay on the player
            // team.
            Assert.All(allies, a => Assert.Equal((TeamIndex.Player, 2, 25),
                (a.teamComponent.teamIndex, a.inventory.GetItemCount(Items.Dagger), a.inventory.GetItemCount(Items.HealthDecay))));
            // The Lemurian bruiser's base stats are set to 150 health and attack speed 10; the
            // clay bruiser's are set to attack speed 2 and base damage 5.
            Assert.Equal((150f, 10f), (allies[1].baseMaxHealth, allies[1].baseAttackSpeed));
            Assert.Equal((2f, 5f), (allies[2].baseAttackSpeed, allies[2].baseDamage));
        }

        /// <summary>
        /// The second argument is how many summons the lowered limit still allows. Each state must
        /// create exactly that many and still end in main.
        /// </summary>
        [Theory]
        [InlineData("AncientState.Primary", 0)]
        [InlineData("AncientState.Primary", 1)]
        [InlineData("AncientState.Secondary", 0)]
        [InlineData("AncientState.Secondary", 1)]
        [InlineData("AncientState.Utility", 0)]
        [InlineData("AncientState.special", 0)]
        [InlineData("AncientState.special", 1)]
        [InlineData("NecroStuff.Primary", 0)]
        [InlineData("NecroStuff.Primary", 1)]
        [InlineData("NecroStuff.R", 0)]
        [InlineData("Summonerskills.EntityStates.MainSouls2", 0)]
        [InlineData("Summonerskills.EntityStates.MainSouls3", 0)]
        [InlineData("Summonerskills.EntityStates.MainSouls4", 0)]
        [InlineData("ThePack.Bandit2", 0)]
        [InlineData("ThePack.Loader", 0)]
        [InlineData("ThePack.Captain", 0)]
        [InlineData("ThePack.Huntress", 0)]
        [InlineData("ThePack.Artificer", 0)]
        [InlineData("ThePack.Mercenary", 0)]
        [InlineData("ThePack.MulT", 0)]
        [InlineData("ThePack.Rex", 0)]
        [InlineData("ThePack.Engineer", 0)]
        [InlineData("ThePack.Acrid", 0)]
        [InlineData("ThePack.Commando", 0)]
        public void ASummonPastTheTeamLimitIsSkippedAndTheStateStillEnds(string state, int room)
        {
            // The state is entered by type name rather than through a skill slot, so the caster's
            // own skills play no part.
            CharacterMaster caster = Play.Spawn("The The");
            CharacterMaster[] before = Scene.Find<CharacterMaster>();
            int limit = MasterSummon.teamMemberLimit;
            // The limit is the current master count plus room. For example, with one master
            // present and room 1, the limit becomes 2, so one summon fits and any further one is
            // skipped.
            MasterSummon.teamMemberLimit = before.Length + room;
            try
            {
                Game.EnterState(caster, typeof(PackLoader).Assembly.GetType(state));
            }
            finally
            {
                // Restored in finally, because the limit is static and the tests share it; a
                // throwing state would otherwise leave it lowered.
                MasterSummon.teamMemberLimit = limit;
            }

            Assert.Equal(room, Scene.Find<CharacterMaster>().Except(before).Count());
            EntityStateMachine weapon = Play.Weapon(caster.GetBody());
            // The state must return to the weapon machine's main state even when its summons were
            // skipped.
            Assert.IsType(weapon.mainStateType.stateType, weapon.state);
        }

        [Fact]
        public void TheAncientSummonsElitesThatFollowIt()
        {
            CharacterMaster ancient = Play.Spawn("The Ancient");
            ancient.inventory.GiveItem(Items.Dagger, 1);
            // Slots 0 to 3 each summon a group, and each group is kept as its own array.
            var summons = new[] { 0, 1, 2, 3 }.Select(slot => Summoned(ancient, slot)).ToArray();

            Assert.Equal(new[] { "LemurianBruiserBody x2", "GreaterWispBody x2", "GrandparentBody x1", "ElectricWormBody x2" },
                summons.Select(s => $"{s[0].GetBody().name} x{s.Length}"));
            // Distinct().Single() requires every member of a group to share one elite equipment,
            // matched to the groups in slot order.
            Assert.Equal(new[] { Equipment.AffixRed, Equipment.AffixPoison, Equipment.AffixWhite, Equipment.AffixBlue }.Select(e => e.equipmentIndex),
                summons.Select(s => s.Select(m => m.inventory.currentEquipmentIndex).Distinct().Single()));
            // HealthDecay is read from each group's first member: 25, 25, 35 and 15.
            Assert.Equal(new[] { 25, 25, 35, 15 }, summons.Select(s => s[0].inventory.GetItemCount(Items.HealthDecay)));
            // Base damage is 20 for the first two groups and 200 for the last two.
            Assert.Equal(new[] { 20f, 20f, 200f, 200f }, summons.Select(s => s[0].GetBody().baseDamage));
            // Every summon is on the player team, holds the Ancient's one Dagger, and has the
            // Ancient's body as its AI leader.
            Assert.All(summons.SelectMany(s => s), m => Assert.Equal((TeamIndex.Player, 1, ancient.GetBody().gameObject),
                (m.teamIndex, m.inventory.GetItemCount(Items.Dagger), m.GetComponent<BaseAI>().leader.gameObject)));
            // The second worm of the last group has its model scaled to 20 on y.
            Assert.Equal(20f, summons[3][1].GetBody().GetComponent<ModelLocator>().modelBaseTransform.localScale.y);
        }
    }
}
