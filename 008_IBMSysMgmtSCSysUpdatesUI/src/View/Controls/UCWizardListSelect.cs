/*
 * Fills a checkbox list with the folder's updates for the given machine types and hands back the
 * checked ones. Set has UpdateImportPL bind the list and then sets the note from the row count.
 * Get asks the same UpdateImportPL to read the selection back from that list. The constructor adds
 * the columns and the image keys that the binding uses.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;
using IBM.SysMgmt.SC.SysUpdates.UI.Properties;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Update;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Import wizard page listing the updates of the wizard's machine types found in the chosen
    /// folder; the checked rows are the updates to import.
    /// </summary>
    public class UCWizardListSelect : UCStepupWizardBase
    {
        public ListView LvList;
        private ImageList imageList;
        private Label labelNote;
        /// <summary>
        /// One instance both binds the list in Set and reads it back in Get, so Get sees the rows
        /// that the last Set produced.
        /// </summary>
        private UpdateImportPL importPL = new UpdateImportPL();

        public UCWizardListSelect()
        {
            TitleName = "Select Updates";
            TitleSpecific = "Select the updates to import into the local repository, and click Next.";
            // InitializeComponent creates LvList and imageList, so the columns and images can only
            // be added after it has run.
            InitializeComponent();
            this.LvList.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_UpdateID"), 260);
            this.LvList.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_Category"), 130);
            this.LvList.Columns.Add("Version", 80);
            this.LvList.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_MachineType"), 100);
            // UpdateImportPL gives update packs and sequences the key "Package", single updates "File".
            this.imageList.Images.Add("Package", Resources.Deployment);
            this.imageList.Images.Add("File", Resources.update);
            this.LvList.AccessibleName = TitleName;
            this.LvList.AccessibleDescription = TitleSpecific;
        }

        /// <summary>
        /// Lists the folder's updates of the given machine types; when there are none, the page
        /// says so.
        /// </summary>
        public void Set(string folder, List<string> machineTypes)
        {
            // The note is worked out after binding, from the rows the binding produced. For
            // example, with no rows, machine types A and B, and folder D, it reads "No update of
            // machine type A, B was found in D.".
            importPL.DataBind(folder, machineTypes, this.LvList);
            // When rows exist, the label is cleared so that a note left by an earlier Set does not
            // stay on the page.
            this.labelNote.Text = this.LvList.Items.Count == 0
                ? "No update of machine type " + string.Join(", ", machineTypes.ToArray()) + " was found in " + folder + "."
                : "";
        }

        public List<ImportUpdateView> Get()
        {
            return importPL.GetSelectedUpdate(this.LvList);
        }

        public override void SetSelfFocus()
        {
            // Focus goes to the list so the rows can be checked from the keyboard as soon as the
            // page shows.
            this.LvList.Focus();
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.LvList = new ListView();
            this.imageList = new ImageList();
            this.labelNote = new Label();
            this.SuspendLayout();
            this.imageList.ColorDepth = ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new Size(16, 16);
            this.LvList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.LvList.CheckBoxes = true;
            this.LvList.FullRowSelect = true;
            this.LvList.Location = new Point(30, 20);
            this.LvList.Name = "LvList";
            this.LvList.Size = new Size(590, 250);
            this.LvList.SmallImageList = this.imageList;
            this.LvList.TabIndex = 0;
            this.LvList.View = System.Windows.Forms.View.Details;
            this.labelNote.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.labelNote.Font = new Font("Arial", 9F);
            this.labelNote.Location = new Point(30, 280);
            this.labelNote.Name = "labelNote";
            this.labelNote.Size = new Size(590, 40);
            this.Controls.Add(this.LvList);
            this.Controls.Add(this.labelNote);
            this.Name = "UCWizardListSelect";
            this.Size = new Size(650, 330);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
