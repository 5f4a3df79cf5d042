/*
 * Each test starts its own StandInServer, enters the realm as Aldric and clicks the AI controls,
 * then checks what the page shows. The settings test also reads the saved values back from the
 * server's Game. Dialog fields are reached through the ".blazored-modal" selectors, and a trailing
 * number picks the nth match, counting from 0.
 */
namespace WebMUD.Tests;

public class AITests
{
    [Fact]
    public async Task EachToggleTurnsOnAndOffAndShowsItsState()
    {
        await using var server = await StandInServer.Start();
        var page = server.Enter("Aldric");

        // Toggles are clicked in this order and each is expected to flip from off to ON. After the
        // loop every toggle, including AI and Hide, is on.
        foreach (var (button, label) in new[] { ("#btnAIStatus", "AI"), ("#btnAICombat", "Combat"), ("#btnAIHealRest", "Heal/Rest"), ("#btnAIBless", "Bless"), ("#btnAICash", "Cash"), ("#btnAISneak", "Sneak"), ("#btnAIHide", "Hide") })
        {
            page.Click(button);
            page.Sees(button, $"{label}: ON");
        }

        // With AI on and no walk or loop chosen, the status reads Idle. Turning Hide off changes
        // only its own button, and turning AI off then shows Off.
        page.Sees("#aiStatus", "Idle");
        page.Click("#btnAIHide");
        page.Sees("#btnAIHide", "Hide: OFF");
        page.Click("#btnAIStatus");
        page.Sees("#aiStatus", "Off");
    }

    [Fact]
    public async Task WalkToAPickedOrTypedRoomSetsWalkingAndAnUnknownRoomIsRefused()
    {
        await using var server = await StandInServer.Start();
        var page = server.Enter("Aldric");

        // The first select takes "2" and the second select (index 1) takes room "3". The
        // destination label pairs them as "(2/3)" after the room name.
        page.Click("#btnWalkTo");
        page.Change(".blazored-modal select", "2");
        page.Change(".blazored-modal select", "3", 1);
        page.Click(".blazored-modal .btn-primary");
        page.Sees("#aiStatus", "Walking");
        page.Sees("#aiDestination", "Clearing (2/3)");

        page.Click("#btnWalkTo");
        page.Change(".blazored-modal select", "1");
        // Room 99 is typed instead of picked. The server refuses it, so the message appears and
        // the earlier destination "Clearing (2/3)" is kept.
        page.Change(".blazored-modal input", "99");
        page.Click(".blazored-modal .btn-primary");
        page.Sees("#divMainMessages", "The AI knows no such room.");
        page.Sees("#aiDestination", "Clearing (2/3)");

        // A typed room that exists is accepted. Here 1 and 3 give "Market (1/3)", which replaces
        // the walk set above.
        page.Click("#btnWalkTo");
        page.Change(".blazored-modal select", "1");
        page.Change(".blazored-modal input", "3");
        page.Click(".blazored-modal .btn-primary");
        page.Sees("#aiDestination", "Market (1/3)");
    }

    [Fact]
    public async Task LoopSetsLoopingAndStopSetsIdle()
    {
        await using var server = await StandInServer.Start();
        var page = server.Enter("Aldric");

        page.Click("#btnLoop");
        // The loop is chosen by the id of the second loop in the server's list, so the test does
        // not depend on a fixed id. The message expects that loop to be the Town - Market round.
        page.Change(".blazored-modal select", server.Game.Loops[1].LoopID.ToString());
        page.Click(".blazored-modal .btn-primary");
        page.Sees("#aiStatus", "Looping");
        page.Sees("#divMainMessages", "AI looping Town - Market round.");

        page.Click("#btnStop");
        page.Sees("#aiStatus", "Idle");
    }

    [Fact]
    public async Task AISettingsListsTheSpellsSavesEveryTabAndReopensWithTheSavedValues()
    {
        await using var server = await StandInServer.Start();
        var page = server.Enter("Aldric");
        // The spell ids are keyed by short name, so each option can be chosen by its id without
        // writing GUIDs into the test.
        var spell = server.Game.Spells.ToDictionary(x => x.ShortName, x => x.SpellID.ToString());

        page.Click("#btnAISettings");
        // WaitForAssertion retries until the combat list holds its three options, because the
        // dialog fills them in after it opens.
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll("#divCombat option").Count));
        page.Change("#divCombat select", spell["fbal"]);
        page.Click(".btn-group button:contains('Health')");
        page.Change("#divHealth input", "90", 0);
        page.Click(".btn-group button:contains('Heal / Rest')");
        Assert.Equal(3, page.FindAll("#healSpells option").Count);
        page.Change("#healSpells select", spell["rege"]);
        page.Click(".btn-group button:contains('Bless / Party')");
        Assert.Equal(4, page.FindAll("#blessSpells tr:first-child option").Count);
        page.Change("#blessSpells select", spell["shie"], 0);
        page.Change("#blessSpells select", spell["bles"], 1);
        // Only the second bless row's checkbox is set. The reopen check below expects the first
        // unchecked and the second checked.
        page.Change("#blessSpells input", true, 1);
        page.Click(".btn-group button:contains('Cash')");
        // This picks the third cash radio (index 2), whose value is "3". After reopening, that
        // same radio must carry checked.
        page.Change("#divCash input[type=radio]", "3", 2);
        page.Click(".blazored-modal .btn-primary:contains('Save Changes')");

        // The dialog closing comes first, then the test waits until the server-side settings hold
        // both bless spells.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".blazored-modal")));
        var saved = server.Game.Find(server.Id("Aldric"))!.AISettings;
        page.WaitForAssertion(() => Assert.Equal(2, saved.AIBlessSpells.Count));

        // Reopening must show every saved value again, tab by tab, so the dialog reads the stored
        // settings rather than its defaults.
        page.Click("#btnAISettings");
        page.WaitForAssertion(() => Assert.Equal(spell["fbal"], page.Find("#divCombat select").GetAttribute("value")));
        page.Click(".btn-group button:contains('Health')");
        Assert.Equal("90", page.FindAll("#divHealth input")[0].GetAttribute("value"));
        page.Click(".btn-group button:contains('Heal / Rest')");
        Assert.Equal(spell["rege"], page.Find("#healSpells select").GetAttribute("value"));
        page.Click(".btn-group button:contains('Bless / Party')");
        Assert.Equal(spell["shie"], page.FindAll("#blessSpells select")[0].GetAttribute("value"));
        Assert.Equal(spell["bles"], page.FindAll("#blessSpells select")[1].GetAttribute("value"));
        Assert.False(page.FindAll("#blessSpells input")[0].HasAttribute("checked"));
        Assert.True(page.FindAll("#blessSpells input")[1].HasAttribute("checked"));
        page.Click(".btn-group button:contains('Cash')");
        Assert.True(page.FindAll("#divCash input[type=radio]")[2].HasAttribute("checked"));
    }
}
