/*
 * Runs the DS validator end to end, feeding answers to its prompts on standard input. Each test
 * then checks the console text and the two logs, read past their header, against expected lines.
 * RomanErrors holds the two errors that scanning imperial_campaign should give.
 */
using System.IO;
using Xunit;

namespace UnitValidator.Tests;

public class DSUnitValidatorTests
{
    static readonly string[] RomanErrors =
    {
        ">>ERROR! line: 13, unit: \"barb warband\" does not belong to faction: romans_julii",
        ">>ERROR! line: 14, unit: \"ghost unit\" is not declared in EDU!! ",
    };

    [Fact]
    public void ChecksEveryFactionsStartingUnits_AfterAskingAgainForAMissingCampaign()
    {
        using var game = new GameFolder();
        // An existing but empty campaign folder makes the second answer fail with its own message,
        // so both retry paths run before imperial_campaign is scanned.
        Directory.CreateDirectory(Path.Combine(game.Root, "data/world/maps/campaign/custom"));
        string console = game.Run("DSUnitValidator.exe", "nope\ncustom\nimperial_campaign\n");

        Assert.Contains("No such path", console);
        Assert.Contains("No descr_strat.txt here", console);
        Assert.Equal(RomanErrors, game.Log("ErrorLogDS.txt"));
        // Units are listed in file order, and each error line comes right after the unit it
        // concerns.
        Assert.Equal(new[] { "roman hastati", "roman velites", "merc archers", "barb warband", RomanErrors[0], "ghost unit", RomanErrors[1], "barb warband" },
            game.Log("ScanLogDS.txt"));
        Assert.Contains(RomanErrors[0], console);
        Assert.Contains(RomanErrors[1], console);
        Assert.Contains("Scanning: gauls...barbarian...", console);
    }

    [Fact]
    public void FactionWithoutCulture_IsReportedAndTheScanGoesOn()
    {
        using var game = new GameFolder();
        game.Write("data/descr_sm_factions.txt", EDBUnitValidatorTests.FactionsWithoutCulture);
        string console = game.Run("DSUnitValidator.exe", "imperial_campaign\n");

        string stop = ">>STOP! Faction: gauls expected 'culture', found: cultre\t\t\tbarbarian";
        Assert.Equal(new[] { RomanErrors[0], RomanErrors[1], stop }, game.Log("ErrorLogDS.txt"));
        // [^2..] takes the last two lines, showing that a unit is still scanned after the stop.
        Assert.Equal(new[] { stop, "barb warband" }, game.Log("ScanLogDS.txt")[^2..]);
        Assert.Contains(stop, console);
    }

    [Fact]
    public void Quit_EndsWithoutLogs()
    {
        using var game = new GameFolder();
        game.Run("DSUnitValidator.exe", "quit\n");

        // Quitting at the first prompt must exit with code 0 before either log exists.
        Assert.Equal(0, game.ExitCode);
        Assert.False(game.Exists("ScanLogDS.txt"));
        Assert.False(game.Exists("ErrorLogDS.txt"));
    }
}
