/*
 * Shows the product name and version in a fixed dialog whose OK button is both accept and cancel
 * button, so Enter and Esc both close it with OK. On load it first swaps the font and captions for
 * translated text, then overwrites the two labels with values read from the executing assembly.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace OPView
{
    /// <summary>
    /// About box: the program's name and version, both read from the assembly.
    /// </summary>
    public class formInfo : System.Windows.Forms.Form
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
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.Label lblVersion;
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnOk = new System.Windows.Forms.Button();
            this.lblProduct = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            //btnOk
            //
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Image = OPView.Properties.Resources.ok;
            this.btnOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnOk.Location = new System.Drawing.Point(147, 69);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(120, 24);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            //
            //lblProduct
            //
            this.lblProduct.AutoSize = true;
            this.lblProduct.Font = new System.Drawing.Font("Tahoma", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProduct.Location = new System.Drawing.Point(12, 12);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size(60, 16);
            this.lblProduct.TabIndex = 1;
            this.lblProduct.Text = "OPView";
            //
            //lblVersion
            //
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(12, 37);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(45, 13);
            this.lblVersion.TabIndex = 2;
            this.lblVersion.Text = "Version";
            //
            //formInfo
            //
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOk;
            this.ClientSize = new System.Drawing.Size(279, 105);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.btnOk);
            this.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formInfo";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Info";
            this.Load += new System.EventHandler(this.formInfo_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        public formInfo()
        {

            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }
        private void UpdateLanguage()
        {
            int nFontSize;
            try
            {
                // Text that is not a whole number, such as "9.5", makes Convert.ToInt32 throw, and
                // the catch falls back to 8; "9" gives 9.
                nFontSize = Convert.ToInt32(Lang.GetStr("General.Font.Size", "8"));
            }
            catch
            {
                nFontSize = 8;
            }

            this.Font = new System.Drawing.Font(Lang.GetStr("General.Font.Name", "Tahoma"), nFontSize);
            this.Text = Lang.GetStr("Info.Form.Title", "Info");
            this.btnOk.Text = Lang.GetStr("General.Button.Ok", "Ok");
        }
        private void formInfo_Load(object sender, EventArgs e)
        {
            UpdateLanguage();

            Assembly asm = Assembly.GetExecutingAssembly();
            AssemblyProductAttribute attrProduct = (AssemblyProductAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyProductAttribute));
            // Without a product attribute the label keeps the designer text OPView.
            if (attrProduct != null) { this.lblProduct.Text = attrProduct.Product; }

            this.lblVersion.Text = Lang.GetStr("Info.lblVersion", "Version {0}", asm.GetName().Version.ToString());
        }
    }
}
