/*
 * Lists the computer's TCP and UDP endpoints in an upper list and shows details of the selected
 * row's owning process in a lower, grouped list. Every view option appears both as a menu item and
 * as a toolbar button. A refresh copies the filter options into the static IpHlp class and fills
 * its shared TcpUdpConnectionList. SortConnectionListByColumn then picks the sort keys, and
 * UpdateConnectionList sorts that list and rebuilds the rows. Each row's Tag is its index in that
 * list, so the detail pane and the modules dialog read entries back by index, and those indexes
 * only hold until the next refresh. The menu items hold the option state: they are loaded from
 * settings at startup and saved back on close, and all texts come from Lang with German defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Web;
using System.Windows.Forms;
using IpHlpApi;
using OPView.Properties;

namespace OPView
{
    /// <summary>
    /// Keeps each menu item and its toolbar twin in step by hand: every handler shown that changes
    /// an option's check state sets both.
    /// </summary>
    public class formMain : Form
    {
        /// <summary>
        /// Sort key order for the connection list: the first field is the primary key and the rest
        /// break ties. SortConnectionListByColumn sets it before every UpdateConnectionList, which
        /// passes it to TcpUdpConnectionComparer. It is null until the first sort, which
        /// formMain_Load triggers through RefreshConnectionList.
        /// </summary>
        private TcpUdpConnectionComparer.SortFields[] aSortFields;
        private IContainer components;
        private MenuStrip mnuMain;
        /// <summary>
        /// Drives automatic refresh every 3000 ms. The designer enables it, but formMain_Load and
        /// the auto-refresh toggle set Enabled from the saved setting and the menu check.
        /// </summary>
        private Timer tmrAutoRefresh;
        private SplitContainer scMain;
        /// <summary>
        /// Columns 0 to 7 are state, protocol, local address, local port, remote address, remote
        /// port, PID and process name. Code addresses them by number, and sub-item 6 is parsed back
        /// as the PID to restore the selection.
        /// </summary>
        private ListView lvCon;
        private ColumnHeader colState;
        private ColumnHeader colProtocol;
        private ColumnHeader colLocalHost;
        private ColumnHeader colLocalPort;
        private ColumnHeader colRemoteHost;
        private ColumnHeader colRemotePort;
        private ColumnHeader colPID;
        private ColumnHeader colProcess;
        /// <summary>
        /// Holds key/value rows placed in the groups named lvgError, lvgConInfo, lvgProcInfo,
        /// lvgMainMod and lvgVerInfo. The AddDetailItem methods look groups up by these strings, so
        /// renaming a group in the designer means changing the strings too.
        /// </summary>
        private ListView lvDetail;
        private ColumnHeader colDetailKey;
        private ColumnHeader colDetailValue;
        private ToolStrip tbMain;
        private ToolStripButton tbMainAutoRefresh;
        private ToolStripButton tbMainRefresh;
        private ToolStripButton tbMainResolveNames;
        private ToolStripButton tbMainShowPortNames;
        private ToolStripButton tbMainHideSystem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuFileExit;
        private ToolStripMenuItem mnuView;
        private ToolStripMenuItem mnuViewResolveNames;
        private ToolStripMenuItem mnuViewShowPortNames;
        private ToolStripMenuItem mnuViewHideSystem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem mnuViewAutoRefresh;
        private ToolStripMenuItem mnuViewRefresh;
        /// <summary>
        /// State images for lvCon rows. Indexes 0 to 4 carry the keys flag_white, flag_green,
        /// flag_blue, flag_orange and flag_red, and UpdateConnectionList picks an index from the
        /// TCP state.
        /// </summary>
        private ImageList ilMain;
        private ToolStripMenuItem mnuHelp;
        private ToolStripMenuItem mnuHelpWebsite;
        private ToolStripMenuItem mnuHelpEMail;
        private ToolStripMenuItem mnuHelpDonate;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem mnuHelpInfo;
        private ToolStripMenuItem mnuExtras;
        private ToolStripMenuItem mnuExtrasSettings;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton tbMainSettings;
        private ToolStripMenuItem mnuFileExport;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem mnuViewHideUnconnected;
        private ToolStripButton tbMainHideUnconnected;
        private ToolStripMenuItem mnuViewProtocol;
        private ToolStripMenuItem mnuViewProtocolTCP;
        private ToolStripMenuItem mnuViewProtocolUDP;
        private ToolStripMenuItem mnuViewProtocolTCPUDP;
        private ToolStripDropDownButton tbMainProtocol;
        private ToolStripMenuItem tbMainProtocolTCP;
        private ToolStripMenuItem tbMainProtocolUDP;
        private ToolStripMenuItem tbMainProtocolTCPUDP;
        private ToolStripMenuItem mnuLanguage;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripSeparator toolStripSeparator3;
        /// <summary>
        /// Enabled only when the detail pane, with process details turned on, read a non-empty
        /// module list. The finally block of lvCon_SelectedIndexChanged sets it whenever that
        /// method gets past its single-selection check.
        /// </summary>
        private ToolStripMenuItem mnuViewModules;

        /// <summary>
        /// When false, lvCon_SelectedIndexChanged returns at once. ConnectionListColumnAlign clears
        /// it while reselecting a row whose PID is unchanged, so setting Selected doesn't rebuild
        /// the detail pane mid-update, and sets it back right afterwards.
        /// </summary>
        private bool bRefreshConnectionItem = true;

        /// <summary>
        /// Order matters here. The controls must exist before UpdateLanguage writes their texts,
        /// and settings must be loaded before the language path and the language name are read from
        /// them. The language submenu is filled with items wired to mnuLanguageItem_Click.
        /// </summary>
        public formMain()
        {
            InitializeComponent();
            HlpMain.LoadSettings();
            Lang.LanguagePath = HlpMain.Settings.AppPath + @"Language\";
            Lang.LoadLanguage(HlpMain.Settings.Language);

            Lang.UpdateLanguageListMenu(mnuLanguage, mnuLanguageItem_Click);

            UpdateLanguage();
        }

        /// <summary>
        /// Reapplies every visible text from the current Lang table, each with a German default
        /// used when the key is missing. It runs at construction and after a language switch. It
        /// only changes texts, fonts and the static strings handed to IpHlp, so rows already in
        /// lvCon keep their old cell texts until they are rebuilt.
        /// </summary>
        private void UpdateLanguage()
        {
            int iSize;
            try
            {
                // A missing or non-numeric size entry falls back to 8 points; the catch below
                // handles Convert throwing on bad text.
                iSize = Convert.ToInt32(Lang.GetStr("General.Font.Size", "8"));

            }
            catch
            {
                iSize = 8;
            }
            // One font object is shared by the form, the connection list, the toolbar and the menu
            // strip.
            Font fontLang = new Font(Lang.GetStr("General.Font.Name", "Tahoma"), iSize);
            Font = fontLang;
            lvCon.Font = fontLang;
            tbMain.Font = fontLang;

            mnuMain.Font = fontLang;
            string mnuLangStr = Lang.GetStr("Main.mnuLanguage", "Sprache");
            // Unless the translation is exactly "Language", the English word is appended, e.g.
            // "Sprache" becomes "Sprache / Language", so the menu stays findable whatever language
            // is loaded.
            if (mnuLangStr != "Language")
                mnuLangStr += " / Language";
            mnuLanguage.Text = mnuLangStr;
            mnuFile.Text = Lang.GetStr("Main.mnuFile", "&Datei");
            mnuFileExport.Text = Lang.GetStr("Main.mnuFileExport", @"E&xportieren...");
            mnuFileExit.Text = Lang.GetStr("Main.mnuFileExit", "B&eenden");
            mnuView.Text = Lang.GetStr("Main.mnuView", "&Ansicht");
            mnuViewResolveNames.Text = Lang.GetStr("Main.mnuViewResolveNames", @"&Hostnamen auflösen");
            mnuViewShowPortNames.Text = Lang.GetStr("Main.mnuViewShowPortNames", "&Portnamen anzeigen");
            mnuViewHideSystem.Text = Lang.GetStr("Main.mnuViewHideSystem", "&Systemprozesse ausblenden");
            mnuViewHideUnconnected.Text = Lang.GetStr("Main.mnuViewHideUnconnected", "Nur &Verbindungen anzeigen");
            mnuViewProtocol.Text = Lang.GetStr("Main.mnuViewProtocol", "Protokolle anzeigen");
            mnuViewProtocolTCPUDP.Text = Lang.GetStr("Main.mnuViewProtocolTCPUDP", "TCP- &und UDP-Verbindungen");
            mnuViewProtocolTCP.Text = Lang.GetStr("Main.mnuViewProtocolTCP", "Nur &TCP-Verbindungen");
            mnuViewProtocolUDP.Text = Lang.GetStr("Main.mnuViewProtocolUDP", "Nur &UDP-Verbindungen");
            mnuViewModules.Text = Lang.GetStr("Main.mnuViewModules", "&Module...");
            mnuViewAutoRefresh.Text = Lang.GetStr("Main.mnuViewAutoRefresh", "&Automatisch aktualisieren");
            mnuViewRefresh.Text = Lang.GetStr("Main.mnuViewRefresh", @"A&ktualisieren");
            mnuExtras.Text = Lang.GetStr("Main.mnuExtras", "E&xtras");
            mnuExtrasSettings.Text = Lang.GetStr("Main.mnuExtrasSettings", "&Einstellungen...");
            mnuHelp.Text = Lang.GetStr("Main.mnuHelp", "&Hilfe");
            mnuHelpWebsite.Text = Lang.GetStr("Main.mnuHelpWebsite", @"&Produktseite im Web besuchen...");
            mnuHelpEMail.Text = Lang.GetStr("Main.mnuHelpEMail", @"E-&Mail an den Autor senden...");
            mnuHelpDonate.Text = Lang.GetStr("Main.mnuHelpDonate", "Opened Ports Viewer &unterstützen...");
            mnuHelpInfo.Text = Lang.GetStr("Main.mnuHelpInfo", @"&Info...");
            tbMainResolveNames.Text = Lang.GetStr("Main.tbMainResolveNames", "Hostnamen auflösen");
            tbMainShowPortNames.Text = Lang.GetStr("Main.tbMainShowPortNames", "Portnamen anzeigen");
            tbMainHideSystem.Text = Lang.GetStr("Main.tbMainHideSystem", "Systemprozesse ausblenden");
            tbMainHideUnconnected.Text = Lang.GetStr("Main.tbMainHideUnconnected", "Nur Verbindungen anzeigen");
            tbMainProtocol.Text = Lang.GetStr("Main.tbMainProtocol", "Protokolle");
            // The toolbar protocol items reuse the menu's keys and defaults, so both show the same
            // translation.
            tbMainProtocolTCPUDP.Text = Lang.GetStr("Main.mnuViewProtocolTCPUDP", "TCP- &und UDP-Verbindungen");
            tbMainProtocolTCP.Text = Lang.GetStr("Main.mnuViewProtocolTCP", "Nur &TCP-Verbindungen");
            tbMainProtocolUDP.Text = Lang.GetStr("Main.mnuViewProtocolUDP", "Nur &UDP-Verbindungen");
            tbMainAutoRefresh.Text = Lang.GetStr("Main.tbMainAutoRefresh", "Automatisch aktualisieren");
            tbMainRefresh.Text = Lang.GetStr("Main.tbMainRefresh", "Aktualisieren");
            tbMainSettings.Text = Lang.GetStr("Main.tbMainSettings", "Einstellungen...");

            // Headers are addressed by position, so this order must match the order in which
            // UpdateConnectionList adds sub-items.
            lvCon.Columns[0].Text = Lang.GetStr("Main.lvConStatus", "Status");
            lvCon.Columns[1].Text = Lang.GetStr("Main.lvConProto", "Protokoll");
            lvCon.Columns[2].Text = Lang.GetStr("Main.lvConLocAddr", @"Lokale Adresse");
            lvCon.Columns[3].Text = Lang.GetStr("Main.lvConLocPort", "Port");
            lvCon.Columns[4].Text = Lang.GetStr("Main.lvConRemAddr", @"Remote-Adresse");
            lvCon.Columns[5].Text = Lang.GetStr("Main.lvConRemPort", "Port");
            lvCon.Columns[6].Text = Lang.GetStr("Main.lvConPID", "PID");
            lvCon.Columns[7].Text = Lang.GetStr("Main.lvConProcName", "Prozessname");

            // Groups are found by name, so these strings must match the group names set in
            // InitializeComponent.
            lvDetail.Groups["lvgError"].Header = Lang.GetStr("Main.Detail.Group.Error", "Fehler");
            lvDetail.Groups["lvgConInfo"].Header = Lang.GetStr("Main.Detail.Group.ConInfo", "Verbindungsinformationen");
            lvDetail.Groups["lvgProcInfo"].Header = Lang.GetStr("Main.Detail.Group.ProcInfo", "Prozessinformationen");
            lvDetail.Groups["lvgMainMod"].Header = Lang.GetStr("Main.Detail.Group.MainMod", "Hauptmodul");
            lvDetail.Groups["lvgVerInfo"].Header = Lang.GetStr("Main.Detail.Group.VerInfo", "Versionsinformationen");

            // State and host-name texts are stored as static values on IpHlp rather than in this
            // form, so they outlive this method and are read there.
            IpHlp.StateStrings.Closed = Lang.GetStr("Main.State.Closed", "Geschlossen");
            IpHlp.StateStrings.CloseWait = Lang.GetStr("Main.State.CloseWait", @"Wird geschlossen");
            IpHlp.StateStrings.Closing = Lang.GetStr("Main.State.Closing", "Schließen");
            IpHlp.StateStrings.DeleteTcb = Lang.GetStr("Main.State.DeleteTcb", "TCB wird gelöscht");
            IpHlp.StateStrings.Estab = Lang.GetStr("Main.State.Estab", "Hergestellt");
            IpHlp.StateStrings.FinWait1 = Lang.GetStr("Main.State.FinWait1", "Socket schließen");
            IpHlp.StateStrings.FinWait2 = Lang.GetStr("Main.State.FinWait2", "Socket schließen");
            IpHlp.StateStrings.LastAck = Lang.GetStr("Main.State.LastAck", "Daten gesendet");
            IpHlp.StateStrings.Listen = Lang.GetStr("Main.State.Listen", "Abhören");
            IpHlp.StateStrings.SynRcvd = Lang.GetStr("Main.State.SynRcvd", "Anfrage empfangen");
            IpHlp.StateStrings.SynSent = Lang.GetStr("Main.State.SynSent", "Anfrage gesendet");
            IpHlp.StateStrings.TimeWait = Lang.GetStr("Main.State.TimeWait", "Wartend");
            IpHlp.HostNameAllString = Lang.GetStr("Main.HostName.All", "Alle");
        }

        /// <summary>
        /// Loads the port name data before the first refresh so the port columns can use it. It
        /// then copies each saved option onto its menu item and toolbar twin, does the first fetch,
        /// and fills the detail pane for whatever row ended up selected.
        /// </summary>
        private void formMain_Load(object sender, EventArgs e)
        {
            HlpMain.LoadPortsDat();
            mnuViewResolveNames.Checked = HlpMain.Settings.ResolveHostNames;
            tbMainResolveNames.Checked = mnuViewResolveNames.Checked;
            mnuViewShowPortNames.Checked = HlpMain.Settings.ShowPortNames;
            tbMainShowPortNames.Checked = mnuViewShowPortNames.Checked;
            mnuViewHideSystem.Checked = HlpMain.Settings.HideSystemProcs;
            tbMainHideSystem.Checked = mnuViewHideSystem.Checked;
            mnuViewHideUnconnected.Checked = HlpMain.Settings.HideUnconnected;
            tbMainHideUnconnected.Checked = mnuViewHideUnconnected.Checked;

            // ProtocolFilter 1 means TCP only, 2 means UDP only, and any other value means both;
            // FormClosing writes the same numbers back.
            if (HlpMain.Settings.ProtocolFilter == 1)
                mnuViewProtocolTCP.Checked = true;
            else if (HlpMain.Settings.ProtocolFilter == 2)
                mnuViewProtocolUDP.Checked = true;
            else
                mnuViewProtocolTCPUDP.Checked = true;
            tbMainProtocolTCPUDP.Checked = mnuViewProtocolTCPUDP.Checked;
            tbMainProtocolTCP.Checked = mnuViewProtocolTCP.Checked;
            tbMainProtocolUDP.Checked = mnuViewProtocolUDP.Checked;

            mnuViewAutoRefresh.Checked = HlpMain.Settings.AutoRefresh;
            tbMainAutoRefresh.Checked = mnuViewAutoRefresh.Checked;
            // Overrides the designer's Enabled = true, so automatic refresh only starts when the
            // saved option asks for it.
            tmrAutoRefresh.Enabled = mnuViewAutoRefresh.Checked;

            RefreshConnectionList();

            // Fills or clears the detail pane for the current selection, using the same handler
            // that selection changes use.
            lvCon_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// The menu items, not the toolbar buttons, are read back here as the option state before
        /// the settings are saved. The sort column and direction need no handling here because
        /// SortConnectionListByColumn already stores them in Settings.
        /// </summary>
        private void formMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            HlpMain.Settings.Language = Lang.CurrentLanguage;
            HlpMain.Settings.ResolveHostNames = mnuViewResolveNames.Checked;
            HlpMain.Settings.ShowPortNames = mnuViewShowPortNames.Checked;
            HlpMain.Settings.HideSystemProcs = mnuViewHideSystem.Checked;
            HlpMain.Settings.HideUnconnected = mnuViewHideUnconnected.Checked;
            if (mnuViewProtocolTCP.Checked)
                HlpMain.Settings.ProtocolFilter = 1;
            else if (mnuViewProtocolUDP.Checked)
                HlpMain.Settings.ProtocolFilter = 2;
            else
                HlpMain.Settings.ProtocolFilter = 0;
            HlpMain.Settings.AutoRefresh = mnuViewAutoRefresh.Checked;
            HlpMain.SaveSettings();
        }

        /// <summary>
        /// Full reload: copies the current filter options into IpHlp's static flags, empties the
        /// shared list, fetches again, then sorts and redraws through SortConnectionListByColumn
        /// with the saved column. Since no click flag is passed, the saved sort direction is kept.
        /// </summary>
        private void RefreshConnectionList()
        {
            Cursor = Cursors.WaitCursor;
            IpHlp.ResolveIP = mnuViewResolveNames.Checked;
            IpHlp.HideSystemProcesses = mnuViewHideSystem.Checked;
            IpHlp.HideUnconnectedEndpoints = mnuViewHideUnconnected.Checked;
            IpHlp.TcpUdpConnectionList.Clear();
            // UDP-only skips TCP and TCP-only skips UDP. With neither exclusive item checked,
            // including when all three protocol items are unchecked, both kinds are fetched.
            if (!mnuViewProtocolUDP.Checked)
                IpHlp.GetTcpConnections();
            if (!mnuViewProtocolTCP.Checked)
                IpHlp.GetUdpConnections();
            SortConnectionListByColumn(HlpMain.Settings.LastSortColumn);
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Rebuilds lvCon from TcpUdpConnectionList without fetching again. It remembers the
        /// selected row's index and PID, sorts the list with aSortFields and the saved direction,
        /// and adds one row per entry in that order. Column sizing and restoring the selection are
        /// then left to ConnectionListColumnAlign.
        /// </summary>
        private void UpdateConnectionList()
        {
            var showPortNames = mnuViewShowPortNames.Checked;
            int SelIdx = 0;
            // -1 means no PID was read; it stays so when nothing is selected or the PID cell is
            // not a number.
            int SelPID = -1;
            int NewSelIdx = -1;
            string sMsg = "";
            IpHlp.TcpUdpConnection Entry;
            Cursor = Cursors.WaitCursor;
            if (lvCon.SelectedItems.Count > 0)
            {
                SelIdx = lvCon.SelectedItems[0].Index;
                try
                {
                    SelPID = Convert.ToInt32(lvCon.SelectedItems[0].SubItems[6].Text);
                }
                catch
                {
                }
            }

            lvCon.BeginUpdate();
            lvCon.Items.Clear();
            var tcpEntComp = new TcpUdpConnectionComparer(aSortFields, HlpMain.Settings.LastSortAsc);
            // The shared list itself is sorted, not just the rows, so row position and list index
            // stay equal, which the Tag set below relies on.
            IpHlp.TcpUdpConnectionList.Sort(tcpEntComp);

            for (int i = 0; i < IpHlp.TcpUdpConnectionList.Count; i++)
            {
                Entry = IpHlp.TcpUdpConnectionList[i];
                // add to list view
                ListViewItem newItem;

                if (Entry.Protocol == IpHlp.Protocol.TCP)
                {
                    newItem = lvCon.Items.Add(Entry.StateString);
                    // Image indexes refer to ilMain: 4 is flag_red, 1 flag_green, 2 flag_blue, 3
                    // flag_orange, and 0 flag_white for every other state. UDP rows always get 0.
                    switch (Entry.State)
                    {
                        case 5:
                            newItem.StateImageIndex = 4;
                            break;
                        case 1:
                        case 8:
                        case 9:
                            newItem.StateImageIndex = 1;
                            break;
                        case 6:
                        case 7:
                        case 11:
                            newItem.StateImageIndex = 2;
                            break;
                        case 2:
                            newItem.StateImageIndex = 3;
                            break;
                        default:
                            newItem.StateImageIndex = 0;
                            break;
                    }
                    newItem.SubItems.Add(Lang.GetStr("Main.Proto.TCP", "TCP"));
                }
                else
                {
                    // UDP has no connection state, so the first cell shows the localized N/A text.
                    newItem = lvCon.Items.Add(Lang.GetStr("Main.State.NA", "N/A"));
                    newItem.StateImageIndex = 0;
                    newItem.SubItems.Add(Lang.GetStr("Main.Proto.UDP", "UDP"));
                }
                // Tag holds the entry's index in the sorted TcpUdpConnectionList. The detail pane
                // and the modules dialog read the entry back through it, so it is valid only until
                // the list is cleared or sorted again.
                newItem.Tag = i;
                // Reads IpHlp.ResolveIP as set by the last RefreshConnectionList, not the menu
                // item, so a redraw without a fetch follows the option in force at the last fetch.
                if (IpHlp.ResolveIP)
                    newItem.SubItems.Add(Entry.LocalHostName);
                else
                    newItem.SubItems.Add(Entry.LocalEndPoint.Address.ToString());
                if (showPortNames)
                {
                    // With names and numbers both wanted, a port that GetPortName names is shown
                    // as number plus name, e.g. "80 (http)" if GetPortName returns "http" for
                    // "80". A result equal to the number counts as no name and shows the bare
                    // number.
                    if (HlpMain.Settings.PortNamesAndNumbers)
                    {
                        sMsg = HlpMain.GetPortName(Entry.LocalEndPoint.Port.ToString());
                        if (sMsg != Entry.LocalEndPoint.Port.ToString())
                        {
                            sMsg = " (" + sMsg + ")";
                        }
                        else
                        {
                            sMsg = "";
                        }
                        sMsg = Entry.LocalEndPoint.Port.ToString() + sMsg;

                        newItem.SubItems.Add(sMsg);
                    }
                    else
                    {
                        newItem.SubItems.Add(HlpMain.GetPortName(Entry.LocalEndPoint.Port.ToString()));
                    }
                }
                else
                {
                    newItem.SubItems.Add(Entry.LocalEndPoint.Port.ToString());
                }

                // Remote address and port exist only for TCP. UDP rows get two empty cells below,
                // so PID and process name still land in columns 6 and 7.
                if (Entry.Protocol == IpHlp.Protocol.TCP)
                {

                    if (IpHlp.ResolveIP)
                        newItem.SubItems.Add(Entry.RemoteHostName);
                    else
                        newItem.SubItems.Add(Entry.RemoteEndPoint.Address.ToString());
                    if (showPortNames)
                    {
                        if (HlpMain.Settings.PortNamesAndNumbers)
                        {
                            sMsg = HlpMain.GetPortName(Entry.RemoteEndPoint.Port.ToString());
                            if (sMsg != Entry.RemoteEndPoint.Port.ToString())
                            {
                                sMsg = " (" + sMsg + ")";
                            }
                            else
                            {
                                sMsg = "";
                            }
                            sMsg = Entry.RemoteEndPoint.Port.ToString() + sMsg;

                            newItem.SubItems.Add(sMsg);
                        }
                        else
                        {
                            newItem.SubItems.Add(HlpMain.GetPortName(Entry.RemoteEndPoint.Port.ToString()));
                        }
                    }
                    else
                    {
                        newItem.SubItems.Add(Entry.RemoteEndPoint.Port.ToString());
                    }
                }
                else
                {
                    newItem.SubItems.Add("");
                    newItem.SubItems.Add("");
                }
                // Sub-item 6 must stay the PID: both this method and ConnectionListColumnAlign
                // parse it back to match the selection.
                newItem.SubItems.Add(Entry.PID.ToString());
                newItem.SubItems.Add(Entry.ProcName);
            }
            lvCon.EndUpdate();
            // NewSelIdx is passed as the -1 starting value of the helper's parameter for the PID
            // it finds.
            ConnectionListColumnAlign(SelIdx, SelPID, NewSelIdx);

            // The suppression flag is back on by now, so this call rebuilds the detail pane once
            // for the restored row, including when the PID matched and the selection event was
            // skipped.
            if (lvCon.SelectedItems.Count == 1)
                lvCon_SelectedIndexChanged(null, null);

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Sizes the port columns to their content, then sizes the address and process columns,
        /// either by proportion or to their content. It then reselects the row at the old index,
        /// clamped to the last row, and scrolls it into view. On an empty list it does nothing, so
        /// no row stays selected.
        /// </summary>
        private void ConnectionListColumnAlign(int iLastIdx, int iLastPID, int iNewPID)
        {
            if (lvCon.Items.Count > 0)
            {
                lvCon.Columns[3].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                lvCon.Columns[5].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                if (HlpMain.Settings.AutoColAlign)
                {
                    // Worked example: a client width of 688 with fixed columns of 95, 35, 50, 50
                    // and 50 leaves 408. The unit is then 51, so both address columns get 153 and
                    // the process column gets 102; integer division drops any remainder.
                    int iWidthUnit = (lvCon.ClientSize.Width - lvCon.Columns[0].Width - lvCon.Columns[1].Width - lvCon.Columns[3].Width - lvCon.Columns[5].Width - lvCon.Columns[6].Width) / 8;
                    lvCon.Columns[2].Width = iWidthUnit * 3;
                    lvCon.Columns[4].Width = iWidthUnit * 3;
                    lvCon.Columns[7].Width = iWidthUnit * 2;
                }
                else
                {
                    lvCon.Columns[2].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                    lvCon.Columns[4].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                    lvCon.Columns[7].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                }

                // If the list shrank, e.g. an old index of 12 with only 10 rows, the last row
                // (index 9) is taken. With no earlier selection the index is 0, so the first row
                // is selected.
                if (iLastIdx >= lvCon.Items.Count) iLastIdx = lvCon.Items.Count - 1;
                try
                {
                    // If parsing fails, the passed-in -1 stays and no PID match is found.
                    iNewPID = Convert.ToInt32(lvCon.Items[iLastIdx].SubItems[6].Text);

                }
                catch
                {
                    //Do Nothing
                }
                // Same PID at the same position means the detail pane would show the same process,
                // so the selection event is skipped; UpdateConnectionList refreshes the pane
                // itself afterwards.
                if ((iNewPID != -1) && (iNewPID == iLastPID))
                    bRefreshConnectionItem = false;
                lvCon.Items[iLastIdx].Selected = true;
                lvCon.Items[iLastIdx].Focused = true;
                lvCon.Items[iLastIdx].EnsureVisible();
                bRefreshConnectionItem = true;
            }
        }

        /// <summary>
        /// Toggles the option, mirrors it on the toolbar and starts or stops the timer; nothing is
        /// refreshed right away.
        /// </summary>
        private void mnuViewAutoRefresh_Click(object sender, EventArgs e)
        {
            mnuViewAutoRefresh.Checked = !mnuViewAutoRefresh.Checked;
            tbMainAutoRefresh.Checked = mnuViewAutoRefresh.Checked;
            tmrAutoRefresh.Enabled = mnuViewAutoRefresh.Checked;
        }

        private void mnuViewRefresh_Click(object sender, EventArgs e)
        {
            RefreshConnectionList();
        }

        private void mnuFileExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Each tick does a full fetch and redraw, including the wait-cursor changes, on the UI
        /// thread.
        /// </summary>
        private void tmrAutoRefresh_Tick(object sender, EventArgs e)
        {
            RefreshConnectionList();
        }

        /// <summary>
        /// Needs a fetch because IpHlp.ResolveIP is applied while fetching, and sorting by column 2
        /// or 4 switches between name and IP keys with this option.
        /// </summary>
        private void mnuViewResolveNames_Click(object sender, EventArgs e)
        {
            mnuViewResolveNames.Checked = !mnuViewResolveNames.Checked;
            tbMainResolveNames.Checked = mnuViewResolveNames.Checked;
            RefreshConnectionList();
        }

        /// <summary>
        /// Port names only change the display, but a full refresh is done anyway, which rebuilds
        /// the rows with the new style.
        /// </summary>
        private void mnuViewShowPortNames_Click(object sender, EventArgs e)
        {
            mnuViewShowPortNames.Checked = !mnuViewShowPortNames.Checked;
            tbMainShowPortNames.Checked = mnuViewShowPortNames.Checked;
            RefreshConnectionList();
        }


        /// <summary>
        /// Fills the lower pane for the single selected row: connection rows first, then process
        /// info, main-module file data and version info, each gated by its Detail setting. Each
        /// optional read sits in its own try, so one denied property only drops its own row. Once
        /// inside the outer try, the finally disposes the process, sets the Modules menu state,
        /// sizes both columns and ends the update, even after an early return.
        /// </summary>
        private void lvCon_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped while ConnectionListColumnAlign reselects a row of the same process.
            if (!bRefreshConnectionItem)
                return;

            lvDetail.Items.Clear();
            // Multi-select is off in the designer, so this mainly returns when nothing is
            // selected, leaving the pane empty.
            if (lvCon.SelectedItems.Count != 1)
                return;
            bool bModulesReadable = false;
            IpHlp.TcpUdpConnection ent;
            Process process = null;
            try
            {
                Cursor = Cursors.WaitCursor;
                lvDetail.BeginUpdate();
                int iConIdx = Convert.ToInt32(lvCon.SelectedItems[0].Tag);

                // An index past the end of the current list ends the method through the finally
                // block instead of reading the list.
                if ((iConIdx > 0) && (iConIdx >= IpHlp.TcpUdpConnectionList.Count))
                    return;

                ent = IpHlp.TcpUdpConnectionList[iConIdx];
                AddDetailConnectionInformation(ent);
                try
                {
                    // GetProcessById throws when no process with that id is running, e.g. it
                    // exited after the fetch; process then stays null.
                    process = Process.GetProcessById(ent.PID);
                }
                catch
                {
                }
                // Without a process only the connection rows and a note in the main module group
                // are shown.
                if (process == null)
                {
                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.Note", "Hinweis:"), Lang.GetStr("Main.Detail.NoProcInfo", "Für diesen Prozess sind keine Dateiinformationen verfügbar."), "lvgMainMod", false);
                    return;
                }
                else
                {
                    if (HlpMain.Settings.DetailProcess)
                    {
                        AddDetailItemStr(Lang.GetStr("Main.Detail.Name.ProcName", "Processname:"), process.ProcessName, "lvgProcInfo", false);
                        AddDetailItemInt(Lang.GetStr("Main.Detail.Name.PID", "Prozess-Id:"), process.Id, "lvgProcInfo", true, false);
                        AddDetailItemInt(Lang.GetStr("Main.Detail.Name.SessID", "Session-Id:"), process.SessionId, "lvgProcInfo", false, false);
                        // MachineName is "." for the local computer, so this row only appears for
                        // processes on another machine.
                        if (process.MachineName != ".")
                            AddDetailItemStr(Lang.GetStr("Main.Detail.Name.CompName", "Computername:"), process.MachineName, "lvgProcInfo", false);
                        AddDetailItemInt(Lang.GetStr("Main.Detail.Name.Handles", "Handles:"), process.HandleCount, "lvgProcInfo", true, false);
                        // Threads, Modules and StartTime can throw for processes this user may not
                        // open; each failure only drops its own row.
                        try
                        {
                            ProcessThreadCollection threads = process.Threads;
                            AddDetailItemInt(Lang.GetStr("Main.Detail.Name.Threads", "Threads:"), threads.Count, "lvgProcInfo", true, false);
                        }
                        catch
                        {

                        }
                        try
                        {
                            ProcessModuleCollection modules = process.Modules;
                            AddDetailItemInt(Lang.GetStr("Main.Detail.Name.Modules", "Module:"), modules.Count, "lvgProcInfo", true);
                            // The Modules menu is enabled only when at least one module could be
                            // read.
                            bModulesReadable = modules.Count > 0;
                        }
                        catch
                        {

                        }
                        AddDetailItemBool(Lang.GetStr("Main.Detail.Name.Responding", "Antwortet:"), process.Responding, "lvgProcInfo");
                        AddDetailItemStr(Lang.GetStr("Main.Detail.Name.MainWndTitle", "Fenstertitel:"), process.MainWindowTitle, "lvgProcInfo", false);
                        try
                        {
                            AddDetailItemDateTime(Lang.GetStr("Main.Detail.Name.StartTime", "Startzeit:"), process.StartTime, "lvgProcInfo");
                        }
                        catch
                        {
                        }

                    }
                    if (HlpMain.Settings.DetailMainMod)
                    {
                        ProcessModule mainModule;
                        try
                        {
                            // MainModule throws for processes whose modules can't be read. The
                            // catch below then adds the no-information note and returns, and the
                            // finally still runs.
                            mainModule = process.MainModule;
                            AddDetailItemStr(Lang.GetStr("Main.Detail.Name.ModName", "Modulname:"), mainModule.ModuleName, "lvgMainMod", false);
                            AddDetailItemStr(Lang.GetStr("Main.Detail.Name.FileName", "Dateiname:"), mainModule.FileName, "lvgMainMod", false);
                            try
                            {
                                // Size and times come from the module's file on disk; a missing or
                                // unreadable file drops only these four rows.
                                var fileInfo = new FileInfo(mainModule.FileName);
                                AddDetailItemBKBMB(Lang.GetStr("Main.Detail.Name.FileSize", "Dateigröße:"), fileInfo.Length, "lvgMainMod", false);
                                AddDetailItemDateTime(Lang.GetStr("Main.Detail.Name.CreationTime", "Erstellungszeit:"), fileInfo.CreationTime, "lvgMainMod");
                                AddDetailItemDateTime(Lang.GetStr("Main.Detail.Name.LastWriteTime", "Änderungszeit:"), fileInfo.LastWriteTime, "lvgMainMod");
                                AddDetailItemDateTime(Lang.GetStr("Main.Detail.Name.LastAccessTime", "Letzter Zugriff:"), fileInfo.LastAccessTime, "lvgMainMod");
                            }
                            catch
                            {
                            }

                            // Version resources are read only with DetailMainModFVI on, and only
                            // after the main module itself was readable.
                            if (HlpMain.Settings.DetailMainModFVI)
                            {
                                try
                                {
                                    FileVersionInfo fileVersionInfo = mainModule.FileVersionInfo;
                                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.VICompany", "Hersteller:"), fileVersionInfo.CompanyName, "lvgVerInfo", false);
                                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.VIProdName", "Produktname:"), fileVersionInfo.ProductName, "lvgVerInfo", false);
                                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.VIProdVer", "Produktversion:"), fileVersionInfo.ProductVersion, "lvgVerInfo", false);
                                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.VIFileVer", "Dateiversion:"), fileVersionInfo.FileVersion, "lvgVerInfo", false);
                                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.VIFileDesc", "Beschreibung:"), fileVersionInfo.FileDescription, "lvgVerInfo", false);
                                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.VIComments", "Kommentare:"), fileVersionInfo.Comments, "lvgVerInfo", false);
                                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.VICopyright", "Copyright:"), fileVersionInfo.LegalCopyright, "lvgVerInfo", false);
                                }
                                catch
                                {

                                }
                            }
                        }
                        catch
                        {
                            AddDetailItemStr(Lang.GetStr("Main.Detail.Name.Note", "Hinweis:"), Lang.GetStr("Main.Detail.NoProcInfo", "Für diesen Prozess sind keine Dateiinformationen verfügbar."), "lvgMainMod", false);
                            return;
                        }

                    }
                }
            }
            finally
            {
                // The pane is rebuilt on every refresh, so the process handle is released here.
                if (process != null)
                    process.Dispose();
                mnuViewModules.Enabled = bModulesReadable;
                lvDetail.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                lvDetail.Columns[1].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                lvDetail.EndUpdate();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Adds address and port rows for each end. The host name comes from the list's resolved
        /// name when resolving is on; otherwise, with DetailResolveHostNames set, it is looked up
        /// now. A name equal to the IP counts as none, so the cell is "ip (name)" or just the IP.
        /// Ports always show the number plus any known name, whatever the port-name option says.
        /// UDP entries get local rows only.
        /// </summary>
        private void AddDetailConnectionInformation(IpHlp.TcpUdpConnection rec)
        {
            string sMsg;
            string sHostName = "";

            var ipAddr = rec.LocalEndPoint.Address.ToString();

            if (mnuViewResolveNames.Checked)
                sHostName = rec.LocalHostName;

            // Blanking a name equal to the IP lets the detail lookup below try again and keeps the
            // IP from showing twice.
            if (sHostName == ipAddr)
                sHostName = "";

            // Looks a name up only when no usable name is known yet, so a name already resolved by
            // the list isn't fetched again.
            if (HlpMain.Settings.DetailResolveHostNames && sHostName == "")
                sHostName = IpHlpApi32Wrapper.GetHostName(ipAddr);

            if (sHostName == ipAddr)
                sHostName = "";

            if (sHostName != "")
            {
                sMsg = ipAddr + " (" + sHostName + ")";
            }
            else
            {
                sMsg = ipAddr;
            }
            AddDetailItemStr(Lang.GetStr("Main.Detail.Name.LocAddr", "Lokale Adresse:"), sMsg, "lvgConInfo", true);
            sMsg = HlpMain.GetPortName(rec.LocalEndPoint.Port.ToString());
            if (sMsg != rec.LocalEndPoint.Port.ToString())
            {
                sMsg = " (" + sMsg + ")";
            }
            else
            {
                sMsg = "";
            }
            // Example: if GetPortName returns "https" for port 443, the cell reads "443 (https)";
            // a port returned unchanged shows just its number.
            sMsg = rec.LocalEndPoint.Port + sMsg;
            AddDetailItemStr(Lang.GetStr("Main.Detail.Name.LocPort", "Lokaler Port:"), sMsg, "lvgConInfo", true);
            // UDP endpoints have no remote side, so they end after the local port.
            if (rec.Protocol != IpHlp.Protocol.TCP)
                return;
            sHostName = "";
            ipAddr = rec.RemoteEndPoint.Address.ToString();
            // An all-zero remote address shows the localized word for "all" instead of a host
            // name, and no lookup is made.
            if (ipAddr == "0.0.0.0")
            {
                sHostName = Lang.GetStr("Main.HostName.All", "Alle");
            }
            else
            {
                if (mnuViewResolveNames.Checked)
                    sHostName = rec.RemoteHostName;

                if (sHostName == ipAddr)
                    sHostName = "";

                if (HlpMain.Settings.DetailResolveHostNames && sHostName == "")
                    sHostName = IpHlpApi32Wrapper.GetHostName(ipAddr);

                if (sHostName == ipAddr)
                    sHostName = "";
            }
            if (sHostName != "")
            {
                sMsg = ipAddr + " (" + sHostName + ")";
            }
            else
            {
                sMsg = ipAddr;
            }

            AddDetailItemStr(Lang.GetStr("Main.Detail.Name.RemAddr", "Remote-Adresse:"), sMsg, "lvgConInfo", true);
            sMsg = HlpMain.GetPortName(rec.RemoteEndPoint.Port.ToString());
            if (sMsg != rec.RemoteEndPoint.Port.ToString())
            {
                sMsg = " (" + sMsg + ")";
            }
            else
            {
                sMsg = "";
            }

            sMsg = rec.RemoteEndPoint.Port + sMsg;
            AddDetailItemStr(Lang.GetStr("Main.Detail.Name.RemPort", "Remote-Port:"), sMsg, "lvgConInfo", true);
        }

        /// <summary>
        /// Adds a key/value row to the named group. Null, empty or whitespace-only values are
        /// skipped unless bShowEmpty is set.
        /// </summary>
        private void AddDetailItemStr(string sKey, string sValue, string sGroup, bool bShowEmpty = false)
        {
            if (bShowEmpty || !string.IsNullOrEmpty(sValue?.Trim()))
            {
                var lvi = lvDetail.Items.Add(sKey);
                lvi.Group = lvDetail.Groups[sGroup];
                lvi.SubItems.Add(sValue);
            }
        }

        /// <summary>
        /// Shows the current culture's short date and long time. Values in or before 1900, such as
        /// DateTime.MinValue, are skipped.
        /// </summary>
        private void AddDetailItemDateTime(string sKey, DateTime dtValue, string sGroup)
        {
            string s = dtValue.ToShortDateString() + " " + dtValue.ToLongTimeString();
            if (dtValue.Year > 1900)
            {
                var lvi = lvDetail.Items.Add(sKey);
                lvi.Group = lvDetail.Groups[sGroup];
                lvi.SubItems.Add(s);
            }
        }

        /// <summary>
        /// Shows the TimeSpan's default text, e.g. "01:02:03". Zero or negative spans are skipped
        /// unless bShowZero is set.
        /// </summary>
        private void AddDetailItemTimeSpan(string sKey, TimeSpan tsValue, string sGroup, bool bShowZero = false)
        {
            if (bShowZero || (tsValue.TotalMilliseconds > 0.0))
            {
                var lvi = lvDetail.Items.Add(sKey);
                lvi.Group = lvDetail.Groups[sGroup];
                lvi.SubItems.Add(tsValue.ToString());
            }
        }

        /// <summary>
        /// Always adds a row, with the localized yes or no text.
        /// </summary>
        private void AddDetailItemBool(string sKey, bool bValue, string sGroup)
        {
            string sMsg;
            if (bValue)
            {
                sMsg = Lang.GetStr("Main.Detail.BoolValue.True", "Ja");
            }
            else
            {
                sMsg = Lang.GetStr("Main.Detail.BoolValue.False", "Nein");
            }

            var lvi = lvDetail.Items.Add(sKey);
            lvi.Group = lvDetail.Groups[sGroup];
            lvi.SubItems.Add(sMsg);
        }

        /// <summary>
        /// Zero and negative values are skipped unless bShowZero is set. With bShowHex the value is
        /// shown both ways, e.g. 1234 becomes "1,234 (0x4D2)" under the default pattern and an
        /// English culture. The two parts go to Lang as one string separated by \0, one part per
        /// placeholder.
        /// </summary>
        private void AddDetailItemInt(string sKey, long iValue, string sGroup, bool bShowZero = false, bool bShowHex = false)
        {
            if (bShowZero || iValue > 0L)
            {
                var lvi = lvDetail.Items.Add(sKey);
                lvi.Group = lvDetail.Groups[sGroup];
                if (bShowHex)
                {
                    lvi.SubItems.Add(Lang.GetStr("Main.Detail.HexValue", "{0} (0x{1})", iValue.ToString("n0") + "\0" + iValue.ToString("X")));
                    return;
                }
                lvi.SubItems.Add(iValue.ToString("n0"));
            }
        }

        /// <summary>
        /// Picks the unit by size: below 1024 bytes only; below 1048576 whole KB first; otherwise
        /// MB with two decimals first. Example: 3072 gives "3 KB (0.00 MB / 3,072 Byte)" under an
        /// English culture. Called with FileInfo lengths.
        /// </summary>
        private void AddDetailItemBKBMB(string sKey, double iValue, string sGroup, bool bShowZero = false)
        {
            if (bShowZero || iValue > 0.0)
            {
                var listViewItem = lvDetail.Items.Add(sKey);
                listViewItem.Group = lvDetail.Groups[sGroup];
                if (iValue < 1024)
                {
                    listViewItem.SubItems.Add(Lang.GetStr("Main.Detail.SizeValue.Byte", "{0} Byte", iValue.ToString("n0")));
                    return;
                }

                if (iValue < 1048576)
                {
                    listViewItem.SubItems.Add(Lang.GetStr("Main.Detail.SizeValue.KB", "{0} KB ({1} MB / {2} Byte)",
                        (iValue / 1024).ToString("n0") + "\0" + (iValue / 1024 / 1024).ToString("n") + "\0" +
                        iValue.ToString("n0")));
                    return;
                }

                listViewItem.SubItems.Add(Lang.GetStr("Main.Detail.SizeValue.MB", "{0} MB ({1} KB / {2} Byte)",
                    (iValue / 1024 / 1024).ToString("n") + "\0" + (iValue / 1024).ToString("n0") + "\0" +
                    iValue.ToString("n0")));
            }
        }

        private void mnuViewHideSystem_Click(object sender, EventArgs e)
        {
            mnuViewHideSystem.Checked = !mnuViewHideSystem.Checked;
            tbMainHideSystem.Checked = mnuViewHideSystem.Checked;
            RefreshConnectionList();
        }

        private void mnuViewHideUnconnected_Click(object sender, EventArgs e)
        {
            mnuViewHideUnconnected.Checked = !mnuViewHideUnconnected.Checked;
            tbMainHideUnconnected.Checked = mnuViewHideUnconnected.Checked;
            RefreshConnectionList();
        }

        /// <summary>
        /// The three protocol items act like a radio group: the other two and their toolbar twins
        /// are cleared and this one is toggled. Clicking the checked item unchecks it and leaves
        /// none checked; RefreshConnectionList then fetches both protocols and FormClosing saves 0.
        /// </summary>
        private void mnuViewProtocolTCPUDP_Click(object sender, EventArgs e)
        {
            mnuViewProtocolTCP.Checked = false;
            tbMainProtocolTCP.Checked = false;
            mnuViewProtocolUDP.Checked = false;
            tbMainProtocolUDP.Checked = false;
            mnuViewProtocolTCPUDP.Checked = !mnuViewProtocolTCPUDP.Checked;
            tbMainProtocolTCPUDP.Checked = mnuViewProtocolTCPUDP.Checked;
            RefreshConnectionList();
        }

        private void mnuViewProtocolTCP_Click(object sender, EventArgs e)
        {
            mnuViewProtocolTCPUDP.Checked = false;
            tbMainProtocolTCPUDP.Checked = false;
            mnuViewProtocolUDP.Checked = false;
            tbMainProtocolUDP.Checked = false;
            mnuViewProtocolTCP.Checked = !mnuViewProtocolTCP.Checked;
            tbMainProtocolTCP.Checked = mnuViewProtocolTCP.Checked;
            RefreshConnectionList();
        }

        private void mnuViewProtocolUDP_Click(object sender, EventArgs e)
        {
            mnuViewProtocolTCPUDP.Checked = false;
            tbMainProtocolTCPUDP.Checked = false;
            mnuViewProtocolTCP.Checked = false;
            tbMainProtocolTCP.Checked = false;
            mnuViewProtocolUDP.Checked = !mnuViewProtocolUDP.Checked;
            tbMainProtocolUDP.Checked = mnuViewProtocolUDP.Checked;
            RefreshConnectionList();
        }

        /// <summary>
        /// Toolbar handlers forward to the menu handlers, which flip the menu item and copy its
        /// state onto the button; the button's own check state is never read.
        /// </summary>
        private void tbMainResolveNames_Click(object sender, EventArgs e)
        {
            mnuViewResolveNames_Click(sender, e);
        }

        private void tbMainShowPortNames_Click(object sender, EventArgs e)
        {
            mnuViewShowPortNames_Click(sender, e);
        }

        private void tbMainHideSystem_Click(object sender, EventArgs e)
        {
            mnuViewHideSystem_Click(sender, e);
        }

        private void tbMainHideUnconnected_Click(object sender, EventArgs e)
        {
            mnuViewHideUnconnected_Click(sender, e);
        }

        private void tbMainProtocolTCPUDP_Click(object sender, EventArgs e)
        {
            mnuViewProtocolTCPUDP_Click(sender, e);
        }

        private void tbMainProtocolTCP_Click(object sender, EventArgs e)
        {
            mnuViewProtocolTCP_Click(sender, e);
        }

        private void tbMainProtocolUDP_Click(object sender, EventArgs e)
        {
            mnuViewProtocolUDP_Click(sender, e);
        }

        private void tbMainAutoRefresh_Click(object sender, EventArgs e)
        {
            mnuViewAutoRefresh_Click(sender, e);
        }

        private void tbMainRefresh_Click(object sender, EventArgs e)
        {
            mnuViewRefresh_Click(sender, e);
        }

        /// <summary>
        /// UseShellExecute lets the shell open the address in the default browser; any failure
        /// shows a localized error box instead.
        /// </summary>
        private void mnuHelpWebsite_Click(object sender, EventArgs e)
        {
            try
            {
                var process = new Process();
                process.StartInfo.FileName = "http://www.vendor.example/dlopview.php";
                process.StartInfo.UseShellExecute = true;
                process.Start();
            }
            catch
            {
                MessageBox.Show(this, Lang.GetStr("General.MsgNoDefaultBrowserText", "Ihr Standard-Webbrowser konnte nicht geöffnet werden."), Lang.GetStr("General.MsgNoDefaultBrowserTitle", "Standard-Webbrowser nicht gefunden"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Builds a mailto subject from the product name and version found in this assembly's file
        /// version info, then hands the link to the shell.
        /// </summary>
        private void mnuHelpEMail_Click(object sender, EventArgs e)
        {
            try
            {
                var fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
                var fileVersionInfo = FileVersionInfo.GetVersionInfo(fileInfo.FullName);
                var process = new Process();
                string subject = string.Format("{0} {1}", fileVersionInfo.ProductName, fileVersionInfo.ProductVersion);
                // HttpUtility.UrlEncode turns spaces into '+', which a mailto subject would show
                // as-is, so each '+' becomes %20.
                subject = HttpUtility.UrlEncode(subject).Replace("+", "%20");
                process.StartInfo.FileName = "mailto:info@vendor.example?subject=" + subject;
                process.StartInfo.UseShellExecute = true;
                process.Start();
            }
            catch
            {
                MessageBox.Show(this, Lang.GetStr("General.MsgNoStdMailerText", "Ihr Standard-Mailclient konnte nicht geöffnet werden."), Lang.GetStr("General.MsgNoStdMailerTitle", "Standard-Mailclient nicht gefunden"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void mnuHelpDonate_Click(object sender, EventArgs e)
        {
            try
            {
                var process = new Process();
                process.StartInfo.FileName = "http://www.vendor.example/tecdonate.php";
                process.StartInfo.UseShellExecute = true;
                process.Start();
            }
            catch
            {
                MessageBox.Show(this, Lang.GetStr("General.MsgNoDefaultBrowserText", "Ihr Standard-Webbrowser konnte nicht geöffnet werden."), Lang.GetStr("General.MsgNoDefaultBrowserTitle", "Standard-Webbrowser nicht gefunden"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Shows the dialog modally, owned by the active form, and disposes it once it closes.
        /// </summary>
        private void mnuHelpInfo_Click(object sender, EventArgs e)
        {
            var form = new formInfo();
            form.ShowDialog(Form.ActiveForm);
            form.Dispose();
        }

        /// <summary>
        /// A header click sorts by that column and flips the direction when it is already the sort
        /// column.
        /// </summary>
        private void lvCon_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            SortConnectionListByColumn(e.Column, true);
        }

        /// <summary>
        /// Picks the sort key list for a column and redraws. A click on the current column flips
        /// LastSortAsc, a click on another column starts ascending, and calls from a refresh keep
        /// the saved direction. Columns 2 and 4 sort by resolved name or by IP depending on the
        /// resolve option, matching what the cells show. An unknown column number uses the column 0
        /// order but is still saved as LastSortColumn.
        /// </summary>
        private void SortConnectionListByColumn(int iColumn, bool bColIsClicked = false)
        {
            if (bColIsClicked)
            {
                if (iColumn == HlpMain.Settings.LastSortColumn)
                    HlpMain.Settings.LastSortAsc = !HlpMain.Settings.LastSortAsc;
                else
                    HlpMain.Settings.LastSortAsc = true;
            }
            switch (iColumn)
            {
                case 0:
                    aSortFields = new[] { TcpUdpConnectionComparer.SortFields.State, TcpUdpConnectionComparer.SortFields.Protocol, TcpUdpConnectionComparer.SortFields.LocalName, TcpUdpConnectionComparer.SortFields.LocalPort, TcpUdpConnectionComparer.SortFields.RemoteName, TcpUdpConnectionComparer.SortFields.RemotePort, TcpUdpConnectionComparer.SortFields.PID };
                    break;
                case 1:
                    aSortFields = new[] { TcpUdpConnectionComparer.SortFields.Protocol, TcpUdpConnectionComparer.SortFields.State, TcpUdpConnectionComparer.SortFields.LocalName, TcpUdpConnectionComparer.SortFields.LocalPort, TcpUdpConnectionComparer.SortFields.RemoteName, TcpUdpConnectionComparer.SortFields.RemotePort, TcpUdpConnectionComparer.SortFields.PID };
                    break;
                case 2:
                    aSortFields = mnuViewResolveNames.Checked ? new[] { TcpUdpConnectionComparer.SortFields.LocalName, TcpUdpConnectionComparer.SortFields.LocalPort, TcpUdpConnectionComparer.SortFields.State, TcpUdpConnectionComparer.SortFields.Protocol, TcpUdpConnectionComparer.SortFields.RemoteName, TcpUdpConnectionComparer.SortFields.RemotePort, TcpUdpConnectionComparer.SortFields.PID }
                        : new[] { TcpUdpConnectionComparer.SortFields.LocalIP, TcpUdpConnectionComparer.SortFields.LocalPort, TcpUdpConnectionComparer.SortFields.State, TcpUdpConnectionComparer.SortFields.Protocol, TcpUdpConnectionComparer.SortFields.RemoteName, TcpUdpConnectionComparer.SortFields.RemotePort, TcpUdpConnectionComparer.SortFields.PID };
                    break;
                case 3:
                    aSortFields = new[] { TcpUdpConnectionComparer.SortFields.LocalPort, TcpUdpConnectionComparer.SortFields.LocalIP, TcpUdpConnectionComparer.SortFields.State, TcpUdpConnectionComparer.SortFields.Protocol, TcpUdpConnectionComparer.SortFields.RemoteName, TcpUdpConnectionComparer.SortFields.RemotePort, TcpUdpConnectionComparer.SortFields.PID };
                    break;
                case 4:
                    aSortFields = mnuViewResolveNames.Checked ? new[] { TcpUdpConnectionComparer.SortFields.RemoteName, TcpUdpConnectionComparer.SortFields.RemotePort, TcpUdpConnectionComparer.SortFields.State, TcpUdpConnectionComparer.SortFields.Protocol, TcpUdpConnectionComparer.SortFields.LocalPort, TcpUdpConnectionComparer.SortFields.LocalIP, TcpUdpConnectionComparer.SortFields.PID }
                        : new[] { TcpUdpConnectionComparer.SortFields.RemoteIP, TcpUdpConnectionComparer.SortFields.RemotePort, TcpUdpConnectionComparer.SortFields.State, TcpUdpConnectionComparer.SortFields.Protocol, TcpUdpConnectionComparer.SortFields.LocalPort, TcpUdpConnectionComparer.SortFields.LocalIP, TcpUdpConnectionComparer.SortFields.PID };
                    break;
                case 5:
                    aSortFields = new[] { TcpUdpConnectionComparer.SortFields.RemotePort, TcpUdpConnectionComparer.SortFields.RemoteIP, TcpUdpConnectionComparer.SortFields.State, TcpUdpConnectionComparer.SortFields.Protocol, TcpUdpConnectionComparer.SortFields.LocalPort, TcpUdpConnectionComparer.SortFields.LocalIP, TcpUdpConnectionComparer.SortFields.PID };
                    break;
                case 6:
                    aSortFields = new[] { TcpUdpConnectionComparer.SortFields.PID, TcpUdpConnectionComparer.SortFields.State, TcpUdpConnectionComparer.SortFields.Protocol, TcpUdpConnectionComparer.SortFields.LocalName, TcpUdpConnectionComparer.SortFields.LocalPort, TcpUdpConnectionComparer.SortFields.RemoteName, TcpUdpConnectionComparer.SortFields.RemotePort };
                    break;
                case 7:
                    aSortFields = new[] { TcpUdpConnectionComparer.SortFields.ProcName, TcpUdpConnectionComparer.SortFields.State, TcpUdpConnectionComparer.SortFields.Protocol, TcpUdpConnectionComparer.SortFields.LocalName, TcpUdpConnectionComparer.SortFields.LocalPort, TcpUdpConnectionComparer.SortFields.RemoteName, TcpUdpConnectionComparer.SortFields.RemotePort };
                    break;
                default:
                    aSortFields = new[] { TcpUdpConnectionComparer.SortFields.State, TcpUdpConnectionComparer.SortFields.Protocol, TcpUdpConnectionComparer.SortFields.LocalName, TcpUdpConnectionComparer.SortFields.LocalPort, TcpUdpConnectionComparer.SortFields.RemoteName, TcpUdpConnectionComparer.SortFields.RemotePort, TcpUdpConnectionComparer.SortFields.PID };
                    break;
            }
            HlpMain.Settings.LastSortColumn = iColumn;
            UpdateConnectionList();
        }

        /// <summary>
        /// After OK the rows are rebuilt from the current list without fetching, so the settings
        /// read in UpdateConnectionList and ConnectionListColumnAlign take effect.
        /// </summary>
        private void mnuExtrasSettings_Click(object sender, EventArgs e)
        {
            var form = new formSettings();
            if (form.ShowDialog(Form.ActiveForm) == DialogResult.OK)
                UpdateConnectionList();
            form.Dispose();
        }

        private void tbMainSettings_Click(object sender, EventArgs e)
        {
            mnuExtrasSettings_Click(sender, e);
        }

        private void mnuFileExport_Click(object sender, EventArgs e)
        {
            var form = new formExport();
            form.ShowDialog(Form.ActiveForm);
            form.Dispose();
        }

        /// <summary>
        /// Checks only the clicked item and loads the language named by its text, since a menu
        /// item's ToString returns its Text. It then reapplies all texts and fetches again, so the
        /// rows pick up the new state strings.
        /// </summary>
        private void mnuLanguageItem_Click(object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem menu in mnuLanguage.DropDownItems)
            {
                if (menu.Checked)
                    menu.Checked = false;
            }
            ((ToolStripMenuItem)sender).Checked = true;
            Lang.LoadLanguage(sender.ToString());
            UpdateLanguage();
            mnuViewRefresh_Click(sender, e);

        }

        /// <summary>
        /// Opens the modules dialog for the selected row's process, found again by PID. It does
        /// nothing if the index is out of range, the process is gone, or its modules can't be read
        /// or are empty; the outer catch swallows any other failure.
        /// </summary>
        private void mnuViewModules_Click(object sender, EventArgs e)
        {
            if (lvCon.SelectedItems.Count != 1)
                return;
            try
            {
                int iConIdx = Convert.ToInt32(lvCon.SelectedItems[0].Tag);
                if ((iConIdx > 0) && (iConIdx >= IpHlp.TcpUdpConnectionList.Count))
                    return;
                Process process = null;
                ProcessModuleCollection modules;
                try
                {
                    process = Process.GetProcessById(IpHlp.TcpUdpConnectionList[iConIdx].PID);
                    modules = process.Modules;
                    if (modules.Count < 1)
                        return;
                }
                catch
                {
                    return;
                }
                if (process == null)
                {
                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.Note", "Hinweis:"), Lang.GetStr("Main.Detail.NoProcInfo", "Für diesen Prozess sind keine Informationen verfügbar."), "lvgMainMod");
                    return;
                }

                // formModules receives the live Process object through pubProcess.
                var form = new formModules { pubProcess = process };
                form.ShowDialog(Form.ActiveForm);
                form.Dispose();

            }
            catch
            {

            }

        }

        /// <summary>
        /// Disposes the components created with this container, including the timer and the image
        /// list, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a menu strip sits above a horizontal split container, with the toolbar
        /// and connection list on top and the grouped detail list below. It wires every handler,
        /// enables the timer at 3000 ms, loads the state images from resources and creates the five
        /// named detail groups. All texts set here are German defaults that UpdateLanguage
        /// overwrites.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formMain));
            System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("Fehler", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup("Verbindungsinformationen", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup3 = new System.Windows.Forms.ListViewGroup("Prozessinformationen", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup4 = new System.Windows.Forms.ListViewGroup("Hauptmodul", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup5 = new System.Windows.Forms.ListViewGroup("Versionsinformationen", System.Windows.Forms.HorizontalAlignment.Left);
            this.mnuMain = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileExport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuView = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewResolveNames = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewShowPortNames = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewHideSystem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewHideUnconnected = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewProtocol = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewProtocolTCPUDP = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewProtocolTCP = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewProtocolUDP = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuViewModules = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuViewAutoRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuExtras = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLanguage = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuExtrasSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpWebsite = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpEMail = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpDonate = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuHelpInfo = new System.Windows.Forms.ToolStripMenuItem();
            this.tmrAutoRefresh = new System.Windows.Forms.Timer(this.components);
            this.scMain = new System.Windows.Forms.SplitContainer();
            this.lvCon = new System.Windows.Forms.ListView();
            this.colState = new System.Windows.Forms.ColumnHeader();
            this.colProtocol = new System.Windows.Forms.ColumnHeader();
            this.colLocalHost = new System.Windows.Forms.ColumnHeader();
            this.colLocalPort = new System.Windows.Forms.ColumnHeader();
            this.colRemoteHost = new System.Windows.Forms.ColumnHeader();
            this.colRemotePort = new System.Windows.Forms.ColumnHeader();
            this.colPID = new System.Windows.Forms.ColumnHeader();
            this.colProcess = new System.Windows.Forms.ColumnHeader();
            this.ilMain = new System.Windows.Forms.ImageList(this.components);
            this.tbMain = new System.Windows.Forms.ToolStrip();
            this.tbMainResolveNames = new System.Windows.Forms.ToolStripButton();
            this.tbMainShowPortNames = new System.Windows.Forms.ToolStripButton();
            this.tbMainHideSystem = new System.Windows.Forms.ToolStripButton();
            this.tbMainHideUnconnected = new System.Windows.Forms.ToolStripButton();
            this.tbMainProtocol = new System.Windows.Forms.ToolStripDropDownButton();
            this.tbMainProtocolTCPUDP = new System.Windows.Forms.ToolStripMenuItem();
            this.tbMainProtocolTCP = new System.Windows.Forms.ToolStripMenuItem();
            this.tbMainProtocolUDP = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tbMainAutoRefresh = new System.Windows.Forms.ToolStripButton();
            this.tbMainRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tbMainSettings = new System.Windows.Forms.ToolStripButton();
            this.lvDetail = new System.Windows.Forms.ListView();
            this.colDetailKey = new System.Windows.Forms.ColumnHeader();
            this.colDetailValue = new System.Windows.Forms.ColumnHeader();
            this.mnuMain.SuspendLayout();
            this.scMain.Panel1.SuspendLayout();
            this.scMain.Panel2.SuspendLayout();
            this.scMain.SuspendLayout();
            this.tbMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.mnuView,
            this.mnuExtras,
            this.mnuHelp});
            this.mnuMain.Location = new System.Drawing.Point(0, 0);
            this.mnuMain.Name = "mnuMain";
            this.mnuMain.Size = new System.Drawing.Size(688, 24);
            this.mnuMain.TabIndex = 3;
            this.mnuMain.Text = "menuStrip1";
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileExport,
            this.toolStripMenuItem3,
            this.mnuFileExit});
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Size = new System.Drawing.Size(44, 20);
            this.mnuFile.Text = "Datei";
            // 
            // mnuFileExport
            // 
            this.mnuFileExport.Image = global::OPView.Properties.Resources.table_go;
            this.mnuFileExport.Name = "mnuFileExport";
            this.mnuFileExport.Size = new System.Drawing.Size(153, 22);
            this.mnuFileExport.Text = "Exportieren...";
            this.mnuFileExport.Click += new System.EventHandler(this.mnuFileExport_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(150, 6);
            // 
            // mnuFileExit
            // 
            this.mnuFileExit.Image = global::OPView.Properties.Resources.exit;
            this.mnuFileExit.Name = "mnuFileExit";
            this.mnuFileExit.Size = new System.Drawing.Size(153, 22);
            this.mnuFileExit.Text = "Beenden";
            this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
            // 
            // mnuView
            // 
            this.mnuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuViewResolveNames,
            this.mnuViewShowPortNames,
            this.mnuViewHideSystem,
            this.mnuViewHideUnconnected,
            this.mnuViewProtocol,
            this.toolStripSeparator3,
            this.mnuViewModules,
            this.toolStripMenuItem1,
            this.mnuViewAutoRefresh,
            this.mnuViewRefresh});
            this.mnuView.Name = "mnuView";
            this.mnuView.Size = new System.Drawing.Size(54, 20);
            this.mnuView.Text = "Ansicht";
            // 
            // mnuViewResolveNames
            // 
            this.mnuViewResolveNames.Image = global::OPView.Properties.Resources.hostnames_resolve;
            this.mnuViewResolveNames.Name = "mnuViewResolveNames";
            this.mnuViewResolveNames.Size = new System.Drawing.Size(254, 22);
            this.mnuViewResolveNames.Text = "Hostnamen auflösen";
            this.mnuViewResolveNames.Click += new System.EventHandler(this.mnuViewResolveNames_Click);
            // 
            // mnuViewShowPortNames
            // 
            this.mnuViewShowPortNames.Image = global::OPView.Properties.Resources.portnames_show;
            this.mnuViewShowPortNames.Name = "mnuViewShowPortNames";
            this.mnuViewShowPortNames.Size = new System.Drawing.Size(254, 22);
            this.mnuViewShowPortNames.Text = "Portnamen anzeigen";
            this.mnuViewShowPortNames.Click += new System.EventHandler(this.mnuViewShowPortNames_Click);
            // 
            // mnuViewHideSystem
            // 
            this.mnuViewHideSystem.Image = global::OPView.Properties.Resources.sysproc_hide;
            this.mnuViewHideSystem.Name = "mnuViewHideSystem";
            this.mnuViewHideSystem.Size = new System.Drawing.Size(254, 22);
            this.mnuViewHideSystem.Text = "Systemprozesse ausblenden";
            this.mnuViewHideSystem.Click += new System.EventHandler(this.mnuViewHideSystem_Click);
            // 
            // mnuViewHideUnconnected
            // 
            this.mnuViewHideUnconnected.Image = global::OPView.Properties.Resources.connect;
            this.mnuViewHideUnconnected.Name = "mnuViewHideUnconnected";
            this.mnuViewHideUnconnected.Size = new System.Drawing.Size(254, 22);
            this.mnuViewHideUnconnected.Text = "Nur Verbindungen anzeigen";
            this.mnuViewHideUnconnected.Click += new System.EventHandler(this.mnuViewHideUnconnected_Click);
            // 
            // mnuViewProtocol
            // 
            this.mnuViewProtocol.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuViewProtocolTCPUDP,
            this.mnuViewProtocolTCP,
            this.mnuViewProtocolUDP});
            this.mnuViewProtocol.Name = "mnuViewProtocol";
            this.mnuViewProtocol.Size = new System.Drawing.Size(254, 22);
            this.mnuViewProtocol.Text = "Protokolle anzeigen";
            // 
            // mnuViewProtocolTCPUDP
            // 
            this.mnuViewProtocolTCPUDP.Name = "mnuViewProtocolTCPUDP";
            this.mnuViewProtocolTCPUDP.Size = new System.Drawing.Size(222, 22);
            this.mnuViewProtocolTCPUDP.Text = "TCP- und UDP-Verbindungen";
            this.mnuViewProtocolTCPUDP.Click += new System.EventHandler(this.mnuViewProtocolTCPUDP_Click);
            // 
            // mnuViewProtocolTCP
            // 
            this.mnuViewProtocolTCP.Name = "mnuViewProtocolTCP";
            this.mnuViewProtocolTCP.Size = new System.Drawing.Size(222, 22);
            this.mnuViewProtocolTCP.Text = "Nur TCP-Verbindungen";
            this.mnuViewProtocolTCP.Click += new System.EventHandler(this.mnuViewProtocolTCP_Click);
            // 
            // mnuViewProtocolUDP
            // 
            this.mnuViewProtocolUDP.Name = "mnuViewProtocolUDP";
            this.mnuViewProtocolUDP.Size = new System.Drawing.Size(222, 22);
            this.mnuViewProtocolUDP.Text = "Nur UDP-Verbindungen";
            this.mnuViewProtocolUDP.Click += new System.EventHandler(this.mnuViewProtocolUDP_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(251, 6);
            // 
            // mnuViewModules
            // 
            this.mnuViewModules.Name = "mnuViewModules";
            this.mnuViewModules.Size = new System.Drawing.Size(254, 22);
            this.mnuViewModules.Text = "Module";
            this.mnuViewModules.Click += new System.EventHandler(this.mnuViewModules_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(251, 6);
            // 
            // mnuViewAutoRefresh
            // 
            this.mnuViewAutoRefresh.Image = global::OPView.Properties.Resources.autorefresh;
            this.mnuViewAutoRefresh.Name = "mnuViewAutoRefresh";
            this.mnuViewAutoRefresh.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F5)));
            this.mnuViewAutoRefresh.Size = new System.Drawing.Size(254, 22);
            this.mnuViewAutoRefresh.Text = "Automatisch aktualisieren";
            this.mnuViewAutoRefresh.Click += new System.EventHandler(this.mnuViewAutoRefresh_Click);
            // 
            // mnuViewRefresh
            // 
            this.mnuViewRefresh.Image = global::OPView.Properties.Resources.refresh;
            this.mnuViewRefresh.Name = "mnuViewRefresh";
            this.mnuViewRefresh.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.mnuViewRefresh.Size = new System.Drawing.Size(254, 22);
            this.mnuViewRefresh.Text = "Aktualisieren";
            this.mnuViewRefresh.Click += new System.EventHandler(this.mnuViewRefresh_Click);
            // 
            // mnuExtras
            // 
            this.mnuExtras.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuLanguage,
            this.toolStripMenuItem4,
            this.mnuExtrasSettings});
            this.mnuExtras.Name = "mnuExtras";
            this.mnuExtras.Size = new System.Drawing.Size(50, 20);
            this.mnuExtras.Text = "Extras";
            // 
            // mnuLanguage
            // 
            this.mnuLanguage.Image = global::OPView.Properties.Resources.Languages;
            this.mnuLanguage.Name = "mnuLanguage";
            this.mnuLanguage.Size = new System.Drawing.Size(184, 22);
            this.mnuLanguage.Text = "Language";
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(181, 6);
            // 
            // mnuExtrasSettings
            // 
            this.mnuExtrasSettings.Image = global::OPView.Properties.Resources.settings;
            this.mnuExtrasSettings.Name = "mnuExtrasSettings";
            this.mnuExtrasSettings.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.mnuExtrasSettings.Size = new System.Drawing.Size(184, 22);
            this.mnuExtrasSettings.Text = "Optionen...";
            this.mnuExtrasSettings.Click += new System.EventHandler(this.mnuExtrasSettings_Click);
            // 
            // mnuHelp
            // 
            this.mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHelpWebsite,
            this.mnuHelpEMail,
            this.mnuHelpDonate,
            this.toolStripMenuItem2,
            this.mnuHelpInfo});
            this.mnuHelp.Name = "mnuHelp";
            this.mnuHelp.Size = new System.Drawing.Size(40, 20);
            this.mnuHelp.Text = "Hilfe";
            // 
            // mnuHelpWebsite
            // 
            this.mnuHelpWebsite.Image = global::OPView.Properties.Resources.home;
            this.mnuHelpWebsite.Name = "mnuHelpWebsite";
            this.mnuHelpWebsite.Size = new System.Drawing.Size(244, 22);
            this.mnuHelpWebsite.Text = "Produktseite im Web besuchen...";
            this.mnuHelpWebsite.Click += new System.EventHandler(this.mnuHelpWebsite_Click);
            // 
            // mnuHelpEMail
            // 
            this.mnuHelpEMail.Image = global::OPView.Properties.Resources.email;
            this.mnuHelpEMail.Name = "mnuHelpEMail";
            this.mnuHelpEMail.Size = new System.Drawing.Size(244, 22);
            this.mnuHelpEMail.Text = "E-Mail an den Autor senden...";
            this.mnuHelpEMail.Click += new System.EventHandler(this.mnuHelpEMail_Click);
            // 
            // mnuHelpDonate
            // 
            this.mnuHelpDonate.Image = global::OPView.Properties.Resources.Support1;
            this.mnuHelpDonate.Name = "mnuHelpDonate";
            this.mnuHelpDonate.Size = new System.Drawing.Size(244, 22);
            this.mnuHelpDonate.Text = "Spenden...";
            this.mnuHelpDonate.Click += new System.EventHandler(this.mnuHelpDonate_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(241, 6);
            // 
            // mnuHelpInfo
            // 
            this.mnuHelpInfo.Image = global::OPView.Properties.Resources.info;
            this.mnuHelpInfo.Name = "mnuHelpInfo";
            this.mnuHelpInfo.Size = new System.Drawing.Size(244, 22);
            this.mnuHelpInfo.Text = "Info...";
            this.mnuHelpInfo.Click += new System.EventHandler(this.mnuHelpInfo_Click);
            // 
            // tmrAutoRefresh
            // 
            this.tmrAutoRefresh.Enabled = true;
            this.tmrAutoRefresh.Interval = 3000;
            this.tmrAutoRefresh.Tick += new System.EventHandler(this.tmrAutoRefresh_Tick);
            // 
            // scMain
            // 
            this.scMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scMain.Location = new System.Drawing.Point(0, 24);
            this.scMain.Name = "scMain";
            this.scMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // scMain.Panel1
            // 
            this.scMain.Panel1.Controls.Add(this.lvCon);
            this.scMain.Panel1.Controls.Add(this.tbMain);
            // 
            // scMain.Panel2
            // 
            this.scMain.Panel2.Controls.Add(this.lvDetail);
            this.scMain.Size = new System.Drawing.Size(688, 491);
            this.scMain.SplitterDistance = 306;
            this.scMain.TabIndex = 4;
            // 
            // lvCon
            // 
            this.lvCon.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colState,
            this.colProtocol,
            this.colLocalHost,
            this.colLocalPort,
            this.colRemoteHost,
            this.colRemotePort,
            this.colPID,
            this.colProcess});
            this.lvCon.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvCon.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lvCon.FullRowSelect = true;
            this.lvCon.GridLines = true;
            this.lvCon.HideSelection = false;
            this.lvCon.Location = new System.Drawing.Point(0, 25);
            this.lvCon.MultiSelect = false;
            this.lvCon.Name = "lvCon";
            this.lvCon.ShowItemToolTips = true;
            this.lvCon.Size = new System.Drawing.Size(688, 281);
            this.lvCon.StateImageList = this.ilMain;
            this.lvCon.TabIndex = 3;
            this.lvCon.UseCompatibleStateImageBehavior = false;
            this.lvCon.View = System.Windows.Forms.View.Details;
            this.lvCon.SelectedIndexChanged += new System.EventHandler(this.lvCon_SelectedIndexChanged);
            this.lvCon.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvCon_ColumnClick);
            // 
            // colState
            // 
            this.colState.Text = "Status";
            this.colState.Width = 95;
            // 
            // colProtocol
            // 
            this.colProtocol.Text = "Protokoll";
            this.colProtocol.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colProtocol.Width = 35;
            // 
            // colLocalHost
            // 
            this.colLocalHost.Text = "Lokale Adresse";
            this.colLocalHost.Width = 150;
            // 
            // colLocalPort
            // 
            this.colLocalPort.Text = "Port";
            this.colLocalPort.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colLocalPort.Width = 50;
            // 
            // colRemoteHost
            // 
            this.colRemoteHost.Text = "Remote-Adresse";
            this.colRemoteHost.Width = 150;
            // 
            // colRemotePort
            // 
            this.colRemotePort.Text = "Port";
            this.colRemotePort.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colRemotePort.Width = 50;
            // 
            // colPID
            // 
            this.colPID.Text = "PID";
            this.colPID.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.colPID.Width = 50;
            // 
            // colProcess
            // 
            this.colProcess.Text = "Prozessname";
            this.colProcess.Width = 100;
            // 
            // ilMain
            // 
            this.ilMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilMain.ImageStream")));
            this.ilMain.TransparentColor = System.Drawing.Color.Transparent;
            this.ilMain.Images.SetKeyName(0, "flag_white.gif");
            this.ilMain.Images.SetKeyName(1, "flag_green.gif");
            this.ilMain.Images.SetKeyName(2, "flag_blue.gif");
            this.ilMain.Images.SetKeyName(3, "flag_orange.gif");
            this.ilMain.Images.SetKeyName(4, "flag_red.gif");
            // 
            // tbMain
            // 
            this.tbMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbMainResolveNames,
            this.tbMainShowPortNames,
            this.tbMainHideSystem,
            this.tbMainHideUnconnected,
            this.tbMainProtocol,
            this.toolStripSeparator1,
            this.tbMainAutoRefresh,
            this.tbMainRefresh,
            this.toolStripSeparator2,
            this.tbMainSettings});
            this.tbMain.Location = new System.Drawing.Point(0, 0);
            this.tbMain.Name = "tbMain";
            this.tbMain.Size = new System.Drawing.Size(688, 25);
            this.tbMain.TabIndex = 4;
            // 
            // tbMainResolveNames
            // 
            this.tbMainResolveNames.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbMainResolveNames.Image = global::OPView.Properties.Resources.hostnames_resolve;
            this.tbMainResolveNames.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbMainResolveNames.Name = "tbMainResolveNames";
            this.tbMainResolveNames.Size = new System.Drawing.Size(23, 22);
            this.tbMainResolveNames.Text = "Hostnamen auflösen";
            this.tbMainResolveNames.Click += new System.EventHandler(this.tbMainResolveNames_Click);
            // 
            // tbMainShowPortNames
            // 
            this.tbMainShowPortNames.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbMainShowPortNames.Image = global::OPView.Properties.Resources.portnames_show;
            this.tbMainShowPortNames.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbMainShowPortNames.Name = "tbMainShowPortNames";
            this.tbMainShowPortNames.Size = new System.Drawing.Size(23, 22);
            this.tbMainShowPortNames.Text = "Portnamen anzeigen";
            this.tbMainShowPortNames.Click += new System.EventHandler(this.tbMainShowPortNames_Click);
            // 
            // tbMainHideSystem
            // 
            this.tbMainHideSystem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbMainHideSystem.Image = global::OPView.Properties.Resources.sysproc_hide;
            this.tbMainHideSystem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbMainHideSystem.Name = "tbMainHideSystem";
            this.tbMainHideSystem.Size = new System.Drawing.Size(23, 22);
            this.tbMainHideSystem.Text = "Systemprozesse verbergen";
            this.tbMainHideSystem.Click += new System.EventHandler(this.tbMainHideSystem_Click);
            // 
            // tbMainHideUnconnected
            // 
            this.tbMainHideUnconnected.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbMainHideUnconnected.Image = global::OPView.Properties.Resources.connect;
            this.tbMainHideUnconnected.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbMainHideUnconnected.Name = "tbMainHideUnconnected";
            this.tbMainHideUnconnected.Size = new System.Drawing.Size(23, 22);
            this.tbMainHideUnconnected.Text = "Nur Verbindungen anzeigen";
            this.tbMainHideUnconnected.Click += new System.EventHandler(this.tbMainHideUnconnected_Click);
            // 
            // tbMainProtocol
            // 
            this.tbMainProtocol.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbMainProtocol.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbMainProtocolTCPUDP,
            this.tbMainProtocolTCP,
            this.tbMainProtocolUDP});
            this.tbMainProtocol.Image = global::OPView.Properties.Resources.script_link;
            this.tbMainProtocol.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbMainProtocol.Name = "tbMainProtocol";
            this.tbMainProtocol.Size = new System.Drawing.Size(29, 22);
            this.tbMainProtocol.Text = "Protokolle";
            // 
            // tbMainProtocolTCPUDP
            // 
            this.tbMainProtocolTCPUDP.Name = "tbMainProtocolTCPUDP";
            this.tbMainProtocolTCPUDP.Size = new System.Drawing.Size(222, 22);
            this.tbMainProtocolTCPUDP.Text = "TCP- und UDP-Verbindungen";
            this.tbMainProtocolTCPUDP.Click += new System.EventHandler(this.tbMainProtocolTCPUDP_Click);
            // 
            // tbMainProtocolTCP
            // 
            this.tbMainProtocolTCP.Name = "tbMainProtocolTCP";
            this.tbMainProtocolTCP.Size = new System.Drawing.Size(222, 22);
            this.tbMainProtocolTCP.Text = "Nur TCP-Verbindungen";
            this.tbMainProtocolTCP.Click += new System.EventHandler(this.tbMainProtocolTCP_Click);
            // 
            // tbMainProtocolUDP
            // 
            this.tbMainProtocolUDP.Name = "tbMainProtocolUDP";
            this.tbMainProtocolUDP.Size = new System.Drawing.Size(222, 22);
            this.tbMainProtocolUDP.Text = "Nur UDP-Verbindungen";
            this.tbMainProtocolUDP.Click += new System.EventHandler(this.tbMainProtocolUDP_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // tbMainAutoRefresh
            // 
            this.tbMainAutoRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbMainAutoRefresh.Image = global::OPView.Properties.Resources.autorefresh;
            this.tbMainAutoRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbMainAutoRefresh.Name = "tbMainAutoRefresh";
            this.tbMainAutoRefresh.Size = new System.Drawing.Size(23, 22);
            this.tbMainAutoRefresh.Text = "Automatisch aktualisieren";
            this.tbMainAutoRefresh.Click += new System.EventHandler(this.tbMainAutoRefresh_Click);
            // 
            // tbMainRefresh
            // 
            this.tbMainRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbMainRefresh.Image = global::OPView.Properties.Resources.refresh;
            this.tbMainRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbMainRefresh.Name = "tbMainRefresh";
            this.tbMainRefresh.Size = new System.Drawing.Size(23, 22);
            this.tbMainRefresh.Text = "Aktualisieren";
            this.tbMainRefresh.Click += new System.EventHandler(this.tbMainRefresh_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // tbMainSettings
            // 
            this.tbMainSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbMainSettings.Image = global::OPView.Properties.Resources.settings;
            this.tbMainSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbMainSettings.Name = "tbMainSettings";
            this.tbMainSettings.Size = new System.Drawing.Size(23, 22);
            this.tbMainSettings.Text = "Optionen";
            this.tbMainSettings.Click += new System.EventHandler(this.tbMainSettings_Click);
            // 
            // lvDetail
            // 
            this.lvDetail.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colDetailKey,
            this.colDetailValue});
            this.lvDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvDetail.FullRowSelect = true;
            listViewGroup1.Header = "Fehler";
            listViewGroup1.Name = "lvgError";
            listViewGroup2.Header = "Verbindungsinformationen";
            listViewGroup2.Name = "lvgConInfo";
            listViewGroup3.Header = "Prozessinformationen";
            listViewGroup3.Name = "lvgProcInfo";
            listViewGroup4.Header = "Hauptmodul";
            listViewGroup4.Name = "lvgMainMod";
            listViewGroup5.Header = "Versionsinformationen";
            listViewGroup5.Name = "lvgVerInfo";
            this.lvDetail.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1,
            listViewGroup2,
            listViewGroup3,
            listViewGroup4,
            listViewGroup5});
            this.lvDetail.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvDetail.Location = new System.Drawing.Point(0, 0);
            this.lvDetail.MultiSelect = false;
            this.lvDetail.Name = "lvDetail";
            this.lvDetail.ShowItemToolTips = true;
            this.lvDetail.Size = new System.Drawing.Size(688, 181);
            this.lvDetail.TabIndex = 1;
            this.lvDetail.UseCompatibleStateImageBehavior = false;
            this.lvDetail.View = System.Windows.Forms.View.Details;
            // 
            // colDetailKey
            // 
            this.colDetailKey.Text = "";
            this.colDetailKey.Width = 150;
            // 
            // colDetailValue
            // 
            this.colDetailValue.Text = "";
            this.colDetailValue.Width = 300;
            // 
            // formMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(688, 515);
            this.Controls.Add(this.scMain);
            this.Controls.Add(this.mnuMain);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.mnuMain;
            this.Name = "formMain";
            this.Text = "Opened Ports Viewer";
            this.Load += new System.EventHandler(this.formMain_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.formMain_FormClosing);
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            this.scMain.Panel1.ResumeLayout(false);
            this.scMain.Panel1.PerformLayout();
            this.scMain.Panel2.ResumeLayout(false);
            this.scMain.ResumeLayout(false);
            this.tbMain.ResumeLayout(false);
            this.tbMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }


}
