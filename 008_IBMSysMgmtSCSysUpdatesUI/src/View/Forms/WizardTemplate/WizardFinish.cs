using System;
using System.Drawing;
using System.Windows.Forms;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms.WizardTemplate
{
    /// <summary>
    /// The last step of a wizard. It is an info page, so FrmWizardForm shows no header for it and
    /// enables Finish; the page shows TitleName and TitleSpecific itself, then the result picture
    /// with Description beside it, then the Result text, if there is one.
    /// </summary>
    public class WizardFinish : WizardInfoPage
    {
        public PictureBox ResultPicture;
        private FlowLayoutPanel flowLayoutPanelResult;
        private TextBox textBoxResult;

        public WizardFinish()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.ResultPicture = new PictureBox();
            this.flowLayoutPanelResult = new FlowLayoutPanel();
            this.textBoxResult = new TextBox();
            ((System.ComponentModel.ISupportInitialize)this.ResultPicture).BeginInit();
            this.tableLayoutPanelText.SuspendLayout();
            this.flowLayoutPanelResult.SuspendLayout();
            this.SuspendLayout();
            // 
            // ResultPicture
            // 
            this.ResultPicture.Name = "ResultPicture";
            this.ResultPicture.Size = new Size(24, 24);
            this.ResultPicture.SizeMode = PictureBoxSizeMode.Zoom;
            this.ResultPicture.TabStop = false;
            // 
            // flowLayoutPanelResult: the description moves here, beside the picture
            // 
            this.tableLayoutPanelText.Controls.Remove(this.labelDescription);
            this.labelDescription.Dock = DockStyle.None;
            this.labelDescription.Margin = new Padding(6, 6, 3, 3);
            this.flowLayoutPanelResult.AutoSize = true;
            this.flowLayoutPanelResult.Controls.Add(this.ResultPicture);
            this.flowLayoutPanelResult.Controls.Add(this.labelDescription);
            this.flowLayoutPanelResult.Dock = DockStyle.Fill;
            this.flowLayoutPanelResult.Margin = new Padding(0, 0, 0, 10);
            this.flowLayoutPanelResult.Name = "flowLayoutPanelResult";
            // 
            // textBoxResult
            // 
            this.textBoxResult.BackColor = SystemColors.Window;
            this.textBoxResult.Dock = DockStyle.Fill;
            this.textBoxResult.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBoxResult.Multiline = true;
            this.textBoxResult.Name = "textBoxResult";
            this.textBoxResult.ReadOnly = true;
            this.textBoxResult.ScrollBars = ScrollBars.Vertical;
            this.textBoxResult.TabIndex = 0;
            this.textBoxResult.Visible = false;
            // 
            // tableLayoutPanelText: title, TitleSpecific (in the welcome label), result, text
            // 
            this.labelWelcome.AutoSize = true;
            this.labelWelcome.Margin = new Padding(3, 0, 3, 15);
            this.tableLayoutPanelText.RowCount = 4;
            this.tableLayoutPanelText.RowStyles.Clear();
            this.tableLayoutPanelText.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tableLayoutPanelText.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tableLayoutPanelText.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tableLayoutPanelText.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelText.SetCellPosition(this.labelWelcome, new TableLayoutPanelCellPosition(0, 1));
            this.tableLayoutPanelText.Controls.Add(this.flowLayoutPanelResult, 0, 2);
            this.tableLayoutPanelText.Controls.Add(this.textBoxResult, 0, 3);
            this.Name = "WizardFinish";
            ((System.ComponentModel.ISupportInitialize)this.ResultPicture).EndInit();
            this.flowLayoutPanelResult.ResumeLayout(false);
            this.flowLayoutPanelResult.PerformLayout();
            this.tableLayoutPanelText.ResumeLayout(false);
            this.tableLayoutPanelText.PerformLayout();
            this.ResumeLayout(false);
        }

        public string Result
        {
            get { return this.textBoxResult.Text; }
            set
            {
                this.textBoxResult.Text = value;
                this.textBoxResult.Visible = !string.IsNullOrEmpty(value);
            }
        }

        /// <summary>
        /// Shows the success or the failure picture beside the description.
        /// </summary>
        public void setResultHeader(bool success)
        {
            this.ResultPicture.Image = success ? Properties.Resources.st22_normal_24 : Properties.Resources.st22_critical_24;
        }

        public void setTitle(string title)
        {
            this.TitleName = title;
            this.labelTitle.Text = title;
        }

        public void SetResultAccessble(string name, string description)
        {
            this.textBoxResult.AccessibleName = name;
            this.textBoxResult.AccessibleDescription = description;
        }

        /// <summary>
        /// Info pages have no header, so the page puts its own TitleName and TitleSpecific on it.
        /// </summary>
        public override void SetPageDescription()
        {
            base.SetPageDescription();
            this.labelTitle.Text = this.TitleName;
            this.labelWelcome.Text = this.TitleSpecific;
        }

        /// <summary>
        /// FrmWizardForm puts the page on its panel each time it shows it.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            SetPageDescription();
            base.OnParentChanged(e);
        }
    }
}
