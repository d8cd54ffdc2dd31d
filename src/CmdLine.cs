/*
 * Parses command-line argument arrays accepting the prefixes '-', '--' and '/'. The Extract
 * methods take the array by reference and overwrite each argument they consume with an empty
 * string, so later calls skip it. ExtractNonSwitches, called last, then returns only what the
 * switch extractions left. The Get and OptionExists methods only read the array, and every
 * overload without a case flag compares case-insensitively.
 */
using System;
class CmdLine {
    /// <summary>
    /// Blanks the first argument that equals sSwitch once one prefix is removed, and returns true.
    /// The length check needs one character beyond the switch, so an unprefixed word equal to the
    /// switch never matches. Example: "--Verbose" with "verbose" is stripped to "Verbose",
    /// lowercased, and matches.
    /// </summary>
    public static bool ExtractSwitch(ref string[] Args, string sSwitch, bool bCaseSensitive) {
        string sArg;

        if (!bCaseSensitive) {
            sSwitch = sSwitch.ToLower();
        }

        for (int i = 0; i < Args.Length; i++) {
            if (Args[i] == "") continue;
            if (Args[i].Length < sSwitch.Length + 1) continue;

            sArg = Args[i];

            // "--" is tested before '-' so that both dashes are removed; otherwise "--x" would
            // compare as "-x".
            if (sArg.Substring(0, 2) == "--")
                sArg = sArg.Substring(2);
            else if (sArg[0] == '/' || sArg[0] == '-')
                sArg = sArg.Substring(1);

            if (!bCaseSensitive) sArg = sArg.ToLower();

            if (sArg == sSwitch) {
                Args[i] = "";
                return true;
            }
        }

        return false;
    }

    public static bool ExtractSwitch(ref string[] Args, string sSwitch) {
        return ExtractSwitch(ref Args, sSwitch, false);
    }

    /// <summary>
    /// Returns "" when the switch is absent, which looks the same as an empty value. The value can
    /// be the next argument or can follow the switch after ':' or '='.
    /// </summary>
    public static string ExtractSwitchValue(ref string[] Args, string sSwitch, bool bCaseSensitive) {
        string sArg, sArg2, sVal;

        if (!bCaseSensitive) {
            sSwitch = sSwitch.ToLower();
        }

        for (int i = 0; i < Args.Length; i++) {
            if (Args[i] == "") continue;
            if (Args[i].Length < sSwitch.Length + 1) continue;

            sArg = Args[i];

            if (sArg.Substring(0, 2) == "--")
                sArg = sArg.Substring(2);
            else if (sArg[0] == '/' || sArg[0] == '-')
                sArg = sArg.Substring(1);

            if (!bCaseSensitive)
                sArg2 = sArg.ToLower();
            else
                sArg2 = sArg;

            if (sArg2 == sSwitch) {
                Args[i] = "";
                // The next argument is taken as the value and blanked even when it is another
                // switch; a switch in last position yields "".
                if (i < Args.Length - 1) {
                    sVal = Args[i + 1];
                    Args[i + 1] = "";
                    return sVal;
                } else
                    return "";
            }

            // Example: "/OUT:File.txt" with "out" gives sArg2 "out:file.txt", whose remainder
            // starts with ':'. The value is cut from the unlowered sArg, so it keeps its case as
            // "File.txt". "-output" fails here because 'p' is not a separator.
            if (sArg2.Length >= sSwitch.Length && sArg2.Substring(0, sSwitch.Length) == sSwitch) {
                sArg = sArg.Substring(sSwitch.Length);
                sArg2 = sArg2.Substring(sSwitch.Length);

                if (sArg2.Length >= 1) {
                    if (sArg2[0] == ':' || sArg2[0] == '=') {
                        sVal = sArg.Substring(1);
                        Args[i] = "";
                        return sVal;
                    }
                }
            }
        }

        return "";
    }

    public static string ExtractSwitchValue(ref string[] Args, string sSwitch) {
        return ExtractSwitchValue(ref Args, sSwitch, false);
    }

    /// <summary>
    /// Moves each remaining unprefixed argument into the result in order and blanks it. Because
    /// blank entries are skipped, values already consumed by ExtractSwitchValue are not returned
    /// again.
    /// </summary>
    public static string[] ExtractNonSwitches(ref string[] Args) {
        string[] Ret = new string[0];

        for (int i = 0; i < Args.Length; i++) {
            if (Args[i].Length < 1) continue;
            if (Args[i][0] != '/' && Args[i][0] != '-') {
                Array.Resize<string>(ref Ret, Ret.Length + 1);
                Ret[Ret.Length - 1] = Args[i];
                Args[i] = "";
            }
        }

        return Ret;
    }

    /// <summary>
    /// Read-only counterpart that also returns values following a switch, since nothing marks them
    /// as consumed.
    /// </summary>
    public static string[] GetNonOptionArgs(string[] args) {
        string[] args2 = new string[0];

        foreach (string arg in args) {
            if (arg.Length < 1) continue;
            if ((arg[0] != '/') && (arg[0] != '-')) {
                Array.Resize<string>(ref args2, args2.Length + 1);
                args2[args2.Length - 1] = arg;
            }
        }

        return args2;
    }

    public static bool OptionExists(string[] args, string sOption, bool bCaseSensitive) {
        string sArg;

        foreach (string arg in args) {
            if (arg.Length >= 1) {
                if (arg[0] == '-') {
                    sArg = arg.Substring(1);

                    if (arg.Length > 1) {
                        if (arg[1] == '-') {
                            sArg = arg.Substring(2);
                        }
                    }
                } else if (arg[0] == '/') {
                    sArg = arg.Substring(1);
                } else {
                    continue;
                }

                if (bCaseSensitive) {
                    if (sArg == sOption) return true;
                } else {
                    if (sArg.ToLower() == sOption.ToLower()) return true;
                }
            }
        }

        return false;
    }

    public static bool OptionExists(string[] args, string sOption) {
        return OptionExists(args, sOption, false);
    }

    /// <summary>
    /// Returns the first unprefixed argument after the first match of sOption, or "" if there is
    /// none. Options in between are passed over, so {"-o", "-v", "out.txt"} with "o" yields
    /// "out.txt".
    /// </summary>
    public static string GetNextNonOptionArg(string[] args, string sOption, bool bCaseSensitive) {
        string sArg, retString = "";
        bool bMatched = false;

        foreach (string arg in args) {
            if (arg.Length >= 1) {
                if (arg[0] == '-') {
                    sArg = arg.Substring(1);

                    if (arg.Length > 1) {
                        if (arg[1] == '-') {
                            sArg = arg.Substring(2);
                        }
                    }
                } else if (arg[0] == '/') {
                    sArg = arg.Substring(1);
                } else {
                    if (bMatched) {
                        retString = arg;
                        break;
                    } else {
                        continue;
                    }
                }

                if (bCaseSensitive) {
                    if (sArg == sOption) bMatched = true;
                } else {
                    if (sArg.ToLower() == sOption.ToLower()) bMatched = true;
                }
            }
        }

        return retString;
    }

    public static string GetNextNonOptionArg(string[] args, string sOption) {
        return GetNextNonOptionArg(args, sOption, false);
    }
}
