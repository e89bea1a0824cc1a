/*
 * Checks that each survivor spawned through Play carries the expected number of pieces on its
 * skeleton, and that each piece matches an item display rule. The display rules of a fixed set of
 * item and equipment definitions are gathered from the body's CharacterModel rule set. Every
 * direct child of every ChildLocator bone counts as a piece. A piece must match some rule on four
 * things: prefab name, parent bone name, local position and local scale. Any LimbMatcher found on
 * a piece must point at that same ChildLocator.
 */
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;
using Items = RoR2.RoR2Content.Items;
using Equipment = RoR2.RoR2Content.Equipment;

namespace ThePack.Tests
{
    public class AttachmentTests
    {
        /// <summary>
        /// These definitions supply the pooled display rules, so a piece passes only if it matches
        /// a rule from one of them.
        /// </summary>
        private static readonly Object[] displayed =
        {
            Equipment.AffixRed, Equipment.AffixBlue, Equipment.AffixPoison, Items.NovaOnHeal, Items.CritGlasses, Items.GhostOnKill,
            Items.Dagger, Items.IncreaseHealing, Items.Talisman, Items.BonusGoldPackOnKill, Items.BarrierOnOverHeal,
        };

        [Theory]
        [InlineData("The The", 2)]
        [InlineData("The Wild", 2)]
        [InlineData("The Hybrid", 2)]
        [InlineData("The Pirate", 2)]
        [InlineData("The Corrupted", 5)]
        [InlineData("The Necro", 7)]
        [InlineData("The Summoner", 2)]
        [InlineData("The Thunder", 5)]
        [InlineData("The Puppeteer", 2)]
        [InlineData("The Maniac", 2)]
        [InlineData("The Ancient", 4)]
        [InlineData("The GeminiA", 2)]
        [InlineData("The GeminiB", 2)]
        [InlineData("The BladeDancer", 2)]
        [InlineData("The Cannoneer", 4)]
        [InlineData("The Pacifist", 4)]
        public void EachPieceAttachedAtSpawnStandsUnderTheBoneItsRuleNames(string survivor, int pieces)
        {
            CharacterBody body = Play.Spawn(survivor).GetBody();
            CharacterModel model = body.GetComponentInChildren<CharacterModel>();
            ChildLocator locator = body.GetComponentInChildren<ChildLocator>();
            ItemDisplayRule[] rules = displayed.SelectMany(def => model.itemDisplayRuleSet.FindDisplayRuleGroup(def).rules).ToArray();

            // Only direct children of each bone are walked, through GetChild over childCount, so
            // deeper descendants never add to the count.
            Transform[] attached = locator.bones.SelectMany(bone => Enumerable.Range(0, bone.childCount).Select(bone.GetChild)).ToArray();

            Assert.Equal(pieces, attached.Length);
            Assert.All(attached, piece => Assert.Contains(rules, rule => rule.followerPrefab.name == piece.name &&
                rule.childName == piece.parent.name && rule.localPos.Equals(piece.localPosition) && rule.localScale.Equals(piece.localScale)));
            // The Where filter uses Unity's object-to-bool conversion, so pieces that have no
            // LimbMatcher are dropped before the Same check.
            Assert.All(attached.Select(piece => piece.GetComponent<LimbMatcher>()).Where(matcher => matcher), matcher => Assert.Same(locator, matcher.childLocator));
        }
    }
}
