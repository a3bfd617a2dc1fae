using System;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Base of every wizard page that FrmWizardForm hosts. A normal page shows TitleName and
    /// TitleSpecific in the wizard's header; ValidateInput throws an exception whose message is a
    /// message id (SCCMnnnnX) when the page's input cannot be used.
    /// </summary>
    public class UCStepupWizardBase : UserControl
    {
        public delegate void DataChangeEvent();

        /// <summary>
        /// Raised by a page when the user changes one of its settings.
        /// </summary>
        public event DataChangeEvent DataChangeNotice;

        private string titleName = "";
        private string titleSpecific = "";

        public UCStepupWizardBase()
        {
        }

        public string TitleName
        {
            get { return titleName; }
            set { titleName = value; }
        }

        public string TitleSpecific
        {
            get { return titleSpecific; }
            set { titleSpecific = value; }
        }

        /// <summary>
        /// Checks the page's input; the default page has none to check.
        /// </summary>
        public virtual void ValidateInput()
        {
        }

        /// <summary>
        /// Called each time the page is shown below the header; it names the page for screen
        /// readers after its title.
        /// </summary>
        public virtual void SetPageDescription()
        {
            this.AccessibleName = this.TitleName;
            this.AccessibleDescription = this.TitleSpecific;
        }

        /// <summary>
        /// Called each time the page is shown; focus goes to the page's first control.
        /// </summary>
        public virtual void SetSelfFocus()
        {
            this.SelectNextControl(null, true, true, true, true);
        }

        /// <summary>
        /// Validates the page and shows the message of a failure; false when the input cannot be
        /// used.
        /// </summary>
        protected bool ValidateInputShowingMessage()
        {
            try
            {
                ValidateInput();
                return true;
            }
            catch (Exception ex)
            {
                MessageUtility.Singleton.ShowMessage(MessageUtility.Singleton.GetMessageByID(ex.Message));
                return false;
            }
        }

        protected void OnDataChange()
        {
            if (DataChangeNotice != null)
            {
                DataChangeNotice();
            }
        }
    }
}
