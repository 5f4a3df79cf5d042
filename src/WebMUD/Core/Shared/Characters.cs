/*
 * Shapes for characters and the requests that name them: a realm with its hub address (Game.Load
 * appends /realmhub to its own address), race and class with their exp and HP factors, a stored
 * character, a flat stats snapshot and the info packet that wraps it, and the client's requests
 * for info, for entry and for a command. Game fills CharacterBaseStats from a character through
 * BaseStats. Formulas combines the ExpChart and MinHpperLevel values of Race and Class.
 */
namespace WebMUD.Core.Shared;

public class RealmInfo
{
    public int RealmId { get; set; }
    public string Name { get; set; } = "";
    public string SignalRurl { get; set; } = "";
}

public class Race
{
    public int RaceId { get; set; }
    public string Name { get; set; } = "";
    /// <summary>Percentage applied to the base exp curve: 100 is normal.</summary>
    public int ExpChart { get; set; } = 100;
    /// <summary>
    /// Game passes this and the class's MinHpperLevel to Formulas.CalcMaxHP, where both are added
    /// once per level.
    /// </summary>
    public int MinHpperLevel { get; set; }
}

public class Class
{
    public int ClassId { get; set; }
    public string Name { get; set; } = "";
    /// <summary>Percentage applied to the base exp curve: 100 is normal.</summary>
    public int ExpChart { get; set; } = 100;
    /// <summary>
    /// Worked through CalcMaxHP: level 2, class 6, race 3, Health 40 and rolls 5 give 2 * (6 + 3 +
    /// 40 / 10) + 5 = 31 HP.
    /// </summary>
    public int MinHpperLevel { get; set; }
}

public class PlayerCharacter
{
    public Guid PlayerCharacterId { get; set; }
    public string FirstName { get; set; } = "";
    public string? LastName { get; set; }
    /// <summary>
    /// Starting at 1 matters because both formulas multiply by the level. At 0,
    /// GetTotalExpNeededForLevel would give 0, and CalcMaxHP would give only the bonus rolls.
    /// </summary>
    public int Level { get; set; } = 1;
    public long Exp { get; set; }
    public int CurHp { get; set; }
    public int Health { get; set; }
    /// <summary>
    /// Passed to CalcMaxHP as the permanent bonus roll, which is added once rather than per level.
    /// </summary>
    public int HprollSum { get; set; }
    public string? GangName { get; set; }
    /// <summary>
    /// These defaults only keep the members non-null; Game.Link replaces Race, Class and Realm with
    /// the realm's own instances, matched by ID.
    /// </summary>
    public Race Race { get; set; } = new();
    public Class Class { get; set; } = new();
    public RealmInfo Realm { get; set; } = new();
}

public class CharacterBaseStats
{
    public Guid PlayerCharacterID { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public int RealmID { get; set; }
    public string? RealmName { get; set; }
    public int CurHP { get; set; }
    public int MaxHP { get; set; }
    public int CurMA { get; set; }
    public int MaxMA { get; set; }
    public int Level { get; set; }
    public long CurExp { get; set; }
    public int RaceID { get; set; }
    public Race? Race { get; set; }
    public int ClassID { get; set; }
    public Class? Class { get; set; }
    public int CPs { get; set; }
    public int Strength { get; set; }
    public int Intellect { get; set; }
    public int Willpower { get; set; }
    public int Agility { get; set; }
    public int Health { get; set; }
    public int Charm { get; set; }
}

public class RealmCharacterInfoPacket
{
    public CharacterBaseStats CharacterBaseInfo { get; set; } = new();
    /// <summary>
    /// This is the total exp for the next level, not what is still missing. At level 3 with charts
    /// 100 and 120 it is 1000 * 9 * 100 * 120 / 10000 = 10,800.
    /// </summary>
    public long ExpForNextLevel { get; set; }
    public bool AIEnabled { get; set; }
    public bool AICombat { get; set; }
    public bool AIHealRest { get; set; }
    public bool AIBless { get; set; }
    public bool AICollectCash { get; set; }
    public bool AISneak { get; set; }
    public bool AIHide { get; set; }
}

public class CharacterInfoRequest
{
    public Guid UserID { get; set; }
    public int RealmID { get; set; }
    public Guid PlayerCharacterID { get; set; }
}

public class EnterRealmRequest : CharacterInfoRequest
{
    public string? Ticket { get; set; }
}

public class PlayerCommandRequest
{
    public Guid UserID { get; set; }
    public int RealmID { get; set; }
    /// <summary>
    /// Nullable here, unlike in CharacterInfoRequest; a null ID passed to Game.Find matches no
    /// character.
    /// </summary>
    public Guid? PlayerCharacterID { get; set; }
    public string Command { get; set; } = "";
}
