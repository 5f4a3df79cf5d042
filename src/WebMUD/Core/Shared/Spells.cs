/*
 * Spell descriptions and the result codes of a cast. Game uses TypeOfSpell to pick the target: a
 * combat spell needs a typed name matched against the room's mobs. A buff goes to the caster, or
 * to a player in the room whose name starts with the typed word.
 */
namespace WebMUD.Core.Shared;

public enum TypeOfSpell
{
    CombatSpell, BuffSpell
}

public enum AbilityType
{
    NormalAttackRoll = 1,
    SpellAttackRoll = 2,
    PhysicalAttackRoll = 3,
    RangedAttackRoll = 4,
    HPRegenStat = 5
}

public enum SpellResult
{
    CantCastThatSpell,
    MustSpecifyTarget,
    CantSpecifyTarget,
    MultipleTargets,
    TargetNotFound,
    NotEnoughMana,
    AlreadyCastedSpell,
    NoEffect,
    PeacefullOverruled,
    SpellCastFailed,
    PvPNotAllowed,
    SelfCastNoTarget,
    SelfCast,
    /// <summary>
    /// Game reports a buff on another player as CastedOnOther and a combat spell on a mob as
    /// CastOnOther.
    /// </summary>
    CastedOnOther,
    RoomCast,
    AreaCast,
    SelfRoomCast,
    CastOnOther,
    CastOnRoom
}

public class SpellAbility
{
    public int AbilityID { get; set; }
    public int Value { get; set; }
}

public class SpellEffect
{
    public List<SpellAbility> Abilities { get; set; } = new();
}

public class SpellDetails
{
    public Guid SpellID { get; set; }
    public string SpellName { get; set; } = "";
    /// <summary>The word typed after "cast", e.g. "mmis".</summary>
    public string ShortName { get; set; } = "";
    public TypeOfSpell TypeOfSpell { get; set; }
    public int ManaCost { get; set; }
    public int Duration { get; set; }
    public List<SpellAbility> Abilities { get; set; } = new();
    public List<SpellEffect> Effects { get; set; } = new();
}
