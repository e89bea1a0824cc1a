/*
 * Plays both Gemini forms against one enemy 8 units ahead and reads its lost health as a running
 * total. Slot 1 of either form returns the body it replaced, and the master then holds the other
 * form's body. The old body then tests false, yet its damage is still read for the expected
 * totals. Crit is set to zero again on the new body before slot 2, so that hit is not doubled.
 */
using GameStandIn;
using RoR2;
using Xunit;

namespace ThePack.Tests
{
    public class GeminiTests
    {
        [Fact]
        public void TheGeminiABreathesSnowThenTurnsIntoTheGeminiBWhoseWallBurns()
        {
            CharacterMaster gemini = Play.Spawn("The GeminiA");
            CharacterBody geminiA = gemini.GetBody(), enemy = Play.Enemy(8f);

            Game.PlaySkill(gemini, 0);
            // Slot 0 of the first form deals twelve times its damage, and the later total builds
            // on this.
            Assert.Equal(12 * geminiA.damage, Play.Lost(enemy));
            Assert.Same(geminiA, Game.PlaySkill(gemini, 1));
            Assert.Equal(("The GeminiB", false), (gemini.GetBody().name, (bool)geminiA));
            Play.SetCrit(gemini.GetBody(), 0f);
            Game.PlaySkill(gemini, 2);
            // Expected total: 12 times A's damage from slot 0, plus a flat 15 from B's slot 2.
            Assert.Equal(12 * geminiA.damage + 15f, Play.Lost(enemy));
        }

        [Fact]
        public void TheGeminiBBurnsTheGroundThenTurnsIntoTheGeminiAWhoseGlobeBlasts()
        {
            CharacterMaster gemini = Play.Spawn("The GeminiB");
            CharacterBody geminiB = gemini.GetBody(), enemy = Play.Enemy(8f);

            Game.PlaySkill(gemini, 0);
            Assert.Equal(1.5f * geminiB.damage, Play.Lost(enemy));
            Assert.Same(geminiB, Game.PlaySkill(gemini, 1));
            CharacterBody geminiA = gemini.GetBody();
            Assert.Equal(("The GeminiA", false), (geminiA.name, (bool)geminiB));
            Play.SetCrit(geminiA, 0f);
            Game.PlaySkill(gemini, 2);
            // Expected total: B's 1.5 times from slot 0, plus one full hit of A's damage from A's
            // slot 2.
            Assert.Equal(1.5f * geminiB.damage + geminiA.damage, Play.Lost(enemy));
        }
    }
}
