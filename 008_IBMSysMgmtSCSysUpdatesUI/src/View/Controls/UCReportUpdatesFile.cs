/*
 * Lets the user type, or pick with a save dialog, the path the report is written to, and returns
 * it trimmed. Every change to the text, typed or set from the dialog, raises FileChanged so the
 * wizard can check the name again through Get.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Report wizard page where the user types or browses for the file the report is saved to.
    /// </summary>
    public class UCReportUpdatesFile : UCStepupWizardBase
    {
        private Label labelFile;
        private TextBox tbReportFile;
        private Button btnBrowse;

        /// <summary>
        /// Raised whenever the file name changes, so the wizard can enable Next.
        /// </summary>
        public event EventHandler FileChanged;

        public UCReportUpdatesFile()
        {
            TitleName = LanguageManager.GetMessage("Common_Report_FileTitle");
            TitleSpecific = LanguageManager.GetMessage("Common_Report_FileDescription");
            InitializeComponent();
        }

        public string Get()
        {
            // Leading and trailing spaces are dropped: "  r.csv " gives "r.csv", and a box holding
            // only spaces gives "".
            return tbReportFile.Text.Trim();
        }

        public override void SetSelfFocus()
        {
            tbReportFile.Focus();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            // The filter pairs display text with a pattern; CSV comes first, so it is the type the
            // dialog preselects.
            dialog.Filter = "CSV (*.csv)|*.csv|All files (*.*)|*.*";
            // The dialog opens on the name already typed.
            dialog.FileName = tbReportFile.Text;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // Only an OK result changes the text; setting it fires TextChanged, and so
                // FileChanged, as typing does.
                tbReportFile.Text = dialog.FileName;
            }
        }

        private void tbReportFile_TextChanged(object sender, EventArgs e)
        {
            if (FileChanged != null)
            {
                FileChanged(this, e);
            }
        }

        private void InitializeComponent()
        {
            this.labelFile = new Label();
            this.tbReportFile = new TextBox();
            this.btnBrowse = new Button();
            this.SuspendLayout();
            // 
            // labelFile
            // 
            this.labelFile.AutoSize = true;
            this.labelFile.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelFile.Location = new Point(33, 40);
            this.labelFile.Name = "labelFile";
            this.labelFile.Text = LanguageManager.GetMessage("Common_Report_File");
            // 
            // tbReportFile
            // 
            this.tbReportFile.AccessibleName = this.labelFile.Text;
            this.tbReportFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tbReportFile.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tbReportFile.Location = new Point(33, 65);
            this.tbReportFile.Name = "tbReportFile";
            this.tbReportFile.Size = new Size(440, 21);
            this.tbReportFile.TabIndex = 0;
            this.tbReportFile.TextChanged += new EventHandler(this.tbReportFile_TextChanged);
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnBrowse.AutoSize = true;
            this.btnBrowse.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnBrowse.Location = new Point(485, 63);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(85, 25);
            this.btnBrowse.TabIndex = 1;
            this.btnBrowse.Text = LanguageManager.GetMessage("Common_Button_B&rowse");
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            // 
            // UCReportUpdatesFile
            // 
            this.Controls.Add(this.labelFile);
            this.Controls.Add(this.tbReportFile);
            this.Controls.Add(this.btnBrowse);
            this.Name = "UCReportUpdatesFile";
            this.Size = new Size(600, 300);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
