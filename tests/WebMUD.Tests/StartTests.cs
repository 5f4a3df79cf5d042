/*
 * Covers the pages around play: the character list with its details and Enter button, and the game
 * page's first fill, stored comms and disconnect. Each test starts a fresh server and opens its
 * pages in one tab with Open.
 */
using WebMUD.Web.RealmClient.Pages;

namespace WebMUD.Tests;

public class StartTests
{
    [Fact]
    public async Task CharactersListShowsEachCharacterAndEntersTheRealm()
    {
        await using var server = await StandInServer.Start();
        var tab = server.Tab();
        var page = tab.Open<Characters>();

        // Waiting for Aldric's name makes sure the list has loaded before the section text is
        // read.
        page.Sees(".realm-list-section", "Aldric Stone");
        // Find takes the first .realm-list-section, which holds more than Aldric, since the Mystic
        // line checked below sits in the same text.
        var aldric = page.Find(".realm-list-section").TextContent;
        Assert.Contains("Level 3 Human Warrior", aldric);
        Assert.Contains("Ironhands", aldric);
        Assert.Contains("Ashlands", aldric);
        Assert.Contains("4,000 XP to reach next level", aldric);
        Assert.Contains("70", page.Find(".stat-data").TextContent);
        Assert.Contains("Level 2 Elf Mystic", aldric);

        // The button is chosen by its data-playercharacterid, and clicking it navigates to
        // /gamerealm/ followed by that ID.
        page.Click($".btnEnterRealm[data-playercharacterid='{server.Id("Aldric")}']");
        page.GoesTo(tab, $"/gamerealm/{server.Id("Aldric")}");
    }

    [Fact]
    public async Task GameScreenFillsFromTheCharacterInfoShowsStoredCommsAndDisconnects()
    {
        await using var server = await StandInServer.Start();
        var tab = server.Tab();
        var page = tab.Open<Realm>(p => p.Add(x => x.PlayerCharacterID, server.Id("Mira")));

        page.Sees(".realm-status", "Level 2 Elf Mystic");
        var status = page.Find(".realm-status").TextContent;
        Assert.Contains("Kai (KAI)", status);
        Assert.Contains("Willpower55", status);
        page.Sees("#divMainMessages", "Town Square");

        // A second page in the same tab, for Aldric, shows gossip and a broadcast that were
        // already stored before it opened.
        var aldric = tab.Open<Realm>(p => p.Add(x => x.PlayerCharacterID, server.Id("Aldric")));
        aldric.Sees("#divComms", "Mira gossips: Anyone up for the forest?");
        aldric.Sees("#divComms", "Broadcast from Thorn: The market opens at dawn.");

        aldric.Click("#btnDisconnect");
        aldric.GoesTo(tab, "/characters");
        // Disposing the tab's components ends Mira's page, and Left then polls for up to five
        // seconds until the server drops her connection.
        await tab.DisposeComponentsAsync();
        await server.Left(server.Id("Mira"));
    }
}
