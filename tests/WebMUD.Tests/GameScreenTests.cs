/*
 * Drives the game page end to end: each async test starts a fresh server with StandInServer.Start,
 * opens one bUnit tab per character with Enter, types into #txtCommand and waits up to ten seconds
 * for text to appear in a selected element. Enter waits for Town Square, so every test begins with
 * its characters already in the first room. The last test uses no server and renders
 * WebMUDEventRenderer straight from a hand-built list of display events, checking how each event
 * type is phrased and coloured.
 */
using WebMUD.Core.Shared;
using WebMUD.Web.RealmClient.Components;
using WebMUD.Web.RealmClient.Library;
using WebMUD.Web.RealmClient.Pages;

namespace WebMUD.Tests;

public class GameScreenTests
{
    [Fact]
    public async Task TypedCommandsShowTheirEchoAndReplyAndOthersSeeMovement()
    {
        // await using disposes the server when the test ends; Aldric and Mira start in the same
        // room, as the "Also here" line below shows.
        await using var server = await StandInServer.Start();
        var aldric = server.Enter("Aldric");
        var mira = server.Enter("Mira");

        aldric.Command("look");
        // The typed command itself is echoed into the main messages ahead of the server's reply.
        aldric.Sees("#divMainMessages", "look");
        aldric.Sees("#divMainMessages", "Also here: giant rat, Mira,");
        aldric.Command("foo");
        // An unrecognised word still gets a reply naming the command.
        aldric.Sees("#divMainMessages", "Your command \"foo\" had no effect.");

        mira.Command("n");
        mira.Sees("#divMainMessages", "North Gate");
        // Mira's move shows on Aldric's screen as a departure in the direction she took.
        aldric.Sees("#divMainMessages", "Mira leaves to the north.");
        // When Aldric follows north, Mira sees him arrive from the opposite side, south.
        aldric.Command("north");
        mira.Sees("#divMainMessages", "Aldric arrives from the south.");
    }

    [Fact]
    public async Task SayAndGossipReachTheCommsOfBothPlayers()
    {
        await using var server = await StandInServer.Start();
        var aldric = server.Enter("Aldric");
        var mira = server.Enter("Mira");

        // Both commands go out before any check, and each Sees below polls on its own, so the
        // order in which the replies arrive does not matter.
        aldric.Command("say well met");
        mira.Command("gossip hello realm");

        // say reads "You say" to the speaker and "Aldric says" to others, while gossip reads the
        // same on both tabs, the sender's included.
        aldric.Sees("#divComms", "You say \"well met\"");
        mira.Sees("#divComms", "Aldric says \"well met\"");
        aldric.Sees("#divComms", "Mira gossips: hello realm");
        mira.Sees("#divComms", "Mira gossips: hello realm");
    }

    [Fact]
    public async Task PromptAndRestUpdateTheStatusPanel()
    {
        await using var server = await StandInServer.Start();
        var aldric = server.Enter("Aldric");
        // Aldric starts at 30 of a 43 maximum.
        aldric.Sees(".realm-status", "30 / 43");

        // The heal adds 10, moving the status panel from 30 / 43 to 40 / 43.
        aldric.Command("cast mhea");
        aldric.Sees("#divMainMessages", "Healing light mends wounds for 10 HP.");
        aldric.Sees(".realm-status", "40 / 43");

        aldric.Command("rest");
        aldric.Sees("#divMainMessages", "You are now resting.");
        aldric.Sees(".realm-status", "Resting");
        // The prompt line in the main messages also carries the healed HP of 40.
        aldric.Sees("#divMainMessages", "[HP=40");
    }

    [Fact]
    public async Task AKillMovesTheExpMeterAndAccuracyAndResetZeroesTheMeter()
    {
        await using var server = await StandInServer.Start();
        var aldric = server.Enter("Aldric");

        aldric.Command("attack rat");
        // One 9-damage hit ends the fight, so accuracy is 1 hit out of 1 attempt and all three
        // round figures read 9.
        aldric.Sees("#divMainMessages", "You hit giant rat for 9 damage!");
        aldric.Sees("#divMainMessages", "You gain 20 experience.");
        aldric.Sees("#expGained", "20");
        aldric.Sees("#accuHit", "100% (1/1)");
        aldric.Sees("#accuRound", "9 / 9 / 9");
        // The spell accuracy row is only checked for presence: Aldric has one, while Mira, shown
        // as a Mystic, has none.
        Assert.NotEmpty(aldric.FindAll("#accuSpell"));

        aldric.Click("#btnResetTimer");
        aldric.Sees("#expGained", "0");

        var mira = server.Enter("Mira");
        mira.Sees(".realm-status", "Mystic");
        Assert.Empty(mira.FindAll("#accuSpell"));
    }

    [Fact]
    public async Task ACommandAfterTheServerRestartsReconnectsAndItsReplyShows()
    {
        // Not await using, because this server is shut down partway through the test.
        var server = await StandInServer.Start();
        var aldric = server.Enter("Aldric");
        // Waiting for the stored gossip means the page had a live connection before the shutdown.
        aldric.Sees("#divComms", "Anyone up for the forest?");
        await server.DisposeAsync();
        aldric.Sees("#divMainMessages", "Connection Closed");

        // The new server reuses the old address, so the page, which still points there, can reach
        // it.
        await using var restarted = await StandInServer.Start(server.Address);
        // The first command after the restart finds the connection dropped, reports the reconnect,
        // then shows the exp reply.
        aldric.Command("exp");
        aldric.Sees("#divMainMessages", "Disconnected! Trying to reconnect...");
        aldric.Sees("#divMainMessages", "Exp: 5,000 Level: 3");
    }

    [Fact]
    public void RendererPhrasesMovesColoursMobsAndShowsErrorsAndTheRestingPrompt()
    {
        // No server runs here; the page is a plain instance that only supplies the player's ID and
        // current HP to the renderer.
        using var tab = new BunitContext();
        var me = Guid.NewGuid();
        var page = new Realm { PlayerCharacterID = me, CurHP = 17 };
        // A capacity of 10 is above the six events added, so none are dropped.
        var events = new WebMUDList<DisplayEvent>(10);
        void Add(RealmEventType type, object? data, string? error = null)
            => events.Add(new DisplayEvent { RealmEvent = new RealmEvent(type, error, data) });
        // An arrival from Up must read "from above", and a departure to SouthWest must read "to
        // the southwest".
        Add(RealmEventType.FigureArrives, new FigureMoveEvent { Figure = new ActionFigureInfo(Guid.NewGuid(), "Bob", ActionFigureType.Player), Direction = ExitDirection.Up });
        Add(RealmEventType.FigureLeaves, new FigureMoveEvent { Figure = new ActionFigureInfo(Guid.NewGuid(), "Bob", ActionFigureType.Player), Direction = ExitDirection.SouthWest });
        // Mob names are coloured by alignment, and the checks below compare the exact colours for
        // VeryEvil and Neutral.
        Add(RealmEventType.RoomDisplay, new Room { Name = "Cave", Mobs = [new MobInfo { Name = "imp", Alignment = MobTypeAlignment.VeryEvil }, new MobInfo { Name = "bat", Alignment = MobTypeAlignment.Neutral }] });
        // With error text present, the renderer shows the error and no "gossips" line.
        Add(RealmEventType.Gossip, new GossipEvent { Result = GossipResult.NoMessage }, "Gossip what?");
        // The target's ID equals the page's PlayerCharacterID, so the attack is phrased as "hits
        // you".
        Add(RealmEventType.Attack, new AttackEvent { Attacker = new ActionFigureInfo(Guid.NewGuid(), "imp", ActionFigureType.Mob), Target = new ActionFigureInfo(me, "Me", ActionFigureType.Player), Damage = 3 });
        // RESTING carries no data, and its prompt takes HP from page.CurHP, so 17 appears in aqua.
        Add(RealmEventType.RESTING, null);

        var renderer = tab.Render<WebMUDEventRenderer>(p => p.Add(x => x.DisplayEvents, events).Add(x => x.RealmPage, page));

        var text = renderer.Markup;
        Assert.Contains("Bob arrives from above.", text);
        Assert.Contains("Bob leaves to the southwest.", text);
        Assert.Contains("color:#f115ff\">imp", text);
        Assert.Contains("color:#cfb484\">bat", text);
        Assert.Contains("Gossip what?", text);
        Assert.DoesNotContain("gossips", text);
        Assert.Contains("imp hits you for 3 damage!", text);
        Assert.Contains("[HP=</span><span style=\"color:aqua;\">17", text);
    }
}
