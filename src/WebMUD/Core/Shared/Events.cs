/*
 * Payloads carried in RealmEvent.EventData for each kind of realm event: prompt, rest and
 * movement, combat and experience, stats and training, accuracy tracking, the chat channels and
 * spell casting. Many pair a result enum with their data, and Game puts the reason for a failed
 * result in the RealmEvent's error message. Some derive from one another so that the same fields
 * travel under two event types, as StatEvent does from CharacterBaseStats and TrainStatsEvent from
 * TrainEvent.
 */
namespace WebMUD.Core.Shared;

public class EnterRealmEvent
{
    public string RealmName { get; set; } = "";
}

public class ShowPrompt
{
    public int HP { get; set; }
    public int MaxHP { get; set; }
    public int MA { get; set; }
    public int MaxMA { get; set; }
    /// <summary>
    /// Game copies the character's Resting flag here. An attack, a cast or a move clears that flag
    /// before the command runs, so the prompt after those commands shows it off.
    /// </summary>
    public bool Resting { get; set; }
}

public class RestEvent
{
    public ActionFigureInfo RestingFigure { get; set; } = new();
    public bool IsResting { get; set; }
}

public class FigureMoveEvent
{
    public ActionFigureInfo Figure { get; set; } = new();
    /// <summary>
    /// For FigureLeaves this is the way the figure went. For FigureArrives Game sends the opposite,
    /// the side it came in from, so leaving north shows South to the room reached.
    /// </summary>
    public ExitDirection Direction { get; set; }
}

public class AttackEvent
{
    public ActionFigureInfo Attacker { get; set; } = new();
    public ActionFigureInfo Target { get; set; } = new();
    public bool Hit { get; set; }
    public bool Crit { get; set; }
    /// <summary>
    /// Damage is already doubled on a crit. Killed becomes true once the mob's accumulated wounds
    /// reach its MaxHP.
    /// </summary>
    public int Damage { get; set; }
    public bool Killed { get; set; }
}

public class GainExperienceEvent
{
    public long Experience { get; set; }
    public long TotalExp { get; set; }
    /// <summary>
    /// Both count from the last resettimer command, and SecondsSinceReset is truncated to whole
    /// seconds.
    /// </summary>
    public long TotalGainedSinceReset { get; set; }
    public int SecondsSinceReset { get; set; }
}

public class ExpEvent
{
    public int Level { get; set; }
    public long Exp { get; set; }
    /// <summary>
    /// The total for the next level, as in ExpForNextLevel, not the remainder.
    /// </summary>
    public long TotalExpForNextLevel { get; set; }
}

public class StatEvent : CharacterBaseStats
{
}

public class TrainEvent
{
    public int NewLevel { get; set; }
    public long ExpNeededForLevel { get; set; }
    public int CPs { get; set; }
    public int Strength { get; set; }
    public int Intellect { get; set; }
    public int Willpower { get; set; }
    public int Agility { get; set; }
    public int Health { get; set; }
    public int Charm { get; set; }
}

public enum TrainStatsResult
{
    Success, NotEnoughCPs, BelowCurrentStats
}

public class TrainStatsEvent : TrainEvent
{
    /// <summary>
    /// Game fills NotEnoughCPs and BelowCurrentStats replies with the character's unchanged stats
    /// and CPs, so the fields are meaningful on every result.
    /// </summary>
    public TrainStatsResult Result { get; set; }
}

public class AccuTrackerSection
{
    public int Attempts { get; set; }
    public int Successes { get; set; }
    /// <summary>
    /// Integer division truncates: 2 successes in 3 attempts gives 66, and 0 attempts gives 0
    /// rather than dividing by zero.
    /// </summary>
    public int Percent => Attempts == 0 ? 0 : Successes * 100 / Attempts;
}

public class AccuTrackerEvent
{
    public AccuTrackerSection Hit { get; set; } = new();
    public AccuTrackerSection Crit { get; set; } = new();
    public AccuTrackerSection Spell { get; set; } = new();
    public AccuTrackerSection BS { get; set; } = new();
    /// <summary>
    /// Game computes these over every damage amount the character has dealt, blows and combat
    /// spells alike. The average is truncated, so 5, 6 and 10 give 5, 10 and 7.
    /// </summary>
    public int RoundMin { get; set; }
    public int RoundMax { get; set; }
    public int RoundAvg { get; set; }
}

public enum GossipResult
{
    Success, NoMessage
}

public class GossipEvent
{
    public GossipResult Result { get; set; }
    public Guid PlayerID { get; set; }
    public string SenderName { get; set; } = "";
    public string Message { get; set; } = "";
}

public enum GangpathResult
{
    Success, NotInGang
}

public class GangpathEvent
{
    public GangpathResult Result { get; set; }
    public ActionFigureInfo Sender { get; set; } = new();
    public string GangpathText { get; set; } = "";
}

public enum TelepathResult
{
    /// <summary>
    /// The sender gets SentToPlayer as confirmation; the receiver gets SentFromPlayer, which is the
    /// default value.
    /// </summary>
    SentFromPlayer, SentToPlayer, PlayerNotFound
}

public class TelepathEvent
{
    public TelepathResult Result { get; set; }
    public CommPlayer SentFromPlayer { get; set; } = new();
    public CommPlayer SentToPlayer { get; set; } = new();
    public string TelepathText { get; set; } = "";
}

public class PlayerSaysInRoomEvent
{
    /// <summary>
    /// Game sends "You" to the speaker and the speaker's first name to everyone else in the room.
    /// </summary>
    public string SayingPlayerName { get; set; } = "";
    public string SayText { get; set; } = "";
}

/// <summary>The shape of a tell (TellFromPlayer) and, without the To part, of a MessageToRoom.</summary>
public class PlayerMessageEvent
{
    public string? FromPlayerName { get; set; }
    public string? ToPlayerName { get; set; }
    public string? PlayerName { get; set; }
    public string Message { get; set; } = "";
}

public enum BroadcastResult
{
    Success, NoMessage
}

public class BroadcastEvent
{
    public BroadcastResult Result { get; set; }
    public CommPlayer BroadcastPlayer { get; set; } = new();
    public string BroadcastText { get; set; } = "";
}

public class CastedSpellMessageData
{
    public string? StartMessage { get; set; }
    public string? CastMessage { get; set; }
    public string? DescMessage { get; set; }
    /// <summary>
    /// Game copies the spell's Value here: the damage for a combat spell, or the HP restored for a
    /// buff.
    /// </summary>
    public int Value { get; set; }
}

public class InvokeSpellEvent
{
    public SpellResult Result { get; set; }
    public SpellDetails Spell { get; set; } = new();
    public ActionFigureInfo Caster { get; set; } = new();
    public ActionFigureInfo CastTarget { get; set; } = new();
    /// <summary>
    /// Null when no target word followed the spell name; a combat spell then fails with
    /// MustSpecifyTarget.
    /// </summary>
    public string? TypedTargetName { get; set; }
    public List<ActionFigureInfo> PotentialTargets { get; set; } = new();
    public CastedSpellMessageData? CastedSpellMessageData { get; set; }
    public bool EvilInCombat { get; set; }
}
