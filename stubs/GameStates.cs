// Stand-in for the game's own states that survivors borrow (EntityStates.*), kept plain: each
// returns to main on its first fixed step. The sound names and prefabs that the project reads
// from game states are plain values.
using GameStandIn;
using UnityEngine;

namespace EntityStates.Bandit2.Weapon
{
    public abstract class Bandit2FirePrimaryBase : PlainState { }
    public class FireShotgun2 : Bandit2FirePrimaryBase { }
    public class SlashBlade : PlainState { }
}

namespace EntityStates.BrotherMonster
{
    public class SlideForwardState : PlainState { }
}

namespace EntityStates.BrotherMonster.Weapon
{
    public class FireLunarShards : PlainState { public static string fireSound = "FireLunarShards.fireSound"; }
}

namespace EntityStates.Captain.Weapon
{
    public class FireCaptainShotgun : PlainState { }
    public class CallAirstrikeEnter : PlainState { }
}

namespace EntityStates.ClayBoss
{
    public class Recover : PlainState
    {
        public static float tetherMulchDamageScale = 2f, tetherMulchTickIntervalScale = 0.5f;
    }
}

namespace EntityStates.ClayBruiser.Weapon
{
    public class MinigunFire : PlainState
    {
        public static string fireSound = "MinigunFire.fireSound", endSound = "MinigunFire.endSound";
    }
}

namespace EntityStates.Commando
{
    public class CastSmokescreenNoDelay : PlainState { }
}

namespace EntityStates.Croco
{
    public class FireDiseaseProjectile : PlainState { }
    public class Slash : PlainState { public static string slash1Sound = "Slash.slash1Sound"; }
}

namespace EntityStates.Engi.EngiWeapon
{
    public class FireGrenades : PlainState { public static string attackSoundString = "FireGrenades.attackSoundString"; }

    public class ChargeGrenades : PlainState
    {
        /// <summary>
        /// A blank placeholder prefab with no components, where the game's field holds a real
        /// effect.
        /// </summary>
        public static GameObject chargeEffectPrefab = Assets.Prefab("ChargeGrenadesEffect");
        public static string chargeLoopStopSoundString = "ChargeGrenades.chargeLoopStopSoundString";
    }
}

namespace EntityStates.Huntress
{
    public class BlinkState : PlainState { }
    public class MiniBlinkState : PlainState { }
}

namespace EntityStates.Huntress.HuntressWeapon
{
    public class IdleTracking : PlainState { }
    public class FireFlurrySeekingArrow : PlainState { }
}

namespace EntityStates.LunarWisp
{
    public class SeekingBomb : PlainState { public static string fireBombSoundString = "SeekingBomb.fireBombSoundString"; }
}

namespace EntityStates.Mage.Weapon
{
    public class FireLaserbolt : PlainState { public static string attackString = "FireLaserbolt.attackString"; }
    public class ThrowNovabomb : PlainState { }
}

namespace EntityStates.MagmaWorm
{
    public class DeathState : PlainState { public static string deathSoundString = "DeathState.deathSoundString"; }
}

namespace EntityStates.Merc
{
    public class Evis : PlainState { }
}

namespace EntityStates.TitanMonster
{
    public class FireFist : PlainState { public static string chargeFistAttackSoundString = "FireFist.chargeFistAttackSoundString"; }
}
