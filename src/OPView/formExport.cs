/*
 * A modal dialog that lets the user pick an export template and a target file, then hands both to
 * HlpMain.Export. On load it reads template names from an XML file whose name comes from the
 * language strings, keyed template1, template2 and so on, and stops at the first missing name. It
 * also restores the last format and file name from HlpMain.Settings. Changing the format, or
 * picking a file, rewrites the file name's extension to that template's. Ok confirms any
 * overwrite, reads the template's header, line and footer, and closes the dialog only if the
 * export succeeds.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace OPView
{
    public class formExport : System.Windows.Forms.Form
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
        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.TextBox txtFileName;
        private System.Windows.Forms.ComboBox cmbFormat;
        private System.Windows.Forms.Label lblFormat;
        private System.Windows.Forms.Button btnFileSel;
        private System.Windows.Forms.ToolTip ttExport;
        private System.Windows.Forms.SaveFileDialog dlgSave;
        /// <summary>
        /// Created in formExport_Load; the Ok, format and file-picker handlers all read it.
        /// </summary>
        private XmlAppSettings xmlTemplates;
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.lblFileName = new System.Windows.Forms.Label();
            this.txtFileName = new System.Windows.Forms.TextBox();
            this.cmbFormat = new System.Windows.Forms.ComboBox();
            this.lblFormat = new System.Windows.Forms.Label();
            this.btnFileSel = new System.Windows.Forms.Button();
            this.ttExport = new System.Windows.Forms.ToolTip(this.components);
            this.dlgSave = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            //
            //btnCancel
            //
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Image = OPView.Properties.Resources.cancel;
            this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancel.Location = new System.Drawing.Point(387, 99);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(120, 24);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            //
            //btnOk
            //
            this.btnOk.Image = OPView.Properties.Resources.ok;
            this.btnOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnOk.Location = new System.Drawing.Point(261, 99);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(120, 24);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            //
            //lblFileName
            //
            this.lblFileName.AutoSize = true;
            this.lblFileName.Location = new System.Drawing.Point(9, 54);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(62, 13);
            this.lblFileName.TabIndex = 5;
            this.lblFileName.Text = "Dateiname:";
            //
            //txtFileName
            //
            this.txtFileName.Location = new System.Drawing.Point(9, 69);
            this.txtFileName.Name = "txtFileName";
            this.txtFileName.Size = new System.Drawing.Size(474, 21);
            this.txtFileName.TabIndex = 6;
            //
            //cmbFormat
            //
            this.cmbFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFormat.FormattingEnabled = true;
            this.cmbFormat.Location = new System.Drawing.Point(9, 24);
            this.cmbFormat.Name = "cmbFormat";
            this.cmbFormat.Size = new System.Drawing.Size(273, 21);
            this.cmbFormat.TabIndex = 0;
            this.cmbFormat.SelectedIndexChanged += new System.EventHandler(this.cmbFormat_SelectedIndexChanged);
            //
            //lblFormat
            //
            this.lblFormat.AutoSize = true;
            this.lblFormat.Location = new System.Drawing.Point(9, 9);
            this.lblFormat.Name = "lblFormat";
            this.lblFormat.Size = new System.Drawing.Size(85, 13);
            this.lblFormat.TabIndex = 7;
            this.lblFormat.Text = "Ausgabeformat:";
            //
            //btnFileSel
            //
            this.btnFileSel.Image = OPView.Properties.Resources.folder_table;
            this.btnFileSel.Location = new System.Drawing.Point(483, 67);
            this.btnFileSel.Name = "btnFileSel";
            this.btnFileSel.Size = new System.Drawing.Size(25, 25);
            this.btnFileSel.TabIndex = 8;
            this.ttExport.SetToolTip(this.btnFileSel, "Ausgabedatei auswählen...");
            this.btnFileSel.UseVisualStyleBackColor = true;
            this.btnFileSel.Click += new System.EventHandler(this.btnFileSel_Click);
            //
            //dlgSave
            //
            this.dlgSave.OverwritePrompt = false;
            //
            //formExport
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(517, 133);
            this.Controls.Add(this.btnFileSel);
            this.Controls.Add(this.lblFormat);
            this.Controls.Add(this.cmbFormat);
            this.Controls.Add(this.txtFileName);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formExport";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Exportieren";
            this.Load += new System.EventHandler(this.formExport_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        public formExport()
        {

            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }
        private void UpdateLanguage()
        {
            int nFontSize;
            try
            {
                // A size that is not a whole number, such as "8.25", makes the conversion throw
                // and falls back to 8.
                nFontSize = Convert.ToInt32(Lang.GetStr("General.Font.Size", "8"));
            }
            catch
            {
                nFontSize = 8;
            }

            this.Font = new System.Drawing.Font(Lang.GetStr("General.Font.Name", "Tahoma"), nFontSize);
            this.Text = Lang.GetStr("Export.Form.Title", "Exportieren");
            this.lblFormat.Text = Lang.GetStr("Export.lblFormat", "Ausgabeformat:");
            this.lblFileName.Text = Lang.GetStr("Export.lblFileName", "Dateiname:");
            this.ttExport.SetToolTip(this.btnFileSel, Lang.GetStr("Export.btnFileSel", "Ausgabedatei auswählen..."));

            this.btnOk.Text = Lang.GetStr("General.Button.Ok", "Ok");
            this.btnCancel.Text = Lang.GetStr("General.Button.Cancel", "Abbrechen");
        }
        private void formExport_Load(object sender, EventArgs e)
        {
            UpdateLanguage();

            string sTemplateName = "";

            this.txtFileName.Text = HlpMain.Settings.LastExportFileName;

            // XML-Konfigurations-Datei laden
            this.xmlTemplates = new XmlAppSettings(Lang.GetStr("Export.TemplateFile", "Templates.xml"));

            // Template keys start at 1, so combo index n maps to template n+1 in every handler.
            int i = 1;
            do {
                sTemplateName = xmlTemplates.GetValueString("template" + i.ToString() + ".name", "");
                if (sTemplateName == "") break;

                this.cmbFormat.Items.Add(sTemplateName);
                i++;
            } while (sTemplateName != "");

            if (cmbFormat.Items.Count > 0) {
                // A stored index of -1, or one past the end such as 3 with only two templates,
                // resets to 0.
                if (HlpMain.Settings.LastExportFormat < 0)                      HlpMain.Settings.LastExportFormat = 0;
                if (HlpMain.Settings.LastExportFormat >= cmbFormat.Items.Count) HlpMain.Settings.LastExportFormat = 0;

                this.cmbFormat.SelectedIndex = HlpMain.Settings.LastExportFormat;

                // Dateinamensendung von ausgewählter Vorlage entfernen/einfügen:
                this.cmbFormat_SelectedIndexChanged(sender, e);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The save dialog has OverwritePrompt turned off, so the overwrite question is asked
            // here instead, for typed and picked names alike.
            if (System.IO.File.Exists(this.txtFileName.Text)) {
                if (MessageBox.Show(this, Lang.GetStr("Export.MsgExportExistsText", "Die Datei \"{0}\" existiert bereits.\r\nSoll diese Datei überschrieben werden?", this.txtFileName.Text), Lang.GetStr("Export.MsgExportExistsTitle", "Exportieren"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
                    return;
                }
            }

            string sHeader =     this.xmlTemplates.GetValueString("template" + (this.cmbFormat.SelectedIndex + 1).ToString() + ".header", "");
            string sLineTempl =  this.xmlTemplates.GetValueString("template" + (this.cmbFormat.SelectedIndex + 1).ToString() + ".line", "");
            string sFooter =     this.xmlTemplates.GetValueString("template" + (this.cmbFormat.SelectedIndex + 1).ToString() + ".footer", "");

            // On failure Export has already shown its own message; the dialog stays open and
            // LastExportFileName keeps its old value.
            if (HlpMain.Export(this.txtFileName.Text, sHeader, sLineTempl, sFooter)) {
                HlpMain.Settings.LastExportFileName = txtFileName.Text;
                this.Close();
            }
        }

        private void cmbFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            string sFileExt =   this.xmlTemplates.GetValueString("template" + (this.cmbFormat.SelectedIndex + 1).ToString() + ".ext", "");
            string sFileName =  this.txtFileName.Text;

            // Replace file extension if it exists:
            int n = sFileName.LastIndexOf('.');
            // Only a dot after the last slash or backslash counts as an extension. With a template
            // extension of csv, "C:\out.txt" becomes "C:\out.csv", while "C:\a.b\out" becomes
            // "C:\a.b\out.csv". The stored extension is given without its dot.
            if (n > -1 && n > sFileName.LastIndexOfAny(new char[] { '\\', '/' })) {
                sFileName = sFileName.Substring(0, n + 1) + sFileExt;
            } else {
                sFileName = sFileName + '.' + sFileExt;
            }

            this.txtFileName.Text = sFileName;

            // Recorded at once, so SaveSettings keeps the choice even if the export is then
            // cancelled.
            HlpMain.Settings.LastExportFormat = this.cmbFormat.SelectedIndex;
        }

        private void btnFileSel_Click(object sender, EventArgs e)
        {
            this.dlgSave.Title = Lang.GetStr("Export.DlgFileSelTitle", "Ausgabedatei auswählen");
            // Only an all-files filter is offered, because the handler call below corrects the
            // extension afterwards.
            this.dlgSave.Filter = Lang.GetStr("General.Filter.All", "Alle Dateien (*.*)") + "|*.*";

            if (this.dlgSave.ShowDialog(this) == DialogResult.OK) {
                this.txtFileName.Text = this.dlgSave.FileName;

                // Dateinamensendung an Vorlage anpassen:
                this.cmbFormat_SelectedIndexChanged(sender, e);
            }
        }
    }
}
