/*
 * Tests the helpers that work without a window: command-line parsing, INI reading and writing, the
 * ports.dat name table, language string lookup and the XML settings store. Most tests call the
 * helpers directly. LoadPortsDat and the language test depend on the current directory or
 * LanguagePath, which the tests point at Ui.BinDir and restore afterwards. Temporary paths come
 * from TempFile and are deleted when a test ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace OPView.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Returns a unique path in the temp folder without creating anything there.
        /// </summary>
        private static string TempFile()
        {
            return Path.Combine(Path.GetTempPath(), "opview-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void CmdLine_Rules()
        {
            // Mixes the prefixes --, / and -, and value forms with a colon, with an equals sign,
            // and in the following argument.
            string[] args = { "--Portable", "/out:a.txt", "-lang", "English", "file1", "/x=1" };
            // The match ignores case and the prefix, and a consumed argument becomes "" rather
            // than being removed, so positions stay stable.
            Assert.True(CmdLine.ExtractSwitch(ref args, "portable"));
            Assert.Equal("", args[0]);
            // The switch was blanked by the previous call, so it is no longer found.
            Assert.False(CmdLine.ExtractSwitch(ref args, "portable"));
            Assert.False(CmdLine.ExtractSwitch(ref args, "Portable", true));
            Assert.Equal("a.txt", CmdLine.ExtractSwitchValue(ref args, "out"));
            Assert.Equal("English", CmdLine.ExtractSwitchValue(ref args, "LANG"));
            Assert.Equal(new[] { "", "", "", "", "file1", "/x=1" }, args);
            // A switch that isn't present gives "" rather than null.
            Assert.Equal("", CmdLine.ExtractSwitchValue(ref args, "o"));
            Assert.Equal("1", CmdLine.ExtractSwitchValue(ref args, "x"));
            // Only the remaining plain arguments are returned, and they are blanked as well, which
            // leaves the whole array empty strings.
            Assert.Equal(new[] { "file1" }, CmdLine.ExtractNonSwitches(ref args));
            Assert.Equal(new[] { "", "", "", "", "", "" }, args);

            // These functions take the array by value and don't blank anything, so one array
            // serves all four checks.
            string[] given = { "/a", "b", "-c", "--d", "e" };
            Assert.Equal(new[] { "b", "e" }, CmdLine.GetNonOptionArgs(given));
            Assert.True(CmdLine.OptionExists(given, "D"));
            Assert.False(CmdLine.OptionExists(given, "b"));
            // "--d" counts as an option and is skipped, so the next plain argument after -c is
            // "e". An unknown option gives "".
            Assert.Equal("e", CmdLine.GetNextNonOptionArg(given, "c"));
            Assert.Equal("", CmdLine.GetNextNonOptionArg(given, "z"));
        }

        [Fact]
        public void Ini_WriteAndReadRoundTrip_TwoSections()
        {
            // The code hands over Windows paths; the stub turns the backslashes into slashes.
            string sDir = TempFile();
            Directory.CreateDirectory(sDir);
            string sFile = sDir + @"\test.ini";
            // Values sit at the limits of each type (Int32 and Int64 minimum, UInt32 and UInt64
            // maximum) to show they round-trip without overflow or lost sign.
            Assert.True(INI.WriteString(sFile, "Main", "Text", "a b=c"));
            Assert.True(INI.WriteInt32(sFile, "Main", "Int", -2147483648));
            Assert.True(INI.WriteInt64(sFile, "Export", "Long", -9223372036854775808));
            Assert.True(INI.WriteUInt32(sFile, "Export", "UInt", 4294967295));
            Assert.True(INI.WriteUInt64(sFile, "Main", "ULong", 18446744073709551615));
            Assert.True(INI.WriteBoolean(sFile, "Export", "Bool", true));
            Assert.True(INI.WriteString(sFile, "main", "TEXT", "new"));

            Assert.Equal("new", INI.ReadString(sFile, "MAIN", "text", ""));
            Assert.Equal(-2147483648, INI.ReadInt32(sFile, "Main", "Int", 0));
            Assert.Equal(-9223372036854775808, INI.ReadInt64(sFile, "Export", "Long", 0));
            Assert.Equal(4294967295u, INI.ReadUInt32(sFile, "Export", "UInt", 0));
            Assert.Equal(18446744073709551615ul, INI.ReadUInt64(sFile, "Main", "ULong", 0));
            Assert.True(INI.ReadBoolean(sFile, "Export", "Bool", false));
            // Reads the file directly from disk to check its layout rather than the values.
            string[] aLines = File.ReadAllLines(Path.Combine(sDir, "test.ini"));
            Assert.Single(aLines, l => l.Trim() == "[Main]");
            Assert.Single(aLines, l => l.ToLower().StartsWith("text="));
            Directory.Delete(sDir, true);
        }

        [Fact]
        public void Ini_MissingOrUnparsable_GiveDefault_BooleanForms()
        {
            // The file doesn't exist yet, so every read must return the default passed in.
            string sFile = TempFile();
            Assert.Equal("dflt", INI.ReadString(sFile, "Main", "Key", "dflt"));
            Assert.Equal(7, INI.ReadInt32(sFile, "Main", "Key", 7));
            // "x12" can't be parsed as a number, so both the signed and the unsigned read fall
            // back to their defaults.
            INI.WriteString(sFile, "Main", "Bad", "x12");
            Assert.Equal(7, INI.ReadInt32(sFile, "Main", "Bad", 7));
            Assert.Equal(5u, INI.ReadUInt32(sFile, "Main", "Bad", 5));
            Assert.Equal("dflt", INI.ReadString(sFile, "Main", "Missing", "dflt"));
            Assert.Equal("dflt", INI.ReadString(sFile, "Other", "Bad", "dflt"));

            // Each read passes the opposite of the expected value as its default, so a returned
            // default would fail. A nonzero number such as -1 counts as true, and "true" and
            // "FALSE" are matched regardless of case.
            foreach (var pair in new Dictionary<string, bool> { { "0", false }, { "1", true }, { "-1", true }, { "true", true }, { "FALSE", false } }) {
                INI.WriteString(sFile, "Main", "Flag", pair.Key);
                Assert.Equal(pair.Value, INI.ReadBoolean(sFile, "Main", "Flag", !pair.Value));
            }
            Assert.True(INI.ReadBoolean(sFile, "Main", "Bad", true));
            File.Delete(sFile);
        }

        [Fact]
        public void LoadPortsDat_AndGetPortName()
        {
            // LoadPortsDat reads ports.dat from the current directory, which must be the program
            // folder.
            Directory.SetCurrentDirectory(Ui.BinDir);
            HlpMain.PortNames.Clear();
            Assert.True(HlpMain.LoadPortsDat());
            Assert.Equal("ssh", HlpMain.GetPortName("22"));
            // A port with no known name is shown as its number.
            Assert.Equal("65000", HlpMain.GetPortName("65000"));
            // Loading again over a filled table still succeeds.
            Assert.True(HlpMain.LoadPortsDat());

            string sDir = TempFile();
            Directory.CreateDirectory(sDir);
            // The first line has no tab and must be skipped, so only 8080 gets an entry.
            File.WriteAllText(Path.Combine(sDir, "ports.dat"), "no tab here\n8080\thttp-alt\n");
            Directory.SetCurrentDirectory(sDir);
            HlpMain.PortNames.Clear();
            Assert.True(HlpMain.LoadPortsDat());
            Assert.Equal("http-alt", Assert.Single(HlpMain.PortNames).Value);
            // PortNames is static, so the program's table is reloaded for the tests that follow.
            Directory.SetCurrentDirectory(Ui.BinDir);
            HlpMain.PortNames.Clear();
            HlpMain.LoadPortsDat();
        }

        [Fact]
        public void Lang_GetStrParameters_AndEscapes()
        {
            // With an unknown key the default is used. The parameter "a\0b" splits at \0 into
            // {0}="a" and {1}="b". "{{}" and "{}}" become literal braces, and {2} has no value, so
            // it stays as written.
            Assert.Equal("a-b {x} {2}", Lang.GetStr("No.Such.Key", "{0}-{1} {{}x{}} {2}", "a\0b"));

            // Points the language lookup at the Language folder beside OPView.exe, ending in a
            // separator.
            Lang.LanguagePath = Ui.BinDir + Path.DirectorySeparatorChar + "Language" + Path.DirectorySeparatorChar;
            Assert.True(Lang.LoadLanguage("English"));
            // The loaded English text takes the parameter in quotes and breaks its line with \r\n.
            Assert.Equal("The file \"f\" already exists.\r\nDo you want to overwrite it?", Lang.GetStr("Export.MsgExportExistsText", "", "f"));
            Assert.Equal("dflt", Lang.GetStr("No.Such.Key", "dflt"));
            Assert.False(Lang.LoadLanguage("Missing"));
            Assert.Equal(Lang.DefaultLanguageName, Lang.CurrentLanguage);
            Assert.Equal("&Datei", Lang.GetStr("Main.mnuFile", "&Datei"));
        }

        [Fact]
        public void XmlAppSettings_PathsTypedValuesAndLists()
        {
            XmlAppSettings xml = new XmlAppSettings(TempFile());
            // A store on a file that doesn't exist starts empty, and a read without a default
            // gives null.
            Assert.Null(xml.GetValueString("a.b"));
            Assert.True(xml.SetValue("a.b", "text"));
            Assert.True(xml.SetValue("a.n", 42));
            Assert.True(xml.SetValue("a.flag", true));
            Assert.True(xml.SetValue("a.list", new List<string> { "x", "", "y" }));
            // Text that fits no type, used for the fallback checks below.
            Assert.True(xml.SetValue("a.bad", "zz"));

            Assert.Equal("text", xml.GetValueString("a.b", "d"));
            Assert.Equal(42, xml.GetValueInt("a.n", 0));
            // A stored 42 can be read as int or as long.
            Assert.Equal(42L, xml.GetValueLong("a.n", 0));
            Assert.Equal(9, xml.GetValueInt("a.bad", 9));
            Assert.Equal(9u, xml.GetValueUInt("a.missing", 9));
            Assert.True(xml.GetValueBool("a.flag", false));
            Assert.False(xml.GetValueBool("a.bad", true));
            Assert.True(xml.GetValueBool("a.missing", true));
            Assert.Equal(new[] { "x", "y" }, xml.GetValueListOfStrings("a.list"));
            // A missing list comes back empty, not null.
            Assert.Empty(xml.GetValueListOfStrings("a.missing"));
            Assert.Null(xml.GetNodeByPath(""));

            string sFile = TempFile();
            // Saving and loading the file again must keep the values.
            Assert.True(xml.SaveToFile(sFile));
            XmlAppSettings loaded = new XmlAppSettings(sFile);
            Assert.Equal("text", loaded.GetValueString("a.b", ""));

            // A comment before the root is passed over; a file cut short starts afresh.
            File.WriteAllText(sFile, "<?xml version=\"1.0\"?><!-- c --><r><a><b>text</b></a></r>");
            Assert.Equal("text", new XmlAppSettings(sFile).GetValueString("a.b", ""));
            // A root left open: the store starts empty and is still usable, as the next two lines
            // show.
            File.WriteAllText(sFile, "<?xml version=\"1.0\"?><r><a>");
            XmlAppSettings empty = new XmlAppSettings(sFile);
            Assert.True(empty.SetValue("a.b", "x"));
            Assert.Equal("x", empty.GetValueString("a.b", ""));
            File.Delete(sFile);
        }
    }
}
