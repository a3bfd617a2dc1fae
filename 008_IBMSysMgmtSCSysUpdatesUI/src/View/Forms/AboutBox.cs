/*
 * Shows a modal box with the logo, the localized product name and the running assembly's version;
 * its OK button is both the accept and the cancel button.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    /// <summary>
    /// Help > About: product name and version.
    /// </summary>
    public class AboutBox : Form
    {
        private PictureBox picbLogo;
        private Label labelProductName;
        private Label labelVersion;
        private Button btnOk;

        public AboutBox()
        {
            InitializeComponent();
            InitUILanguage();
        }

        private void InitializeComponent()
        {
            this.picbLogo = new PictureBox();
            this.labelProductName = new Label();
            this.labelVersion = new Label();
            this.btnOk = new Button();
            ((System.ComponentModel.ISupportInitialize)this.picbLogo).BeginInit();
            this.SuspendLayout();
            // 
            // picbLogo
            // 
            this.picbLogo.Image = Properties.Resources.IBM_logo;
            this.picbLogo.Location = new Point(20, 20);
            this.picbLogo.Name = "picbLogo";
            this.picbLogo.Size = new Size(48, 48);
            this.picbLogo.SizeMode = PictureBoxSizeMode.Zoom;
            // 
            // labelProductName
            // 
            this.labelProductName.AutoSize = true;
            this.labelProductName.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelProductName.Location = new Point(85, 25);
            this.labelProductName.Name = "labelProductName";
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelVersion.Location = new Point(85, 55);
            this.labelVersion.Name = "labelVersion";
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Location = new Point(275, 100);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 0;
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // AboutBox
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnOk;
            this.ClientSize = new Size(370, 140);
            this.Controls.Add(this.picbLogo);
            this.Controls.Add(this.labelProductName);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowIcon = false;
            ((System.ComponentModel.ISupportInitialize)this.picbLogo).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void InitUILanguage()
        {
            // The menu text carries an & access-key marker, which is removed for the title bar.
            this.Text = LanguageManager.GetMessage("Common_Menu_&About").Replace("&", "");
            this.labelProductName.Text = LanguageManager.GetMessage("Msg_00001");
            // The assembly version, in the form a.b.c.d, is passed as the argument of Msg_00003.
            this.labelVersion.Text = LanguageManager.GetMessage("Msg_00003", new string[] { Assembly.GetExecutingAssembly().GetName().Version.ToString() });
            this.btnOk.Text = LanguageManager.GetMessage("Common_Button_&OK");
        }
    }
}
