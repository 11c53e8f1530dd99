/*
 * Runs the EDB validator with no answers and checks its two passes separately. The buildings pass
 * is everything before the log's first blank line, and the rebel pass is everything after the
 * descr_rebel_factions.txt header. Both logs hold the errors. The scan log also holds an OK line
 * for each valid unit, made of line number, faction and quoted unit.
 */
using System.Linq;
using Xunit;

namespace UnitValidator.Tests;

public class EDBUnitValidatorTests
{
    // gauls' culture line is misspelt.
    internal const string FactionsWithoutCulture =
        "faction\t\t\tromans_julii\nculture\t\t\troman\n\nfaction\t\t\tgauls\ncultre\t\t\tbarbarian\n\nfaction\t\t\tbritons\nculture\t\t\tbarbarian\n";

    const string RebelHeader = "Opening Stream... descr_rebel_factions.txt";

    /// <summary>
    /// Stops at the first empty line, and returns the whole log if it has none.
    /// </summary>
    static string[] BuildingsPart(string[] log) => log.TakeWhile(line => line != "").ToArray();

    /// <summary>
    /// Drops every line up to and including the header, so a log without the header gives an empty
    /// array.
    /// </summary>
    static string[] RebelPart(string[] log) => log.SkipWhile(line => line != RebelHeader).Skip(1).ToArray();

    [Fact]
    public void BuildingsPass_ChecksTheRecruitLinesOfEachFactionAndCulture()
    {
        using var game = new GameFolder();
        string console = game.Run("EDBUnitValidator.exe", "");

        string[] errors =
        {
            ">>ERROR! line: 10, unit: \"ghost unit\" is not declared in EDU!! ",
            ">>ERROR! line: 11, unit: \"barb warband\" does not belong to faction: romans_julii",
            ">>WARNING! line: 12, merc: \"merc archers\" does not have ownership for romans_julii",
            ">>ERROR! line: 13, faction: 'gauls' and its culture: 'barbarian' can't exist together",
        };
        Assert.Equal(errors, BuildingsPart(game.Log("ErrorLogEDB.txt")));
        Assert.Equal(new[] { "9 romans_julii \"roman hastati\" OK" }.Concat(errors).Append("13 gauls \"barb warband\" OK"),
            BuildingsPart(game.Log("ScanLogEDB.txt")));
        Assert.Contains("Scanning: romans_julii...roman...", console);
        Assert.Contains(errors[0], console);
        Assert.Contains(errors[1], console);
        Assert.Contains(errors[3], console);
        // The ownership warning reaches both logs but not the console, while the errors are
        // printed.
        Assert.DoesNotContain(">>WARNING!", console);
    }

    [Fact]
    public void RebelPass_ChecksRebelUnitsAgainstTheLastFaction()
    {
        using var game = new GameFolder();
        string console = game.Run("EDBUnitValidator.exe", "");

        string[] errors =
        {
            ">>ERROR! line: 6, unit: \"roman hastati\" does not belong to faction: gauls",
            ">>ERROR! line: 7, unit: \"ghost unit\" is not declared in EDU!! ",
        };
        Assert.Equal(errors, RebelPart(game.Log("ErrorLogEDB.txt")));
        // The rebel scan log begins with the OK line for barb warband, ahead of both errors.
        Assert.Equal(errors.Prepend("5 gauls \"barb warband\" OK"), RebelPart(game.Log("ScanLogEDB.txt")));
        Assert.Contains(errors[0], console);
        Assert.Contains(errors[1], console);
    }

    [Fact]
    public void FactionWithoutCulture_StopsTheFactionsButNotTheRebelPass()
    {
        using var game = new GameFolder();
        game.Write("data/descr_sm_factions.txt", FactionsWithoutCulture);
        string console = game.Run("EDBUnitValidator.exe", "");

        string stop = ">>STOP! Faction: gauls expected 'culture', found: cultre\t\t\tbarbarian";
        // The stop ends the buildings part of both logs and britons is never scanned, yet the
        // rebel pass still runs and reports the ghost unit.
        Assert.Equal(stop, BuildingsPart(game.Log("ErrorLogEDB.txt")).Last());
        Assert.Equal(stop, BuildingsPart(game.Log("ScanLogEDB.txt")).Last());
        Assert.DoesNotContain("Scanning: britons", console);
        Assert.Contains(">>ERROR! line: 7, unit: \"ghost unit\" is not declared in EDU!! ", RebelPart(game.Log("ErrorLogEDB.txt")));
    }
}
