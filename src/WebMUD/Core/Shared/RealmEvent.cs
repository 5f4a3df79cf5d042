/*
 * The envelope for everything the realm sends: a type, an error flag with its message, and an
 * untyped payload. EventDataTo turns the payload into the class the reader expects. Reading
 * without case sensitivity lets camel-cased property names fill the PascalCase properties.
 */
using System.Text.Json;

namespace WebMUD.Core.Shared;

public enum RealmEventType
{
    RealmCharacterInfo,
    EnterRealm,
    AIPathLoopInfo,
    ShowPrompt,
    /// <summary>
    /// Game sends RESTING with no payload after each prompt of a resting character, whereas Rest
    /// carries a RestEvent to everyone in the room.
    /// </summary>
    RESTING,
    Rest,
    ClientComError,
    CommandError,
    RoomDisplay,
    FigureArrives,
    FigureLeaves,
    MessageToRoom,
    SayToRoom,
    Broadcast,
    Gossip,
    Telepath,
    TellFromPlayer,
    Auction,
    Gangpath,
    Attack,
    GainExperience,
    AccuTracker,
    InvokeSpell,
    ExpInfo,
    StatInfo,
    TrainInfo,
    TrainStats,
    AIWalkTo,
    AIStartLoop,
    AIStopPath,
    AIChangeSetting
}

/// <summary>
/// One event from the realm. EventData is a JsonElement when it came over SignalR and any object
/// when built locally; EventDataTo reads both.
/// </summary>
public class RealmEvent
{
    private static readonly JsonSerializerOptions ReadOptions = new() { PropertyNameCaseInsensitive = true };

    public RealmEvent()
    {
    }

    public RealmEvent(RealmEventType type, string? errorMessage, object? eventData)
    {
        Type = type;
        // Error is derived from the message alone, so passing a null message is the only way to
        // build a successful event.
        Error = errorMessage != null;
        ErrorMessage = errorMessage;
        EventData = eventData;
    }

    public RealmEventType Type { get; set; }
    public bool Error { get; set; }
    public string? ErrorMessage { get; set; }
    public object? EventData { get; set; }

    public T EventDataTo<T>()
    {
        // A locally built payload is first serialized to an element, so both kinds of payload go
        // through the same Deserialize call with the same options.
        var element = EventData as JsonElement? ?? JsonSerializer.SerializeToElement(EventData);
        return element.Deserialize<T>(ReadOptions)!;
    }
}
