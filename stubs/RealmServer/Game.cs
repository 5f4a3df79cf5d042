// Stand-in for the game's server: the realm's state and its plain rules for the commands the
// client sends and a small set for typed play. Each command gives the events to send, and to whom.
using System.Collections.Concurrent;
using System.Text.Json;
using WebMUD.Core.Shared;

namespace RealmServer;

public class Character : PlayerCharacter
{
    public int RaceId { get; set; }
    public int ClassId { get; set; }
    public Guid RoomID { get; set; }
    public int CurMA { get; set; }
    public int CPs { get; set; }
    public int Strength { get; set; }
    public int Intellect { get; set; }
    public int Willpower { get; set; }
    public int Agility { get; set; }
    public int Charm { get; set; }
    public bool Resting { get; set; }
    public bool AIEnabled { get; set; }
    public bool AICombat { get; set; }
    public bool AIHealRest { get; set; }
    public bool AIBless { get; set; }
    public bool AICollectCash { get; set; }
    public bool AISneak { get; set; }
    public bool AIHide { get; set; }
    public AISettings AISettings { get; set; } = new();
    public int MaxHP => Formulas.CalcMaxHP(Health, Level, Class.MinHpperLevel, Race.MinHpperLevel, HprollSum);
    public int MaxMA => Level * 5 + Intellect / 5;

    // Since the exp timer was last reset, and the accuracy counts of this session.
    internal long ExpSinceReset;
    internal DateTime ResetTime = DateTime.Now;
    internal readonly AccuTrackerEvent Accuracy = new();
    internal readonly List<int> RoundDamage = new();
}

public class Mob : MobInfo
{
    public int MaxHP { get; set; }
    public int Exp { get; set; }
    public int Damage { get; set; }
    internal int Wounds;
}

public class Place : Room
{
    public List<Mob> Monsters { get; set; } = new();
}

public class Spell : SpellDetails
{
    public string? StartMessage { get; set; }
    public string? CastMessage { get; set; }
    public int Value { get; set; }
}

public class StoredComm : CommInfo
{
    public Guid Owner { get; set; }
}

public class Game
{
    private static readonly Dictionary<string, ExitDirection> Directions = new()
    {
        ["n"] = ExitDirection.North, ["s"] = ExitDirection.South, ["e"] = ExitDirection.East, ["w"] = ExitDirection.West,
        ["ne"] = ExitDirection.NorthEast, ["nw"] = ExitDirection.NorthWest, ["se"] = ExitDirection.SouthEast,
        ["sw"] = ExitDirection.SouthWest, ["u"] = ExitDirection.Up, ["d"] = ExitDirection.Down
    };

    static Game()
    {
        foreach (var direction in Enum.GetValues<ExitDirection>())
            Directions[direction.ToString().ToLowerInvariant()] = direction;
    }

    private static readonly Dictionary<string, AISetting> AISettingNames = new()
    {
        ["combat"] = AISetting.Combat, ["healrest"] = AISetting.Healrest, ["bless"] = AISetting.Bless,
        ["cash"] = AISetting.Cash, ["sneak"] = AISetting.Sneak, ["hide"] = AISetting.Hide
    };

    public RealmInfo Realm { get; set; } = new();
    public List<Race> Races { get; set; } = new();
    public List<Class> Classes { get; set; } = new();
    public List<Character> Characters { get; set; } = new();
    public List<Place> Rooms { get; set; } = new();
    public List<AILoop> Loops { get; set; } = new();
    public List<Spell> Spells { get; set; } = new();
    public List<StoredComm> Comms { get; set; } = new();

    /// <summary>The hub connection of each character in the realm.</summary>
    public ConcurrentDictionary<Guid, string> Connections { get; } = new();

    public static Game Load(string seedPath, string ownAddress)
    {
        var game = JsonSerializer.Deserialize<Game>(File.ReadAllText(seedPath))!;
        game.Realm.SignalRurl = ownAddress + "/realmhub";
        game.Characters.ForEach(game.Link);
        return game;
    }

    private void Link(Character character)
    {
        character.Race = Races.First(x => x.RaceId == character.RaceId);
        character.Class = Classes.First(x => x.ClassId == character.ClassId);
        character.Realm = Realm;
    }

    public Character? Find(Guid? id) => Characters.FirstOrDefault(x => x.PlayerCharacterId == id);

    public Character Create(PlayerCharacter request)
    {
        var character = new Character
        {
            PlayerCharacterId = Guid.NewGuid(), FirstName = request.FirstName, LastName = request.LastName,
            RaceId = request.Race.RaceId, ClassId = request.Class.ClassId, RoomID = Rooms[0].RoomID, CPs = 100,
            Strength = 40, Intellect = 40, Willpower = 40, Agility = 40, Health = 40, Charm = 40,
            AISettings = new AISettings { AIHPRestMaxPercent = 100, AIHPRestIfBelowPercent = 50, AIAttackCommand = "a" }
        };
        Link(character);
        character.CurHp = character.MaxHP;
        character.CurMA = character.MaxMA;
        lock (this) Characters.Add(character);
        return character;
    }

    public static Room Plain(Place place) => new()
    {
        RoomID = place.RoomID, FriendlyRoomID = place.FriendlyRoomID, Name = place.Name, Description = place.Description,
        MapID = place.MapID, FriendlyMapID = place.FriendlyMapID, MapName = place.MapName, Exits = place.Exits
    };

    public static ActionFigureInfo Figure(Character character) => new(character.PlayerCharacterId, character.FirstName, ActionFigureType.Player);

    public static T BaseStats<T>(Character c) where T : CharacterBaseStats, new() => new()
    {
        PlayerCharacterID = c.PlayerCharacterId, FirstName = c.FirstName, LastName = c.LastName, RealmID = c.Realm.RealmId,
        RealmName = c.Realm.Name, CurHP = c.CurHp, MaxHP = c.MaxHP, CurMA = c.CurMA, MaxMA = c.MaxMA, Level = c.Level,
        CurExp = c.Exp, RaceID = c.RaceId, Race = c.Race, ClassID = c.ClassId, Class = c.Class, CPs = c.CPs,
        Strength = c.Strength, Intellect = c.Intellect, Willpower = c.Willpower, Agility = c.Agility, Health = c.Health, Charm = c.Charm
    };

    public static long ExpForNextLevel(Character c) => Formulas.GetTotalExpNeededForLevel(c.Level, c.Class.ExpChart, c.Race.ExpChart);

    public RealmCharacterInfoPacket InfoPacket(Character c) => new()
    {
        CharacterBaseInfo = BaseStats<CharacterBaseStats>(c), ExpForNextLevel = ExpForNextLevel(c), AIEnabled = c.AIEnabled,
        AICombat = c.AICombat, AIHealRest = c.AIHealRest, AIBless = c.AIBless, AICollectCash = c.AICollectCash,
        AISneak = c.AISneak, AIHide = c.AIHide
    };

    public static ShowPrompt Prompt(Character c) => new() { HP = c.CurHp, MaxHP = c.MaxHP, MA = c.CurMA, MaxMA = c.MaxMA, Resting = c.Resting };

    /// <summary>Who of the characters in the realm stand in the room.</summary>
    private IEnumerable<Character> InRoom(Guid roomID) => Characters.Where(x => x.RoomID == roomID && Connections.ContainsKey(x.PlayerCharacterId));

    private Room Look(Character viewer)
    {
        var place = Rooms.First(x => x.RoomID == viewer.RoomID);
        var room = Plain(place);
        room.Mobs = place.Monsters.Cast<MobInfo>().ToList();
        room.Players = InRoom(place.RoomID).Where(x => x != viewer).Select(Figure).ToList();
        return room;
    }

    public List<(Guid To, RealmEvent Event)> EnterRealm(Character character)
    {
        var events = new List<(Guid, RealmEvent)>();
        void Add(RealmEventType type, object data) => events.Add((character.PlayerCharacterId, new RealmEvent(type, null, data)));
        lock (this)
        {
            Add(RealmEventType.AIPathLoopInfo, new AIPathLoopInfoEvent { AvailableLoops = Loops });
            Add(RealmEventType.EnterRealm, new EnterRealmEvent { RealmName = Realm.Name });
            Add(RealmEventType.RoomDisplay, Look(character));
            Add(RealmEventType.ShowPrompt, Prompt(character));
        }

        return events;
    }

    /// <summary>Resting characters in the realm regain a tenth of their HP and MA; each gets its prompt.</summary>
    public List<(Guid To, RealmEvent Event)> RestTick()
    {
        var events = new List<(Guid, RealmEvent)>();
        lock (this)
        {
            foreach (var c in Characters.Where(x => x.Resting && Connections.ContainsKey(x.PlayerCharacterId)))
            {
                c.CurHp = Math.Min(c.MaxHP, c.CurHp + Math.Max(1, c.MaxHP / 10));
                c.CurMA = Math.Min(c.MaxMA, c.CurMA + Math.Max(1, c.MaxMA / 10));
                events.Add((c.PlayerCharacterId, new RealmEvent(RealmEventType.ShowPrompt, null, Prompt(c))));
                events.Add((c.PlayerCharacterId, new RealmEvent(RealmEventType.RESTING, null, null)));
            }
        }

        return events;
    }

    public List<(Guid To, RealmEvent Event)> Command(Character me, string commandText)
    {
        var events = new List<(Guid, RealmEvent)>();
        void To(Character who, RealmEventType type, object? data, string? error = null) => events.Add((who.PlayerCharacterId, new RealmEvent(type, error, data)));
        void Error(string message) => To(me, RealmEventType.CommandError, null, message);
        void ToRoom(Guid roomID, RealmEventType type, object data, Character? except = null)
        {
            foreach (var other in InRoom(roomID).Where(x => x != except))
                To(other, type, data);
        }

        var words = commandText.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var verb = words.Length > 0 ? words[0].ToLowerInvariant() : "";
        var rest = words.Length > 1 ? words[1].Trim() : "";
        var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var place = Rooms.First(x => x.RoomID == me.RoomID);

        lock (this)
        {
            if (verb is "attack" or "a" or "cast" or "c" || Directions.ContainsKey(verb))
                me.Resting = false;

            switch (verb)
            {
                case "":
                    break;

                case "look" or "l":
                    To(me, RealmEventType.RoomDisplay, Look(me));
                    break;

                case var direction when Directions.TryGetValue(direction, out var exit):
                    if (!place.Exits.TryGetValue(exit, out var toRoomID))
                    {
                        Error("There is no exit in that direction!");
                        break;
                    }

                    ToRoom(place.RoomID, RealmEventType.FigureLeaves, new FigureMoveEvent { Figure = Figure(me), Direction = exit }, me);
                    me.RoomID = toRoomID;
                    ToRoom(toRoomID, RealmEventType.FigureArrives, new FigureMoveEvent { Figure = Figure(me), Direction = Opposite(exit) }, me);
                    To(me, RealmEventType.RoomDisplay, Look(me));
                    break;

                case "say":
                    if (rest == "")
                    {
                        Error("Say what?");
                        break;
                    }

                    foreach (var other in InRoom(place.RoomID))
                        To(other, RealmEventType.SayToRoom, new PlayerSaysInRoomEvent { SayingPlayerName = other == me ? "You" : me.FirstName, SayText = rest });
                    Store(me, me, CommType.SayTo, rest);
                    break;

                case "gossip" or "gos":
                    if (rest == "")
                    {
                        To(me, RealmEventType.Gossip, new GossipEvent { Result = GossipResult.NoMessage }, "Gossip what?");
                        break;
                    }

                    foreach (var other in Characters.Where(x => Connections.ContainsKey(x.PlayerCharacterId)))
                        To(other, RealmEventType.Gossip, new GossipEvent { PlayerID = me.PlayerCharacterId, SenderName = me.FirstName, Message = rest });
                    Store(me, me, CommType.Gossip, rest);
                    break;

                case "broadcast" or "br":
                    if (rest == "")
                    {
                        To(me, RealmEventType.Broadcast, new BroadcastEvent { Result = BroadcastResult.NoMessage }, "Broadcast what?");
                        break;
                    }

                    foreach (var other in Characters.Where(x => Connections.ContainsKey(x.PlayerCharacterId)))
                        To(other, RealmEventType.Broadcast, new BroadcastEvent { BroadcastPlayer = Comm(me), BroadcastText = rest });
                    Store(me, me, CommType.Broadcast, rest);
                    break;

                case "telepath" or "tel":
                    var receiver = args.Length > 1 ? Characters.FirstOrDefault(x => Connections.ContainsKey(x.PlayerCharacterId) && x.FirstName.Equals(args[0], StringComparison.OrdinalIgnoreCase)) : null;
                    if (receiver == null)
                    {
                        To(me, RealmEventType.Telepath, new TelepathEvent { Result = TelepathResult.PlayerNotFound }, "Nobody by that name is in the realm.");
                        break;
                    }

                    var text = rest[args[0].Length..].Trim();
                    var telepath = new TelepathEvent { SentFromPlayer = Comm(me), SentToPlayer = Comm(receiver), TelepathText = text };
                    To(me, RealmEventType.Telepath, new TelepathEvent { Result = TelepathResult.SentToPlayer, SentFromPlayer = telepath.SentFromPlayer, SentToPlayer = telepath.SentToPlayer, TelepathText = text });
                    To(receiver, RealmEventType.Telepath, telepath);
                    Store(receiver, me, CommType.Telepath, text, receiver);
                    break;

                case "attack" or "a":
                    var mob = place.Monsters.FirstOrDefault(x => rest != "" && x.Name.Contains(rest, StringComparison.OrdinalIgnoreCase));
                    if (mob == null)
                    {
                        Error($"You don't see {rest} here!");
                        break;
                    }

                    // Every blow lands; every third one is a critical for double damage.
                    me.Accuracy.Hit.Attempts++;
                    me.Accuracy.Hit.Successes++;
                    var crit = me.Accuracy.Hit.Attempts % 3 == 0;
                    me.Accuracy.Crit.Attempts++;
                    me.Accuracy.Crit.Successes += crit ? 1 : 0;
                    Wound(me, mob, (me.Strength / 10 + me.Level) * (crit ? 2 : 1), crit, To, ToRoom);
                    break;

                case "cast" or "c":
                    Cast(me, place, args, To, ToRoom);
                    break;

                case "rest":
                    me.Resting = true;
                    ToRoom(place.RoomID, RealmEventType.Rest, new RestEvent { RestingFigure = Figure(me), IsResting = true });
                    break;

                case "exp" or "experience":
                    To(me, RealmEventType.ExpInfo, new ExpEvent { Level = me.Level, Exp = me.Exp, TotalExpForNextLevel = ExpForNextLevel(me) });
                    break;

                case "stat" or "st":
                    To(me, RealmEventType.StatInfo, BaseStats<StatEvent>(me));
                    break;

                case "train" when rest.Equals("stats", StringComparison.OrdinalIgnoreCase):
                    To(me, RealmEventType.TrainStats, TrainStats(me, TrainStatsResult.Success));
                    break;

                case "trainstats":
                    var wanted = args.Select(x => int.TryParse(x, out var value) ? value : -1).ToArray();
                    if (wanted.Length != 6 || wanted.Any(x => x < 0))
                    {
                        Error("Usage: trainstats strength intellect willpower agility health charm");
                        break;
                    }

                    int[] current = [me.Strength, me.Intellect, me.Willpower, me.Agility, me.Health, me.Charm];
                    var spent = wanted.Zip(current, (w, c) => w - c).ToArray();
                    if (spent.Any(x => x < 0))
                    {
                        To(me, RealmEventType.TrainStats, TrainStats(me, TrainStatsResult.BelowCurrentStats), "No stat may go below its current value.");
                        break;
                    }

                    if (spent.Sum() > me.CPs)
                    {
                        To(me, RealmEventType.TrainStats, TrainStats(me, TrainStatsResult.NotEnoughCPs), "You don't have enough CPs for that.");
                        break;
                    }

                    me.CPs -= spent.Sum();
                    (me.Strength, me.Intellect, me.Willpower, me.Agility, me.Health, me.Charm) = (wanted[0], wanted[1], wanted[2], wanted[3], wanted[4], wanted[5]);
                    To(me, RealmEventType.TrainInfo, new TrainEvent
                    {
                        NewLevel = me.Level, ExpNeededForLevel = ExpForNextLevel(me), CPs = me.CPs, Strength = me.Strength, Intellect = me.Intellect,
                        Willpower = me.Willpower, Agility = me.Agility, Health = me.Health, Charm = me.Charm
                    });
                    break;

                case "resettimer":
                    me.ExpSinceReset = 0;
                    me.ResetTime = DateTime.Now;
                    break;

                case "enableai" or "disableai":
                    var enable = verb == "enableai";
                    if (rest == "")
                    {
                        me.AIEnabled = enable;
                        To(me, RealmEventType.AIChangeSetting, new AIChangeSettingEvent { AISetting = AISetting.Status, Enabled = enable });
                        break;
                    }

                    if (!AISettingNames.TryGetValue(rest.ToLowerInvariant(), out var setting))
                    {
                        To(me, RealmEventType.AIChangeSetting, new AIChangeSettingEvent { Result = AIChangeSettingResult.UnknownSetting }, $"There is no AI setting '{rest}'.");
                        break;
                    }

                    _ = setting switch
                    {
                        AISetting.Combat => me.AICombat = enable,
                        AISetting.Healrest => me.AIHealRest = enable,
                        AISetting.Bless => me.AIBless = enable,
                        AISetting.Cash => me.AICollectCash = enable,
                        AISetting.Sneak => me.AISneak = enable,
                        _ => me.AIHide = enable
                    };
                    To(me, RealmEventType.AIChangeSetting, new AIChangeSettingEvent { AISetting = setting, Enabled = enable });
                    break;

                case "aiwalkto":
                    var destination = args.Length == 1 && Guid.TryParse(args[0], out var roomID)
                        ? Rooms.FirstOrDefault(x => x.RoomID == roomID)
                        : Rooms.FirstOrDefault(x => args.Length == 2 && $"{x.FriendlyMapID} {x.FriendlyRoomID}" == $"{args[0]} {args[1]}");
                    if (destination == null)
                    {
                        To(me, RealmEventType.AIWalkTo, new AIWalkToEvent { Result = AIWalkToResult.RoomNotFound }, "The AI knows no such room.");
                        break;
                    }

                    To(me, RealmEventType.AIWalkTo, new AIWalkToEvent
                    {
                        DestinationRoom = new AIRoomDefinition { RoomID = destination.RoomID, RoomName = destination.Name, FriendlyMapID = destination.FriendlyMapID, FriendlyRoomID = destination.FriendlyRoomID }
                    });
                    break;

                case "aistartloop":
                    var loop = Loops.FirstOrDefault(x => Guid.TryParse(rest, out var loopID) && x.LoopID == loopID);
                    if (loop == null)
                        To(me, RealmEventType.AIStartLoop, new AILoopEvent { Result = AILoopResult.LoopNotFound }, "The AI knows no such loop.");
                    else
                        To(me, RealmEventType.AIStartLoop, new AILoopEvent { Loop = loop });
                    break;

                case "aistop":
                    To(me, RealmEventType.AIStopPath, new AIStopPathEvent());
                    break;

                default:
                    Error($"Your command \"{commandText.Trim()}\" had no effect.");
                    break;
            }

            To(me, RealmEventType.ShowPrompt, Prompt(me));
            if (me.Resting)
                To(me, RealmEventType.RESTING, null);
        }

        return events;
    }

    private static ExitDirection Opposite(ExitDirection direction) => direction switch
    {
        ExitDirection.North => ExitDirection.South, ExitDirection.South => ExitDirection.North,
        ExitDirection.East => ExitDirection.West, ExitDirection.West => ExitDirection.East,
        ExitDirection.NorthEast => ExitDirection.SouthWest, ExitDirection.SouthWest => ExitDirection.NorthEast,
        ExitDirection.NorthWest => ExitDirection.SouthEast, ExitDirection.SouthEast => ExitDirection.NorthWest,
        ExitDirection.Up => ExitDirection.Down, _ => ExitDirection.Up
    };

    private static CommPlayer Comm(Character character) => new() { PlayerID = character.PlayerCharacterId, PlayerName = character.FirstName };

    private void Store(Character owner, Character source, CommType type, string text, Character? target = null)
        => Comms.Add(new StoredComm { Owner = owner.PlayerCharacterId, CommType = type, CommDateTime = DateTime.Now, Source = Comm(source), Target = Comm(target ?? source), CommText = text });

    private static TrainStatsEvent TrainStats(Character c, TrainStatsResult result) => new()
    {
        Result = result, NewLevel = c.Level, ExpNeededForLevel = ExpForNextLevel(c), CPs = c.CPs, Strength = c.Strength,
        Intellect = c.Intellect, Willpower = c.Willpower, Agility = c.Agility, Health = c.Health, Charm = c.Charm
    };

    private delegate void Sender(Character who, RealmEventType type, object? data, string? error = null);

    private delegate void RoomSender(Guid roomID, RealmEventType type, object data, Character? except = null);

    /// <summary>Damages a mob; a kill gives its exp and brings a fresh one, else it strikes back.</summary>
    private void Wound(Character me, Mob mob, int damage, bool crit, Sender to, RoomSender toRoom)
    {
        mob.Wounds += damage;
        var killed = mob.Wounds >= mob.MaxHP;
        toRoom(me.RoomID, RealmEventType.Attack, new AttackEvent { Attacker = Figure(me), Target = new ActionFigureInfo(mob.MobID, mob.Name, ActionFigureType.Mob), Hit = true, Crit = crit, Damage = damage, Killed = killed });
        if (killed)
        {
            mob.Wounds = 0;
            me.Exp += mob.Exp;
            me.ExpSinceReset += mob.Exp;
            to(me, RealmEventType.GainExperience, new GainExperienceEvent
            {
                Experience = mob.Exp, TotalExp = me.Exp, TotalGainedSinceReset = me.ExpSinceReset,
                SecondsSinceReset = (int)(DateTime.Now - me.ResetTime).TotalSeconds
            });
        }
        else
        {
            me.CurHp = Math.Max(1, me.CurHp - mob.Damage);
            toRoom(me.RoomID, RealmEventType.Attack, new AttackEvent { Attacker = new ActionFigureInfo(mob.MobID, mob.Name, ActionFigureType.Mob), Target = Figure(me), Hit = true, Damage = mob.Damage });
        }

        me.RoundDamage.Add(damage);
        me.Accuracy.RoundMin = me.RoundDamage.Min();
        me.Accuracy.RoundMax = me.RoundDamage.Max();
        me.Accuracy.RoundAvg = (int)me.RoundDamage.Average();
        to(me, RealmEventType.AccuTracker, me.Accuracy);
    }

    private void Cast(Character me, Place place, string[] args, Sender to, RoomSender toRoom)
    {
        var spell = Spells.FirstOrDefault(x => args.Length > 0 && x.ShortName.Equals(args[0], StringComparison.OrdinalIgnoreCase));
        var cast = new InvokeSpellEvent { Caster = Figure(me), Spell = spell ?? new SpellDetails(), TypedTargetName = args.Length > 1 ? args[1] : null };
        void Refuse(SpellResult result) => to(me, RealmEventType.InvokeSpell, new InvokeSpellEvent { Result = result, Caster = cast.Caster, Spell = cast.Spell, TypedTargetName = cast.TypedTargetName }, result.ToString());

        if (spell == null)
        {
            Refuse(SpellResult.CantCastThatSpell);
            return;
        }

        if (spell.TypeOfSpell == TypeOfSpell.CombatSpell && cast.TypedTargetName == null)
        {
            Refuse(SpellResult.MustSpecifyTarget);
            return;
        }

        var mob = spell.TypeOfSpell == TypeOfSpell.CombatSpell ? place.Monsters.FirstOrDefault(x => x.Name.Contains(cast.TypedTargetName!, StringComparison.OrdinalIgnoreCase)) : null;
        var player = cast.TypedTargetName == null ? me : InRoom(place.RoomID).FirstOrDefault(x => x.FirstName.StartsWith(cast.TypedTargetName, StringComparison.OrdinalIgnoreCase));
        if (spell.TypeOfSpell == TypeOfSpell.CombatSpell ? mob == null : player == null)
        {
            Refuse(SpellResult.TargetNotFound);
            return;
        }

        if (me.CurMA < spell.ManaCost)
        {
            Refuse(SpellResult.NotEnoughMana);
            return;
        }

        me.CurMA -= spell.ManaCost;
        me.Accuracy.Spell.Attempts++;
        me.Accuracy.Spell.Successes++;
        cast.CastedSpellMessageData = new CastedSpellMessageData { StartMessage = spell.StartMessage, CastMessage = spell.CastMessage, Value = spell.Value };
        if (mob != null)
        {
            cast.Result = SpellResult.CastOnOther;
            cast.CastTarget = new ActionFigureInfo(mob.MobID, mob.Name, ActionFigureType.Mob);
            toRoom(place.RoomID, RealmEventType.InvokeSpell, cast);
            Wound(me, mob, spell.Value, false, to, toRoom);
            return;
        }

        cast.Result = player == me ? SpellResult.SelfCast : SpellResult.CastedOnOther;
        cast.CastTarget = Figure(player!);
        player!.CurHp = Math.Min(player.MaxHP, player.CurHp + spell.Value);
        toRoom(place.RoomID, RealmEventType.InvokeSpell, cast);
        if (player != me)
            to(player, RealmEventType.ShowPrompt, Prompt(player));
    }
}
