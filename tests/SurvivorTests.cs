/*
 * Plays survivor skills against enemies placed straight ahead and checks damage, buffs, lift and
 * state machines. Damage is read as the enemy's running lost health, so each assertion includes
 * everything dealt before it. It is counted in multiples of the body's damage, with crit at zero.
 * One theory presses a slot and expects a given game state on the Weapon machine, then a return to
 * main. Two others enter plugin states by type name: one covers states no survivor binds, the
 * other requires a crit to double the blasts a shot sets off.
 */
using System;
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;
using GameStandIn;
using Buffs = RoR2.RoR2Content.Buffs;

namespace ThePack.Tests
{
    public class SurvivorTests
    {
        [Theory]
        [InlineData("The The", 0, typeof(EntityStates.Bandit2.Weapon.SlashBlade))]
        [InlineData("The The", 1, typeof(EntityStates.Huntress.HuntressWeapon.IdleTracking))]
        [InlineData("The The", 2, typeof(EntityStates.Huntress.BlinkState))]
        [InlineData("The The", 3, typeof(EntityStates.Croco.FireDiseaseProjectile))]
        [InlineData("The Wild", 0, typeof(EntityStates.Bandit2.Weapon.FireShotgun2))]
        [InlineData("The Wild", 1, typeof(EntityStates.Croco.FireDiseaseProjectile))]
        [InlineData("The Mental", 2, typeof(EntityStates.Huntress.BlinkState))]
        [InlineData("The Hybrid", 2, typeof(EntityStates.Huntress.BlinkState))]
        [InlineData("The Pirate", 0, typeof(EntityStates.Captain.Weapon.FireCaptainShotgun))]
        [InlineData("The Pirate", 1, typeof(EntityStates.Mage.Weapon.ThrowNovabomb))]
        [InlineData("The Pirate", 2, typeof(EntityStates.BrotherMonster.SlideForwardState))]
        [InlineData("The Pirate", 3, typeof(EntityStates.Captain.Weapon.CallAirstrikeEnter))]
        [InlineData("The Corrupted", 0, typeof(EntityStates.Huntress.HuntressWeapon.FireFlurrySeekingArrow))]
        [InlineData("The Corrupted", 1, typeof(EntityStates.Merc.Evis))]
        [InlineData("The Corrupted", 2, typeof(EntityStates.Huntress.BlinkState))]
        [InlineData("The Maniac", 2, typeof(EntityStates.Huntress.MiniBlinkState))]
        [InlineData("The Pacifist", 0, typeof(EntityStates.Bandit2.Weapon.FireShotgun2))]
        [InlineData("The Necro", 2, typeof(EntityStates.Commando.CastSmokescreenNoDelay))]
        public void ASkillBoundToAGameStateEntersTheWeaponMachineAndReturnsToMain(string survivor, int slot, Type state)
        {
            CharacterBody body = Play.Spawn(survivor).GetBody();
            EntityStateMachine weapon = Play.Weapon(body);

            // Press then one step: the bound state must already be active on the Weapon machine
            // after a single step.
            Game.Press(body, slot);
            Game.Step();
            Assert.IsType(state, weapon.state);
            // A tenth of a second of steps must be enough for every listed state to finish and
            // hand back to main.
            Play.Wait(0.1f);
            Assert.IsType(weapon.mainStateType.stateType, weapon.state);
        }

        [Fact]
        public void TheWildOverclocksForAMomentAndOverloadsForEightSeconds()
        {
            CharacterMaster wild = Play.Spawn("The Wild");
            CharacterBody body = wild.GetBody();

            // Slots 2 and 3 are played back to back, so the pylon, armor and affix buffs must all
            // be present together.
            Game.PlaySkill(wild, 2);
            Game.PlaySkill(wild, 3);
            Assert.True(body.HasBuff(Buffs.LoaderPylonPowered) && body.HasBuff(Buffs.ArmorBoost));
            Assert.True(body.HasBuff(Buffs.AffixRed) && body.HasBuff(Buffs.AffixBlue));
            // After 1.5 s, the pylon and armor buffs are gone, while AffixRed still lasts.
            Play.Wait(1.5f);
            Assert.False(body.HasBuff(Buffs.LoaderPylonPowered) || body.HasBuff(Buffs.ArmorBoost));
            Assert.True(body.HasBuff(Buffs.AffixRed));
            // Another 6.5 s makes 8 s in all, by which time both affix buffs are gone.
            Play.Wait(6.5f);
            Assert.False(body.HasBuff(Buffs.AffixRed) || body.HasBuff(Buffs.AffixBlue));
        }

        [Fact]
        public void TheMentalsSwordBlastsReachSevenElevenAndSevenAndLiftItOnAHit()
        {
            CharacterMaster mental = Play.Spawn("The Mental");
            CharacterBody body = mental.GetBody(), near = Play.Enemy(6f), far = Play.Enemy(10f);
            CharacterMotor motor = body.GetComponent<CharacterMotor>();

            Game.PlaySkill(mental, 0);
            // Slot 0 hits the enemy at 6 but not the one at 10, and sets upward speed to 2.
            Assert.Equal((body.damage, 0f, 2f), (Play.Lost(near), Play.Lost(far), motor.velocity.y));
            // Vertical speed is reset so that slot 1's lift of 3 is read on its own rather than
            // added to slot 0's.
            motor.velocity.y = 0f;
            Game.PlaySkill(mental, 1);
            // Slot 1 adds one hit to both enemies, reaching 10.
            Assert.Equal((2 * body.damage, body.damage, 3f), (Play.Lost(near), Play.Lost(far), motor.velocity.y));
            Game.PlaySkill(mental, 3);
            // Slot 3 adds a hit at 6 and none at 10.
            Assert.Equal((3 * body.damage, body.damage), (Play.Lost(near), Play.Lost(far)));
        }

        [Fact]
        public void TheHybridsShotsSetOffBlastsWhereTheyHitAndThePastReachesFifty()
        {
            CharacterMaster hybrid = Play.Spawn("The Hybrid");
            CharacterBody body = hybrid.GetBody(), near = Play.Enemy(8f), beyond = Play.Enemy(55f);
            EntityStateMachine weapon = Play.Weapon(body);

            Game.PlaySkill(hybrid, 0);
            // Slot 0 deals one hit and the machine is already back in main when it returns.
            Assert.Equal((body.damage, weapon.mainStateType.stateType), (Play.Lost(near), weapon.state.GetType()));
            Game.PlaySkill(hybrid, 1);
            // Slot 1 adds 4 times damage to the near enemy, making 5.
            Assert.Equal(5 * body.damage, Play.Lost(near));
            float beyondLost = Play.Lost(beyond);
            // The enemy at 55 is snapshotted first, so any earlier hit on it does not count
            // against slot 3.
            Game.PlaySkill(hybrid, 3);
            // Slot 3 adds 6 times to the near enemy and nothing to the one at 55.
            Assert.Equal(11 * body.damage, Play.Lost(near));
            Assert.Equal(beyondLost, Play.Lost(beyond));
        }

        [Fact]
        public void TheCorruptedCloaksForTenSeconds()
        {
            CharacterMaster corrupted = Play.Spawn("The Corrupted");
            CharacterBody body = corrupted.GetBody();

            Game.PlaySkill(corrupted, 3);
            // All three buffs must be present right after slot 3.
            Assert.True(body.HasBuff(Buffs.TeamWarCry) && body.HasBuff(Buffs.AffixBlue) && body.HasBuff(Buffs.PowerBuff));
            // Ten seconds of steps must clear all three buffs.
            Play.Wait(10f);
            Assert.False(body.HasBuff(Buffs.TeamWarCry) || body.HasBuff(Buffs.AffixBlue) || body.HasBuff(Buffs.PowerBuff));
        }
    
        [Fact]
        public void TheThundersBlastLiftsItAndItsShotsReachTwenty()
        {
            CharacterMaster thunder = Play.Spawn("The Thunder");
            CharacterBody body = thunder.GetBody(), near = Play.Enemy(8f), far = Play.Enemy(25f);

            Game.PlaySkill(thunder, 0);
            // Slot 0 hits the enemy at 8 once, misses the one at 25, and sets upward speed to 2.
            Assert.Equal((body.damage, 0f, 2f), (Play.Lost(near), Play.Lost(far), body.GetComponent<CharacterMotor>().velocity.y));
            Game.PlaySkill(thunder, 1);
            // Slot 1 adds 8 times damage, making 9.
            Assert.Equal(9 * body.damage, Play.Lost(near));
            Game.PlaySkill(thunder, 3);
            // Slot 3 adds 15 times to the near enemy, making 24, while the enemy at 25 is never
            // hit.
            Assert.Equal((24 * body.damage, 0f), (Play.Lost(near), Play.Lost(far)));
        }

        [Fact]
        public void TheManiacsRayReachesFarAndItsNukeBlastsWhereItHits()
        {
            CharacterMaster maniac = Play.Spawn("The Maniac");
            CharacterBody body = maniac.GetBody(), near = Play.Enemy(8f), far = Play.Enemy(35f);

            Game.PlaySkill(maniac, 0);
            // Slot 0's ray reaches 35 and hits both enemies for 2 times damage.
            Assert.Equal((2 * body.damage, 2 * body.damage), (Play.Lost(near), Play.Lost(far)));
            Game.PlaySkill(maniac, 1);
            Game.PlaySkill(maniac, 3);
            // Slots 1 and 3 together add 11 times to the enemy at 8 and nothing to the one at 35.
            Assert.Equal((13 * body.damage, 2 * body.damage), (Play.Lost(near), Play.Lost(far)));
        }

        [Fact]
        public void TheBladeDancersSlashesBlastOnEnterAndExitAndItsSpinOnEveryStep()
        {
            CharacterMaster dancer = Play.Spawn("The BladeDancer");
            CharacterBody body = dancer.GetBody(), near = Play.Enemy(8f), far = Play.Enemy(30f);

            Game.PlaySkill(dancer, 0);
            // Slot 0 deals 8 times near and 4 times at 30.
            Assert.Equal((8 * body.damage, 4 * body.damage), (Play.Lost(near), Play.Lost(far)));
            Game.PlaySkill(dancer, 1);
            // Slot 1 adds 5 times to each enemy.
            Assert.Equal((13 * body.damage, 9 * body.damage), (Play.Lost(near), Play.Lost(far)));
            Game.PlaySkill(dancer, 3);
            Assert.Equal(9 * body.damage, Play.Lost(far));
            // The spin leaves the far enemy untouched and adds between 12 and 13 times to the near
            // one, depending on how many steps it hits on.
            Assert.InRange(Play.Lost(near) - 13 * body.damage, 12 * body.damage, 13 * body.damage);
        }

        [Fact]
        public void TheCannoneersShotsBlastAtEachHitAndItsModelIsLarger()
        {
            CharacterMaster cannoneer = Play.Spawn("The Cannoneer");
            CharacterBody body = cannoneer.GetBody(), near = Play.Enemy(8f), far = Play.Enemy(60f);

            // The model base is scaled to 1.5 on x.
            Assert.Equal(1.5f, body.GetComponent<ModelLocator>().modelBaseTransform.localScale.x);
            Game.PlaySkill(cannoneer, 0);
            // Slot 0 reaches 60 and deals 3 times damage to both enemies.
            Assert.Equal((3 * body.damage, 3 * body.damage), (Play.Lost(near), Play.Lost(far)));
            Game.PlaySkill(cannoneer, 1);
            // Slot 1 adds 4 times to both, making 7.
            Assert.Equal((7 * body.damage, 7 * body.damage), (Play.Lost(near), Play.Lost(far)));
            Game.PlaySkill(cannoneer, 3);
            // Slot 3 tethers both enemies, near first.
            Assert.Equal(new[] { near.gameObject, far.gameObject }, Scene.Find<TarTetherController>().Select(t => t.targetRoot));
        }

        [Fact]
        public void ThePacifistHugsWithinOneHundredFiftyDischargesAndOverloads()
        {
            CharacterMaster pacifist = Play.Spawn("The Pacifist");
            CharacterBody body = pacifist.GetBody(), near = Play.Enemy(8f), far = Play.Enemy(160f);

            Game.PlaySkill(pacifist, 1);
            // Slot 1 hits the enemy at 8 for 2 times damage, but not the one at 160.
            Assert.Equal((2 * body.damage, 0f), (Play.Lost(near), Play.Lost(far)));
            Game.PlaySkill(pacifist, 2);
            // Slot 2 gives the pylon and armor buffs together.
            Assert.True(body.HasBuff(Buffs.LoaderPylonPowered) && body.HasBuff(Buffs.ArmorBoost));
            Play.Wait(8f);
            Game.PlaySkill(pacifist, 3);
            // After the 8 s wait and slot 3, ArmorBoost is absent while both affix buffs are
            // present.
            Assert.True(body.HasBuff(Buffs.AffixRed) && body.HasBuff(Buffs.AffixBlue) && !body.HasBuff(Buffs.ArmorBoost));
        }

        /// <summary>
        /// The arguments are the number of full hits on an enemy 2 ahead, the upward speed, the
        /// body name afterwards and the number of extra masters. For instance, ThePack.testing
        /// deals nothing and must leave the player on "The Necro".
        /// </summary>
        [Theory]
        [InlineData("ThePack.main2", 2, 2f, "The The", 0)]
        [InlineData("thunderclap.Primary", 2, 2f, "The The", 0)]
        [InlineData("ThePack.kaboom", 6, 0f, "The The", 0)]
        [InlineData("ThePack.bombaway", 3, 0f, "The The", 0)]
        [InlineData("thunderclap.claps", 600, 0f, "The The", 0)]
        [InlineData("ThePack.testing", 0, 0f, "The Necro", 0)]
        [InlineData("NecroStuff.Primary", 0, 0f, "The The", 2)]
        public void AStateNoSurvivorBindsRunsWhenEnteredOnTheWeaponMachine(string state, int damageTimes, float upwardSpeed, string bodyAfter, int allies)
        {
            CharacterMaster player = Play.Spawn("The The");
            CharacterBody body = player.GetBody(), enemy = Play.Enemy(2f);

            // The type is looked up in the plugin's assembly and entered directly.
            Game.EnterState(player, typeof(PackLoader).Assembly.GetType(state));

            Assert.Equal(damageTimes * body.damage, Play.Lost(enemy));
            // The player counts as last attacker only when damage was dealt; with none,
            // lastHitAttacker must stay null.
            Assert.Same(damageTimes > 0 ? body.gameObject : null, enemy.healthComponent.lastHitAttacker);
            Assert.Equal((upwardSpeed, bodyAfter), (body.GetComponent<CharacterMotor>().velocity.y, player.GetBody().name));
            // One is subtracted for the player's own master, so NecroStuff.Primary must add
            // exactly two.
            Assert.Equal(allies, Scene.Find<CharacterMaster>().Length - 1);
        }

        [Theory]
        [InlineData("HybridPower.laser")]
        [InlineData("HybridPower.BigIron")]
        [InlineData("ThePack.kaboom")]
        [InlineData("ThePack.minigunner")]
        [InlineData("ThePack.NUKE")]
        [InlineData("ThePack.NecroPrimay")]
        public void AShotThatCritsDoublesTheBlastsItSetsOff(string state)
        {
            // Local helper: each call spawns afresh with the given crit, places an enemy at 8,
            // enters the state and returns the enemy's lost health.
            float Lost(float crit)
            {
                CharacterMaster player = Play.Spawn("The The", crit);
                CharacterBody enemy = Play.Enemy(8f);
                Game.EnterState(player, typeof(PackLoader).Assembly.GetType(state));
                return Play.Lost(enemy);
            }

            float plain = Lost(0f);
            // A zero result would make the doubling check pass trivially, so damage is required
            // first.
            Assert.True(plain > 0f);
            // At crit 100 every hit crits, so the total, blasts included, must be exactly twice
            // the plain total.
            Assert.Equal(2 * plain, Lost(100f));
        }
    }
}
