/*
 * Exercises Formulas, WebMUDList and RealmEvent.EventDataTo directly with fixed numbers, needing
 * no server or rendering.
 */
using System.Text.Json;
using WebMUD.Core.Shared;

namespace WebMUD.Tests;

public class SharedRulesTests
{
    [Fact]
    public void ExpNeededGrowsWithLevelAndBothCharts()
    {
        // Level 1 at 100/100 needs 1000 and level 3 needs 9000; each chart value scales the total,
        // 200 doubling it to 18000 and 150 raising it by half to 13500.
        Assert.Equal(1000, Formulas.GetTotalExpNeededForLevel(1, 100, 100));
        Assert.Equal(9000, Formulas.GetTotalExpNeededForLevel(3, 100, 100));
        Assert.Equal(18000, Formulas.GetTotalExpNeededForLevel(3, 200, 100));
        Assert.Equal(13500, Formulas.GetTotalExpNeededForLevel(3, 100, 150));
    }

    [Fact]
    public void MaxHPAddsClassRaceAndHealthPerLevelAndTheBonusRollsOnce()
    {
        // At level 1, class 6, race 2 and 5 from health 50 give 13 per level, and the roll of 3 is
        // added once: 16.
        Assert.Equal(6 + 2 + 5 + 3, Formulas.CalcMaxHP(Health: 50, Level: 1, MinHpPerLevel: 6, RaceHpPerLevel: 2, PermaHpBonusRoll: 3));
        // At level 4 the 13 per level becomes 52, while the roll stays 3, giving 55.
        Assert.Equal(4 * (6 + 2 + 5) + 3, Formulas.CalcMaxHP(Health: 50, Level: 4, MinHpPerLevel: 6, RaceHpPerLevel: 2, PermaHpBonusRoll: 3));
    }

    [Fact]
    public void WebMUDListDropsTheOldestPastCapacityAndRemovesNoMoreThanAsked()
    {
        // With capacity 3, adding a fourth item drops the oldest, 1.
        var list = new WebMUDList<int>(3);
        foreach (var i in new[] { 1, 2, 3, 4 })
            list.Add(i);
        Assert.Equal(new[] { 2, 3, 4 }, list);

        // Both 3 and 4 match x > 2, but the limit of 1 removes only the first match, 3.
        Assert.Equal(1, list.RemoveItemsFromList(1, x => x > 2));
        Assert.Equal(new[] { 2, 4 }, list);
        // No match returns 0 even when up to 5 removals were allowed.
        Assert.Equal(0, list.RemoveItemsFromList(5, x => x > 9));
    }

    [Fact]
    public void EventDataToReadsSignalRJsonAndLocalObjectsAlike()
    {
        // Hub data arrives as a JsonElement with camelCase names, which EventDataTo still maps
        // onto ShowPrompt's properties.
        var fromHub = new RealmEvent(RealmEventType.ShowPrompt, null,
            JsonSerializer.SerializeToElement(new { hp = 7, maxHP = 9, resting = true }));
        var prompt = fromHub.EventDataTo<ShowPrompt>();
        Assert.Equal((7, 9, true), (prompt.HP, prompt.MaxHP, prompt.Resting));

        // A local anonymous object converts as well, here into a string dictionary.
        var local = new RealmEvent(RealmEventType.ClientComError, null, new { MessageText = "hi" });
        Assert.Equal("hi", local.EventDataTo<Dictionary<string, string>>()["MessageText"]);
    }
}
