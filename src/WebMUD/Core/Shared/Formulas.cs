namespace WebMUD.Core.Shared;

public static class Formulas
{
    /// <summary>
    /// Total exp a character of <paramref name="level" /> needs to reach the next level: 1,000 x
    /// level squared, scaled by the class and race exp charts (percentages, 100 = normal).
    /// </summary>
    public static long GetTotalExpNeededForLevel(int level, int classExpChart, int raceExpChart)
        => 1000L * level * level * classExpChart * raceExpChart / 10000;

    /// <summary>
    /// Each level gives the class and race minimum HP plus one HP for every 10 points of Health;
    /// the permanent bonus rolls are added once.
    /// </summary>
    public static int CalcMaxHP(int Health, int Level, int MinHpPerLevel, int RaceHpPerLevel, int PermaHpBonusRoll)
        => Level * (MinHpPerLevel + RaceHpPerLevel + Health / 10) + PermaHpBonusRoll;
}
