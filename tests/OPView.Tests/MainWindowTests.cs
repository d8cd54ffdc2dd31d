/*
 * Drives formMain end to end on the STA thread of Ui.Run: startup through the program's entry
 * point, the settings, info and modules dialogs, refresh, filters, sorting, language switching and
 * settings saved on close. Rows are looked up by local port through Ui.Row, so most tests first
 * open a loopback listener to get a row they know. Dialogs follow one pattern: WhenShown is
 * registered before the click that opens the modal form, and the callback acts and closes that
 * form from inside its loop. Private controls and handlers are reached by reflection through
 * Ui.Get and Ui.Call, and Ui.Fresh starts each test with an empty %APPDATA%.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using IpHlpApi;
using Xunit;

namespace OPView.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void Program_PortableStart_OpensMainWindowWithConnectionListFilled()
        {
            TcpListener listener = Ui.Listen(out int iPort);
            string sIni = null;
            bool bFound = false;
            Ui.Run(() => {
                Ui.Fresh();
                // Registered before calling the entry point, because the call blocks until the
                // main window is closed, which mnuFileExit does from inside the callback.
                Ui.WhenShown<formMain>(form => {
                    bFound = Ui.Row(form, iPort) != null;
                    sIni = HlpMain.Settings.IniFile;
                    Ui.Get<ToolStripMenuItem>(form, "mnuFileExit").PerformClick();
                });
                // Calls the program's entry point with the /portable argument.
                typeof(formMain).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "/portable" } });
            });
            listener.Stop();

            Assert.True(bFound);
            // In portable mode the INI file lies beside OPView.exe instead of under %APPDATA%.
            Assert.Equal(Path.Combine(Ui.BinDir, "OPView.ini"), sIni);
            Assert.True(File.Exists(sIni));
            File.Delete(sIni);
        }

        [Fact]
        public void SettingsDialog_OkStoresAndRedraws_CancelKeepsAll()
        {
            TcpListener listener = Ui.Listen(out int iPort);
            Ui.Run(() => {
                Ui.Fresh();
                // Gives the listener's port a known name so the display modes can be told apart.
                HlpMain.PortNames[iPort.ToString()] = "testsvc";
                formMain form = Ui.OpenMain();
                Ui.Get<ToolStripMenuItem>(form, "mnuViewShowPortNames").PerformClick();
                // Column 3 holds the local port. With names and numbers on, it reads like "50123
                // (testsvc)".
                Assert.Equal(iPort + " (testsvc)", Ui.Row(form, iPort).SubItems[3].Text);
                Assert.True(HlpMain.Settings.PortNamesAndNumbers);

                Ui.WhenShown<formSettings>(dlg => {
                    Assert.True(Ui.Get<CheckBox>(dlg, "chkPortNamesAndNumbers").Checked);
                    Ui.Get<CheckBox>(dlg, "chkPortNamesAndNumbers").Checked = false;
                    // Cancel must leave the setting as it was, even though the checkbox was
                    // changed.
                    Ui.Get<Button>(dlg, "btnCancel").PerformClick();
                });
                Ui.Get<ToolStripMenuItem>(form, "mnuExtrasSettings").PerformClick();
                Assert.True(HlpMain.Settings.PortNamesAndNumbers);

                Ui.WhenShown<formSettings>(dlg => {
                    Ui.Get<CheckBox>(dlg, "chkPortNamesAndNumbers").Checked = false;
                    Ui.Get<Button>(dlg, "btnOk").PerformClick();
                });
                // Opens the same dialog from the toolbar button rather than the menu.
                Ui.Get<ToolStripButton>(form, "tbMainSettings").PerformClick();
                Assert.False(HlpMain.Settings.PortNamesAndNumbers);
                // After OK the list is redrawn at once and shows the name alone, and column 6 of
                // that row holds the owning process id.
                ListViewItem row = Ui.Get<ListView>(form, "lvCon").Items.Cast<ListViewItem>().First(it => it.SubItems[3].Text == "testsvc");
                Assert.Equal(Process.GetCurrentProcess().Id.ToString(), row.SubItems[6].Text);
                form.Close();
            });
            listener.Stop();
            // PortNames is static, so the test entry is removed for the other tests.
            HlpMain.PortNames.Remove(iPort.ToString());
        }

        [Fact]
        public void InfoDialog_ShowsTheAssemblyVersion()
        {
            string sVersion = null;
            Ui.Run(() => {
                Ui.Fresh();
                formMain form = Ui.OpenMain();
                Ui.WhenShown<formInfo>(dlg => {
                    sVersion = Ui.Get<Label>(dlg, "lblVersion").Text;
                    Ui.Get<Button>(dlg, "btnOk").PerformClick();
                });
                Ui.Get<ToolStripMenuItem>(form, "mnuHelpInfo").PerformClick();
                form.Close();
            });
            // The label shows "Version " followed by the assembly version.
            Assert.Equal("Version " + typeof(formMain).Assembly.GetName().Version, sVersion);
        }

        [Fact]
        public void RefreshAndAutoRefresh_ShowNewEndpoints()
        {
            Ui.Run(() => {
                Ui.Fresh();
                formMain form = Ui.OpenMain();
                // The listener is opened after the window has filled its list, so it must not show
                // up until a refresh.
                TcpListener listener = Ui.Listen(out int iPort);
                Assert.Null(Ui.Row(form, iPort));
                Ui.Get<ToolStripButton>(form, "tbMainRefresh").PerformClick();
                Assert.NotNull(Ui.Row(form, iPort));

                // The toolbar button and the menu item stay in step.
                Ui.Get<ToolStripButton>(form, "tbMainAutoRefresh").PerformClick();
                Assert.True(Ui.Get<ToolStripMenuItem>(form, "mnuViewAutoRefresh").Checked);
                listener.Stop();
                Stopwatch sw = Stopwatch.StartNew();
                while (Ui.Row(form, iPort) != null && sw.ElapsedMilliseconds < 8000) Application.DoEvents();
                Assert.Null(Ui.Row(form, iPort));
                form.Close();
            });
        }

        [Fact]
        public void Filters_ChangeTheList_MenuAndToolbarStayInStep()
        {
            TcpListener listener = Ui.Listen(out int iPort);
            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            int iUdpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            Ui.Run(() => {
                Ui.Fresh();
                formMain form = Ui.OpenMain();
                Assert.NotNull(Ui.Row(form, iPort));
                Assert.NotNull(Ui.Row(form, iUdpPort));

                // Hiding unconnected entries removes both the listening TCP row and the UDP row,
                // since neither has a remote end.
                Ui.Get<ToolStripButton>(form, "tbMainHideUnconnected").PerformClick();
                Assert.True(Ui.Get<ToolStripMenuItem>(form, "mnuViewHideUnconnected").Checked);
                Assert.Null(Ui.Row(form, iPort));
                Assert.Null(Ui.Row(form, iUdpPort));
                Ui.Get<ToolStripMenuItem>(form, "mnuViewHideUnconnected").PerformClick();
                Assert.False(Ui.Get<ToolStripButton>(form, "tbMainHideUnconnected").Checked);

                // The protocol choices on the toolbar are menu items of a drop-down, hence
                // ToolStripMenuItem, and they mirror the View menu.
                Ui.Get<ToolStripMenuItem>(form, "mnuViewProtocolUDP").PerformClick();
                Assert.True(Ui.Get<ToolStripMenuItem>(form, "tbMainProtocolUDP").Checked);
                Assert.False(Ui.Get<ToolStripMenuItem>(form, "tbMainProtocolTCPUDP").Checked);
                Assert.Null(Ui.Row(form, iPort));
                Assert.NotNull(Ui.Row(form, iUdpPort));
                Ui.Get<ToolStripMenuItem>(form, "tbMainProtocolTCP").PerformClick();
                Assert.True(Ui.Get<ToolStripMenuItem>(form, "mnuViewProtocolTCP").Checked);
                Assert.NotNull(Ui.Row(form, iPort));
                Assert.Null(Ui.Row(form, iUdpPort));

                Ui.Get<ToolStripButton>(form, "tbMainHideSystem").PerformClick();
                Assert.True(Ui.Get<ToolStripMenuItem>(form, "mnuViewHideSystem").Checked);
                // Hiding system processes removes every row whose process id (column 6) is 0.
                Assert.DoesNotContain(Ui.Get<ListView>(form, "lvCon").Items.Cast<ListViewItem>(), it => it.SubItems[6].Text == "0");

                Ui.Get<ToolStripMenuItem>(form, "mnuViewResolveNames").PerformClick();
                Assert.True(Ui.Get<ToolStripButton>(form, "tbMainResolveNames").Checked);
                Assert.Equal(IpHlpApi32Wrapper.GetHostName("127.0.0.1"), Ui.Row(form, iPort).SubItems[2].Text);
                Assert.Equal(Lang.GetStr("Main.HostName.All", "Alle"), Ui.Row(form, iPort).SubItems[4].Text);
                form.Close();
            });
            listener.Stop();
            udp.Close();
        }

        [Fact]
        public void ColumnClick_SortsAndSameColumnReverses()
        {
            Ui.Run(() => {
                Ui.Fresh();
                formMain form = Ui.OpenMain();
                ListView lvCon = Ui.Get<ListView>(form, "lvCon");
                // Reads column 6 of every row as an int, in display order.
                Func<int[]> pids = () => lvCon.Items.Cast<ListViewItem>().Select(it => int.Parse(it.SubItems[6].Text)).ToArray();

                // Calls the private handler directly with column 6. The first click sorts
                // ascending and stores the column and direction in the settings.
                Ui.Call(form, "lvCon_ColumnClick", lvCon, new ColumnClickEventArgs(6));
                Assert.Equal(pids().OrderBy(p => p), pids());
                Assert.Equal(6, HlpMain.Settings.LastSortColumn);
                Assert.True(HlpMain.Settings.LastSortAsc);
                // A second click on the same column reverses the order.
                Ui.Call(form, "lvCon_ColumnClick", lvCon, new ColumnClickEventArgs(6));
                Assert.Equal(pids().OrderByDescending(p => p), pids());
                Assert.False(HlpMain.Settings.LastSortAsc);
                form.Close();
            });
        }

        [Fact]
        public void SelectedRow_FillsDetailPane_ModulesDialogListsModulesAndEscapeCloses()
        {
            TcpListener listener = Ui.Listen(out int iPort);
            Ui.Run(() => {
                Ui.Fresh();
                formMain form = Ui.OpenMain();
                Ui.Row(form, iPort).Selected = true;
                // Lets the selection event run so the detail pane is filled before it is read.
                Application.DoEvents();

                ListView lvDetail = Ui.Get<ListView>(form, "lvDetail");
                // Finds a detail entry by group name and label text and returns its value column,
                // or null.
                Func<string, string, string> detail = (sGroup, sKey) => lvDetail.Items.Cast<ListViewItem>()
                    .Where(it => it.Group == lvDetail.Groups[sGroup] && it.Text == sKey).Select(it => it.SubItems[1].Text).FirstOrDefault();
                Assert.Equal(iPort.ToString(), detail("lvgConInfo", "Lokaler Port:"));
                Assert.Equal("0.0.0.0 (Alle)", detail("lvgConInfo", "Remote-Adresse:"));
                Assert.Equal(Process.GetCurrentProcess().ProcessName, detail("lvgProcInfo", "Processname:"));
                Assert.Equal(Process.GetCurrentProcess().MainModule.FileName, detail("lvgMainMod", "Dateiname:"));
                Assert.True(Ui.Get<ToolStripMenuItem>(form, "mnuViewModules").Enabled);

                int iModules = 0;
                Ui.WhenShown<formModules>(dlg => {
                    iModules = Ui.Get<ListView>(dlg, "lvModules").Items.Count;
                    // Calls the key handler with Escape, which must close the dialog so ShowDialog
                    // returns.
                    Ui.Call(dlg, "formModules_KeyDown", dlg, new KeyEventArgs(Keys.Escape));
                });
                Ui.Get<ToolStripMenuItem>(form, "mnuViewModules").PerformClick();
                // The dialog lists one row per module loaded in this test process.
                Assert.Equal(Process.GetCurrentProcess().Modules.Count, iModules);
                form.Close();

                // A process that has exited since it was read: the dialog closes instead of failing.
                Process sleeper = Process.Start("sleep", "30");
                // A second Process object read while the process still runs, then used after it
                // has exited.
                Process gone = Process.GetProcessById(sleeper.Id);
                Assert.EndsWith("sleep", gone.ProcessName);
                sleeper.Kill();
                sleeper.WaitForExit();
                using (formModules dlg = new formModules { pubProcess = gone }) {
                    dlg.ShowDialog();
                    // An exited process gives an empty module list.
                    Assert.Empty(Ui.Get<ListView>(dlg, "lvModules").Items);
                }
            });
            listener.Stop();
        }

        [Fact]
        public void LanguageMenu_ListsEnglish_SwitchingRelabelsAndBack()
        {
            Ui.Run(() => {
                Ui.Fresh();
                formMain form = Ui.OpenMain();
                ToolStripMenuItem mnuLanguage = Ui.Get<ToolStripMenuItem>(form, "mnuLanguage");
                // The default language comes first, followed by the files found in the Language
                // folder.
                Assert.Equal(new[] { Lang.DefaultLanguageName, "English" }, mnuLanguage.DropDownItems.Cast<ToolStripItem>().Select(it => it.Text));

                // Switching to English relabels menus, list columns, detail groups and toolbar
                // buttons, and checks the chosen item.
                mnuLanguage.DropDownItems[1].PerformClick();
                Assert.Equal("&File", Ui.Get<ToolStripMenuItem>(form, "mnuFile").Text);
                Assert.Equal("Language", mnuLanguage.Text);
                Assert.Equal("State", Ui.Get<ListView>(form, "lvCon").Columns[0].Text);
                Assert.Equal("Connection", Ui.Get<ListView>(form, "lvDetail").Groups["lvgConInfo"].Header);
                Assert.Equal("Refresh", Ui.Get<ToolStripButton>(form, "tbMainRefresh").Text);
                Assert.True(((ToolStripMenuItem)mnuLanguage.DropDownItems[1]).Checked);

                // Switching back restores the default texts, including the two-language label of
                // the language menu.
                mnuLanguage.DropDownItems[0].PerformClick();
                Assert.Equal("&Datei", Ui.Get<ToolStripMenuItem>(form, "mnuFile").Text);
                Assert.Equal("Sprache / Language", mnuLanguage.Text);
                form.Close();
            });
        }

        [Fact]
        public void SettingsSavedOnClose_AreReadBackAtTheNextStart()
        {
            string sAppData = null;
            Ui.Run(() => {
                // The %APPDATA% folder is kept so the INI file can be read after Ui.Run returns.
                sAppData = Ui.Fresh();
                formMain form = Ui.OpenMain();
                Ui.Get<ToolStripMenuItem>(form, "mnuViewHideSystem").PerformClick();
                Ui.Get<ToolStripMenuItem>(form, "mnuViewShowPortNames").PerformClick();
                Ui.Get<ToolStripMenuItem>(form, "mnuViewProtocolTCP").PerformClick();
                // Passes null as the sender, which the sort handler doesn't use here.
                Ui.Call(form, "lvCon_ColumnClick", null, new ColumnClickEventArgs(6));
                // Closing the window writes the settings to the INI file.
                form.Close();

                // Changing the in-memory settings first shows that the values checked after
                // reopening come from the file rather than from the static object.
                HlpMain.Settings.HideSystemProcs = false;
                HlpMain.Settings.LastSortColumn = 1;
                form = Ui.OpenMain();
                Assert.True(Ui.Get<ToolStripButton>(form, "tbMainHideSystem").Checked);
                Assert.True(Ui.Get<ToolStripMenuItem>(form, "mnuViewShowPortNames").Checked);
                Assert.True(Ui.Get<ToolStripMenuItem>(form, "mnuViewProtocolTCP").Checked);
                Assert.Equal(6, HlpMain.Settings.LastSortColumn);
                form.Close();
            });
            // Without portable mode the INI lies in an OPView folder under %APPDATA%.
            string sIni = File.ReadAllText(Path.Combine(sAppData, "OPView", "OPView.ini"));
            Assert.Contains("HideSystemProcs=True", sIni);
            Assert.Contains("LastSortColumn=6", sIni);
        }
    }
}
