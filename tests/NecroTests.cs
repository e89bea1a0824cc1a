/*
 * Exercises the Necro's skills and the TarTetherControllerSetAttacker marker. The first test fires
 * the blast, then the tether skill, and checks which enemies get tethers and with what tick
 * settings. It also checks that tether damage arrives in whole ticks credited to the Necro, and
 * that slot 3 raises one master with set items and equipment. The second test builds two tethers
 * by hand and shows that only the marked one makes its owner the last attacker.
 */
using System.Linq;
using GameStandIn;
using NecroStuff;
using RoR2;
using UnityEngine;
using Xunit;
using Items = RoR2.RoR2Content.Items;

namespace ThePack.Tests
{
    public class NecroTests
    {
        [Fact]
        public void TheNecroBlastsTethersTheEnemiesNearItsAimAndRaisesTheRottenGod()
        {
            CharacterMaster necro = Play.Spawn("The Necro");
            // Enemies stand 8, 30 and 80 ahead; the tether skill is expected to reach the first
            // two but not the third.
            CharacterBody body = necro.GetBody(), near = Play.Enemy(8f), far = Play.Enemy(30f), beyond = Play.Enemy(80f);
            // One Dagger, which the raised master is later expected to carry too.
            necro.inventory.GiveItem(Items.Dagger, 1);

            Game.PlaySkill(necro, 0);
            Assert.Equal(8 * body.damage, Play.Lost(near));
            // Snapshots are taken so that tether damage is measured apart from the blast already
            // dealt.
            float nearBefore = Play.Lost(near), farBefore = Play.Lost(far), beyondBefore = Play.Lost(beyond);
            Game.PlaySkill(necro, 1);
            TarTetherController[] tethers = Scene.Find<TarTetherController>();
            // Far comes first, then near, in the order Scene.Find returns them.
            Assert.Equal(new[] { far.gameObject, near.gameObject }, tethers.Select(t => t.targetRoot));
            Assert.All(tethers, t => Assert.Equal((body.gameObject, 2f, 0.5f, true),
                (t.ownerRoot, t.damageCoefficientPerTick, t.tickInterval, (bool)t.GetComponent<TarTetherControllerSetAttacker>())));
            Play.Wait(1f);
            // The number of ticks in one second can vary with step timing, so only a whole
            // multiple of one tick is required. For example, two ticks of 2 times damage give 4
            // times damage, and 4 % 2 = 0.
            Assert.Equal(0f, (Play.Lost(near) - nearBefore) % (2 * body.damage));
            Assert.True(Play.Lost(far) > farBefore && Play.Lost(beyond) == beyondBefore);
            // The tether's damage is credited to the Necro's body because the skill adds the
            // marker.
            Assert.Same(body.gameObject, far.healthComponent.lastHitAttacker);

            Game.PlaySkill(necro, 3);
            // Except drops the Necro, and Single requires exactly one new master.
            CharacterMaster god = Scene.Find<CharacterMaster>().Except(new[] { necro }).Single();
            Assert.Equal(("LemurianBruiserMaster", "<#79eb00>ROTTEN GOD", new Vector3(0f, 8f, 8f).ToString()),
                (god.name, god.GetBody().baseNameToken, god.GetBody().transform.position.ToString()));
            Assert.Equal((1, 50, 4, RoR2Content.Equipment.AffixPoison.equipmentIndex), (god.inventory.GetItemCount(Items.Dagger),
                god.inventory.GetItemCount(Items.HealthDecay), god.inventory.GetItemCount(Items.GhostOnKill), god.inventory.currentEquipmentIndex));
        }

        [Fact]
        public void TheHookCreditsAMarkedTethersDamageToItsOwnerAndLeavesAnUnmarkedOne()
        {
            CharacterBody owner = Play.Spawn("The Necro").GetBody(), first = Play.Enemy(8f), second = Play.Enemy(12f);
            TarTetherController marked = Tether(owner, first), unmarked = Tether(owner, second);
            marked.gameObject.AddComponent<TarTetherControllerSetAttacker>();

            // Within 0.1 s each tether must tick exactly once for 2 times the owner's damage.
            Play.Wait(0.1f);

            Assert.Equal((2 * owner.damage, 2 * owner.damage), (Play.Lost(first), Play.Lost(second)));
            Assert.Same(owner.gameObject, first.healthComponent.lastHitAttacker);
            // Without the marker, the tether object itself is recorded as the last attacker.
            Assert.Same(unmarked.gameObject, second.healthComponent.lastHitAttacker);
        }

        /// <summary>
        /// Instantiates the TarTether prefab and sets owner and target through the Network setters,
        /// with a 2 times coefficient every 0.5 s; no marker is added here.
        /// </summary>
        private static TarTetherController Tether(CharacterBody owner, CharacterBody target)
        {
            var tether = Object.Instantiate(Resources.Load<GameObject>("Prefabs/NetworkedObjects/TarTether")).GetComponent<TarTetherController>();
            tether.NetworkownerRoot = owner.gameObject;
            tether.NetworktargetRoot = target.gameObject;
            tether.damageCoefficientPerTick = 2f;
            tether.tickInterval = 0.5f;
            return tether;
        }
    }
}
