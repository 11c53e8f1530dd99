/*
 * Checks the campaign start file descr_strat.txt against data/descr_sm_factions.txt and
 * data/export_descr_unit.txt: each unit line under a faction must name a unit declared in the unit
 * list whose ownership line lists that faction or its culture, unless the unit is a mercenary.
 * Main asks for a campaign folder, rebuilds the two log files, then reads the start file once from
 * top to bottom. For each faction line it rereads the faction list to find the culture, and for
 * each unit line it rereads the unit list from the top. Results go to the console and
 * ErrorLogDS.txt, and ScanLogDS.txt also records each unit name scanned. Two goto labels drive the
 * exits: LineEnd ends the whole scan and LineEnd2 ends one unit's check.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace DS_UnitValidator
{
    [StandardModule]
    internal sealed class DSMainModule
    {
        [STAThread]
        public static void Main()
        {
            Console.Title = "DS Unit Validator © by SolsaNor v1.4";
            Console.WindowWidth = 92;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("Validator © by SolsaNor");
            Console.ResetColor();
            // All paths are relative to the current directory, so the program finds nothing unless
            // it runs from the folder that holds data; the prompt shows the folder the typed name
            // is appended to.
            string prompt = "Working directory: data\\world\\maps\\campaign\\";

            Console.Write(prompt);
            System.IO.FileInfo file1;
            string campaign = Console.ReadLine();
            // The loop repeats until the input is quit or names a folder that holds
            // descr_strat.txt; entering imperial_campaign, for example, checks
            // data/world/maps/campaign/imperial_campaign/descr_strat.txt.
            while (campaign != "quit")
            {
                System.IO.DirectoryInfo campaign_folder = new System.IO.DirectoryInfo("data/world/maps/campaign/" + campaign + "/");
                System.IO.FileInfo descr_strattxt = new System.IO.FileInfo("data/world/maps/campaign/" + campaign + "/descr_strat.txt");
                if (campaign_folder.Exists)
                {
                    if (descr_strattxt.Exists)
                        break;
                    else
                        Console.WriteLine("No descr_strat.txt here");
                }
                else
                    Console.WriteLine("No such path");
                Console.Write(prompt);
                campaign = Console.ReadLine();
            }
            if (campaign == "quit")
            {
                // EndApp ends the process, so the code below runs only with a campaign folder that
                // passed the checks above.
                ProjectData.EndApp();
            }

            Console.WriteLine("Opening Stream..." + "\\" + campaign + "\\descr_strat.txt");
            file1 = My.MyProject.Computer.FileSystem.GetFileInfo("data\\world\\maps\\campaign\\" + campaign + "\\descr_strat.txt");
            file1 = My.MyProject.Computer.FileSystem.GetFileInfo("data\\descr_sm_factions.txt");
            file1 = My.MyProject.Computer.FileSystem.GetFileInfo("data\\export_descr_unit.txt");

            try
            {
                using (System.IO.StreamReader strat_stream = new System.IO.StreamReader("data/world/maps/campaign/" + campaign + "/descr_strat.txt"))
                {
                    string line;
                    string unit;
                    char[] separators;
                    string[] tokens;
                    string[] culture_tokens;
                    string[] faction_tokens;
                    int LineCounter = 0;
                    string faction;
                    string culture;
                    System.IO.StreamReader faction_stream;

                    // Both logs are deleted and rebuilt with a timestamp header on each run, so
                    // they hold only this run's results; later writes reopen them in append mode
                    // through fi and fi1.
                    if (My.MyProject.Computer.FileSystem.FileExists("ErrorLogDS.txt"))
                    {
                        My.MyProject.Computer.FileSystem.DeleteFile("ErrorLogDS.txt");
                    }
                    if (My.MyProject.Computer.FileSystem.FileExists("ScanLogDS.txt"))
                    {
                        My.MyProject.Computer.FileSystem.DeleteFile("ScanLogDS.txt");
                    }

                    var fi = new System.IO.FileInfo("ScanLogDS.txt");
                    if (!fi.Exists)
                    {
                        // Create the file.
                        var sw = fi.CreateText();
                        sw.WriteLine("--------------------------------------");
                        sw.WriteLine("--------------------------------------");
                        sw.WriteLine(DateTime.Now);
                        sw.WriteLine("--------------------------------------");
                        sw.WriteLine("--------------------------------------");
                        sw.Flush();
                        sw.Close();
                    }
                    var fi1 = new System.IO.FileInfo("ErrorLogDS.txt");
                    if (!fi1.Exists)
                    {
                        // Create the file.
                        var sw1 = fi1.CreateText();
                        sw1.WriteLine("--------------------------------------");
                        sw1.WriteLine("--------------------------------------");
                        sw1.WriteLine(DateTime.Now);
                        sw1.WriteLine("--------------------------------------");
                        sw1.WriteLine("--------------------------------------");
                        sw1.Flush();
                        sw1.Close();
                    }

                    // LineCounter counts each line read from the start file, so while a line is in
                    // hand it equals that line's 1-based number, which the error messages report.
                    // This loop skips everything before the first line that starts with faction
                    // and has neither faction_ nor _faction in it.
                    while (true)
                    {
                        line = strat_stream.ReadLine();
                        LineCounter++;
                        if (line == null)
                            goto LineEnd;                        
                        if ((line.Contains("faction") & line.StartsWith("faction") & !line.Contains("faction_") & !line.Contains("_faction")))
                            break;
                    }

                    // Each pass handles one faction; on entry line holds that faction's line,
                    // either from the loop above or from the unit loop below, which breaks out
                    // when it reads the next faction line.
                    while (true)
                    {
                        // separators is rebuilt on each pass because the unit parsing below
                        // overwrites it with tab and semicolon only. Example: faction
                        // romans_julii, balanced smith splits into faction, romans_julii,
                        // balanced, smith, so faction is romans_julii; a faction line with no
                        // second token throws and lands in the catch below.
                        separators = new[] { ' ', '\t', ';', ',' };
                        faction_tokens = line.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                        faction = faction_tokens[1];
                        // The faction list is reopened for every faction, and closed once the
                        // faction's entry has been read.
                        faction_stream = new System.IO.StreamReader("data/descr_sm_factions.txt");
                        
                        while (true)
                        {
                            line = faction_stream.ReadLine();
                            if (line == null)
                                goto LineEnd;
                            // The faction must be a whole name on the line. If no entry matches,
                            // the whole scan ends, not just this faction.
                            if (line.Contains("faction") & Array.IndexOf(line.Split(separators, StringSplitOptions.RemoveEmptyEntries), faction) >= 0)
                                break;
                        }

                        // Lines starting with a semicolon are skipped; the first other line, a
                        // blank one included, is taken as the culture line.
                        while (true)
                        {
                            line = faction_stream.ReadLine();
                            if (line == null || line.StartsWith(";") == false)
                                break;
                        }
                        faction_stream.Close();
                        if (line != null && line.StartsWith("culture"))
                        {
                            // no need to enter here
                        }
                        else if (line != null && !line.StartsWith("culture"))
                        {
                            // The mismatch is written to both logs and the console, and control
                            // then goes on to the culture parsing below with this same line.
                            var sw = fi.AppendText();
                            sw.WriteLine(">>STOP! Faction: " + faction + " expected 'culture', found: " + line);
                            sw.Flush();
                            sw.Close();
                            var sw1 = fi1.AppendText();
                            sw1.WriteLine(">>STOP! Faction: " + faction + " expected 'culture', found: " + line);
                            sw1.Flush();
                            sw1.Close();
                            Console.WriteLine(">>STOP! Faction: " + faction + " expected 'culture', found: " + line);
                        }
                        else if (line == null)
                            goto LineEnd;

                        // Example: culture roman gives culture roman, which the ownership check
                        // below accepts in place of the faction name.
                        culture_tokens = line.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                        culture = culture_tokens[1];

                        Console.WriteLine("Scanning: " + faction + "..." + culture + "...");
                        // Reads the faction's lines until the next faction line, which breaks out
                        // to the outer loop with that line still in line, or until the end of the
                        // file, which ends the scan.
                        while (true)
                        {
                            LineCounter++;
                            line = strat_stream.ReadLine();
                            if (line == null)
                                goto LineEnd;
                            if (line.Contains("faction") & line.StartsWith("faction") & !line.Contains("faction_") & !line.Contains("_faction"))
                                break;

                            // Any line holding unit anywhere, not only at its start, is treated as
                            // a unit line unless it begins with a semicolon.
                            if ((line.Contains("unit") & !line.StartsWith(";")))
                            {
                                separators = new[] { '\t', ';' };
                                // Only tabs and semicolons split here, once a space after the unit
                                // keyword is made a tab, so a unit name with spaces stays whole up
                                // to the next tab.
                                tokens = line.Replace("unit ", "unit\t").Split(separators, StringSplitOptions.RemoveEmptyEntries);
                                // Example: unit Town Militia\texp 1 becomes unit\tTown
                                // Militia\texp 1, so tokens[1] is Town Militia; each unit followed
                                // by a space in the line is changed, not just the first.
                                unit = tokens[1].Trim();

                                // The scan log gets each unit name before its checks, so it shows
                                // how far the scan got and which unit each following error belongs
                                // to.
                                var unit_sw = fi.AppendText();
                                unit_sw.WriteLine(unit);
                                unit_sw.Flush();
                                unit_sw.Close();

                                // The unit list is opened afresh for each unit line and searched
                                // from its top; the using declaration closes it when this block
                                // ends, after LineEnd2, so each goto to that label still disposes
                                // it.
                                bool is_mercenary = false;
                                // A "Do Forever" Loop
                                using System.IO.StreamReader current_units = new System.IO.StreamReader("data/export_descr_unit.txt");
                                while (true)
                                {
                                    // Example: type    town militia ; note matches unit town
                                    // militia, since the part before the semicolon ends in two
                                    // spaces and the name; the comparison is case-sensitive.
                                    line = current_units.ReadLine();
                                    if (line == null)
                                    {
                                        // Reaching the end of the unit list with no matching type
                                        // line means the unit is undeclared; its remaining checks
                                        // are skipped.
                                        var sw = fi.AppendText();
                                        sw.WriteLine(">>ERROR! line: " + Conversions.ToString(LineCounter) + ", unit: " + '"' + unit + '"' + " is not declared in EDU!! ");
                                        sw.Flush();
                                        sw.Close();
                                        var sw1 = fi1.AppendText();
                                        sw1.WriteLine(">>ERROR! line: " + Conversions.ToString(LineCounter) + ", unit: " + '"' + unit + '"' + " is not declared in EDU!! ");
                                        sw1.Flush();
                                        sw1.Close();
                                        Console.WriteLine(">>ERROR! line: " + Conversions.ToString(LineCounter) + ", unit: " + '"' + unit + '"' + " is not declared in EDU!! ");
                                        goto LineEnd2;
                                    }
                                    // A unit entry's "type" line must end with the name preceded by
                                    // two spaces, a comment and trailing blanks aside.
                                    if ((line.Split(';')[0].TrimEnd().EndsWith("  " + unit) & line.Contains("type")))
                                        break;
                                }

                                // Get to the attributes field and look for mercanary
                                while (true)
                                {
                                    // The search is not bounded by the matched entry: it stops at
                                    // the first later line that starts with attributes, with no
                                    // leading blanks.
                                    line = current_units.ReadLine();
                                    // An entry with no "attributes" line before the end of the
                                    // file is left unchecked, like one with no "ownership" line.
                                    if (line == null)
                                        goto LineEnd2;
                                    if (line.StartsWith("attributes"))
                                        break;
                                }
                                // Only the attributes line found above is checked, and
                                // mercenary_unit counts as a substring anywhere in it.
                                if (line.Contains("mercenary_unit"))
                                {
                                    is_mercenary = true;
                                }

                                while (true)
                                {
                                    line = current_units.ReadLine();
                                    // Running out of lines before "ownership" skips only this
                                    // unit's check.
                                    if (line == null)
                                        goto LineEnd2;
                                    if (line.Contains("ownership"))
                                        break;
                                }
                                // The faction or its culture must be a whole name on the ownership
                                // line. Mercenary units pass regardless of ownership.
                                tokens = line.Split(new[] { ' ', '\t', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                // Example: ownership romans_julii, slave passes for faction
                                // romans_julii; with faction romans_brutii and culture roman it
                                // fails and is logged.
                                if (!(Array.IndexOf(tokens, faction) >= 0 | Array.IndexOf(tokens, culture) >= 0 | is_mercenary))
                                {
                                    var sw1 = fi1.AppendText();
                                    sw1.WriteLine(">>ERROR! line: " + Conversions.ToString(LineCounter) + ", unit: " + '"' + unit + '"' + " does not belong to faction: " + faction);
                                    sw1.Flush();
                                    sw1.Close();
                                    var sw = fi.AppendText();
                                    sw.WriteLine(">>ERROR! line: " + Conversions.ToString(LineCounter) + ", unit: " + '"' + unit + '"' + " does not belong to faction: " + faction);
                                    sw.Flush();
                                    sw.Close();
                                    Console.WriteLine(">>ERROR! line: " + Conversions.ToString(LineCounter) + ", unit: " + '"' + unit + '"' + " does not belong to faction: " + faction);
                                }
                            LineEnd2:
                                ;
                            }
                        }
                    }
                // Every normal exit lands here: the end of the start file, or a faction missing
                // from the faction list.
                LineEnd:
                    ;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing faction or unit list or a faction, culture or
                // unit line with too few tokens, ends the scan here with its message; log lines
                // already written stay in place.
                ProjectData.SetProjectError(ex);
                Console.WriteLine(" ");
                Console.WriteLine("Exception: " + ex.Message);
                ProjectData.ClearProjectError();
            }

            // Reached after a finished scan or a caught exception; waiting for a key keeps the
            // console window open.
            Console.WriteLine("");
            Console.WriteLine("Task completed! Check ErrorLogDS.txt for all Errors.");
            Console.WriteLine("Press any key to continue . . .");
            Console.ReadKey(true);
        }
    }
}
