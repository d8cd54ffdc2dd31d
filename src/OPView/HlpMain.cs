/*
 * Holds the program's settings in static fields, reads and writes them as key/value pairs in an
 * INI file, loads a tab-separated table of port names, and writes the current connection list to a
 * text file from templates. LoadSettings fixes AppPath and IniFile, and every later settings read
 * or write goes through those paths, so it has to run first. GetPortName looks up the table that
 * LoadPortsDat fills and falls back to the number itself; Export uses it to label ports. The
 * loading, saving and export methods catch their exceptions and return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace OPView
{
    class HlpMain
    {
        /// <summary>
        /// All fields are static, so the struct serves as one program-wide store with no instance
        /// needed. LoadSettings fills it, and SaveSettings writes it back under the same section
        /// and key names.
        /// </summary>
        public struct Settings
        {
            public static string AppPath;
            public static string ExeFile;
            public static string IniFile;
            /// <summary>
            /// Chooses where the INI file lives: false puts it under the user's application data
            /// folder, true puts it next to the executable. LoadSettings reads this flag but does
            /// not set it, so it only takes effect if it is set before that call.
            /// </summary>
            public static bool IsPortable;
            public static string Language;
            public static bool ResolveHostNames;
            public static bool ShowPortNames;
            public static bool HideSystemProcs;
            public static bool HideUnconnected;
            public static int ProtocolFilter;
            public static bool AutoRefresh;
            public static int LastSortColumn;
            public static bool LastSortAsc;
            public static bool AutoColAlign;
            public static bool PortNamesAndNumbers;
            public static bool DetailResolveHostNames;
            public static bool DetailProcess;
            public static bool DetailMainMod;
            public static bool DetailMainModFVI;
            /// <summary>
            /// Index of the chosen template in the export dialog's format list. The default read is
            /// -1, and the dialog resets any out-of-range value to 0.
            /// </summary>
            public static int LastExportFormat;
            public static string LastExportFileName;
        }

        /// <summary>
        /// Maps a port number, as decimal text, to its name, e.g. "80" to "http". LoadPortsDat
        /// fills it and GetPortName reads it.
        /// </summary>
        public static Dictionary<string, string> PortNames    = new Dictionary<string, string>();

        public static bool LoadSettings()
        {
            try
            {
                FileInfo ExeFileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
                // If the current working directory holds an OPView.exe, that directory becomes
                // AppPath even when the running assembly lives elsewhere; otherwise the assembly's
                // own folder is used. AppPath always ends in a backslash, so file names can be
                // appended directly.
                if (File.Exists(Directory.GetCurrentDirectory() + @"\OPView.exe")) {
                    HlpMain.Settings.AppPath =  Directory.GetCurrentDirectory() + @"\";
                } else {
                    HlpMain.Settings.AppPath =  ExeFileInfo.DirectoryName + @"\";
                }

                HlpMain.Settings.ExeFile    = ExeFileInfo.FullName;

                if (!HlpMain.Settings.IsPortable) {
                    // The INI name is the executable's file name with its extension swapped, so
                    // OPView.exe gives OPView.ini inside the OPView folder under %APPDATA%.
                    HlpMain.Settings.IniFile = Environment.ExpandEnvironmentVariables(@"%APPDATA%\OPView\" + ChangeExtension(ExeFileInfo.Name, ".ini"));
                    try {
                        Directory.CreateDirectory(Environment.ExpandEnvironmentVariables(@"%APPDATA%\OPView\"));
                    } catch {
                        // A failed folder creation only shows a message; loading goes on with
                        // IniFile already set to the path inside that folder.
                        MessageBox.Show(null, "Unable to create a subdirectory in the application data directory!", "No permissions");
                    }
                } else {
                    // Portable mode keeps the INI beside the executable, e.g. C:\Tools\OPView.exe
                    // gives C:\Tools\OPView.ini.
                    HlpMain.Settings.IniFile = ChangeExtension(ExeFileInfo.FullName, ".ini");
                }

                // The last argument of each read is the default passed to INI. The section and key
                // names must match those in SaveSettings, so that values survive a save and load.
                HlpMain.Settings.Language           = INI.ReadString(   Settings.IniFile, "Main", "Language", "");
                HlpMain.Settings.ResolveHostNames   = INI.ReadBoolean(  Settings.IniFile, "Main", "ResolveHostNames", false);
                HlpMain.Settings.ShowPortNames      = INI.ReadBoolean(  Settings.IniFile, "Main", "ShowPortNames", false);
                HlpMain.Settings.HideSystemProcs    = INI.ReadBoolean(  Settings.IniFile, "Main", "HideSystemProcs", false);
                HlpMain.Settings.HideUnconnected    = INI.ReadBoolean(  Settings.IniFile, "Main", "HideUnconnected", false);
                HlpMain.Settings.ProtocolFilter     = INI.ReadInt32(    Settings.IniFile, "Main", "ProtocolFilter", 0);
                HlpMain.Settings.AutoRefresh        = INI.ReadBoolean(  Settings.IniFile, "Main", "AutoRefresh", false);
                HlpMain.Settings.LastSortColumn     = INI.ReadInt32(    Settings.IniFile, "Main", "LastSortColumn", 1);
                HlpMain.Settings.LastSortAsc        = INI.ReadBoolean(  Settings.IniFile, "Main", "LastSortAsc", true);
                HlpMain.Settings.AutoColAlign       = INI.ReadBoolean(  Settings.IniFile, "Main", "AutoColAlign", true);
                HlpMain.Settings.PortNamesAndNumbers        = INI.ReadBoolean(  Settings.IniFile, "Main", "PortNamesAndNumbers", true);
                HlpMain.Settings.DetailResolveHostNames     = INI.ReadBoolean(  Settings.IniFile, "Main", "DetailResolveHostNames", false);
                HlpMain.Settings.DetailProcess      = INI.ReadBoolean(  Settings.IniFile, "Main", "DetailProcess", true);
                HlpMain.Settings.DetailMainMod      = INI.ReadBoolean(  Settings.IniFile, "Main", "DetailMainMod", true);
                HlpMain.Settings.DetailMainModFVI   = INI.ReadBoolean(  Settings.IniFile, "Main", "DetailMainModFVI", true);
                HlpMain.Settings.LastExportFormat   = INI.ReadInt32(    Settings.IniFile, "Export", "LastFormat", -1);
                // The default export name is built from AppPath, which is why AppPath has to be
                // set above before this read.
                HlpMain.Settings.LastExportFileName = INI.ReadString(   Settings.IniFile, "Export", "LastFileName", HlpMain.Settings.AppPath + "Export");

                return true;
            } catch {
                // Any exception, whether from the assembly location or a read, ends the load here.
                // Fields assigned before it keep their new values, and later fields keep whatever
                // they held before.
                return false;
            }
        }

        /// <summary>
        /// Writes every field except AppPath, ExeFile, IniFile and IsPortable to IniFile, which
        /// LoadSettings must already have set. A failure part-way leaves the earlier keys written
        /// and returns false.
        /// </summary>
        public static bool SaveSettings()
        {
            try {
                INI.WriteString(   Settings.IniFile, "Main", "Language",               HlpMain.Settings.Language);
                INI.WriteBoolean(  Settings.IniFile, "Main", "ResolveHostNames",       HlpMain.Settings.ResolveHostNames);
                INI.WriteBoolean(  Settings.IniFile, "Main", "ShowPortNames",          HlpMain.Settings.ShowPortNames);
                INI.WriteBoolean(  Settings.IniFile, "Main", "HideSystemProcs",        HlpMain.Settings.HideSystemProcs);
                INI.WriteBoolean(  Settings.IniFile, "Main", "HideUnconnected",        HlpMain.Settings.HideUnconnected);
                INI.WriteInt32(    Settings.IniFile, "Main", "ProtocolFilter",         HlpMain.Settings.ProtocolFilter);
                INI.WriteBoolean(  Settings.IniFile, "Main", "AutoRefresh",            HlpMain.Settings.AutoRefresh);
                INI.WriteInt32(    Settings.IniFile, "Main", "LastSortColumn",         HlpMain.Settings.LastSortColumn);
                INI.WriteBoolean(  Settings.IniFile, "Main", "LastSortAsc",            HlpMain.Settings.LastSortAsc);
                INI.WriteBoolean(  Settings.IniFile, "Main", "AutoColAlign",           HlpMain.Settings.AutoColAlign);
                INI.WriteBoolean(  Settings.IniFile, "Main", "PortNamesAndNumbers",    HlpMain.Settings.PortNamesAndNumbers);
                INI.WriteBoolean(  Settings.IniFile, "Main", "DetailResolveHostNames", HlpMain.Settings.DetailResolveHostNames);
                INI.WriteBoolean(  Settings.IniFile, "Main", "DetailProcess",          HlpMain.Settings.DetailProcess);
                INI.WriteBoolean(  Settings.IniFile, "Main", "DetailMainMod",          HlpMain.Settings.DetailMainMod);
                INI.WriteBoolean(  Settings.IniFile, "Main", "DetailMainModFVI",       HlpMain.Settings.DetailMainModFVI);
                INI.WriteInt32(    Settings.IniFile, "Export", "LastFormat",           HlpMain.Settings.LastExportFormat);
                INI.WriteString(   Settings.IniFile, "Export", "LastFileName",         HlpMain.Settings.LastExportFileName);

                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// ports.dat is resolved against the current working directory, not AppPath. Each line is
        /// split on tabs: the first field is the port number text and the second is its name, so
        /// "80&lt;tab&gt;http" gives PortNames["80"] = "http". Lines with fewer than two fields are
        /// skipped. Returns false if the file is missing or reading fails, and entries read before
        /// a failure stay in the table.
        /// </summary>
        public static bool LoadPortsDat()
        {
            if (!File.Exists("ports.dat")) { return false; }

            string sLine;
            string[] sItems;

            FileStream fsPortNames = null;
            StreamReader srPortNames = null;
            try {
                fsPortNames = new System.IO.FileStream("ports.dat", System.IO.FileMode.Open);
                srPortNames = new StreamReader(fsPortNames);

                while(!srPortNames.EndOfStream) {
                    sLine = srPortNames.ReadLine();

                    sItems = sLine.Split('\t');
                    if (sItems.Length >= 2) {
                        // A port number listed again, or read again by a second call, takes the
                        // later name.
                        PortNames[sItems[0]] = sItems[1];
                    }
                }
            } catch {
                return false;
            } finally {
                // The reader is closed before its stream, and both are closed on every path,
                // including the early return false from the catch.
                if (srPortNames != null) {srPortNames.Close();}
                if (fsPortNames != null) {fsPortNames.Close();}
            }
            return true;
        }

        /// <summary>
        /// Returns the number text unchanged when no name is known, so a caller can tell a match by
        /// comparing the result with its input, as Export does.
        /// </summary>
        public static string GetPortName(string sPortNumber)
        {
            if (PortNames.ContainsKey(sPortNumber)) {
                return PortNames[sPortNumber];
            }
            return sPortNumber;
        }

        /// <summary>
        /// Cuts at the last dot and appends sNewExt, which must carry its own dot: ("OPView.exe",
        /// ".ini") gives "OPView.ini". A name without any dot comes back unchanged, without the new
        /// extension.
        /// </summary>
        public static string ChangeExtension (string sFileName, string sNewExt)
        {
            int nIdx = sFileName.LastIndexOf('.');
            if (nIdx < 0) { return sFileName; }

            return sFileName.Remove(nIdx) + sNewExt;
        }

        /// <summary>
        /// Writes the header, then one line per entry of the connection list, then the footer, each
        /// with its placeholders replaced. Header and footer know only %COUNT%. The line template
        /// also takes %IDX% (1-based), %STATE%, %PROTO%, the local and remote host, name, IP and
        /// port placeholders, %PID% and %PNAME%. An empty header or footer is not written.
        /// </summary>
        public static bool Export(string sFileName, string sHeader, string sLineTemplate, string sFooter)
        {
            IpHlpApi.IpHlp.TcpUdpConnection tucon;
            string sLine;
            string sAddr;
            string sAddrName;
            string sPort;

            System.IO.StreamWriter swOut = null;
            try {
                // Passing false for append means an existing file is replaced. If the file cannot
                // be opened, a message is shown and nothing is written.
                swOut = new System.IO.StreamWriter(sFileName, false, Encoding.Default);
            } catch (Exception e) {
                MessageBox.Show(                
                    Lang.GetStr("Main.Export.ErrText", "Beim Exportieren der Daten ist ein Fehler aufgetreten.\r\n\r\n{0}", e.Message),
                    Lang.GetStr("Main.Export.ErrTitle", "Exportieren"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
                return false;
            }


            int nIdx;
            try {
                if (!string.IsNullOrEmpty(sHeader)) {
                    sHeader = sHeader.Replace("%COUNT%", IpHlpApi.IpHlp.TcpUdpConnectionList.Count.ToString());
                    swOut.WriteLine(sHeader);
                }

                for (nIdx = 0; nIdx < IpHlpApi.IpHlp.TcpUdpConnectionList.Count; nIdx++) {

                    tucon = IpHlpApi.IpHlp.TcpUdpConnectionList[nIdx];

                    sLine = sLineTemplate;
                    sLine = sLine.Replace("%IDX%", (nIdx + 1).ToString());
                    sLine = sLine.Replace("%COUNT%", IpHlpApi.IpHlp.TcpUdpConnectionList.Count.ToString());

                    // Every protocol other than TCP is treated as UDP, which gets "N/A" as its
                    // state and empty remote placeholders.
                    if (tucon.Protocol == IpHlpApi.IpHlp.Protocol.TCP) {
                        sLine = sLine.Replace("%STATE%", tucon.StateString);
                        sLine = sLine.Replace("%PROTO%", "TCP");
                    } else {
                        sLine = sLine.Replace("%STATE%", "N/A");
                        sLine = sLine.Replace("%PROTO%", "UDP");
                    }

                    // Local address:
                    sAddrName =   "";
                    sAddr =       tucon.LocalEndPoint.Address.ToString();
                    if (tucon.LocalHostName != "") { sAddrName = tucon.LocalHostName; }
                    if (sAddrName == sAddr) { sAddrName = ""; }

                    if (sAddrName != "") {
                        sPort = sAddr + " (" + sAddrName + ")";
                    } else {
                        sPort = sAddr;
                    }

                    sLine = sLine.Replace("%LOCHOST%", sPort);
                    sLine = sLine.Replace("%LOCNAME%", sAddrName);
                    sLine = sLine.Replace("%LOCIP%", sAddr);


                    // The port text is the number followed by its name in parentheses when the
                    // table has one, so 80 becomes "80 (http)" while an unknown 50123 stays
                    // "50123".
                    sPort = GetPortName(tucon.LocalEndPoint.Port.ToString());
                    if (sPort != tucon.LocalEndPoint.Port.ToString()) {
                        sPort = " (" + sPort + ")";
                    } else {
                        sPort = "";
                    }
                    sPort = tucon.LocalEndPoint.Port.ToString() + sPort;
                    sLine = sLine.Replace("%LOCPORT%", sPort);

                    if (tucon.Protocol == IpHlpApi.IpHlp.Protocol.TCP) {
                        // Remote address:
                        sAddrName =   "";
                        sAddr =       tucon.RemoteEndPoint.Address.ToString();
                        // The IPv4 any-address as remote endpoint gets a fixed label instead of
                        // the looked-up host name.
                        if (sAddr == "0.0.0.0") {
                            sAddrName = "Alle";
                        } else {
                            if (tucon.RemoteHostName != "") { sAddrName = tucon.RemoteHostName; }
                            if (sAddrName == sAddr) { sAddrName = ""; }
                        }

                        if (sAddrName != "") {
                            sPort = sAddr + " (" + sAddrName + ")";
                        } else {
                            sPort = sAddr;
                        }

                        sLine = sLine.Replace("%RMTHOST%", sPort);
                        sLine = sLine.Replace("%RMTNAME%", sAddrName);
                        sLine = sLine.Replace("%RMTIP%", sAddr);


                        sPort = GetPortName(tucon.RemoteEndPoint.Port.ToString());
                        if (sPort != tucon.RemoteEndPoint.Port.ToString()) {
                            sPort = " (" + sPort + ")";
                        } else {
                            sPort = "";
                        }
                        sPort = tucon.RemoteEndPoint.Port.ToString() + sPort;
                        sLine = sLine.Replace("%RMTPORT%", sPort);
                    } else {
                        sLine = sLine.Replace("%RMTHOST%", "");
                        sLine = sLine.Replace("%RMTNAME%", "");
                        sLine = sLine.Replace("%RMTIP%", "");
                        sLine = sLine.Replace("%RMTPORT%", "");
                    }
                    sLine = sLine.Replace("%PID%", tucon.PID.ToString());
                    sLine = sLine.Replace("%PNAME%", tucon.ProcName);

                    swOut.WriteLine(sLine);                    
                }

                if (!string.IsNullOrEmpty(sFooter)) {
                    sFooter = sFooter.Replace("%COUNT%", IpHlpApi.IpHlp.TcpUdpConnectionList.Count.ToString());
                    swOut.WriteLine(sFooter);
                }
            } catch (Exception e) {
                MessageBox.Show(
                    Lang.GetStr("Main.Export.ErrText", "Beim Exportieren der Daten ist ein Fehler aufgetreten.\r\n\r\n{0}", e.Message),
                    Lang.GetStr("Main.Export.ErrTitle", "Exportieren"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
                // This path is reached after the file was opened, so the file may hold partial
                // output; the finally block still closes it.
                return false;
            } finally {
                // Closing flushes the buffered text, and it runs on both the success and the
                // failure path.
                if (swOut != null) { swOut.Close(); }
            }
            return true;
        }
    }
}
