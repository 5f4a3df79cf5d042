/*
 * Shapes of the world as the client sees it: rooms with their exits and occupants, the figures
 * acting in them, and stored chat messages. Exits map a direction to the ID of the room it leads
 * to. Game fills Mobs and Players separately for each viewer, leaving that viewer out of Players.
 */
namespace WebMUD.Core.Shared;

public enum ExitDirection
{
    North, South, East, West, NorthEast, NorthWest, SouthEast, SouthWest, Up, Down
}

public enum MobTypeAlignment
{
    Good, Neutral, Evil, VeryEvil
}

public enum ActionFigureType
{
    Player, Mob
}

public class ActionFigureInfo
{
    public ActionFigureInfo()
    {
    }

    public ActionFigureInfo(Guid id, string name, ActionFigureType type)
    {
        ID = id;
        Name = name;
        Type = type;
    }

    public Guid ID { get; set; }
    public string Name { get; set; } = "";
    public ActionFigureType Type { get; set; }
}

public class MobInfo
{
    public Guid MobID { get; set; }
    public string Name { get; set; } = "";
    public MobTypeAlignment Alignment { get; set; }
}

public class Room
{
    public Guid RoomID { get; set; }
    public int FriendlyRoomID { get; set; }
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";
    public Guid MapID { get; set; }
    public int FriendlyMapID { get; set; }
    public string MapName { get; set; } = "";
    /// <summary>
    /// A direction absent from the dictionary means there is no exit that way, and Game answers
    /// such a move with an error.
    /// </summary>
    public Dictionary<ExitDirection, Guid> Exits { get; set; } = new();
    public List<MobInfo> Mobs { get; set; } = new();
    public List<ActionFigureInfo> Players { get; set; } = new();
}

public enum CommType
{
    Gossip, SayFrom, Gangpath, Telepath, SayTo, MessageToRoom, Broadcast
}

public class CommPlayer
{
    public Guid PlayerID { get; set; }
    public string PlayerName { get; set; } = "";
}

public class CommInfo
{
    public CommType CommType { get; set; }
    public DateTime CommDateTime { get; set; }
    public CommPlayer Source { get; set; } = new();
    /// <summary>
    /// When a message has no single receiver, as with say, gossip and broadcast, Game sets Target
    /// to the same player as Source.
    /// </summary>
    public CommPlayer Target { get; set; } = new();
    public string CommText { get; set; } = "";
}
