/*
 * Cross-checks the units that faction and rebel definitions recruit against a unit definition
 * file, and logs the results. For each faction header in data/descr_sm_factions.txt it reads the
 * faction and culture names. It then scans data/export_descr_buildings.txt for recruit lines whose
 * factions list names either one, and looks up each recruited unit by rescanning
 * data/export_descr_unit.txt for its type, attributes and ownership lines. A second pass runs the
 * same lookup for each unit line in data/descr_rebel_factions.txt. Results go to ScanLogEDB.txt,
 * which also gets OK lines, and to ErrorLogEDB.txt, which gets headers, warnings, errors and
 * stops; errors and stops are also shown on the console.
 */
using System;
using System.IO;
using System.Linq;

namespace EDB_UnitValidator
{
    static class EDBMainModule
    {
        [STAThread]
        public static void Main()
        {
            Console.Title = "Unit Validator © by SolsaNor v1.4";
            Console.WindowWidth = 92;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("Validator © by SolsaNor");
            Console.ResetColor();

            Console.WriteLine("Opening Stream... export_descr_buildings.txt");

            FileInfo testDescriptor = My.MyProject.Computer.FileSystem.GetFileInfo(@"data\descr_sm_factions.txt");
            testDescriptor = My.MyProject.Computer.FileSystem.GetFileInfo(@"data\export_descr_buildings.txt");
            testDescriptor = My.MyProject.Computer.FileSystem.GetFileInfo(@"data\export_descr_unit.txt");

            try
            {
                // The factions file drives the outer loop, and this using block closes it on every
                // exit, including an exception handled by the catch at the end.
                using (StreamReader faction = new StreamReader("data/descr_sm_factions.txt"))
                {
                    string currentFaction = "none", unitName = "none", currentCulture = "none";
                    // Old logs are removed first so each run starts from empty files; the FileInfo
                    // objects below are created after the deletion, so their Exists checks are
                    // false and both headers get written.
                    if (My.MyProject.Computer.FileSystem.FileExists("ErrorLogEDB.txt")) { My.MyProject.Computer.FileSystem.DeleteFile("ErrorLogEDB.txt"); }
                    if (My.MyProject.Computer.FileSystem.FileExists("ScanLogEDB.txt")) { My.MyProject.Computer.FileSystem.DeleteFile("ScanLogEDB.txt"); }
                    FileInfo file = new FileInfo("ScanLogEDB.txt");
                    if (!file.Exists)
                    {
                        // CreateText makes the file and writes a header of dashes around the
                        // current local time. The writer is closed here so that each later message
                        // can reopen the file with AppendText.
                        StreamWriter strWrt = file.CreateText();
                        strWrt.WriteLine("--------------------------------------");
                        strWrt.WriteLine("--------------------------------------");
                        strWrt.WriteLine(DateTime.Now);
                        strWrt.WriteLine("--------------------------------------");
                        strWrt.WriteLine("--------------------------------------");
                        strWrt.Flush();
                        strWrt.Close();
                    }
                    FileInfo file2 = new FileInfo("ErrorLogEDB.txt");
                    if (!file2.Exists)
                    {
                        StreamWriter strWrt = file2.CreateText();
                        strWrt.WriteLine("--------------------------------------");
                        strWrt.WriteLine("--------------------------------------");
                        strWrt.WriteLine(DateTime.Now);
                        strWrt.WriteLine("--------------------------------------");
                        strWrt.WriteLine("--------------------------------------");
                        strWrt.Flush();
                        strWrt.Close();
                    }
                    // Each pass of this loop handles one faction: find its header, check and read
                    // its culture line, then scan the whole buildings file for it. It ends at end
                    // of file or at the first faction whose next non-comment line is not a culture
                    // line.
                    while (true)
                    {
                        string[] quote = new string[] { "\"" };
                        string[] props;

                        String tmp;     // Holds the line currently read.

                        char[] separator = new char[] { ' ', '\t', ';' };
                        // Lines are skipped until one starts with "faction"; a null read leaves
                        // this inner loop, and the check after it ends the faction pass.
                        do
                        {
                            tmp = faction.ReadLine();
                            if (tmp == null) { break; }
                        } while (!tmp.StartsWith("faction"));
                        if (tmp == null) { break; }
                        // Splitting on spaces, tabs and semicolons makes the name the second
                        // token. For example, "faction  alpha_tribe ; note" gives faction,
                        // alpha_tribe, note, so currentFaction is alpha_tribe. A header with no
                        // name throws IndexOutOfRangeException, which the catch at the end
                        // reports.
                        props = tmp.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                        currentFaction = props[1];

                        // The line after the faction header is expected to name its culture, with
                        // comment lines skipped. At end of file tmp becomes null, and the faction
                        // pass ends.
                        do
                        {
                            tmp = faction.ReadLine();
                        } while (tmp != null && tmp.StartsWith(";"));
                        if (tmp != null && tmp.StartsWith("culture"))
                        {
                            // Everything is okay, this file is defined correctly. We can continue safely.
                        }
                        else if (tmp != null && !tmp.StartsWith("culture"))
                        {
                            // A non-culture line ends the whole faction pass, not just this
                            // faction. The stop message goes to both logs and the console, and
                            // control moves on to the rebel pass.
                            StreamWriter strWrt = file.AppendText();
                            strWrt.WriteLine(">>STOP! Faction: " + currentFaction + " expected 'culture', found: " + tmp);
                            strWrt.Flush();
                            strWrt.Close();
                            StreamWriter strWrt2 = file2.AppendText();
                            strWrt2.WriteLine(">>STOP! Faction: " + currentFaction + " expected 'culture', found: " + tmp);
                            strWrt2.Flush();
                            strWrt2.Close();
                            Console.WriteLine(">>STOP! Faction: " + currentFaction + " expected 'culture', found: " + tmp);
                            break;
                        }
                        else if (tmp == null)
                        {
                            break;
                        }

                        // This uses the same split as the header, so "culture  northern" gives
                        // currentCulture = northern.
                        props = tmp.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                        currentCulture = props[1];
                        Console.WriteLine("Scanning: " + currentFaction + "..." + currentCulture + "...");
                        if (tmp != null)
                        {
                            using StreamReader buildings = new StreamReader("data/export_descr_buildings.txt");
                            // cnt is incremented right after each read, so it holds the 1-based
                            // number of the buildings line being checked and is used in each
                            // message for it.
                            long cnt = 0L;
                            while (true)
                            {
                                tmp = buildings.ReadLine();
                                cnt += 1L;
                                // Scan the buildings file for recruit lines that require this faction or its culture.
                                if (tmp == null) { break; }
                                // && binds tighter than ||, so a line qualifies when it contains
                                // "recruit ", "requires " and "factions" together with the faction
                                // or the culture name followed directly by a comma. For example,
                                // "factions { alpha_tribe, }" matches alpha_tribe, but "{
                                // alpha_tribe }" with no comma does not.
                                if (tmp.Contains("recruit ") && tmp.Contains("requires ") && tmp.Contains("factions") && tmp.Contains(currentFaction + ",") || tmp.Contains("recruit ") && tmp.Contains("requires ") && tmp.Contains("factions") && tmp.Contains(currentCulture + ","))
                                {
                                    // Splitting on double quotes puts the quoted unit name in
                                    // element 1. For example, recruit "spear men" 0 requires
                                    // factions { alpha_tribe, } gives recruit , spear men and the
                                    // rest, so unitName is spear men, with its space kept.
                                    props = tmp.Split(quote, StringSplitOptions.RemoveEmptyEntries);
                                    unitName = props[1];
                                    // A line that names both the faction and its culture is
                                    // reported as an error, but its unit is still looked up below.
                                    if (tmp.Contains(currentFaction + ",") && tmp.Contains(currentCulture + ","))
                                    {
                                        StreamWriter strWrt = file.AppendText();
                                        strWrt.WriteLine(">>ERROR! line: " + Convert.ToString(cnt) + ", faction: '" + currentFaction + "' and its culture: '" + currentCulture + "' can't exist together");
                                        strWrt.Flush();
                                        strWrt.Close();
                                        StreamWriter strWrt2 = file2.AppendText();
                                        strWrt2.WriteLine(">>ERROR! line: " + Convert.ToString(cnt) + ", faction: '" + currentFaction + "' and its culture: '" + currentCulture + "' can't exist together");
                                        strWrt2.Flush();
                                        strWrt2.Close();
                                        Console.WriteLine(">>ERROR! line: " + Convert.ToString(cnt) + ", faction: '" + currentFaction + "' and its culture: '" + currentCulture + "' can't exist together");
                                    }
                                    if (tmp == null) { break; }
                                    // The unit file is reopened from the start for every recruit
                                    // line, so each lookup is a full linear scan. This reader is
                                    // closed when the line's checks end.
                                    using StreamReader EDU = new StreamReader("data/export_descr_unit.txt");
                                    // declared records a failed lookup, because the break inside
                                    // the do-while leaves only that loop. The continue below then
                                    // goes to the next buildings line, and the EDU reader is
                                    // disposed as its block is left.
                                    bool declared = true;
                                    // A unit is found at the first line that contains "type" and
                                    // whose text before any semicolon, with trailing whitespace
                                    // trimmed, ends with two spaces and the name. For example,
                                    // "type         spear men ; note" trims to "type         spear
                                    // men", which ends with "  spear men". Reaching end of file
                                    // instead logs the unit as undeclared.
                                    do
                                    {
                                        tmp = EDU.ReadLine();
                                        if (tmp == null)
                                        {
                                            StreamWriter strWrt = file.AppendText();
                                            strWrt.WriteLine(">>ERROR! line: " + Convert.ToString(cnt) + ", unit: \"" + unitName + "\" is not declared in EDU!! ");
                                            strWrt.Flush();
                                            strWrt.Close();
                                            StreamWriter strWrt2 = file2.AppendText();
                                            strWrt2.WriteLine(">>ERROR! line: " + Convert.ToString(cnt) + ", unit: \"" + unitName + "\" is not declared in EDU!! ");
                                            strWrt2.Flush();
                                            strWrt2.Close();
                                            Console.WriteLine(">>ERROR! line: " + Convert.ToString(cnt) + ", unit: \"" + unitName + "\" is not declared in EDU!! ");
                                            declared = false;
                                            break;
                                        }
                                    } while (!(tmp.Contains("type") && tmp.Split(';')[0].TrimEnd().EndsWith("  " + unitName)));
                                    if (!declared) { continue; }
                                    bool ismerc = false;
                                    // The attributes and ownership lines are read after the type
                                    // line. If either is absent before end of file, the unit is
                                    // left unchecked and the loop moves on to the next line.
                                    do
                                    {
                                        tmp = EDU.ReadLine();
                                    } while (tmp != null && !tmp.StartsWith("attributes"));
                                    if (tmp == null) { continue; }
                                    // A unit counts as a mercenary when its attributes line
                                    // contains mercenary_unit; this only turns a missing ownership
                                    // from an error into a warning.
                                    if (tmp.Contains("mercenary_unit"))
                                    {
                                        ismerc = true;
                                    }
                                    // Unlike the attributes search, this one accepts "ownership"
                                    // anywhere in a line, not only at its start.
                                    do
                                    {
                                        tmp = EDU.ReadLine();
                                    } while (tmp != null && !tmp.Contains("ownership"));
                                    if (tmp == null) { continue; }
                                    // Ownership passes if the faction or the culture is a whole
                                    // name on the line.
                                    props = tmp.Split(new char[] { ' ', '\t', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    // Enumerable.Contains compares whole tokens. For example,
                                    // "ownership alpha_tribe, northern" splits into ownership,
                                    // alpha_tribe and northern, so faction alpha_tribe passes but
                                    // a faction named alpha would not.
                                    if (props.Contains(currentFaction) || props.Contains(currentCulture))
                                    {
                                        // Passing units are written to the scan log only, not to
                                        // the error log or the console.
                                        StreamWriter strWrt = file.AppendText();
                                        strWrt.WriteLine(Convert.ToString(cnt) + " " + currentFaction + " \"" + unitName + "\" OK");
                                        strWrt.Flush();
                                        strWrt.Close();
                                    }
                                    else if (ismerc)
                                    {
                                        // Mercenary warnings go to both logs but are not shown on
                                        // the console.
                                        StreamWriter strWrt = file.AppendText();
                                        strWrt.WriteLine(">>WARNING! line: " + Convert.ToString(cnt) + ", merc: \"" + unitName + "\" does not have ownership for " + currentFaction);
                                        strWrt.Flush();
                                        strWrt.Close();
                                        StreamWriter strWrt2 = file2.AppendText();
                                        strWrt2.WriteLine(">>WARNING! line: " + Convert.ToString(cnt) + ", merc: \"" + unitName + "\" does not have ownership for " + currentFaction);
                                        strWrt2.Flush();
                                        strWrt2.Close();
                                    }
                                    else
                                    {
                                        // A non-mercenary unit owned by neither the faction nor
                                        // its culture is an error, written to both logs and the
                                        // console.
                                        StreamWriter strWrt = file.AppendText();
                                        strWrt.WriteLine(">>ERROR! line: " + Convert.ToString(cnt) + ", unit: \"" + unitName + "\" does not belong to faction: " + currentFaction);
                                        strWrt.Flush();
                                        strWrt.Close();
                                        StreamWriter strWrt2 = file2.AppendText();
                                        strWrt2.WriteLine(">>ERROR! line: " + Convert.ToString(cnt) + ", unit: \"" + unitName + "\" does not belong to faction: " + currentFaction);
                                        strWrt2.Flush();
                                        strWrt2.Close();
                                        Console.WriteLine(">>ERROR! line: " + Convert.ToString(cnt) + ", unit: \"" + unitName + "\" does not belong to faction: " + currentFaction);
                                    }
                                }
                            }
                            // After the buildings file is exhausted, the buildings reader opened
                            // above is closed and the outer loop reads the next faction.
                            continue;
                        }
                        break;
                    }
                    // From here on, currentFaction and currentCulture keep the last faction read,
                    // so rebel units are checked against that faction only.
                    StreamWriter strWrtZ = file.AppendText();
                    strWrtZ.WriteLine("");
                    strWrtZ.WriteLine("------------------------------------------");
                    strWrtZ.WriteLine("Opening Stream... descr_rebel_factions.txt");
                    strWrtZ.Flush();
                    strWrtZ.Close();
                    StreamWriter strWrtZ2 = file2.AppendText();
                    strWrtZ2.WriteLine("");
                    strWrtZ2.WriteLine("------------------------------------------");
                    strWrtZ2.WriteLine("Opening Stream... descr_rebel_factions.txt");
                    strWrtZ2.Flush();
                    strWrtZ2.Close();
                    Console.WriteLine("");
                    Console.WriteLine("------------------------------------------");
                    Console.WriteLine("Opening Stream... descr_rebel_factions.txt");
                    using StreamReader rebel_faction = new StreamReader("data/descr_rebel_factions.txt");
                    // cnt2 is incremented before each read, so it stays the 1-based number of the
                    // line read even when a continue skips the rest of the loop body.
                    long cnt2 = 0L;
                    string tmp2;
                    // Rebel lines are split on tabs only, once a space after the unit keyword is
                    // made a tab, so a unit name with spaces stays whole up to the next tab.
                    char[] separator2 = new char[] { '\t' };
                    string[] props2;
                    // Write leaves the cursor on this line, so the progress stars from chance
                    // lines follow the faction and culture names.
                    Console.Write("Scanning: " + currentFaction + "..." + currentCulture + "...");
                    // seenlog becomes true once an error has been printed since the last star, so
                    // that only the first error after a run of stars needs to start a fresh
                    // console line.
                    bool seenlog = false;
                    while (true)
                    {
                        cnt2 += 1L;
                        tmp2 = rebel_faction.ReadLine();
                        if (tmp2 == null) { break; }
                        // Each chance line prints one star as progress and resets seenlog; the
                        // line is not otherwise used.
                        if (tmp2.StartsWith("chance")) { Console.Write("*"); seenlog = false; }
                        if (tmp2.StartsWith("unit"))
                        {
                            // Replacing "unit " with "unit" and a tab lets a tab-only split
                            // separate the keyword. For example, "unit spear men" followed by a
                            // tab and "exp 1" becomes unit, spear men, exp 1, and Trim then strips
                            // any spaces left around the name.
                            props2 = tmp2.Replace("unit ", "unit\t").Split(separator2, StringSplitOptions.RemoveEmptyEntries);
                            unitName = props2[1].Trim();
                            // As in the buildings pass, the unit file is reopened for each rebel
                            // unit and closed after it.
                            using StreamReader EDU = new StreamReader("data/export_descr_unit.txt");
                            bool declared = true;
                            // The lookup rule is the same as in the buildings pass: the first line
                            // containing "type" whose text before a semicolon, with trailing
                            // whitespace trimmed, ends with two spaces and the unit name.
                            do
                            {
                                tmp2 = EDU.ReadLine();
                                if (tmp2 == null)
                                {
                                    StreamWriter strWrt = file.AppendText();
                                    strWrt.WriteLine(">>ERROR! line: " + Convert.ToString(cnt2) + ", unit: \"" + unitName + "\" is not declared in EDU!! ");
                                    strWrt.Flush();
                                    strWrt.Close();
                                    StreamWriter strWrt2 = file2.AppendText();
                                    strWrt2.WriteLine(">>ERROR! line: " + Convert.ToString(cnt2) + ", unit: \"" + unitName + "\" is not declared in EDU!! ");

                                    strWrt2.Flush();
                                    strWrt2.Close();
                                    // A new console line is started only if no earlier error has
                                    // already broken the current line of stars.
                                    if (!(seenlog)) { Console.WriteLine(""); }
                                    Console.WriteLine(">>ERROR! line: " + Convert.ToString(cnt2) + ", unit: \"" + unitName + "\" is not declared in EDU!! ");
                                    seenlog = true;
                                    declared = false;
                                    break;
                                }
                            } while (!(tmp2.Contains("type") && tmp2.Split(';')[0].TrimEnd().EndsWith("  " + unitName)));
                            // continue goes to the next rebel line, and the EDU reader is disposed
                            // as its block is left.
                            if (!declared) { continue; }
                            bool ismerc = false;
                            do
                            {
                                tmp2 = EDU.ReadLine();
                            } while (tmp2 != null && !tmp2.StartsWith("attributes"));
                            if (tmp2 == null) { continue; }
                            if (tmp2.Contains("mercenary_unit"))
                            {
                                ismerc = true;
                            }
                            // Here the ownership line must start with "ownership", while the
                            // buildings pass accepts the word anywhere in a line.
                            do
                            {
                                tmp2 = EDU.ReadLine();
                            } while (tmp2 != null && !tmp2.StartsWith("ownership"));
                            if (tmp2 == null) { continue; }
                            props2 = tmp2.Split(new char[] { ' ', '\t', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                            // Ownership is checked against the faction and culture left over from
                            // the faction pass, with whole-token matching as in the buildings
                            // pass.
                            if (props2.Contains(currentFaction) || props2.Contains(currentCulture))
                            {
                                StreamWriter strWrt = file.AppendText();
                                strWrt.WriteLine(Convert.ToString(cnt2) + " " + currentFaction + " \"" + unitName + "\" OK");
                                strWrt.Flush();
                                strWrt.Close();
                            }
                            else if (ismerc)
                            {
                                StreamWriter strWrt = file.AppendText();
                                strWrt.WriteLine(">>WARNING! line: " + Convert.ToString(cnt2) + ", merc: \"" + unitName + "\" does not have ownership for " + currentFaction);
                                strWrt.Flush();
                                strWrt.Close();
                                StreamWriter strWrt2 = file2.AppendText();
                                strWrt2.WriteLine(">>WARNING! line: " + Convert.ToString(cnt2) + ", merc: \"" + unitName + "\" does not have ownership for " + currentFaction);
                                strWrt2.Flush();
                                strWrt2.Close();
                            }
                            else
                            {
                                StreamWriter strWrt = file.AppendText();
                                strWrt.WriteLine(">>ERROR! line: " + Convert.ToString(cnt2) + ", unit: \"" + unitName + "\" does not belong to faction: " + currentFaction);
                                strWrt.Flush();
                                strWrt.Close();
                                StreamWriter strWrt2 = file2.AppendText();
                                strWrt2.WriteLine(">>ERROR! line: " + Convert.ToString(cnt2) + ", unit: \"" + unitName + "\" does not belong to faction: " + currentFaction);
                                strWrt2.Flush();
                                strWrt2.Close();
                                // As with undeclared units, the first ownership error after a run
                                // of stars first breaks the console line.
                                if (!(seenlog)) { Console.WriteLine(""); }
                                Console.WriteLine(">>ERROR! line: " + Convert.ToString(cnt2) + ", unit: \"" + unitName + "\" does not belong to faction: " + currentFaction);
                                seenlog = true;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(" ");
                Console.WriteLine("Exception: " + exception.Message);
            }
            Console.WriteLine("");
            Console.WriteLine("");
            Console.WriteLine("Task completed! Check ErrorLogEDB.txt for all Errors.");
            Console.WriteLine("Press any key to continue . . .");
            // ReadKey(true) waits for one key without echoing it, which keeps the console open
            // until the summary has been read.
            Console.ReadKey(true);
        }
    }
}
