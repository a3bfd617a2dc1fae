/*
 * Lays out a 500×78 white band whose controls follow resizing through their anchors: the title
 * widens, the description grows in both directions, the 48-pixel logo stays at the top right and a
 * one-pixel dark line stays docked along the bottom. Title, Description and Image read and write
 * those controls directly and keep no state of their own.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms.WizardTemplate
{
    /// <summary>
    /// The band at the top of a wizard page: a bold title, a description below it and a picture
    /// at the right.
    /// </summary>
    public class WizardHeader : UserControl
    {
        private Label labelTitle;
        private Label labelDescription;
        private PictureBox pictureBoxImage;
        private Panel panelLine;

        public WizardHeader()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelTitle = new Label();
            this.labelDescription = new Label();
            this.pictureBoxImage = new PictureBox();
            this.panelLine = new Panel();
            ((System.ComponentModel.ISupportInitialize)this.pictureBoxImage).BeginInit();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelTitle.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new Point(20, 10);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(400, 20);
            this.labelTitle.TabIndex = 0;
            // 
            // labelDescription
            // 
            this.labelDescription.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.labelDescription.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelDescription.Location = new Point(40, 32);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new Size(380, 40);
            this.labelDescription.TabIndex = 1;
            // 
            // pictureBoxImage
            // 
            this.pictureBoxImage.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.pictureBoxImage.Image = Properties.Resources.IBM_logo;
            this.pictureBoxImage.Location = new Point(436, 10);
            this.pictureBoxImage.Name = "pictureBoxImage";
            this.pictureBoxImage.Size = new Size(48, 48);
            this.pictureBoxImage.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBoxImage.TabStop = false;
            // 
            // panelLine
            // 
            this.panelLine.BackColor = SystemColors.ControlDark;
            this.panelLine.Dock = DockStyle.Bottom;
            this.panelLine.Name = "panelLine";
            this.panelLine.Size = new Size(500, 1);
            // 
            // WizardHeader
            // 
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.pictureBoxImage);
            this.Controls.Add(this.panelLine);
            this.Name = "WizardHeader";
            this.Size = new Size(500, 78);
            ((System.ComponentModel.ISupportInitialize)this.pictureBoxImage).EndInit();
            this.ResumeLayout(false);
        }

        public string Title
        {
            get { return this.labelTitle.Text; }
            // Text and AccessibleName are set together so that accessibility tools announce the
            // same words the label shows.
            set
            {
                this.labelTitle.Text = value;
                this.labelTitle.AccessibleName = value;
            }
        }

        public string Description
        {
            get { return this.labelDescription.Text; }
            set
            {
                this.labelDescription.Text = value;
                this.labelDescription.AccessibleName = value;
            }
        }

        public Image Image
        {
            get { return this.pictureBoxImage.Image; }
            set { this.pictureBoxImage.Image = value; }
        }
    }
}
