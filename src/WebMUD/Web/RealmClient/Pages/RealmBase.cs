/*
 * Drives the in-realm game page: it loads the character over HTTP, opens a SignalR hub connection
 * to the realm's URL, hooks event handlers, then asks for character info and enters the realm,
 * waiting on flags that the RealmEvent handler sets. Incoming realm events update the character,
 * experience and AI state fields, and most of them are queued in PendingDisplayEvents. A 50 ms
 * timer moves queued events into DisplayEvents in batches and triggers rendering and scrolling. A
 * one-second timer recomputes elapsed time, experience per hour and time until level, and a
 * 60-second timer prunes old display events. Player commands, AI toggles, walk and loop dialogs
 * and stat training are all sent as text through SendCommandText to the hub's PlayerCommand
 * method.
 */
using System.Net.Http.Json;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using WebMUD.Core.Shared;
using WebMUD.Web.RealmClient.Components;
using WebMUD.Web.RealmClient.Library;
using System.Text.Json;
using Blazored.Modal;
using Blazored.Modal.Services;

namespace WebMUD.Web.RealmClient.Pages;

/// <summary>
/// Code-behind base for the realm page; the page markup binds to its public properties and calls
/// its protected handlers, and DisposeAsync tears down the three timers and the hub connection.
/// </summary>
public class RealmBase : ComponentBase, IAsyncDisposable
{
    [Inject]
    protected HttpClient Http { get; set; } = null!;
    
    [Inject]
    protected IConfiguration Config { get; set; } = null!;

    [Inject]
    protected IJSRuntime JS { get; set; } = null!;

    [Inject]
    protected AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;

    [Inject]
    protected NavigationManager NavManager { get; set; } = null!;

    [CascadingParameter]
    public IModalService Modal { get; set; } = null!;

    /// <summary>
    /// Created by InitHubConnection and replaced whenever SendCommandText reconnects; every hub
    /// call and every event subscription goes through this field.
    /// </summary>
    private HubConnection? hubConnection;

    /// <summary>
    /// Set by the page markup; OnAfterRenderAsync and AIToggle focus it, and AIToggle assumes it
    /// has been set.
    /// </summary>
    protected ElementReference? CommandEntryTextBox;

    protected ElementReference? MainMessageDiv;

    /// <summary>
    /// Taken from the character fetched in OnInitializedAsync; its SignalRurl and RealmId are
    /// needed by every hub request, so nothing may use the hub before OnInitializedAsync has
    /// assigned it.
    /// </summary>
    public RealmInfo Realm { get; set; } = null!;

    /// <summary>
    /// Route or component parameter; the request methods read it with the null-forgiving Value, so
    /// it must be present before initialization runs.
    /// </summary>
    [Parameter] 
    public Guid? PlayerCharacterID { get; set; }

    /// <summary>
    /// Set to true by the EnterRealm event handler; EnterRealm polls it to know that the server
    /// accepted the entry.
    /// </summary>
    private bool InRealm { get; set; }

    /// <summary>
    /// Stays null until a RealmCharacterInfo event arrives; RequestCharacterInfo polls it, so a
    /// reply carrying no event data leaves that wait going.
    /// </summary>
    private RealmCharacterInfoPacket? CharacterInfo { get; set; }

    public AIRoomDefinition? AIDestinationRoom { get; set; }

    public AILoop? CurrentAILoop { get; set; }

    /// <summary>
    /// AIPathLoopInfo events append to this list with AddRange; nothing in this class clears it, so
    /// each such event adds its loops to those already present.
    /// </summary>
    public List<AILoop> AvailableLoops { get; } = new List<AILoop>(400);

    public string? FirstName { get; set; }

    public string? LastName { get; set; }

    public int Level { get; set; } = 0;

    public int CPs { get; set; } = 0;

    public Race? PlayerRace { get; set; }
    public string RaceName => PlayerRace?.Name ?? "Unknown";

    public Class? PlayerClass { get; set; }
    public string ClassName => PlayerClass?.Name ?? "Unknown";

    public string? RealmName { get; set; }

    public int CurHP { get; set; } = 0;

    public int MaxHP { get; set; } = 1;

    public int CurMA { get; set; } = 0;

    public int MaxMA { get; set; } = 1;

    /// <summary>
    /// A null PlayerClass also gives "Mana", since null differs from "Mystic"; only the class named
    /// "Mystic" gets "Kai".
    /// </summary>
    public string ManaName => PlayerClass?.Name != "Mystic" ? "Mana" : "Kai";

    public string ManaAbbrev => PlayerClass?.Name != "Mystic" ? "MA" : "KAI";

    /// <summary>
    /// Spellcasting is shown for every class except "Mystic", including while PlayerClass is still
    /// null.
    /// </summary>
    public bool ShowSpellcasting => PlayerClass?.Name != "Mystic";

    public bool Resting { get; set; } = false;

    public int Strength { get; set; } = 0;

    public int Intellect { get; set; } = 0;

    public int Willpower { get; set; } = 0;

    public int Agility { get; set; } = 0;

    public int Health { get; set; } = 0;

    public int Charm { get; set; } = 0;

    /// <summary>
    /// Total experience held; GainExperience and the ExpInfo and character-info events overwrite it
    /// with server totals.
    /// </summary>
    public long CurExp { get; set; } = 0;

    /// <summary>
    /// Experience still needed for the next level, always clamped at zero where it is computed;
    /// UpdateTimer divides it by ExpPerHour to estimate time until level.
    /// </summary>
    public long ExpTilLevel { get; set; } = 0;
    
    /// <summary>
    /// Experience gained since the last timer reset; drives ExpPerHour and is zeroed by ResetTimer.
    /// </summary>
    public long ExpGained { get; set; } = 0;

    /// <summary>
    /// Whole seconds since timerDate, recomputed by UpdateTimer; a GainExperience event also writes
    /// the server's count here.
    /// </summary>
    public int TimerSeconds { get; set; } = 0;

    public long ExpPerHour { get; set; } = 0;

    /// <summary>
    /// Formatted as hh:mm:ss by UpdateTimer.
    /// </summary>
    public string ElapsedTime { get; set; } = "00:00:00";

    /// <summary>
    /// Holds an approximate text such as "~6.0 hours" built by UpdateTimer.
    /// </summary>
    public string TimeTilLevel { get; set; } = "00:00:00";

    public AccuTrackerSection? HitStats { get; set; }

    public AccuTrackerSection? CritStats { get; set; }

    public AccuTrackerSection? SpellStats { get; set; }

    public AccuTrackerSection? BSStats { get; set; }

    /// <summary>
    /// Round figures copied from each AccuTracker event.
    /// </summary>
    public int RoundMin { get; set; } = 0;

    public int RoundMax { get; set; } = 0;

    public int RoundAvg { get; set; } = 0;

    /// <summary>
    /// Starts as Off; AI events and the character-info packet move it between Off, Idle, Walking
    /// and Looping.
    /// </summary>
    public AIMode AIStatus { get; set; } = AIMode.Off;

    public bool AICombat { get; set; } = false;

    public bool AIHealRest { get; set; } = false;

    public bool AIBless { get; set; } = false;

    public bool AICash { get; set; } = false;

    public bool AISneak { get; set; } = false;

    public bool AIHide { get; set; } = false;

    public bool ShowDebugInfo { get; set; } = false;

    /// <summary>
    /// Inbound buffer filled by the hub handler, ClientMessage and SendCommandText; DisplayTick
    /// drains at most ten entries from it per tick into DisplayEvents.
    /// </summary>
    public Queue<DisplayEvent> PendingDisplayEvents { get; set; } = new Queue<DisplayEvent>(100);

    /// <summary>
    /// Rendered message log; ClearOldEventsTick removes entries older than five minutes from it.
    /// </summary>
    public WebMUDList<DisplayEvent> DisplayEvents { get; set; } = new WebMUDList<DisplayEvent>(1000);

    /// <summary>
    /// Chat history, filled both by live comm events and by PopulateOldComms at startup.
    /// </summary>
    public WebMUDList<DisplayEvent> CommEvents { get; set; } = new WebMUDList<DisplayEvent>(100);

    /// <summary>
    /// Set by event handlers and timers to request a render; DisplayTick calls StateHasChanged when
    /// it is set and then clears it.
    /// </summary>
    private bool updateDisplay = false;

    /// <summary>
    /// Ask DisplayTick to call the page's scrollToEnd script once for the main or comm message
    /// panel.
    /// </summary>
    private bool mainScrollToEnd = false;

    private bool commScrollToEnd = false;

    private Timer? SecondTimer;

    /// <summary>
    /// Start point for the experience timer; UpdateTimer measures TimerSeconds from it and
    /// ResetTimer moves it to now.
    /// </summary>
    private DateTime timerDate = DateTime.Now;

    private Timer? DisplayTimer = null!;

    private Timer? ClearOldEventsTimer = null!;

    /// <summary>
    /// Bound to the command input; SendCommand sends its text and then empties it.
    /// </summary>
    protected string CommandEntryValue { get; set; } = "";

    /// <summary>
    /// Startup sequence; each step depends on the one before, and the page receives no realm events
    /// until the hub has been built and hooked.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Get basic character info from Core API
        var character = await Http.GetFromJsonAsync<PlayerCharacter>($"Character/{PlayerCharacterID}");
        // The null-forgiving operator assumes the API returned a character; Realm is read by every
        // call that follows.
        Realm = character!.Realm;

        // Must come before HookRealmEvents, which dereferences hubConnection, and before any hub
        // invoke.
        await InitHubConnection();
        // The handlers must be registered before the requests below, because their replies arrive
        // as RealmEvent messages that set CharacterInfo and InRealm.
        HookRealmEvents();
        // Does not return until the character-info reply has been handled, so the name, race and
        // class fields are filled before entering the realm.
        await RequestCharacterInfo();

        // Waits until the server confirms entry and then loads stored comm history.
        await EnterRealm();

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// On the first render only, runs the page script, starts the three timers and focuses the
    /// command box; later renders just pass through to the base.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await JS.InvokeVoidAsync("postRenderStuffs");

            // One-second tick that refreshes elapsed time and the experience rates.
            SecondTimer = new Timer(SecondTick, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));

            // Every 50 ms, flushes queued events and renders if anything changed.
            DisplayTimer = new Timer(DisplayTick, null, TimeSpan.FromMilliseconds(50), TimeSpan.FromMilliseconds(50));

            // Once a minute, prunes display events older than five minutes.
            ClearOldEventsTimer = new Timer(ClearOldEventsTick, null, TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(60));

            // The element reference may be unset if the markup did not bind it, so focusing is
            // skipped in that case.
            if (CommandEntryTextBox != null)
            {
                await CommandEntryTextBox.Value.FocusAsync();
            }
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Disposes the timers first so no tick runs against a disposed connection, then the hub
    /// connection.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        SecondTimer?.Dispose();
        DisplayTimer?.Dispose();
        ClearOldEventsTimer?.Dispose();
        if (hubConnection != null)
        {
            await hubConnection.DisposeAsync();
        }
    }

    /// <summary>
    /// Any existing connection is disposed and dropped first, so handlers hooked on the old
    /// instance do not carry over to the new one.
    /// </summary>
    protected async Task InitHubConnection()
    {
        if (hubConnection != null)
        {
            await hubConnection.DisposeAsync();
            hubConnection = null;
        }

        // Built without automatic reconnect options; SendCommandText rebuilds the connection when
        // it finds the state Disconnected.
        hubConnection = new HubConnectionBuilder()
            .WithUrl(Realm.SignalRurl)
            .Build();

        // Starts the connection; a failure to connect comes out of this await to the caller.
        await hubConnection.StartAsync();
    }

    /// <summary>
    /// Returns to the character list whether or not the connection is still open, stopping it first
    /// when it is.
    /// </summary>
    protected async Task Disconnect()
    {
        // Nothing to stop when there is no connection or it is already down, so it only navigates.
        if (hubConnection == null || hubConnection.State == HubConnectionState.Disconnected)
        {
            NavManager.NavigateTo("/characters");
            return;
        }

        await hubConnection.StopAsync();
        NavManager.NavigateTo("/characters");
    }

    /// <summary>
    /// Sends a CharacterInfoRequest and then blocks the caller until the RealmEvent handler has
    /// stored CharacterInfo.
    /// </summary>
    protected async Task RequestCharacterInfo()
    {
        // The request is built, including the user lookup, before the connection state is checked.
        var request = new CharacterInfoRequest
        {
            UserID = await GetUserID(),
            RealmID = Realm.RealmId,
            PlayerCharacterID = PlayerCharacterID!.Value
        };

        // When the hub is missing or down, it returns at once and CharacterInfo stays null.
        if (hubConnection == null || hubConnection.State == HubConnectionState.Disconnected)
        {
            Console.WriteLine("HubConnection is Disconnected - Can't request Character Info! Aborting!");
            return;
        }

        Console.WriteLine("Sending CharacterInfoRequest...");
        // InvokeAsync completes when the hub method returns; the character data itself arrives
        // later as a RealmCharacterInfo event.
        await hubConnection.InvokeAsync("CharacterInfoRequest", request);

        // Polls every 100 ms for as long as CharacterInfo stays null; there is no other exit from
        // this loop.
        while (CharacterInfo == null)
        {
            Console.WriteLine("Waiting for CharacterInfo...");
            await Task.Delay(100);
        }

        Console.WriteLine("CharacterInfo received successfully!");
    }

    /// <summary>
    /// Reads the user's ID from the "sub" claim of the current authentication state.
    /// </summary>
    protected async Task<Guid> GetUserID()
    {
        var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
        var user = authState.User;
        // First throws when no "sub" claim exists, and Guid.Parse throws when its value is not a
        // GUID.
        var userID = Guid.Parse(user.Claims.First(x => x.Type == "sub").Value);
        return userID;
    }

    /// <summary>
    /// Hooks connection lifecycle events and the single "RealmEvent" message handler onto the
    /// current hubConnection; it must be called again after every new connection.
    /// </summary>
    protected void HookRealmEvents()
    {
        // Lifecycle changes are reported in the message log through ClientMessage rather than
        // thrown.
        hubConnection!.Closed += (exception) =>
        {
            if (exception == null)
            {
                ClientMessage("Connection Closed without error");
            }
            else
            {
                ClientMessage("Connection Closed with error - " + exception.Message);
            }

            return Task.CompletedTask;
        };

        hubConnection!.Reconnecting += (exception) =>
        {
            if (exception == null)
            {
                ClientMessage("Reconnecting without error");
            }
            else
            {
                ClientMessage("Reconnecting with error - " + exception.Message);
            }

            return Task.CompletedTask;
        };

        hubConnection!.Reconnected += (connectionID) =>
        {
            ClientMessage("Connection reconnected - new ConnectionID: " + connectionID);
            return Task.CompletedTask;
        };

        // Central dispatcher: cases that return update state only, while cases that break, and
        // event types with no case, fall through to be queued for the main display.
        hubConnection!.On<RealmEvent>("RealmEvent", async (realmEvent) =>
        {
            // Marks chat-type events so the comm panel also scrolls to the end.
            var comm = false;

            Console.WriteLine($"{DateTime.Now.ToLongTimeString()} - Received RealmEvent - {realmEvent.Type}");

            switch (realmEvent.Type)
            {
                // Fills the character fields; returns without queuing a display event.
                case RealmEventType.RealmCharacterInfo:
                    // With no event data the handler returns before CharacterInfo is set, so
                    // RequestCharacterInfo keeps waiting.
                    if (realmEvent.EventData == null)
                    {
                        Console.WriteLine("EventData is null!");
                        return;
                    }

                    CharacterInfo = realmEvent.EventDataTo<RealmCharacterInfoPacket>();

                    HandleRealmCharacterInfoEvent(CharacterInfo);

                    return;

                // Appends the loop list and returns without showing anything.
                case RealmEventType.AIPathLoopInfo:
                    var aiPathLoopInfos = realmEvent.EventDataTo<AIPathLoopInfoEvent>();

                    AvailableLoops.AddRange(aiPathLoopInfos.AvailableLoops);
                    return;

                // The event is shown in the log as well, because this case breaks instead of
                // returning.
                case RealmEventType.EnterRealm:
                    if (realmEvent.EventData == null)
                    {
                        Console.WriteLine("EventData is null!");
                        return;
                    }

                    var enterRealmEvent = realmEvent.EventDataTo<EnterRealmEvent>();
                    if (enterRealmEvent != null)
                    {
                        // Releases the wait loop in EnterRealm.
                        InRealm = true;
                    }
                    else
                    {
                        Console.WriteLine("HookRealmEvents - EnterRealmEvent was null!");
                    }

                    break;

                // All chat-style types go to the comm panel when not flagged as an error, and are
                // also queued for the main display below.
                case RealmEventType.MessageToRoom:
                case RealmEventType.SayToRoom:
                case RealmEventType.Broadcast:
                case RealmEventType.Gossip:
                case RealmEventType.Telepath:
                case RealmEventType.TellFromPlayer:
                case RealmEventType.Auction:
                case RealmEventType.Gangpath:
                    if (!realmEvent.Error)
                    {
                        CommEvents.Add(new DisplayEvent { RealmEvent = realmEvent, EventDateTime = DateTime.Now });
                        comm = true;
                    }

                    break;

                // Prompt updates change the vitals fields but are never queued for display.
                case RealmEventType.ShowPrompt:
                    var showPrompt = realmEvent.EventDataTo<ShowPrompt>();

                    // Only changes in current HP, current MA or resting trigger an update; a
                    // change to MaxHP or MaxMA alone is not applied until one of these also
                    // changes.
                    if (showPrompt.HP != CurHP ||
                        showPrompt.MA != CurMA ||
                        showPrompt.Resting != Resting)
                    {
                        CurHP = showPrompt.HP;
                        MaxHP = showPrompt.MaxHP;
                        CurMA = showPrompt.MA;
                        MaxMA = showPrompt.MaxMA;
                        Resting = showPrompt.Resting;
                        updateDisplay = true;
                    }

                    return;

                // The totals come from the server rather than being added locally.
                case RealmEventType.GainExperience:
                    var gainExperienceEvent = realmEvent.EventDataTo<GainExperienceEvent>();

                    // Sets CurExp and ExpGained from the server and lowers ExpTilLevel by this
                    // gain, clamped at zero.
                    GainExperience(gainExperienceEvent.TotalExp, gainExperienceEvent.TotalGainedSinceReset, gainExperienceEvent.Experience);

                    // We get notification of this every round (60 seconds) so we'll sanity check the counter here
                    TimerSeconds = gainExperienceEvent.SecondsSinceReset;

                    break;

                // ExpTilLevel is recomputed from the server's threshold; for example a next-level
                // total of 5000 with 4200 exp gives 800, and any negative result is clamped to 0.
                case RealmEventType.ExpInfo:
                    var expEvent = realmEvent.EventDataTo<ExpEvent>();

                    Level = expEvent.Level;
                    CurExp = expEvent.Exp;
                    // Math.Max keeps the remainder at zero once the character has reached or
                    // passed the threshold.
                    ExpTilLevel = Math.Max(0, expEvent.TotalExpForNextLevel - expEvent.Exp);

                    break;

                case RealmEventType.StatInfo:
                    var statEvent = realmEvent.EventDataTo<StatEvent>();

                    Level = statEvent.Level;
                    break;

                // Uses the CurExp already held, not a value from this event, to work out the
                // experience still needed.
                case RealmEventType.TrainInfo:
                    var trainEvent = realmEvent.EventDataTo<TrainEvent>();

                    Level = trainEvent.NewLevel;
                    ExpTilLevel = Math.Max(0, trainEvent.ExpNeededForLevel - CurExp);
                    Strength = trainEvent.Strength;
                    Intellect = trainEvent.Intellect;
                    Willpower = trainEvent.Willpower;
                    Agility = trainEvent.Agility;
                    Health = trainEvent.Health;
                    Charm = trainEvent.Charm;
                    CPs = trainEvent.CPs;

                    break;

                // Stat fields are only replaced when the server reports success; any other result
                // just shows the event.
                case RealmEventType.TrainStats:
                    var trainStatsEvent = realmEvent.EventDataTo<TrainStatsEvent>();

                    if (trainStatsEvent.Result == TrainStatsResult.Success)
                    {
                        Strength = trainStatsEvent.Strength;
                        Intellect = trainStatsEvent.Intellect;
                        Willpower = trainStatsEvent.Willpower;
                        Agility = trainStatsEvent.Agility;
                        Health = trainStatsEvent.Health;
                        Charm = trainStatsEvent.Charm;
                        CPs = trainStatsEvent.CPs;

                        // A successful train reopens the stats dialog with the new values. It is not
                        // awaited, so events keep arriving while it is open and its submit is not
                        // sent from inside this handler; waitTilSave is not used by ShowTrainStats.
                        _ = ShowTrainStats(waitTilSave: false);
                    }

                    break;

                case RealmEventType.Rest:
                    // note: The docs in the wiki imply that the prompt automatically changes
                    // from R/r to S/s when resting. This is the way it NEEDS to work for this client because we aren't parsing the actual text that
                    // shows up like the original client does. The backend actually sends the prompt before the rest actually completes. This allows
                    // for the resting prompt to clear before the completion text of sitting/lying/meditating is shown. If the R/r wasn't cleared
                    // before the text was shown, it would look (and be) incorrect. This way as you finish resting, the prompt always reflects
                    // exactly what state you're in!
                    var restEvent = realmEvent.EventDataTo<RestEvent>();
                    // Only the player's own rest changes the prompt state; other figures resting
                    // only produce the display event.
                    if (restEvent.RestingFigure.ID == PlayerCharacterID)
                    {
                        updateDisplay = (Resting != restEvent.IsResting);
                        Resting = restEvent.IsResting;
                    } // restEvent.RestingFigure.ID == PlayerCharacterID

                    break;

                // Replaces all accuracy sections and round figures with the event's values.
                case RealmEventType.AccuTracker:
                    var accuracyEvent = realmEvent.EventDataTo<AccuTrackerEvent>();

                    HitStats = accuracyEvent.Hit;
                    CritStats = accuracyEvent.Crit;
                    SpellStats = accuracyEvent.Spell;
                    BSStats = accuracyEvent.BS;

                    RoundMin = accuracyEvent.RoundMin;
                    RoundMax = accuracyEvent.RoundMax;
                    RoundAvg = accuracyEvent.RoundAvg;

                    updateDisplay = true;
                    return; // Don't add to display event list - we already modified stats with precise request. This is just a hearbeat that we don't need to show

                // A successful walk stores the destination and marks the AI as walking; a failed
                // one only shows the event.
                case RealmEventType.AIWalkTo:
                    var aiWalkToEvent = realmEvent.EventDataTo<AIWalkToEvent>();

                    if (aiWalkToEvent.Result == AIWalkToResult.Success)
                    {
                        AIDestinationRoom = aiWalkToEvent.DestinationRoom;

                        AIStatus = AIMode.Walking;
                    }
                    break;

                // A started loop clears the walk destination because looping has no single target
                // room.
                case RealmEventType.AIStartLoop:
                    var aiLoopEvent = realmEvent.EventDataTo<AILoopEvent>();

                    if (aiLoopEvent.Result == AILoopResult.Success)
                    {
                        AIDestinationRoom = null;

                        AIStatus = AIMode.Looping;
                    }

                    break;

                // A successful stop leaves the AI enabled but idle.
                case RealmEventType.AIStopPath:
                    var aiStopEvent = realmEvent.EventDataTo<AIStopPathEvent>();

                    if (aiStopEvent.Result == AIStopPathResult.Success)
                    {
                        AIStatus = AIMode.Idle;
                    }

                    break;

                // Server-confirmed setting change; the local toggles change only here or from the
                // character-info packet, never directly when the player clicks.
                case RealmEventType.AIChangeSetting:
                    var aiChangeSettingEvent = realmEvent.EventDataTo<AIChangeSettingEvent>();

                    if (aiChangeSettingEvent.Result != AIChangeSettingResult.Success)
                    {
                        break;
                    }

                    // Status maps to Idle or Off, and the other settings map to their own boolean
                    // flags.
                    switch (aiChangeSettingEvent.AISetting)
                    {
                        case AISetting.None:
                            break;

                        case AISetting.Status:
                            AIStatus = aiChangeSettingEvent.Enabled ? AIMode.Idle : AIMode.Off;
                            break;

                        case AISetting.Combat:
                            AICombat = aiChangeSettingEvent.Enabled;
                            break;

                        case AISetting.Healrest:
                            AIHealRest = aiChangeSettingEvent.Enabled;
                            break;

                        case AISetting.Bless:
                            AIBless = aiChangeSettingEvent.Enabled;
                            break;

                        case AISetting.Cash:
                            AICash = aiChangeSettingEvent.Enabled;
                            break;

                        case AISetting.Sneak:
                            AISneak = aiChangeSettingEvent.Enabled;
                            break;

                        case AISetting.Hide:
                            AIHide = aiChangeSettingEvent.Enabled;
                            break;

                        // A setting value not listed here throws inside the handler, so that event
                        // is never queued for display.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
            } // switch (realmEvent.Type)

            // Just regular events that we want to output to the browser
            PendingDisplayEvents.Enqueue(new DisplayEvent
            {
                RealmEvent = realmEvent, 
                EventDateTime = DateTime.Now
            });

            // Each queued event requests a scroll of the main panel on the next display tick.
            mainScrollToEnd = true;
            if (comm)
            {
                commScrollToEnd = true;
            }

            // The render itself happens on the next DisplayTick, not inside this handler.
            updateDisplay = true;
        }); // hubConnection.On<RealmEvent>(...)
    } // HookRealmEvents()

    /// <summary>
    /// Copies the whole character-info packet into the page fields and requests a render.
    /// </summary>
    private void HandleRealmCharacterInfoEvent(RealmCharacterInfoPacket characterInfoPacket)
    {
        Console.WriteLine("HandleRealmCharacterInfoEvent");

        FirstName = characterInfoPacket.CharacterBaseInfo.FirstName;
        LastName = characterInfoPacket.CharacterBaseInfo.LastName;
        Level = characterInfoPacket.CharacterBaseInfo.Level;
        PlayerRace = characterInfoPacket.CharacterBaseInfo.Race;
        PlayerClass = characterInfoPacket.CharacterBaseInfo.Class;
        CPs = characterInfoPacket.CharacterBaseInfo.CPs;

        RealmName = characterInfoPacket.CharacterBaseInfo.RealmName;
        CurHP = characterInfoPacket.CharacterBaseInfo.CurHP;
        MaxHP = characterInfoPacket.CharacterBaseInfo.MaxHP;
        CurMA = characterInfoPacket.CharacterBaseInfo.CurMA;
        MaxMA = characterInfoPacket.CharacterBaseInfo.MaxMA;
        CurExp = characterInfoPacket.CharacterBaseInfo.CurExp;
        // ExpTilLevel is derived from the packet's next-level threshold minus current exp; for
        // example 12000 and 9500 give 2500, never going below 0.
        ExpTilLevel = Math.Max(0, characterInfoPacket.ExpForNextLevel - CurExp);
        Strength = characterInfoPacket.CharacterBaseInfo.Strength;
        Intellect = characterInfoPacket.CharacterBaseInfo.Intellect;
        Willpower = characterInfoPacket.CharacterBaseInfo.Willpower;
        Agility = characterInfoPacket.CharacterBaseInfo.Agility;
        Health = characterInfoPacket.CharacterBaseInfo.Health;
        Charm = characterInfoPacket.CharacterBaseInfo.Charm;

        // The AI starts as Idle when enabled and Off otherwise, since the packet does not say
        // whether a walk or loop is running.
        AIStatus = characterInfoPacket.AIEnabled ? AIMode.Idle : AIMode.Off;
        AICombat = characterInfoPacket.AICombat;
        AIHealRest = characterInfoPacket.AIHealRest;
        AIBless = characterInfoPacket.AIBless;
        AICash = characterInfoPacket.AICollectCash;
        AISneak = characterInfoPacket.AISneak;
        AIHide = characterInfoPacket.AIHide;

        updateDisplay = true;
    }

    /// <summary>
    /// Sends the EnterRealm request, waits for the server's EnterRealm event to set InRealm, and
    /// then loads past comms.
    /// </summary>
    protected async Task EnterRealm()
    {
        // As in RequestCharacterInfo, the request and user lookup happen before the connection
        // check.
        var enterRealmRequest = new EnterRealmRequest
        {
            UserID = await GetUserID(),
            RealmID = Realm.RealmId,
            PlayerCharacterID = PlayerCharacterID!.Value,
            Ticket = null
        };

        // When the hub is down it returns before polling, so PopulateOldComms is not called and
        // InRealm stays false.
        if (hubConnection == null || hubConnection.State == HubConnectionState.Disconnected)
        {
            Console.WriteLine("HubConnection is Disconnected - Can't enter Realm! Aborting!");
            return;
        }

        Console.WriteLine($"Entering realm... State: {hubConnection.State}");
        // The hub's answer comes later as a RealmEvent; this call only sends the request.
        await hubConnection.InvokeAsync("EnterRealm", enterRealmRequest);

        // Polls every 100 ms until the EnterRealm event arrives, with no other exit.
        while (!InRealm)
        {
            Console.WriteLine("Waiting for InRealm...");
            await Task.Delay(100);
        }

        Console.WriteLine("Realm entered successfully!");

        await PopulateOldComms();
    }

    /// <summary>
    /// Loads stored comms for the character from the API and adds them to the comm panel in date
    /// order.
    /// </summary>
    protected async Task PopulateOldComms()
    {
        // Any HTTP or JSON failure is thrown to the caller, which is EnterRealm during startup.
        var oldComms = await Http.GetFromJsonAsync<CommInfo[]>($"Character/comms/{PlayerCharacterID}");

        if (oldComms is null)
            return;

        // Sorted oldest first, so the newest message ends up last and the scroll to the end shows
        // it.
        foreach (var oldComm in oldComms.OrderBy(x => x.CommDateTime))
        {
            // Comm types with no matching event are returned as null and skipped.
            var realmEvent = RebuildCommEvent(oldComm);

            if (realmEvent is null)
            {
                continue;
            }

            // Stored comms go straight into CommEvents, keep their original timestamps and are not
            // copied into the main display.
            CommEvents.Add(new DisplayEvent
        {
            RealmEvent = realmEvent,
            EventDateTime = oldComm.CommDateTime
        });

        }

        // The comm panel scrolls on the next DisplayTick.
        commScrollToEnd = true;
    }

    /// <summary>
    /// Examines a chat communication and translates it to a RealmEvent
    /// </summary>
    /// <param name="commInfo">The message which was delivered.</param>
    private RealmEvent? RebuildCommEvent(CommInfo commInfo)
    {
        // Rebuilds a live-looking event for each supported comm type, serializing the payload to a
        // JSON element with camel-case property names.
        RealmEvent? realmEvent = null;

        switch (commInfo.CommType)
        {
            // The result field is set to each event type's success value, so rebuilt history
            // messages are shown like delivered ones.
            case CommType.Gossip:
                realmEvent = new RealmEvent(RealmEventType.Gossip, null, JsonSerializer.SerializeToElement(new GossipEvent
                {
                    PlayerID = commInfo.Source.PlayerID,
                    SenderName = commInfo.Source.PlayerName,
                    Message = commInfo.CommText,
                    Result = GossipResult.Success
                }, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase }));
                break;

            // A stored SayFrom becomes a TellFromPlayer event; its payload is an anonymous object
            // with a numeric Result of 1 and both sender and target.
            case CommType.SayFrom:
                realmEvent = new RealmEvent(RealmEventType.TellFromPlayer, null, JsonSerializer.SerializeToElement(new
                {
                    Result = 1,
                    FromPlayerID = commInfo.Source.PlayerID,
                    FromPlayerName = commInfo.Source.PlayerName,
                    ToPlayerID = commInfo.Target.PlayerID,
                    ToPlayerName = commInfo.Target.PlayerName,
                    Message = commInfo.CommText
                }, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase }));

                break;

            case CommType.Gangpath:
                realmEvent = new RealmEvent(RealmEventType.Gangpath, null, JsonSerializer.SerializeToElement(new GangpathEvent
                {
                    Result = GangpathResult.Success,
                    Sender = new ActionFigureInfo(commInfo.Source.PlayerID, commInfo.Source.PlayerName, ActionFigureType.Player),
                    GangpathText = commInfo.CommText
                }, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase }));

                break;

            case CommType.Telepath:
                realmEvent = new RealmEvent(RealmEventType.Telepath, null, JsonSerializer.SerializeToElement(new TelepathEvent
                {
                    Result = TelepathResult.SentFromPlayer,
                    SentFromPlayer = commInfo.Source,
                    SentToPlayer = commInfo.Target,
                    TelepathText = commInfo.CommText
                }, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase }));
                break;

            // Said-to entries record no speaker, so the rebuilt event names the speaker as "You".
            case CommType.SayTo:
                realmEvent = new RealmEvent(RealmEventType.SayToRoom, null, JsonSerializer.SerializeToElement(new PlayerSaysInRoomEvent
                {
                    SayingPlayerName = "You",
                    SayText = commInfo.CommText
                }, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase }));
                break;

            // Room messages use an anonymous payload carrying the source player's ID and name with
            // the text.
            case CommType.MessageToRoom:
                realmEvent = new RealmEvent(RealmEventType.MessageToRoom, null, JsonSerializer.SerializeToElement(new
                {
                    PlayerID = commInfo.Source.PlayerID,
                    PlayerName = commInfo.Source.PlayerName,
                    Message = commInfo.CommText
                }, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase }));
                break;

            case CommType.Broadcast:
                realmEvent = new RealmEvent(RealmEventType.Broadcast, null, JsonSerializer.SerializeToElement(new BroadcastEvent
                {
                    Result = BroadcastResult.Success,
                    BroadcastPlayer = commInfo.Source,
                    BroadcastText = commInfo.CommText
                }, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase }));

                break;

            // Every other comm type has no rebuilt form and yields null.
            default:
                return null;
        }

        return realmEvent;

    } // private RealmEvent? RebuildCommEvent(CommInfo commInfo)

    /// <summary>
    /// Runs every 50 ms on the display timer; async void because the timer callback cannot await,
    /// so exceptions here are not returned to any caller.
    /// </summary>
    private async void DisplayTick(object? state)
    {
        // Moves at most ten events per tick, so a burst of 100 queued events is shown over ten
        // ticks, about half a second.
        if (PendingDisplayEvents.Count > 0)
        {
            var displayEventBuffer = new List<DisplayEvent>(10);
            var newDisplayEvents = 0;
            while (newDisplayEvents < 10)
            {
                // TryDequeue ends the batch early once the queue is empty.
                if (!PendingDisplayEvents.TryDequeue(out var tempDisplayEvent))
                {
                    break;
                }

                displayEventBuffer.Add(tempDisplayEvent);
                
                newDisplayEvents++;
            }

            foreach (var displayEvent in displayEventBuffer)
            {
                DisplayEvents.Add(displayEvent);
            }

            // New rows always force a render, even if nothing else asked for one.
            updateDisplay = true;
        }

        if (updateDisplay)
        {
            // InvokeAsync runs StateHasChanged on the component's dispatcher, which is required
            // because this callback comes from a timer rather than from the renderer.
            await InvokeAsync(StateHasChanged);
        }

        // Each scroll request is serviced once, then cleared until another event sets it.
        if (mainScrollToEnd)
        {
            ScrollToEnd("divMainMessages");
            mainScrollToEnd = false;
        }

        if (commScrollToEnd)
        {
            ScrollToEnd("divComms");
            commScrollToEnd = false;
        }

        // Cleared after the render so requests made before this tick are not rendered twice.
        updateDisplay = false;
    }

    /// <summary>
    /// Runs once a minute and removes display events timestamped more than five minutes ago.
    /// </summary>
    private async void ClearOldEventsTick(object? state)
    {
        var cutOffDate = DateTime.Now.AddMinutes(-5.0);
        // The 100 and the predicate are passed to WebMUDList; the count it returns decides whether
        // a render is requested.
        var removed = DisplayEvents.RemoveItemsFromList(100, x => x.EventDateTime < cutOffDate);

        // ORs the flag, so a pending render request from elsewhere is kept when nothing was removed.
        updateDisplay |= (removed > 0);

        await Task.CompletedTask;
    }

    /// <summary>
    /// Fire-and-forget call into the page's scrollToEnd script with the element's ID; the returned
    /// task is not awaited.
    /// </summary>
    protected void ScrollToEnd(string elementID)
    {
        JS.InvokeVoidAsync("scrollToEnd", elementID);
    }

    /// <summary>
    ///     Adds <paramref name="expGained" /> to the current character's Exp
    /// </summary>
    /// <param name="expGained"></param>
    public void GainExperience(long expGained)
    {
        // Builds the new totals from local state, e.g. CurExp 1000 and ExpGained 200 with a gain
        // of 50 give totals 1050 and 250 and lower ExpTilLevel by 50.
        GainExperience(CurExp + expGained, ExpGained + expGained, expGained);
    }

    /// <summary>
    ///     Sets the current statistics to show new experience gained
    /// </summary>
    /// <param name="totalExp">Total exp our character has</param>
    /// <param name="totalGainedSinceReset">Total exp gained since the exp timer was reset</param>
    /// <param name="expGained">Amount of exp just gained in this occurrence.</param>
    public void GainExperience(long totalExp, long totalGainedSinceReset, long expGained)
    {
        // Overwrites rather than adds, so the caller passes totals, not increments, for the first
        // two arguments.
        CurExp = totalExp;
        ExpGained = totalGainedSinceReset;
        // Clamped at zero, so a gain larger than the remainder, for example 300 against 200,
        // leaves 0 rather than -100.
        ExpTilLevel = Math.Max(0, ExpTilLevel - expGained);
    }

    /// <summary>
    /// Timer callback for the once-per-second statistics refresh.
    /// </summary>
    private void SecondTick(object? state)
    {
        UpdateTimer();
    }

    /// <summary>
    /// Finishes calculations once per second to make all of our statistics look current.
    /// </summary>
    protected void UpdateTimer()
    {
        // update the statistics only when we actually had a legitimate timer movement
        var newSeconds = (int)DateTime.Now.Subtract(timerDate).TotalSeconds;
        // Skips all work when the whole-second count has not moved since the last run.
        if (TimerSeconds == newSeconds)
            return;

        // Elapsed time is always measured from timerDate, so it replaces any value a
        // GainExperience event stored earlier.
        TimerSeconds = newSeconds;

        // Splits seconds into hours, minutes and seconds; for example 3725 seconds gives 62
        // minutes, then 1 hour and 2 minutes, then 5 seconds, printed as "01:02:05".
        var minutes = (int)Math.Floor(((decimal)TimerSeconds / 60));
        var hours = (int)Math.Floor(((decimal)minutes / 60));
        minutes %= 60;
        var seconds = TimerSeconds % 60;

        // Below, ExpPerHour is scaled from ExpGained and TimerSeconds; both branches give the same
        // rate, e.g. 7200 exp in 1800 seconds gives 7200 / 1800 × 3600 = 14400, and 10000 exp in
        // 7200 seconds gives 10000 / 2 = 5000.
        ElapsedTime = $"{hours:00}:{minutes:00}:{seconds:00}";

        // we need to do something different when under an hour has passed. the calcs don't work
        if (TimerSeconds > 3600)
            ExpPerHour = (long)Math.Round(ExpGained / ((decimal)TimerSeconds / (60 * 60)));
        else
            ExpPerHour = (long)Math.Round((decimal)ExpGained / TimerSeconds * (60 * 60));

        // Minutes until level are ExpTilLevel divided by the hourly rate times 60; for example
        // 30000 remaining at 5000 per hour gives 360 minutes.
        long totalMinutesUntilLevel;
        // With no gain or no rate the estimate is set to long.MaxValue minutes, which the unit
        // steps below reduce to a very large number of years.
        if (ExpGained > 0 && ExpPerHour > 0)
            totalMinutesUntilLevel = Convert.ToInt64(ExpTilLevel / (decimal)ExpPerHour * 60);
        else
            totalMinutesUntilLevel = long.MaxValue;

        // Starts in minutes and changes unit only past each threshold: over 120 minutes becomes
        // hours, over 48 hours becomes days, over 730 days becomes years.
        var whichUnits = "minutes";
        var timeTilLevel = (decimal)totalMinutesUntilLevel;

        // For example 360 minutes passes the 120 limit and becomes 6 hours, which stays under 48,
        // so the text reads "~6.0 hours".
        if (timeTilLevel > 2 * 60)
        {
            whichUnits = "hours";
            timeTilLevel = timeTilLevel / 60;

            if (timeTilLevel > 2 * 24)
            {
                whichUnits = "days";
                timeTilLevel = timeTilLevel / 24;

                // Years are computed with 365-day years, for example 1095 days give 3 years.
                if (timeTilLevel > 730)
                {
                    whichUnits = "years";
                    timeTilLevel = timeTilLevel / 365.0M;
                }
            }
            // Hour, day and year values are formatted with a group separator and one decimal
            // place.
            TimeTilLevel = $"~{Math.Round(timeTilLevel, 1):#,##0.0} {whichUnits}";
        }
        else
        {
            // Under the two-hour limit the minute value is only rounded to one decimal place,
            // without a fixed format.
            TimeTilLevel = $"~{Math.Round(timeTilLevel, 1)} {whichUnits}";
        }

        // Requests a render on every second in which the timer moved.
        updateDisplay = true;
    } // private void UpdateTimer()

    /// <summary>
    /// Zeroes the local experience counters, restarts the clock and sends "resettimer" to the
    /// server.
    /// </summary>
    protected async Task ResetTimer()
    {
        TimerSeconds = 0;
        ExpGained = 0;
        ExpPerHour = 0;

        // Moving timerDate is what restarts the clock; UpdateTimer measures all later seconds from
        // it.
        timerDate = DateTime.Now;

        // we will recalc because we know that we will be at 0 - but 
        // we need a consistent number with what "TimerSeconds" says
        UpdateTimer();

        // The reset is sent without echoing the command in the log.
        await SendCommandText("resettimer");
    }
    #region AI Walking

    /// <summary>
    /// Opens the walk-to dialog, passing this page as "Realm", and turns its result into an
    /// aiwalkto command.
    /// </summary>
    protected async Task OnClickWalkTo(MouseEventArgs e)
    {
        var parameters = new ModalParameters().Add("Realm",this);
        var walkToDialog = Modal.Show<WalkToLocation>($"AI Walk To Location - {FirstName} ({RealmName})", parameters);
        
        // Waits for the dialog to close; a cancelled dialog sends nothing.
        var result = await walkToDialog.Result;
        if (result.Confirmed)
        {
            switch (result.Data)
            {
                // A Guid result becomes "aiwalkto" followed by the GUID text.
                case Guid id:
                    await SendCommandText("aiwalkto " + id);
                    break;
                
                // A text result must be "map/room", for example "3/117" becomes "aiwalkto 3 117";
                // any other shape is dropped without a message.
                case string textMapIDRoomID:
                    var splitStr = textMapIDRoomID.Split("/");
                    if (splitStr.Length == 2 && int.TryParse(splitStr[0], out var mapID) &&
                        int.TryParse(splitStr[1], out var roomID))
                    {
                        await SendCommandText($"aiwalkto {mapID} {roomID}");
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Opens the loop dialog and starts the chosen loop; only a Guid result sends a command.
    /// </summary>
    protected async Task OnClickLoop(MouseEventArgs e)
    {
        var parameters = new ModalParameters().Add("Realm",this);
        var loopDialog = Modal.Show<LoopLocation>($"AI Loop Location - {FirstName} ({RealmName})", parameters);
            
        var result = await loopDialog.Result;
        if (result.Confirmed)
        {
            switch (result.Data)
            {
                case Guid id:
                    await SendCommandText("aistartloop " + id);
                    break;
            }
        }
    }

    /// <summary>
    /// Sends "aistop" and echoes it; AIStatus only changes when the server's AIStopPath event
    /// reports success.
    /// </summary>
    protected async Task OnClickStopWalking(MouseEventArgs e)
    {
        await SendCommandText("aistop", showCommand: true);
    }
    #endregion

    /// <summary>
    /// Sends the enable or disable command opposite to the current local flag; the flag itself
    /// changes only when the AIChangeSetting reply is handled.
    /// </summary>
    protected async Task AIToggle(AISetting toggleSetting)
    {
        switch (toggleSetting)
        {
            case AISetting.Status:
                // For example, when AIStatus is Off this sends "enableai", while Idle, Walking or
                // Looping all send "disableai".
                if (AIStatus == AIMode.Off)
                {
                    await SendCommandText("enableai", showCommand: true);
                }
                else
                {
                    await SendCommandText("disableai", showCommand: true);
                }

                break;

            case AISetting.Combat:
                if (!AICombat)
                {
                    await SendCommandText("enableai combat", showCommand: true);
                }
                else
                {
                    await SendCommandText("disableai combat", showCommand: true);
                }

                break;

            case AISetting.Healrest:
                if (!AIHealRest)
                {
                    await SendCommandText("enableai healrest", showCommand: true);
                }
                else
                {
                    await SendCommandText("disableai healrest", showCommand: true);
                }

                break;

            case AISetting.Bless:
                if (!AIBless)
                {
                    await SendCommandText("enableai bless", showCommand: true);
                }
                else
                {
                    await SendCommandText("disableai bless", showCommand: true);
                }

                break;

            case AISetting.Cash:
                if (!AICash)
                {
                    await SendCommandText("enableai cash", showCommand: true);
                }
                else
                {
                    await SendCommandText("disableai cash", showCommand: true);
                }

                break;

            case AISetting.Sneak:
                if (!AISneak)
                {
                    await SendCommandText("enableai sneak", showCommand: true);
                }
                else
                {
                    await SendCommandText("disableai sneak", showCommand: true);
                }

                break;

            case AISetting.Hide:
                if (!AIHide)
                {
                    await SendCommandText("enableai hide", showCommand: true);
                }
                else
                {
                    await SendCommandText("disableai hide", showCommand: true);
                }

                break;

            default:
                break;
        }

        // Returns focus to the command box after the toggle, which requires CommandEntryTextBox to
        // be bound.
        await CommandEntryTextBox!.Value.FocusAsync();
    }

    /// <summary>
    /// Opens the AI settings dialog with this page as "Realm" and does not wait for it to close.
    /// </summary>
    public async Task ShowAISettings()
    {
        var parameters = new ModalParameters()
            .Add("Realm",this);

        Modal.Show<Components.AISettings>($"AI Settings - {FirstName} ({RealmName})", parameters);

        updateDisplay = true;

        await Task.CompletedTask;
    }

    /// <summary>
    /// Sends the settings object directly to the hub's SaveAISettings method instead of as command
    /// text.
    /// </summary>
    public async Task SaveAISettings(WebMUD.Core.Shared.AISettings aiSettings)
    {
        await hubConnection!.InvokeAsync("SaveAISettings", aiSettings);
    }
    #region Train Stats

    /// <summary>
    /// Builds a stats snapshot from the page fields, shows the training dialog without a cancel
    /// option and submits the chosen stats when confirmed.
    /// </summary>
    public async Task ShowTrainStats(bool waitTilSave)
    {
        // PlayerRace and PlayerClass are dereferenced, so this needs character info to have been
        // loaded.
        CharacterBaseStats characterInfo = new CharacterBaseStats
        {
            PlayerCharacterID = PlayerCharacterID!.Value,
            FirstName = FirstName,
            LastName = LastName,
            RealmID = Realm.RealmId,
            RealmName = Realm.Name,
            CurHP = CurHP,
            MaxHP = MaxHP,
            CurMA = CurMA,
            MaxMA = MaxMA,
            Level = Level,
            CurExp = CurExp,
            RaceID = PlayerRace!.RaceId,
            Race = PlayerRace,
            ClassID = PlayerClass!.ClassId,
            Class = PlayerClass,
            CPs = CPs,
            Strength = Strength,
            Intellect = Intellect,
            Willpower = Willpower,
            Agility = Agility,
            Health = Health,
            Charm = Charm
        };

        // AllowCancel is false, so the dialog is shown without a way to cancel it.
        var parameters = new ModalParameters()
            .Add("AllowCancel", false)
            .Add("CharacterInfo", characterInfo);

        var modal = Modal.Show<TrainStats>($"Train Stats - {FirstName} ({RealmName})", parameters);

        updateDisplay = true;

        // Waits for the dialog to close; the server's TrainStats reply may open it again through
        // the event handler.
        var result = await modal.Result;
        if (result.Confirmed)
        {
            // A confirmed result is cast to CharacterBaseStats, the type this method passed into
            // the dialog.
            var charBaseStats = (CharacterBaseStats) result.Data!;

            await TrainStatsSubmit(charBaseStats.Strength, charBaseStats.Intellect, charBaseStats.Willpower, charBaseStats.Agility, charBaseStats.Health, charBaseStats.Charm);
        }
    }

    /// <summary>
    /// Sends the six stats as space-separated numbers in the order strength, intellect, willpower,
    /// agility, health, charm.
    /// </summary>
    public async Task TrainStatsSubmit(int strength, int intellect, int willpower, int agility, int health, int charm)
    {
        await SendCommandText($"trainstats {strength} {intellect} {willpower} {agility} {health} {charm}");
    }
    #endregion

    /// <summary>
    /// Click handler for the send button.
    /// </summary>
    protected async Task SendClick(MouseEventArgs e)
    {
        await SendCommand();
    }

    /// <summary>
    /// Sends the typed text with an echo and only then clears the box, so the text is kept if the
    /// send throws.
    /// </summary>
    private async Task SendCommand()
    {
        await SendCommandText(CommandEntryValue, showCommand: true);
        CommandEntryValue = string.Empty;
    }

    /// <summary>
    /// Queues a local ClientComError event carrying the text; no EventDateTime is set, so it keeps
    /// the default DateTime value.
    /// </summary>
    private void ClientMessage(string messageText)
    {
        PendingDisplayEvents.Enqueue(new DisplayEvent
        {
            RealmEvent = new RealmEvent(RealmEventType.ClientComError, null, new {MessageText = messageText})
        });
    }

    /// <summary>
    /// AI state shown by the page; the values start at 1, so the default of 0 names no state.
    /// </summary>
    public enum AIMode
    {
        Idle = 1,
        Walking = 2,
        Looping = 3,
        Off = 4
    }

    /// <summary>
    /// Optionally echoes the command, reconnects when the hub is down, and sends the text to the
    /// hub's PlayerCommand method.
    /// </summary>
    private async Task SendCommandText(string commandText, bool showCommand = false)
    {
        // The echo carries the command and the current HP, MA and resting state so the log shows
        // it after a prompt snapshot.
        if (showCommand)
        {
            PendingDisplayEvents.Enqueue(new DisplayEvent
            {
                RealmEvent = new RealmEvent(RealmEventType.ClientComError, null, new { PrepPromptText = commandText, CurHP, CurMA, Resting }),
                EventDateTime = DateTime.Now
            });
        }

        // Reconnects only when a connection exists and reports Disconnected; other states such as
        // Reconnecting skip this step.
        if (hubConnection != null && hubConnection.State == HubConnectionState.Disconnected)
        {
            ClientMessage("SendCommandText - Disconnected! Trying to reconnect...");
            // InitHubConnection builds a new connection, so the Closed, Reconnecting and
            // RealmEvent handlers are hooked on it again.
            await InitHubConnection();
            HookRealmEvents();
        }

        // Captures the connection after any reconnect, so the request goes to that instance even
        // if the field is replaced during the awaited user lookup.
        var hubConnectionLocal = hubConnection;
        var playerCommand = new PlayerCommandRequest
        {
            PlayerCharacterID = PlayerCharacterID,
            RealmID = Realm.RealmId,
            UserID = await GetUserID(),
            Command = commandText
        };

        // A failed invoke throws to the caller, for example to the click handler or to the dialog
        // methods.
        await hubConnectionLocal!.InvokeAsync("PlayerCommand", playerCommand);
    }
}
