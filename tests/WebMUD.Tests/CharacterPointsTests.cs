/*
 * These tests cover creating a character and spending character points. Three of them go through a
 * StandInServer and check both its Game state and the pages: creation with its empty-name check,
 * AssignStats saving stats that the Realm page then shows, and "train stats" typed in the realm.
 * The last test renders the TrainStats dialog alone in a bUnit context to check its limits and
 * result.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.Extensions.DependencyInjection;
using WebMUD.Core.Shared;
using WebMUD.Web.RealmClient.Components;
using WebMUD.Web.RealmClient.Pages;

namespace WebMUD.Tests;

public class CharacterPointsTests
{
    [Fact]
    public async Task CreateRefusesAnEmptyFirstNameThenCreatesAndGoesToAssignStats()
    {
        await using var server = await StandInServer.Start();
        var tab = server.Tab();
        var page = tab.Open<CharacterCreate>();

        page.Click("#btnCreateCharacter");
        page.Sees("#createMessage", "Please enter a first name.");
        // The seed holds three characters, and the refused create must not add a fourth.
        Assert.Equal(3, server.Game.Characters.Count);

        page.Change("#txtFirstName", "Brena");
        // Race "3" and class "2" are select values expected to map to Dwarf and Mage. The last
        // name is left empty and comes out null.
        page.Change("#selRace", "3");
        page.Change("#selClass", "2");
        page.Click("#btnCreateCharacter");

        page.WaitForAssertion(() => Assert.Equal(4, server.Game.Characters.Count));
        // The new character is appended after the three seeded ones, so it sits at index 3.
        var brena = server.Game.Characters[3];
        Assert.Equal(("Brena", null, "Dwarf", "Mage"), (brena.FirstName, brena.LastName, brena.Race.Name, brena.Class.Name));
        page.GoesTo(tab, $"/assignstats/{brena.PlayerCharacterId}");
    }

    [Fact]
    public async Task PointsSpentOnAssignStatsAreSavedAndShownInTheRealm()
    {
        await using var server = await StandInServer.Start();
        var thorn = server.Game.Characters.First(x => x.FirstName == "Thorn");
        var tab = server.Tab();
        var page = tab.Open<AssignStats>(p => p.Add(x => x.PlayerCharacterID, thorn.PlayerCharacterId));

        page.Sees(".blazored-modal", "Train Stats - Thorn (Ashlands)");
        // Five raises on the first stat, Strength, are expected to end at Strength 45 with 25 CPs.
        // The wait allows up to ten seconds for the save to reach the server.
        for (var i = 0; i < 5; i++)
            page.Click(".btn-raise", 0);
        page.Click("#btnTrainOk");

        page.WaitForAssertion(() => Assert.Equal((45, 25), (thorn.Strength, thorn.CPs)), TimeSpan.FromSeconds(10));
        // The AssignStats components are disposed and the test awaits server.Left for Thorn before
        // the Realm page is opened in the same tab.
        await tab.DisposeComponentsAsync();
        await server.Left(thorn.PlayerCharacterId);
        var realm = tab.Open<Realm>(p => p.Add(x => x.PlayerCharacterID, thorn.PlayerCharacterId));
        realm.Sees(".realm-status", "Strength45");
    }

    [Fact]
    public async Task TrainStatsInTheRealmOpensTheDialogAndOkUpdatesTheStatusPanel()
    {
        await using var server = await StandInServer.Start();
        var page = server.Enter("Aldric");

        page.Command("train stats");
        page.Sees(".blazored-modal", "Train Stats - Aldric (Ashlands)");
        // A gossip from Mira must still reach Aldric's comms panel while his training dialog is
        // open.
        server.Enter("Mira").Command("gossip Training, Aldric?");
        page.Sees("#divComms", "Training, Aldric?");
        // Two raises on the fourth stat, Agility, give Agility 52 and CPs 8 in the status panel.
        page.Click(".btn-raise", 3);
        page.Click(".btn-raise", 3);
        page.Click("#btnTrainOk");

        page.Sees(".realm-status", "Agility52");
        page.Sees(".realm-status", "CPs8");
        Assert.Empty(page.FindAll(".blazored-modal"));
    }

    [Fact]
    public async Task TrainStatsDialogKeepsEachStatBetweenItsOpeningValueAndTheCPsHeld()
    {
        // No server is involved here, only the dialog inside a cascading modal host.
        using var tab = new BunitContext();
        tab.Services.AddBlazoredModal();
        var host = tab.Render<CascadingBlazoredModal>();
        var opening = new CharacterBaseStats { Strength = 40, Intellect = 50, Willpower = 30, Agility = 20, Health = 60, Charm = 10, CPs = 2 };
        IModalReference dialog = null!;
        // Show runs inside the host's InvokeAsync so that the modal is added on the renderer's
        // dispatcher. The reference is kept to await the result later.
        await host.InvokeAsync(() => dialog = tab.Services.GetRequiredService<IModalService>()
            .Show<TrainStats>("Train", new ModalParameters().Add("AllowCancel", false).Add("CharacterInfo", opening)));

        // Strength cannot drop below its opening value, so lowering it from 40 leaves 40.
        // Intellect rises 50 to 51 to 52 on the two CPs held, the third raise is refused at 0 CPs,
        // and one lower gives back 51 with 1 CP.
        host.Click(".btn-lower", 0);
        Assert.Equal("40", host.FindAll(".stat-value")[0].TextContent);
        for (var i = 0; i < 3; i++)
            host.Click(".btn-raise", 1);
        host.Click(".btn-lower", 1);
        // The last CP lifts Charm from 10 to 11, leaving 0, which matches the final (40, 51, 11,
        // 0).
        host.Click(".btn-raise", 5);
        Assert.Equal("0", host.Find("#cpsLeft").TextContent);
        // AllowCancel is false, so no Cancel button is rendered.
        Assert.Empty(host.FindAll(".btn-group button:contains('Cancel')"));
        host.Find("#btnTrainOk").Click();

        var result = await dialog.Result;
        var trained = Assert.IsType<CharacterBaseStats>(result.Data);
        Assert.True(result.Confirmed);
        Assert.Equal((40, 51, 11, 0), (trained.Strength, trained.Intellect, trained.Charm, trained.CPs));
    }
}
