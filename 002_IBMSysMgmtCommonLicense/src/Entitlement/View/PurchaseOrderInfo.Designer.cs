namespace IBM.SysMgmt.Common.License.Entitlement.View
{
    partial class PurchaseOrderInfo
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PurchaseOrderInfo));
            this.lbCheckResult = new System.Windows.Forms.Label();
            this.lbPurchaseOrderInfo = new System.Windows.Forms.Label();
            this.lbActiveInfo = new System.Windows.Forms.Label();
            this.leftImagePanel = new System.Windows.Forms.Panel();
            this.pbLeftImage = new System.Windows.Forms.PictureBox();
            this.purchaseOrderPanel = new System.Windows.Forms.Panel();
            this.pictureBoxTrialVersion = new System.Windows.Forms.PictureBox();
            this.pbValidationResultFail = new System.Windows.Forms.PictureBox();
            this.pbValidationResultSucc = new System.Windows.Forms.PictureBox();
            this.tbLicenseInfo = new System.Windows.Forms.TextBox();
            this.lbPurchaseURL = new System.Windows.Forms.LinkLabel();
            this.lbValidationResult = new System.Windows.Forms.Label();
            this.leftImagePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLeftImage)).BeginInit();
            this.purchaseOrderPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTrialVersion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbValidationResultFail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbValidationResultSucc)).BeginInit();
            this.SuspendLayout();
            // 
            // lbCheckResult
            // 
            this.lbCheckResult.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbCheckResult.Location = new System.Drawing.Point(15, 15);
            this.lbCheckResult.Name = "lbCheckResult";
            this.lbCheckResult.Size = new System.Drawing.Size(318, 21);
            this.lbCheckResult.TabIndex = 0;
            this.lbCheckResult.Text = "[G\'Ｌｉｃｅｎｓｅ Ｖａｌｉdation Result:İı｜]";
            // 
            // lbPurchaseOrderInfo
            // 
            this.lbPurchaseOrderInfo.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbPurchaseOrderInfo.Location = new System.Drawing.Point(14, 191);
            this.lbPurchaseOrderInfo.Name = "lbPurchaseOrderInfo";
            this.lbPurchaseOrderInfo.Size = new System.Drawing.Size(537, 20);
            this.lbPurchaseOrderInfo.TabIndex = 4;
            this.lbPurchaseOrderInfo.Text = "[G\'Ｆｏｒ ｌｉｃｅｎｓｅ ｉｎformation,  see theİı｜]";
            // 
            // lbActiveInfo
            // 
            this.lbActiveInfo.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbActiveInfo.Location = new System.Drawing.Point(15, 155);
            this.lbActiveInfo.Name = "lbActiveInfo";
            this.lbActiveInfo.Size = new System.Drawing.Size(537, 36);
            this.lbActiveInfo.TabIndex = 3;
            this.lbActiveInfo.Text = "[G\'Ｉｆ ｙｏｕ ｈａｖｅ ｏｂｔａｉｎｅｄ ａ ｎｅｗ ｌｉｃｅｎｓｅ, ｒｅ-ａｃｔivate it using " +
                "the license registration tool on this server and then restart this applicationİı｜]";
            // 
            // leftImagePanel
            // 
            this.leftImagePanel.Controls.Add(this.pbLeftImage);
            this.leftImagePanel.Location = new System.Drawing.Point(0, 0);
            this.leftImagePanel.Name = "leftImagePanel";
            this.leftImagePanel.Size = new System.Drawing.Size(123, 229);
            this.leftImagePanel.TabIndex = 4;
            // 
            // pbLeftImage
            // 
            this.pbLeftImage.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbLeftImage.BackgroundImage")));
            this.pbLeftImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pbLeftImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbLeftImage.Location = new System.Drawing.Point(0, 0);
            this.pbLeftImage.Name = "pbLeftImage";
            this.pbLeftImage.Size = new System.Drawing.Size(123, 229);
            this.pbLeftImage.TabIndex = 0;
            this.pbLeftImage.TabStop = false;
            // 
            // purchaseOrderPanel
            // 
            this.purchaseOrderPanel.BackColor = System.Drawing.SystemColors.Window;
            this.purchaseOrderPanel.Controls.Add(this.pictureBoxTrialVersion);
            this.purchaseOrderPanel.Controls.Add(this.pbValidationResultFail);
            this.purchaseOrderPanel.Controls.Add(this.lbValidationResult);
            this.purchaseOrderPanel.Controls.Add(this.pbValidationResultSucc);
            this.purchaseOrderPanel.Controls.Add(this.tbLicenseInfo);
            this.purchaseOrderPanel.Controls.Add(this.lbPurchaseURL);
            this.purchaseOrderPanel.Controls.Add(this.lbCheckResult);
            this.purchaseOrderPanel.Controls.Add(this.lbPurchaseOrderInfo);
            this.purchaseOrderPanel.Controls.Add(this.lbActiveInfo);
            this.purchaseOrderPanel.Location = new System.Drawing.Point(124, 1);
            this.purchaseOrderPanel.Name = "purchaseOrderPanel";
            this.purchaseOrderPanel.Size = new System.Drawing.Size(562, 228);
            this.purchaseOrderPanel.TabIndex = 5;
            // 
            // pictureBoxTrialVersion
            // 
            this.pictureBoxTrialVersion.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxTrialVersion.Image")));
            this.pictureBoxTrialVersion.Location = new System.Drawing.Point(284, 8);
            this.pictureBoxTrialVersion.Name = "pictureBoxTrialVersion";
            this.pictureBoxTrialVersion.Size = new System.Drawing.Size(30, 31);
            this.pictureBoxTrialVersion.TabIndex = 11;
            this.pictureBoxTrialVersion.TabStop = false;
            this.pictureBoxTrialVersion.Visible = false;
            // 
            // pbValidationResultFail
            // 
            this.pbValidationResultFail.Image = ((System.Drawing.Image)(resources.GetObject("pbValidationResultFail.Image")));
            this.pbValidationResultFail.Location = new System.Drawing.Point(284, 9);
            this.pbValidationResultFail.Name = "pbValidationResultFail";
            this.pbValidationResultFail.Size = new System.Drawing.Size(30, 33);
            this.pbValidationResultFail.TabIndex = 10;
            this.pbValidationResultFail.TabStop = false;
            // 
            // pbValidationResultSucc
            // 
            this.pbValidationResultSucc.Image = ((System.Drawing.Image)(resources.GetObject("pbValidationResultSucc.Image")));
            this.pbValidationResultSucc.Location = new System.Drawing.Point(284, 9);
            this.pbValidationResultSucc.Name = "pbValidationResultSucc";
            this.pbValidationResultSucc.Size = new System.Drawing.Size(30, 33);
            this.pbValidationResultSucc.TabIndex = 8;
            this.pbValidationResultSucc.TabStop = false;
            // 
            // tbLicenseInfo
            // 
            this.tbLicenseInfo.AcceptsReturn = true;
            this.tbLicenseInfo.BackColor = System.Drawing.SystemColors.Window;
            this.tbLicenseInfo.Location = new System.Drawing.Point(17, 45);
            this.tbLicenseInfo.Multiline = true;
            this.tbLicenseInfo.Name = "tbLicenseInfo";
            this.tbLicenseInfo.ReadOnly = true;
            this.tbLicenseInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbLicenseInfo.Size = new System.Drawing.Size(535, 100);
            this.tbLicenseInfo.TabIndex = 2;
            this.tbLicenseInfo.TextChanged += new System.EventHandler(this.tbLicenseInfo_TextChanged);
            // 
            // lbPurchaseURL
            // 
            this.lbPurchaseURL.ActiveLinkColor = System.Drawing.SystemColors.ControlText;
            this.lbPurchaseURL.AutoSize = true;
            this.lbPurchaseURL.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            this.lbPurchaseURL.LinkColor = System.Drawing.SystemColors.ControlText;
            this.lbPurchaseURL.Location = new System.Drawing.Point(15, 211);
            this.lbPurchaseURL.Name = "lbPurchaseURL";
            this.lbPurchaseURL.Size = new System.Drawing.Size(311, 15);
            this.lbPurchaseURL.TabIndex = 5;
            this.lbPurchaseURL.TabStop = true;
            this.lbPurchaseURL.Text = "[G\'ＩＢＭ Ｕｐｗａｒｄ Ｉｎtegration home pageİı｜]";
            this.lbPurchaseURL.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbPurchaseURL_LinkClicked);
            // 
            // lbValidationResult
            // 
            this.lbValidationResult.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbValidationResult.Location = new System.Drawing.Point(320, 16);
            this.lbValidationResult.Name = "lbValidationResult";
            this.lbValidationResult.Size = new System.Drawing.Size(159, 14);
            this.lbValidationResult.TabIndex = 1;
            this.lbValidationResult.Text = "[G\'Ｎｏ ｌicenseİı｜]";
            // 
            // PurchaseOrderInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.purchaseOrderPanel);
            this.Controls.Add(this.leftImagePanel);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "PurchaseOrderInfo";
            this.Size = new System.Drawing.Size(686, 248);
            this.leftImagePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbLeftImage)).EndInit();
            this.purchaseOrderPanel.ResumeLayout(false);
            this.purchaseOrderPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTrialVersion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbValidationResultFail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbValidationResultSucc)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lbCheckResult;
        private System.Windows.Forms.Label lbPurchaseOrderInfo;
        private System.Windows.Forms.Label lbActiveInfo;
        private System.Windows.Forms.Panel leftImagePanel;
        private System.Windows.Forms.Panel purchaseOrderPanel;
        private System.Windows.Forms.PictureBox pbLeftImage;
        private System.Windows.Forms.LinkLabel lbPurchaseURL;
        private System.Windows.Forms.TextBox tbLicenseInfo;
        private System.Windows.Forms.PictureBox pbValidationResultSucc;
        private System.Windows.Forms.PictureBox pbValidationResultFail;
        private System.Windows.Forms.PictureBox pictureBoxTrialVersion;
        private System.Windows.Forms.Label lbValidationResult;
    }
}
