namespace IBM.SysMgmt.Common.License.Entitlement.View
{
    partial class FrmTrialLicenseNoficiationDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btok = new System.Windows.Forms.Button();
            this.pnMessage = new System.Windows.Forms.Panel();
            this.llbWebSite = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.lbActive = new System.Windows.Forms.Label();
            this.pnHeader = new System.Windows.Forms.Panel();
            this.lbTitle = new System.Windows.Forms.Label();
            this.pbLogo = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pnMessage.SuspendLayout();
            this.pnHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btok
            // 
            this.btok.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btok.Location = new System.Drawing.Point(238, 170);
            this.btok.Name = "btok";
            this.btok.Size = new System.Drawing.Size(85, 26);
            this.btok.TabIndex = 8;
            this.btok.Text = "OK";
            this.btok.UseVisualStyleBackColor = true;
            this.btok.Click += new System.EventHandler(this.btok_Click);
            // 
            // pnMessage
            // 
            this.pnMessage.BackColor = System.Drawing.Color.Transparent;
            this.pnMessage.Controls.Add(this.llbWebSite);
            this.pnMessage.Controls.Add(this.label1);
            this.pnMessage.Controls.Add(this.lbActive);
            this.pnMessage.Location = new System.Drawing.Point(3, 49);
            this.pnMessage.Name = "pnMessage";
            this.pnMessage.Size = new System.Drawing.Size(555, 108);
            this.pnMessage.TabIndex = 3;
            // 
            // llbWebSite
            // 
            this.llbWebSite.ActiveLinkColor = System.Drawing.SystemColors.ControlText;
            this.llbWebSite.AutoSize = true;
            this.llbWebSite.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            this.llbWebSite.LinkColor = System.Drawing.SystemColors.ControlText;
            this.llbWebSite.Location = new System.Drawing.Point(1, 77);
            this.llbWebSite.Name = "llbWebSite";
            this.llbWebSite.Size = new System.Drawing.Size(311, 15);
            this.llbWebSite.TabIndex = 7;
            this.llbWebSite.TabStop = true;
            this.llbWebSite.Text = "[G\'ＩＢＭ Ｕｐｗａｒｄ Ｉｎtegration home pageİı｜]";
            this.llbWebSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llbWebSite_LinkClicked);
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(1, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(541, 37);
            this.label1.TabIndex = 6;
            this.label1.Text = "[G\'Ｆｏｒ ｌｉｃｅｎｓｅ ｉｎformation,  see theİı｜]";
            // 
            // lbActive
            // 
            this.lbActive.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lbActive.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbActive.Location = new System.Drawing.Point(1, 0);
            this.lbActive.Name = "lbActive";
            this.lbActive.Size = new System.Drawing.Size(544, 64);
            this.lbActive.TabIndex = 5;
            this.lbActive.Text = "If you purchased the license, activate it by using the license tool on this serve" +
                "r, and then restart this application.";
            // 
            // pnHeader
            // 
            this.pnHeader.BackColor = System.Drawing.Color.White;
            this.pnHeader.BackgroundImage = global::IBM.SysMgmt.Common.License.EntitlementManager.Properties.Resources.header_bg;
            this.pnHeader.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnHeader.Controls.Add(this.lbTitle);
            this.pnHeader.Controls.Add(this.pbLogo);
            this.pnHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnHeader.Location = new System.Drawing.Point(3, 3);
            this.pnHeader.Name = "pnHeader";
            this.pnHeader.Size = new System.Drawing.Size(555, 40);
            this.pnHeader.TabIndex = 0;
            // 
            // lbTitle
            // 
            this.lbTitle.BackColor = System.Drawing.Color.Transparent;
            this.lbTitle.Font = new System.Drawing.Font("Arial", 12.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbTitle.ForeColor = System.Drawing.Color.Black;
            this.lbTitle.Location = new System.Drawing.Point(3, 0);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new System.Drawing.Size(386, 40);
            this.lbTitle.TabIndex = 1;
            this.lbTitle.Text = "Trial Expire Notification";
            this.lbTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbLogo
            // 
            this.pbLogo.BackColor = System.Drawing.Color.Transparent;
            this.pbLogo.Image = global::IBM.SysMgmt.Common.License.EntitlementManager.Properties.Resources.IBM_logo;
            this.pbLogo.Location = new System.Drawing.Point(514, 3);
            this.pbLogo.Name = "pbLogo";
            this.pbLogo.Size = new System.Drawing.Size(47, 21);
            this.pbLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbLogo.TabIndex = 1;
            this.pbLogo.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.pnHeader, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.pnMessage, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.btok, 0, 2);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 46F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 47F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(561, 207);
            this.tableLayoutPanel1.TabIndex = 0;
            this.tableLayoutPanel1.Paint += new System.Windows.Forms.PaintEventHandler(this.tableLayoutPanel1_Paint);
            // 
            // FrmTrialLicenseNoficiationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(560, 206);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmTrialLicenseNoficiationDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Trial Expire Notification";
            this.Load += new System.EventHandler(this.FrmNoLicenseDialog_Load);
            this.pnMessage.ResumeLayout(false);
            this.pnMessage.PerformLayout();
            this.pnHeader.ResumeLayout(false);
            this.pnHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Button btok;
        private System.Windows.Forms.Panel pnMessage;
        private System.Windows.Forms.LinkLabel llbWebSite;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbActive;
        private System.Windows.Forms.Panel pnHeader;
        private System.Windows.Forms.Label lbTitle;
        private System.Windows.Forms.PictureBox pbLogo;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

    }
}
