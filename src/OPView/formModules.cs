/*
 * Shows the modules loaded into one process in a dialog with two lists: module names and paths
 * above, and grouped details for the selected module below. The caller sets pubProcess before the
 * form loads. Load then fills the upper list and selects its first row, which fires the selection
 * handler that builds the details. Those details are rebuilt on each selection from the process's
 * Modules collection, using the index kept in each row's Tag. Captions and the font come from
 * Lang, with German defaults.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace OPView {
    public class formModules : System.Windows.Forms.Form {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer scModules;
        private System.Windows.Forms.ListView lvModules;
        private System.Windows.Forms.ColumnHeader colModName;
        private System.Windows.Forms.ColumnHeader colModFileName;
        private System.Windows.Forms.ListView lvDetail;
        private System.Windows.Forms.ColumnHeader colDetailKey;
        private System.Windows.Forms.ColumnHeader colDetailValue;
        /// <summary>
        /// Must be assigned before the form is shown; if it is null, Load closes the form.
        /// </summary>
        public Process pubProcess;

        /// <summary>
        /// A font size that does not parse as an integer falls back to 8. The column headers are
        /// addressed by position and the groups by the names given in InitializeComponent.
        /// </summary>
        private void UpdateLanguage() {
            int iTmpSize;

            try {
                iTmpSize = Convert.ToInt32(Lang.GetStr("General.Font.Size", "8"));
            } catch (Exception) {
                iTmpSize = 8;
            }

            this.Font = new System.Drawing.Font(Lang.GetStr("General.Font.Name", "Tahoma"), iTmpSize);

            lvModules.Columns[0].Text = Lang.GetStr("Modules.lvModulesName", "Modulname");
            lvModules.Columns[1].Text = Lang.GetStr("Modules.lvModulesFileName", "Dateiname");

            lvDetail.Groups["lvgError"].Header = Lang.GetStr("Main.Detail.Group.Error", "Fehler");
            lvDetail.Groups["lvgModule"].Header = Lang.GetStr("Modules.Detail.Group.Module", "Modulinformationen");
            lvDetail.Groups["lvgVerInfo"].Header = Lang.GetStr("Main.Detail.Group.VerInfo", "Versionsinformationen");
        }

        public formModules() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Must follow InitializeComponent, because UpdateLanguage reads the controls and
            // groups created there.
            UpdateLanguage();
        }

        private void formModules_Load(object sender, EventArgs e) {
            if (pubProcess != null) {
                // The process name fills the {0} placeholder of the title.
                this.Text = Lang.GetStr("Modules.Form.Title", "Module von \"{0}\"", pubProcess.ProcessName);
            }

            if (pubProcess == null) { Close(); return; }

            ListViewItem lvNewItem;
            ProcessModuleCollection modArr;

            // Reading Modules throws for processes this program cannot access or that have exited;
            // the form then closes, as it does without a process.
            try {
                modArr = pubProcess.Modules;
            } catch (Exception) { Close(); return; }

            // A null collection leaves the form open with an empty list.
            if (modArr == null) { return; }

            for (int i = 0; i < modArr.Count; i++) {
                lvNewItem = new ListViewItem();
                lvNewItem.Text = modArr[i].ModuleName;
                lvNewItem.SubItems.Add(modArr[i].FileName);
                // The list sorts rows by name, so the display order differs from the collection
                // order. The Tag keeps the collection index that the selection handler looks up.
                lvNewItem.Tag = i;
                lvModules.Items.Add(lvNewItem);
            }

            // Stretches the file name column over the width left by the name column.
            lvModules.Columns[1].Width = lvModules.ClientSize.Width - lvModules.Columns[0].Width;

            if (lvModules.Items.Count > 0) {
                // Selecting the first row raises SelectedIndexChanged, so its details appear at
                // once.
                lvModules.Items[0].Selected = true;
                lvModules.Items[0].Focused = true;
            }
        }

        private void lvModules_SelectedIndexChanged(object sender, EventArgs e) {
            // Ignores the event raised while no row is selected, such as between deselecting one
            // row and selecting the next.
            if (lvModules.SelectedItems.Count != 1) return;

            lvDetail.Items.Clear();

            try {
                lvDetail.BeginUpdate();

                ProcessModule procMod;

                // Modules is read again here, and the stored Tag index is applied to this fresh
                // collection.
                procMod = pubProcess.Modules[Convert.ToInt32(lvModules.SelectedItems[0].Tag)];

                // Returning inside the try still runs the finally block, so EndUpdate is always
                // called.
                if (procMod == null) { return; }

                AddDetailItemStr(Lang.GetStr("Main.Detail.Name.ModName", "Modulname:"), procMod.ModuleName, "lvgModule", false);
                AddDetailItemStr(Lang.GetStr("Main.Detail.Name.FileName", "Dateiname:"), procMod.FileName, "lvgModule", false);

                // Size and times come from the file on disk, so a missing or unreadable file drops
                // only this block, and the version block below still runs.
                try {
                    FileInfo fInfo = new FileInfo(procMod.FileName);

                    AddDetailItemBKBMB(Lang.GetStr("Main.Detail.Name.FileSize", "Dateigröße:"), fInfo.Length, "lvgModule", false);
                    AddDetailItemDateTime(Lang.GetStr("Main.Detail.Name.CreationTime", "Erstellungszeit:"), fInfo.CreationTime, "lvgModule");
                    AddDetailItemDateTime(Lang.GetStr("Main.Detail.Name.LastWriteTime", "Änderungszeit:"), fInfo.LastWriteTime, "lvgModule");
                    AddDetailItemDateTime(Lang.GetStr("Main.Detail.Name.LastAccessTime", "Letzter Zugriff:"), fInfo.LastAccessTime, "lvgModule");
                } catch (Exception) { }

                try {
                    FileVersionInfo fVersionInfo = procMod.FileVersionInfo;

                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.VICompany", "Hersteller:"), fVersionInfo.CompanyName, "lvgVerInfo", false);
                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.VIProdName", "Produktname:"), fVersionInfo.ProductName, "lvgVerInfo", false);
                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.VIProdVer", "Produktversion:"), fVersionInfo.ProductVersion, "lvgVerInfo", false);
                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.VIFileVer", "Dateiversion:"), fVersionInfo.FileVersion, "lvgVerInfo", false);
                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.VIFileDesc", "Beschreibung:"), fVersionInfo.FileDescription, "lvgVerInfo", false);
                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.VIComments", "Kommentare:"), fVersionInfo.Comments, "lvgVerInfo", false);
                    AddDetailItemStr(Lang.GetStr("Main.Detail.Name.VICopyright", "Copyright:"), fVersionInfo.LegalCopyright, "lvgVerInfo", false);
                } catch (Exception) { }
            } finally {
                // Columns are fitted to their content only after all rows exist, and EndUpdate
                // then redraws the list once.
                lvDetail.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                lvDetail.Columns[1].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);

                lvDetail.EndUpdate();
            }
        }

        private void AddDetailItemStr(string sKey, string sValue, string sGroup, bool bShowEmpty) {
            // Values that are empty or only whitespace are left out unless bShowEmpty is set.
            if (bShowEmpty || (sValue.Trim() != "")) {
                ListViewItem lvItem = lvDetail.Items.Add(sKey);
                lvItem.Group = lvDetail.Groups[sGroup];
                lvItem.SubItems.Add(sValue);
            }
        }

        private void AddDetailItemDateTime(string sKey, DateTime dtValue, string sGroup) {
            // Dates in 1900 or earlier are left out; shown values use the current culture's short
            // date and long time formats.
            if (dtValue.Year > 1900) {
                ListViewItem lvItem = lvDetail.Items.Add(sKey);
                lvItem.Group = lvDetail.Groups[sGroup];
                lvItem.SubItems.Add(dtValue.ToShortDateString() + " " + dtValue.ToLongTimeString());
            }
        }

        /// <summary>
        /// Picks the unit by magnitude: under 1024 bytes, under 1048576 (1024 × 1024), or larger.
        /// The three figures are joined with '\0' into one argument for the format's three
        /// placeholders. Example: 1536000 bytes takes the MB branch and shows 1.46 MB, 1,500 KB and
        /// 1,536,000 bytes, with separators from the current culture.
        /// </summary>
        private void AddDetailItemBKBMB(string sKey, double iValue, string sGroup, bool bShowZero) {
            if ((bShowZero) || (iValue > 0)) {
                ListViewItem lvItem = lvDetail.Items.Add(sKey);
                lvItem.Group = lvDetail.Groups[sGroup];

                if (iValue < 1024) {
                    lvItem.SubItems.Add(Lang.GetStr("Main.Detail.SizeValue.Byte", "{0} Byte", iValue.ToString("n0")));
                } else if (iValue < 1048576) {
                    lvItem.SubItems.Add(Lang.GetStr("Main.Detail.SizeValue.KB", "{0} KB ({1} MB / {2} Byte)", (iValue / 1024).ToString("n0") + "\0" + (iValue / 1024 / 1024).ToString("n") + "\0" + iValue.ToString("n0")));
                } else {
                    lvItem.SubItems.Add(Lang.GetStr("Main.Detail.SizeValue.MB", "{0} MB ({1} KB / {2} Byte)", (iValue / 1024 / 1024).ToString("n") + "\0" + (iValue / 1024).ToString("n0") + "\0" + iValue.ToString("n0")));
                }
            }
        }

        private void formModules_KeyDown(object sender, KeyEventArgs e) {
            // KeyPreview is set in InitializeComponent, so Escape reaches the form even while a
            // list has focus.
            if (e.KeyCode == Keys.Escape) Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("Fehler", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup("Modulinformationen", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup3 = new System.Windows.Forms.ListViewGroup("Versionsinformationen", System.Windows.Forms.HorizontalAlignment.Left);
            this.scModules = new System.Windows.Forms.SplitContainer();
            this.lvModules = new System.Windows.Forms.ListView();
            this.colModName = new System.Windows.Forms.ColumnHeader();
            this.colModFileName = new System.Windows.Forms.ColumnHeader();
            this.lvDetail = new System.Windows.Forms.ListView();
            this.colDetailKey = new System.Windows.Forms.ColumnHeader();
            this.colDetailValue = new System.Windows.Forms.ColumnHeader();
            this.scModules.Panel1.SuspendLayout();
            this.scModules.Panel2.SuspendLayout();
            this.scModules.SuspendLayout();
            this.SuspendLayout();
            // 
            // scModules
            // 
            this.scModules.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scModules.Location = new System.Drawing.Point(0, 0);
            this.scModules.Name = "scModules";
            this.scModules.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // scModules.Panel1
            // 
            this.scModules.Panel1.Controls.Add(this.lvModules);
            // 
            // scModules.Panel2
            // 
            this.scModules.Panel2.Controls.Add(this.lvDetail);
            this.scModules.Size = new System.Drawing.Size(580, 490);
            this.scModules.SplitterDistance = 183;
            this.scModules.TabIndex = 0;
            // 
            // lvModules
            // 
            this.lvModules.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colModName,
            this.colModFileName});
            this.lvModules.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvModules.FullRowSelect = true;
            this.lvModules.Location = new System.Drawing.Point(0, 0);
            this.lvModules.MultiSelect = false;
            this.lvModules.Name = "lvModules";
            this.lvModules.Size = new System.Drawing.Size(580, 183);
            this.lvModules.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvModules.TabIndex = 1;
            this.lvModules.UseCompatibleStateImageBehavior = false;
            this.lvModules.View = System.Windows.Forms.View.Details;
            this.lvModules.SelectedIndexChanged += new System.EventHandler(this.lvModules_SelectedIndexChanged);
            // 
            // colModName
            // 
            this.colModName.Text = "Modulname";
            this.colModName.Width = 150;
            // 
            // colModFileName
            // 
            this.colModFileName.Text = "Dateiname";
            this.colModFileName.Width = 350;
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
            listViewGroup2.Header = "Modulinformationen";
            listViewGroup2.Name = "lvgModule";
            listViewGroup3.Header = "Versionsinformationen";
            listViewGroup3.Name = "lvgVerInfo";
            this.lvDetail.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1,
            listViewGroup2,
            listViewGroup3});
            this.lvDetail.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvDetail.Location = new System.Drawing.Point(0, 0);
            this.lvDetail.MultiSelect = false;
            this.lvDetail.Name = "lvDetail";
            this.lvDetail.ShowItemToolTips = true;
            this.lvDetail.Size = new System.Drawing.Size(580, 303);
            this.lvDetail.TabIndex = 2;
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
            // formModules
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(580, 490);
            this.Controls.Add(this.scModules);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "formModules";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Module";
            this.Load += new System.EventHandler(this.formModules_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.formModules_KeyDown);
            this.scModules.Panel1.ResumeLayout(false);
            this.scModules.Panel2.ResumeLayout(false);
            this.scModules.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
