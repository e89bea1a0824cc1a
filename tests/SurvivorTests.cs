using System;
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
        [InlineData("The Necro", 2, typeof(EntityStates.Commando.CastSmokescreenNoDelay))]
        public void ASkillBoundToAGameStateEntersTheWeaponMachineAndReturnsToMain(string survivor, int slot, Type state)
        {
            CharacterBody body = Play.Spawn(survivor).GetBody();
            EntityStateMachine weapon = Play.Weapon(body);

            Game.Press(body, slot);
            Game.Step();
            Assert.IsType(state, weapon.state);
            Play.Wait(0.1f);
            Assert.IsType(weapon.mainStateType.stateType, weapon.state);
        }

        [Fact]
        public void TheWildOverclocksForAMomentAndOverloadsForEightSeconds()
        {
            CharacterMaster wild = Play.Spawn("The Wild");
            CharacterBody body = wild.GetBody();

            Game.PlaySkill(wild, 2);
            Game.PlaySkill(wild, 3);
            Assert.True(body.HasBuff(Buffs.LoaderPylonPowered) && body.HasBuff(Buffs.ArmorBoost));
            Assert.True(body.HasBuff(Buffs.AffixRed) && body.HasBuff(Buffs.AffixBlue));
            Play.Wait(1.5f);
            Assert.False(body.HasBuff(Buffs.LoaderPylonPowered) || body.HasBuff(Buffs.ArmorBoost));
            Assert.True(body.HasBuff(Buffs.AffixRed));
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
            Assert.Equal((body.damage, 0f, 2f), (Play.Lost(near), Play.Lost(far), motor.velocity.y));
            motor.velocity.y = 0f;
            Game.PlaySkill(mental, 1);
            Assert.Equal((2 * body.damage, body.damage, 3f), (Play.Lost(near), Play.Lost(far), motor.velocity.y));
            Game.PlaySkill(mental, 3);
            Assert.Equal((3 * body.damage, body.damage), (Play.Lost(near), Play.Lost(far)));
        }

        [Fact]
        public void TheHybridsShotsSetOffBlastsWhereTheyHitAndThePastReachesFifty()
        {
            CharacterMaster hybrid = Play.Spawn("The Hybrid");
            CharacterBody body = hybrid.GetBody(), near = Play.Enemy(8f), beyond = Play.Enemy(55f);

            Game.PlaySkill(hybrid, 0);
            Assert.Equal(body.damage, Play.Lost(near));
            Game.PlaySkill(hybrid, 1);
            Assert.Equal(5 * body.damage, Play.Lost(near));
            float beyondLost = Play.Lost(beyond);
            Game.PlaySkill(hybrid, 3);
            Assert.Equal(11 * body.damage, Play.Lost(near));
            Assert.Equal(beyondLost, Play.Lost(beyond));
        }

        [Fact]
        public void TheCorruptedCloaksForTenSeconds()
        {
            CharacterMaster corrupted = Play.Spawn("The Corrupted");
            CharacterBody body = corrupted.GetBody();

            Game.PlaySkill(corrupted, 3);
            Assert.True(body.HasBuff(Buffs.TeamWarCry) && body.HasBuff(Buffs.AffixBlue) && body.HasBuff(Buffs.PowerBuff));
            Play.Wait(10f);
            Assert.False(body.HasBuff(Buffs.TeamWarCry) || body.HasBuff(Buffs.AffixBlue) || body.HasBuff(Buffs.PowerBuff));
        }
    }
}
