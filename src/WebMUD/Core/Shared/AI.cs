/*
 * Plain data for the character's automation: the names of its switches, the loops and rooms it can
 * be sent along or to, the reply to each automation command, and the per-character thresholds,
 * commands and bless spells. Each reply pairs a result enum with its data. On a failure Game
 * leaves that data at its defaults, so a reader checks Result first. Game sends
 * AIPathLoopInfoEvent when a character enters the realm, and the other events in reply to
 * aiwalkto, aistartloop, aistop, enableai and disableai.
 */
namespace WebMUD.Core.Shared;

public enum AISetting
{
    /// <summary>
    /// Status is the automation switch as a whole, sent for enableai or disableai with no setting
    /// name after it; None is the default value, which an AIChangeSettingEvent carries when the
    /// name was unknown.
    /// </summary>
    None, Status, Combat, Healrest, Bless, Cash, Sneak, Hide
}

public class AILoop
{
    public Guid LoopID { get; set; }
    public string LoopArea { get; set; } = "";
    public string LoopName { get; set; } = "";
}

public class AIRoomDefinition
{
    public Guid RoomID { get; set; }
    public string RoomName { get; set; } = "";
    public int FriendlyMapID { get; set; }
    public int FriendlyRoomID { get; set; }
}

public class AIPathLoopInfoEvent
{
    /// <summary>
    /// Game fills this with its whole list of loops.
    /// </summary>
    public List<AILoop> AvailableLoops { get; set; } = new();
}

public enum AIWalkToResult
{
    Success, RoomNotFound
}

public class AIWalkToEvent
{
    public AIWalkToResult Result { get; set; }
    /// <summary>
    /// Stays null when Result is RoomNotFound.
    /// </summary>
    public AIRoomDefinition? DestinationRoom { get; set; }
}

public enum AILoopResult
{
    Success, LoopNotFound
}

public class AILoopEvent
{
    public AILoopResult Result { get; set; }
    public AILoop? Loop { get; set; }
}

public enum AIStopPathResult
{
    Success, NotWalking
}

public class AIStopPathEvent
{
    public AIStopPathResult Result { get; set; }
}

public enum AIChangeSettingResult
{
    Success, UnknownSetting
}

public class AIChangeSettingEvent
{
    public AIChangeSettingResult Result { get; set; }
    public AISetting AISetting { get; set; }
    /// <summary>
    /// With Status this is the automation's overall state; with any other setting it is the new
    /// state of that one setting.
    /// </summary>
    public bool Enabled { get; set; }
}

public class AIBlessSpell
{
    public Guid SpellID { get; set; }
    public int BlessPriority { get; set; }
    public bool PartyBless { get; set; }
}

public class PlayerAIBlessSpell : AIBlessSpell
{
}

/// <summary>
/// Game.Create gives a new character AIHPRestMaxPercent 100, AIHPRestIfBelowPercent 50 and
/// AIAttackCommand "a". Every other number stays zero, every flag false, every ID and the other
/// commands null, and AIBlessSpells empty.
/// </summary>
public class AISettings
{
    public int AIHPRestMaxPercent { get; set; }
    public int AIHPRestIfBelowPercent { get; set; }
    public int AIHPHealRestPercent { get; set; }
    public int AIHPHealCombatPercent { get; set; }
    public int AIHPRunIfBelowPercent { get; set; }
    public int AIHPHangIfBelowPercent { get; set; }
    public int AIMARestMaxPercent { get; set; }
    public int AIMARestIfBelowPercent { get; set; }
    public int AIMAHealRestPercent { get; set; }
    public int AIMAHealCombatPercent { get; set; }
    public int AIMARunIfBelowPercent { get; set; }
    public int AIMABlessIfAbovePercent { get; set; }
    public bool AIUseMeditate { get; set; }
    public bool AIMeditateBeforeResting { get; set; }
    public Guid? AIAttackSpellID { get; set; }
    public Guid? AIHealSpellID { get; set; }
    public string? AIAttackCommand { get; set; }
    public string? AIPreRestCommand { get; set; }
    public string? AIPostRestCommand { get; set; }
    public bool AIRunBackWhenHealedRested { get; set; }
    public Guid? AIPartyMinorHealSpellID { get; set; }
    public int AIPartyMinorHealPercent { get; set; }
    public Guid? AIPartyMajorHealSpellID { get; set; }
    public int AIPartyMajorHealPercent { get; set; }
    public int AIPartyWaitIfBelowPercent { get; set; }
    public int AIRunicCashActionID { get; set; }
    public int AIPlatinumCashActionID { get; set; }
    public int AIGoldCashActionID { get; set; }
    public int AISilverCashActionID { get; set; }
    public int AICopperCashActionID { get; set; }
    public int AICashPickupEncumbranceLimit { get; set; }
    public bool AICashDropSmallerForLarger { get; set; }
    public bool AIPartyAttackLast { get; set; }
    public bool AIOfflineScriptingEnabled { get; set; }
    public List<AIBlessSpell> AIBlessSpells { get; set; } = new();
}
