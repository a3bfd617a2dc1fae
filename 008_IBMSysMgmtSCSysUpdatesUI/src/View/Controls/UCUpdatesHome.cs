/*
 * Shows a logo, a bold title, a welcome text and a link on a window-coloured pane, with the three
 * texts read from the language manager once the controls exist. Clicking the link raises
 * GoToMyMachinePage so the hosting form can switch panes; with no subscriber the click does
 * nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Welcome pane of the Home tree node, with a link to the My Machines pane.
    /// </summary>
    public class UCUpdatesHome : UserControl
    {
        public delegate void GTMyMachineButtonHandler();
        public event GTMyMachineButtonHandler GoToMyMachinePage;

        private PictureBox picbLogo;
        private Label labelTitle;
        private Label labelWelcome;
        private LinkLabel linkMyMachines;

        public UCUpdatesHome()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it writes into the labels that method
            // creates.
            InitUILanguage();
        }

        private void InitializeComponent()
        {
            this.picbLogo = new PictureBox();
            this.labelTitle = new Label();
            this.labelWelcome = new Label();
            this.linkMyMachines = new LinkLabel();
            ((System.ComponentModel.ISupportInitialize)this.picbLogo).BeginInit();
            this.SuspendLayout();
            // 
            // picbLogo
            // 
            this.picbLogo.Image = Properties.Resources.IBM_logo;
            this.picbLogo.Location = new Point(30, 30);
            this.picbLogo.Name = "picbLogo";
            this.picbLogo.Size = new Size(48, 48);
            this.picbLogo.SizeMode = PictureBoxSizeMode.Zoom;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new Font("Arial", 16F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new Point(90, 40);
            this.labelTitle.Name = "labelTitle";
            // 
            // labelWelcome
            // 
            this.labelWelcome.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelWelcome.Location = new Point(30, 100);
            this.labelWelcome.Name = "labelWelcome";
            this.labelWelcome.Size = new Size(600, 60);
            // 
            // linkMyMachines
            // 
            this.linkMyMachines.AutoSize = true;
            this.linkMyMachines.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.linkMyMachines.Location = new Point(30, 170);
            this.linkMyMachines.Name = "linkMyMachines";
            this.linkMyMachines.TabIndex = 0;
            this.linkMyMachines.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkMyMachines_LinkClicked);
            // 
            // UCUpdatesHome
            // 
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.picbLogo);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelWelcome);
            this.Controls.Add(this.linkMyMachines);
            this.Name = "UCUpdatesHome";
            this.Size = new Size(736, 733);
            ((System.ComponentModel.ISupportInitialize)this.picbLogo).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void InitUILanguage()
        {
            this.labelTitle.Text = LanguageManager.GetMessage("Msg_00001");
            this.labelWelcome.Text = LanguageManager.GetMessage("Msg_00002");
            this.linkMyMachines.Text = LanguageManager.GetMessage("Common_TreeNode_MyMachines");
        }

        private void linkMyMachines_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The event is null until a host subscribes, so the check keeps a click on an unhosted
            // pane from throwing.
            if (GoToMyMachinePage != null)
            {
                GoToMyMachinePage();
            }
        }
    }
}
