/*
 * Builds the page from a side picture docked at the left and a one-column table filling the rest.
 * The title and description rows size to their text, and the welcome row takes all remaining
 * height. The picture is added to Controls last, so it is docked first and the table fills only
 * what is left. The three properties read and write the labels, and setWelcomeText is simply
 * another way to set WelcomeText.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Controls;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms.WizardTemplate
{
    /// <summary>
    /// A full-page wizard step with no header (FrmWizardForm hides it for this type): a picture
    /// down the left side and, at the right, a title, a description and a longer text.
    /// </summary>
    public class WizardInfoPage : UCStepupWizardBase
    {
        protected PictureBox pictureBoxSide;
        protected TableLayoutPanel tableLayoutPanelText;
        protected Label labelTitle;
        protected Label labelDescription;
        protected Label labelWelcome;

        public WizardInfoPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.pictureBoxSide = new PictureBox();
            this.tableLayoutPanelText = new TableLayoutPanel();
            this.labelTitle = new Label();
            this.labelDescription = new Label();
            this.labelWelcome = new Label();
            ((System.ComponentModel.ISupportInitialize)this.pictureBoxSide).BeginInit();
            this.tableLayoutPanelText.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxSide
            // 
            this.pictureBoxSide.BackColor = SystemColors.ControlDark;
            this.pictureBoxSide.Dock = DockStyle.Left;
            this.pictureBoxSide.Image = Properties.Resources.info_bg;
            this.pictureBoxSide.Name = "pictureBoxSide";
            this.pictureBoxSide.Size = new Size(165, 400);
            this.pictureBoxSide.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBoxSide.TabStop = false;
            // 
            // tableLayoutPanelText
            // 
            this.tableLayoutPanelText.ColumnCount = 1;
            this.tableLayoutPanelText.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelText.Controls.Add(this.labelTitle, 0, 0);
            this.tableLayoutPanelText.Controls.Add(this.labelDescription, 0, 1);
            this.tableLayoutPanelText.Controls.Add(this.labelWelcome, 0, 2);
            this.tableLayoutPanelText.Dock = DockStyle.Fill;
            this.tableLayoutPanelText.Name = "tableLayoutPanelText";
            this.tableLayoutPanelText.Padding = new Padding(20, 20, 20, 10);
            this.tableLayoutPanelText.RowCount = 3;
            this.tableLayoutPanelText.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tableLayoutPanelText.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tableLayoutPanelText.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelText.TabIndex = 0;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Dock = DockStyle.Fill;
            this.labelTitle.Font = new Font("Arial", 14F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Margin = new Padding(3, 0, 3, 15);
            this.labelTitle.Name = "labelTitle";
            // 
            // labelDescription
            // 
            this.labelDescription.AutoSize = true;
            this.labelDescription.Dock = DockStyle.Fill;
            this.labelDescription.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelDescription.Margin = new Padding(3, 0, 3, 10);
            this.labelDescription.Name = "labelDescription";
            // 
            // labelWelcome
            // 
            this.labelWelcome.Dock = DockStyle.Fill;
            this.labelWelcome.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelWelcome.Name = "labelWelcome";
            // 
            // WizardInfoPage
            // 
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.tableLayoutPanelText);
            this.Controls.Add(this.pictureBoxSide);
            this.Name = "WizardInfoPage";
            this.Size = new Size(600, 400);
            ((System.ComponentModel.ISupportInitialize)this.pictureBoxSide).EndInit();
            this.tableLayoutPanelText.ResumeLayout(false);
            this.tableLayoutPanelText.PerformLayout();
            this.ResumeLayout(false);
        }

        public string Title
        {
            get { return this.labelTitle.Text; }
            set { this.labelTitle.Text = value; }
        }

        public string Description
        {
            get { return this.labelDescription.Text; }
            set { this.labelDescription.Text = value; }
        }

        public string WelcomeText
        {
            get { return this.labelWelcome.Text; }
            set { this.labelWelcome.Text = value; }
        }

        public void setWelcomeText(string text)
        {
            this.WelcomeText = text;
        }

        /// <summary>
        /// Sets the name and description that accessibility clients read for the page as a whole;
        /// unlike WizardHeader's setters, nothing here gives the labels accessible names of their
        /// own.
        /// </summary>
        public void SetAccessibleName(string name, string description)
        {
            this.AccessibleName = name;
            this.AccessibleDescription = description;
        }
    }
}
