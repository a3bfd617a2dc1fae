/*
 * Shows the publishing terms, read from a resource embedded in this assembly, and reports whether
 * the user accepts them. readLicense loads the text the first time it finds the box empty. The
 * radio buttons start on decline, and each time one becomes checked, checkLicense is raised so the
 * owner can call IsAccepted.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Publish wizard page that shows the publishing terms; the wizard goes on only when they
    /// are accepted. The terms are the resource PublishLicense.txt of this assembly.
    /// </summary>
    public class UCPublishWizardLicense : UCStepupWizardBase
    {
        public delegate void licenseHandler();
        /// <summary>
        /// Raised when the user accepts or declines the terms.
        /// </summary>
        public event licenseHandler checkLicense;

        /// <summary>
        /// A manifest resource name built from the namespace path and the file name; it must match
        /// the name the build embeds the file under.
        /// </summary>
        private const string LicenseResource = "IBM.SysMgmt.SC.SysUpdates.UI.View.Controls.PublishLicense.txt";
        private TextBox tbLicense;
        private RadioButton rbAccept;
        private RadioButton rbDecline;

        public UCPublishWizardLicense()
        {
            TitleName = "Publishing Terms";
            TitleSpecific = "Read the terms for publishing updates, and accept them to continue.";
            InitializeComponent();
            this.tbLicense.AccessibleName = TitleName;
            this.tbLicense.AccessibleDescription = TitleSpecific;
        }

        /// <summary>
        /// Loads the terms into the text box once.
        /// </summary>
        public void readLicense()
        {
            // Text in the box means the terms are already loaded; after a failed load the box
            // stays empty, so the next call tries again.
            if (this.tbLicense.Text != "")
            {
                return;
            }
            ILog log = LogManager.GetLogObject(UIConstants.LogName.PublishLicense);
            try
            {
                // GetManifestResourceStream returns null when no resource has this name; the
                // StreamReader constructor then throws, and the catch below logs that.
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(LicenseResource))
                using (StreamReader reader = new StreamReader(stream))
                {
                    // Line endings are normalised in two steps: "a\r\nb\nc" first becomes
                    // "a\nb\nc", then each \n becomes Environment.NewLine, so both kinds of ending
                    // break lines in the multiline box.
                    this.tbLicense.Text = reader.ReadToEnd().Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                log.Error("Reading the publishing terms failed: " + ex.Message);
            }
        }

        public bool IsAccepted()
        {
            return this.rbAccept.Checked;
        }

        public override void SetSelfFocus()
        {
            this.tbLicense.Focus();
        }

        private void rb_CheckedChanged(object sender, EventArgs e)
        {
            // Switching between the two buttons fires CheckedChanged on both, once unchecking and
            // once checking; the Checked test raises the event once per switch.
            if (((RadioButton)sender).Checked && checkLicense != null)
            {
                checkLicense();
            }
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.tbLicense = new TextBox();
            this.rbAccept = new RadioButton();
            this.rbDecline = new RadioButton();
            this.SuspendLayout();
            this.tbLicense.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tbLicense.BackColor = SystemColors.Window;
            this.tbLicense.Location = new Point(30, 15);
            this.tbLicense.Multiline = true;
            this.tbLicense.Name = "tbLicense";
            this.tbLicense.ReadOnly = true;
            this.tbLicense.ScrollBars = ScrollBars.Vertical;
            this.tbLicense.Size = new Size(590, 240);
            this.tbLicense.TabIndex = 0;
            this.rbAccept.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.rbAccept.AutoSize = true;
            this.rbAccept.Location = new Point(30, 265);
            this.rbAccept.Name = "rbAccept";
            this.rbAccept.TabIndex = 1;
            this.rbAccept.Text = "I &accept the terms";
            this.rbAccept.CheckedChanged += new EventHandler(this.rb_CheckedChanged);
            this.rbDecline.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.rbDecline.AutoSize = true;
            this.rbDecline.Checked = true;
            this.rbDecline.Location = new Point(30, 290);
            this.rbDecline.Name = "rbDecline";
            this.rbDecline.TabIndex = 2;
            this.rbDecline.Text = "I &do not accept the terms";
            this.rbDecline.CheckedChanged += new EventHandler(this.rb_CheckedChanged);
            this.Controls.Add(this.tbLicense);
            this.Controls.Add(this.rbAccept);
            this.Controls.Add(this.rbDecline);
            this.Name = "UCPublishWizardLicense";
            this.Size = new Size(650, 330);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
