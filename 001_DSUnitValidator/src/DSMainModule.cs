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
            ConsoleKeyInfo keyPressed;
            string wp = "Working directory: data\\world\\maps\\campaign\\";

            Console.Write(wp);
            System.IO.FileInfo file1;
            string pp = "none";
            pp = Console.ReadLine();
            while (pp != "quit")
            {
                System.IO.DirectoryInfo wp1 = new System.IO.DirectoryInfo("data/world/maps/campaign/" + pp + "/");
                System.IO.FileInfo descr_strattxt = new System.IO.FileInfo("data/world/maps/campaign/" + pp + "/descr_strat.txt");
                string currentPath = wp1.FullName;
                if (wp1.Exists)
                {
                    if (descr_strattxt.Exists)
                        break;
                    else
                        Console.WriteLine("No descr_strat.txt here");
                }
                else
                    Console.WriteLine("No such path");
                Console.Write(wp);
                pp = Console.ReadLine();
            }
            if (pp == "quit")
            {
                ProjectData.EndApp();
            }

            Console.WriteLine("Opening Stream..." + "\\" + pp + "\\descr_strat.txt");
            file1 = My.MyProject.Computer.FileSystem.GetFileInfo("data\\world\\maps\\campaign\\" + pp + "\\descr_strat.txt");
            file1 = My.MyProject.Computer.FileSystem.GetFileInfo("data\\descr_sm_factions.txt");
            file1 = My.MyProject.Computer.FileSystem.GetFileInfo("data\\export_descr_unit.txt");

            try
            {
                using (System.IO.StreamReader activity_stream = new System.IO.StreamReader("data/world/maps/campaign/" + pp + "/descr_strat.txt"))
                {
                    string line_double;
                    string s;
                    char[] ss;
                    string[] trimmed_string;
                    string[] trimmed_string1;
                    string[] trimmed_string2;
                    int LineCounter = 0;
                    string faction;
                    string culture;
                    System.IO.StreamReader faction_stream;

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

                    while (true)
                    {
                        line_double = activity_stream.ReadLine();
                        LineCounter++;
                        if (line_double == null)
                            goto LineEnd;                        
                        // The start file is read only until the first line beginning with a bare
                        // "faction"; keys such as "faction_x" or "x_faction" are excluded so they
                        // do not count as a faction block. If none is found, nothing is checked
                        // and the run ends with the logs holding only their headers.
                        if ((line_double.Contains("faction") & line_double.StartsWith("faction") & !line_double.Contains("faction_") & !line_double.Contains("_faction")))
                            break;
                    }

                    while (true)
                    {
                        ss = new[] { ' ', '\t', ';', ',' };
                        trimmed_string2 = line_double.Split(ss, StringSplitOptions.RemoveEmptyEntries);
                        // The faction name is the second token after splitting on spaces, tabs,
                        // semicolons and commas; a "faction" line with no name throws here and
                        // ends the scan through the catch below.
                        faction = trimmed_string2[1];
                        // The faction list is reopened for every faction, and closed once the
                        // faction's entry has been read.
                        faction_stream = new System.IO.StreamReader("data/descr_sm_factions.txt");
                        
                        while (true)
                        {
                            line_double = faction_stream.ReadLine();
                            if (line_double == null)
                                goto LineEnd;
                            // The faction must be a whole name on the line. If no entry matches,
                            // the whole scan ends, not just this faction.
                            if (line_double.Contains("faction") & Array.IndexOf(line_double.Split(ss, StringSplitOptions.RemoveEmptyEntries), faction) >= 0)
                                break;
                        }

                        while (true)
                        {
                            line_double = faction_stream.ReadLine();
                            // Comment lines starting with ";" directly after the faction entry are
                            // skipped. The first other line is expected to be the culture line.
                            if (line_double == null || line_double.StartsWith(";") == false)
                                break;
                        }
                        faction_stream.Close();
                        if (line_double != null && line_double.StartsWith("culture"))
                        {
                            // no need to enter here
                        }
                        else if (line_double != null && !line_double.StartsWith("culture"))
                        {
                            // A missing culture line is reported but not fatal. The second token
                            // of whatever line was found is then used as the culture, and a line
                            // with fewer than two tokens throws below.
                            var ccu2 = fi.AppendText();
                            ccu2.WriteLine(">>STOP! Faction: " + faction + " expected 'culture', found: " + line_double);
                            ccu2.Flush();
                            ccu2.Close();
                            var ccu3 = fi1.AppendText();
                            ccu3.WriteLine(">>STOP! Faction: " + faction + " expected 'culture', found: " + line_double);
                            ccu3.Flush();
                            ccu3.Close();
                            Console.WriteLine(">>STOP! Faction: " + faction + " expected 'culture', found: " + line_double);
                        }
                        else if (line_double == null)
                            goto LineEnd;

                        trimmed_string1 = line_double.Split(ss, StringSplitOptions.RemoveEmptyEntries);
                        culture = trimmed_string1[1];

                        Console.WriteLine("Scanning: " + faction + "..." + culture + "...");
                        while (true)
                        {
                            LineCounter++;
                            line_double = activity_stream.ReadLine();
                            if (line_double == null)
                                goto LineEnd;
                            // A new faction line ends this faction's unit scan, and the outer loop
                            // restarts with that same line as the next faction.
                            if (line_double.Contains("faction") & line_double.StartsWith("faction") & !line_double.Contains("faction_") & !line_double.Contains("_faction"))
                                break;

                            // Any uncommented line containing "unit" counts as a starting unit,
                            // including lines where "unit" is part of a longer word.
                            if ((line_double.Contains("unit") & !line_double.StartsWith(";")))
                            {
                                ss = new[] { '\t', ';' };
                                // Only tabs and semicolons split here, once a space after the unit
                                // keyword is made a tab, so a unit name with spaces stays whole up
                                // to the next tab.
                                trimmed_string = line_double.Replace("unit ", "unit\t").Split(ss, StringSplitOptions.RemoveEmptyEntries);
                                // Every scanned unit name is logged to the scan log only, before
                                // it is checked.
                                s = trimmed_string[1].Trim();

                                var ccu = fi.AppendText();
                                ccu.WriteLine(s);
                                ccu.Flush();
                                ccu.Close();

                                bool is_mercenary = false;
                                // A "Do Forever" Loop
                                using System.IO.StreamReader current_units = new System.IO.StreamReader("data/export_descr_unit.txt");
                                while (true)
                                {
                                    line_double = current_units.ReadLine();
                                    if (line_double == null)
                                    {
                                        var yyu5 = fi.AppendText();
                                        // LineCounter counts lines of the start file read so far,
                                        // so it points at the unit's line there, not at the unit
                                        // list.
                                        yyu5.WriteLine(">>ERROR! line: " + Conversions.ToString(LineCounter) + ", unit: " + '"' + s + '"' + " is not declared in EDU!! ");
                                        yyu5.Flush();
                                        yyu5.Close();
                                        var yyu4 = fi1.AppendText();
                                        yyu4.WriteLine(">>ERROR! line: " + Conversions.ToString(LineCounter) + ", unit: " + '"' + s + '"' + " is not declared in EDU!! ");
                                        yyu4.Flush();
                                        yyu4.Close();
                                        Console.WriteLine(">>ERROR! line: " + Conversions.ToString(LineCounter) + ", unit: " + '"' + s + '"' + " is not declared in EDU!! ");
                                        // An unknown unit skips only its own ownership check; the
                                        // scan goes on with the next start-file line.
                                        goto LineEnd2;
                                    }
                                    // A unit entry's "type" line must end with the name preceded by
                                    // two spaces, a comment and trailing blanks aside.
                                    if ((line_double.Split(';')[0].TrimEnd().EndsWith("  " + s) & line_double.Contains("type")))
                                        break;
                                }

                                // Get to the attributes field and look for mercanary
                                while (true)
                                {
                                    line_double = current_units.ReadLine();
                                    // An entry with no "attributes" line before the end of the
                                    // file is left unchecked, like one with no "ownership" line.
                                    if (line_double == null)
                                        goto LineEnd2;
                                    if (line_double.StartsWith("attributes"))
                                        break;
                                }
                                // Only the first "attributes" line after the matched type line is
                                // used, which assumes each entry lists its attributes before the
                                // next entry starts.
                                if (line_double.Contains("mercenary_unit"))
                                {
                                    is_mercenary = true;
                                }

                                while (true)
                                {
                                    line_double = current_units.ReadLine();
                                    // Running out of lines before "ownership" skips only this
                                    // unit's check.
                                    if (line_double == null)
                                        goto LineEnd2;
                                    if (line_double.Contains("ownership"))
                                        break;
                                }
                                // The faction or its culture must be a whole name on the ownership
                                // line. Mercenary units pass regardless of ownership.
                                trimmed_string = line_double.Split(new[] { ' ', '\t', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                if (!(Array.IndexOf(trimmed_string, faction) >= 0 | Array.IndexOf(trimmed_string, culture) >= 0 | is_mercenary == true))
                                {
                                    var yyu3 = fi1.AppendText();
                                    yyu3.WriteLine(">>ERROR! line: " + Conversions.ToString(LineCounter) + ", unit: " + '"' + s + '"' + " does not belong to faction: " + faction);
                                    yyu3.Flush();
                                    yyu3.Close();
                                    var yyu7 = fi.AppendText();
                                    yyu7.WriteLine(">>ERROR! line: " + Conversions.ToString(LineCounter) + ", unit: " + '"' + s + '"' + " does not belong to faction: " + faction);
                                    yyu7.Flush();
                                    yyu7.Close();
                                    Console.WriteLine(">>ERROR! line: " + Conversions.ToString(LineCounter) + ", unit: " + '"' + s + '"' + " does not belong to faction: " + faction);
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
                // Any exception, such as a missing data file or a short line, stops all remaining
                // checks. Only its message is shown, and the logs keep what was written so far.
                ProjectData.SetProjectError(ex);
                var ex1 = ex;
                Console.WriteLine(" ");
                Console.WriteLine("Exception: " + ex1.Message);
                ProjectData.ClearProjectError();
            }

            Console.WriteLine("");
            Console.WriteLine("Task completed! Check ErrorLogDS.txt for all Errors.");
            Console.WriteLine("Press any key to continue . . .");
            keyPressed = Console.ReadKey(true);
        }
    }
}
