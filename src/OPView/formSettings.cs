/*
 * Edits six boolean fields of HlpMain.Settings through one checkbox each. Load first translates
 * the font and captions, then copies each field into its checkbox; btnOk_Click copies the
 * checkboxes back in the same pairing and closes. Cancel closes through the button's DialogResult
 * of Cancel with no handler, so nothing is written.
 */
using System;
using System.Windows.Forms;

namespace OPView
{
    /// <summary>
    /// Dialog for the settings that no menu sets. It shows the values in HlpMain.Settings; OK
    /// writes them back and returns DialogResult.OK, Cancel leaves them unchanged.
    /// </summary>
    public class formSettings : System.Windows.Forms.Form
    {

        private System.ComponentModel.IContainer components;
        #region "Windows Form Designer generated code "
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.CheckBox chkAutoColAlign;
        private System.Windows.Forms.CheckBox chkPortNamesAndNumbers;
        private System.Windows.Forms.CheckBox chkDetailResolveHostNames;
        private System.Windows.Forms.CheckBox chkDetailProcess;
        private System.Windows.Forms.CheckBox chkDetailMainMod;
        private System.Windows.Forms.CheckBox chkDetailMainModFVI;
        /// <summary>
        /// Tab order runs down the six checkboxes (0 to 5), then OK (6) and Cancel (7); OK carries
        /// no DialogResult, so only its Click handler saves and closes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.chkAutoColAlign = new System.Windows.Forms.CheckBox();
            this.chkPortNamesAndNumbers = new System.Windows.Forms.CheckBox();
            this.chkDetailResolveHostNames = new System.Windows.Forms.CheckBox();
            this.chkDetailProcess = new System.Windows.Forms.CheckBox();
            this.chkDetailMainMod = new System.Windows.Forms.CheckBox();
            this.chkDetailMainModFVI = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            //
            //btnCancel
            //
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Image = OPView.Properties.Resources.cancel;
            this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancel.Location = new System.Drawing.Point(267, 157);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(120, 24);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            //
            //btnOk
            //
            this.btnOk.Image = OPView.Properties.Resources.ok;
            this.btnOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnOk.Location = new System.Drawing.Point(141, 157);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(120, 24);
            this.btnOk.TabIndex = 6;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            //
            //chkAutoColAlign
            //
            this.chkAutoColAlign.AutoSize = true;
            this.chkAutoColAlign.Location = new System.Drawing.Point(12, 12);
            this.chkAutoColAlign.Name = "chkAutoColAlign";
            this.chkAutoColAlign.Size = new System.Drawing.Size(300, 17);
            this.chkAutoColAlign.TabIndex = 0;
            this.chkAutoColAlign.Text = "Spaltenbreiten automatisch anpassen";
            this.chkAutoColAlign.UseVisualStyleBackColor = true;
            //
            //chkPortNamesAndNumbers
            //
            this.chkPortNamesAndNumbers.AutoSize = true;
            this.chkPortNamesAndNumbers.Location = new System.Drawing.Point(12, 35);
            this.chkPortNamesAndNumbers.Name = "chkPortNamesAndNumbers";
            this.chkPortNamesAndNumbers.Size = new System.Drawing.Size(300, 17);
            this.chkPortNamesAndNumbers.TabIndex = 1;
            this.chkPortNamesAndNumbers.Text = "Portnamen zusammen mit den Portnummern anzeigen";
            this.chkPortNamesAndNumbers.UseVisualStyleBackColor = true;
            //
            //chkDetailResolveHostNames
            //
            this.chkDetailResolveHostNames.AutoSize = true;
            this.chkDetailResolveHostNames.Location = new System.Drawing.Point(12, 58);
            this.chkDetailResolveHostNames.Name = "chkDetailResolveHostNames";
            this.chkDetailResolveHostNames.Size = new System.Drawing.Size(300, 17);
            this.chkDetailResolveHostNames.TabIndex = 2;
            this.chkDetailResolveHostNames.Text = "Hostnamen in der Detailansicht immer auflösen";
            this.chkDetailResolveHostNames.UseVisualStyleBackColor = true;
            //
            //chkDetailProcess
            //
            this.chkDetailProcess.AutoSize = true;
            this.chkDetailProcess.Location = new System.Drawing.Point(12, 81);
            this.chkDetailProcess.Name = "chkDetailProcess";
            this.chkDetailProcess.Size = new System.Drawing.Size(300, 17);
            this.chkDetailProcess.TabIndex = 3;
            this.chkDetailProcess.Text = "Prozessinformationen in der Detailansicht anzeigen";
            this.chkDetailProcess.UseVisualStyleBackColor = true;
            //
            //chkDetailMainMod
            //
            this.chkDetailMainMod.AutoSize = true;
            this.chkDetailMainMod.Location = new System.Drawing.Point(12, 104);
            this.chkDetailMainMod.Name = "chkDetailMainMod";
            this.chkDetailMainMod.Size = new System.Drawing.Size(300, 17);
            this.chkDetailMainMod.TabIndex = 4;
            this.chkDetailMainMod.Text = "Hauptmodul in der Detailansicht anzeigen";
            this.chkDetailMainMod.UseVisualStyleBackColor = true;
            //
            //chkDetailMainModFVI
            //
            this.chkDetailMainModFVI.AutoSize = true;
            this.chkDetailMainModFVI.Location = new System.Drawing.Point(12, 127);
            this.chkDetailMainModFVI.Name = "chkDetailMainModFVI";
            this.chkDetailMainModFVI.Size = new System.Drawing.Size(300, 17);
            this.chkDetailMainModFVI.TabIndex = 5;
            this.chkDetailMainModFVI.Text = "Versionsinformationen des Hauptmoduls anzeigen";
            this.chkDetailMainModFVI.UseVisualStyleBackColor = true;
            //
            //formSettings
            //
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(397, 191);
            this.Controls.Add(this.chkDetailMainModFVI);
            this.Controls.Add(this.chkDetailMainMod);
            this.Controls.Add(this.chkDetailProcess);
            this.Controls.Add(this.chkDetailResolveHostNames);
            this.Controls.Add(this.chkPortNamesAndNumbers);
            this.Controls.Add(this.chkAutoColAlign);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formSettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Einstellungen";
            this.Load += new System.EventHandler(this.formSettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        public formSettings()
        {

            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }
        private void UpdateLanguage()
        {
            int nFontSize;
            try
            {
                // A size that is not a whole number, such as "8.25", throws and falls back to 8.
                nFontSize = Convert.ToInt32(Lang.GetStr("General.Font.Size", "8"));
            }
            catch
            {
                nFontSize = 8;
            }

            // Each lookup is given the designer's own caption besides its key; a new checkbox
            // needs a line here or it keeps the designer text.
            this.Font = new System.Drawing.Font(Lang.GetStr("General.Font.Name", "Tahoma"), nFontSize);
            this.Text = Lang.GetStr("Settings.Form.Title", "Einstellungen");
            this.chkAutoColAlign.Text = Lang.GetStr("Settings.AutoColAlign", "Spaltenbreiten automatisch anpassen");
            this.chkPortNamesAndNumbers.Text = Lang.GetStr("Settings.PortNamesAndNumbers", "Portnamen zusammen mit den Portnummern anzeigen");
            this.chkDetailResolveHostNames.Text = Lang.GetStr("Settings.DetailResolveHostNames", "Hostnamen in der Detailansicht immer auflösen");
            this.chkDetailProcess.Text = Lang.GetStr("Settings.DetailProcess", "Prozessinformationen in der Detailansicht anzeigen");
            this.chkDetailMainMod.Text = Lang.GetStr("Settings.DetailMainMod", "Hauptmodul in der Detailansicht anzeigen");
            this.chkDetailMainModFVI.Text = Lang.GetStr("Settings.DetailMainModFVI", "Versionsinformationen des Hauptmoduls anzeigen");

            this.btnOk.Text = Lang.GetStr("General.Button.Ok", "Ok");
            this.btnCancel.Text = Lang.GetStr("General.Button.Cancel", "Abbrechen");
        }
        private void formSettings_Load(object sender, EventArgs e)
        {
            // Captions are set before the values, and the values come from HlpMain.Settings on
            // every load, so a reopened dialog shows what was last saved, not what was ticked
            // before Cancel.
            UpdateLanguage();

            this.chkAutoColAlign.Checked = HlpMain.Settings.AutoColAlign;
            this.chkPortNamesAndNumbers.Checked = HlpMain.Settings.PortNamesAndNumbers;
            this.chkDetailResolveHostNames.Checked = HlpMain.Settings.DetailResolveHostNames;
            this.chkDetailProcess.Checked = HlpMain.Settings.DetailProcess;
            this.chkDetailMainMod.Checked = HlpMain.Settings.DetailMainMod;
            this.chkDetailMainModFVI.Checked = HlpMain.Settings.DetailMainModFVI;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Each checkbox writes back to the field it was read from in formSettings_Load; a
            // checkbox added to one method needs the matching line in the other.
            HlpMain.Settings.AutoColAlign = this.chkAutoColAlign.Checked;
            HlpMain.Settings.PortNamesAndNumbers = this.chkPortNamesAndNumbers.Checked;
            HlpMain.Settings.DetailResolveHostNames = this.chkDetailResolveHostNames.Checked;
            HlpMain.Settings.DetailProcess = this.chkDetailProcess.Checked;
            HlpMain.Settings.DetailMainMod = this.chkDetailMainMod.Checked;
            HlpMain.Settings.DetailMainModFVI = this.chkDetailMainModFVI.Checked;

            // Setting DialogResult lets the caller tell a save from Cancel; Close then ends the
            // dialog.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
