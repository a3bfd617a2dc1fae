/*
 * Pairs an update with the machine type and folder path to show for it during an import, and
 * tracks how that import went. The state starts at NotStarted, callers change it through the
 * ImportState setter, and ImportStateString turns the current state into localized message text
 * for display.
 */
namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Update
{
    using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
    using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.System;
    using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

    public class ImportUpdateView
    {
        private Update update;
        private string displayMachineType;
        private string folder;
        private ImportUpdateState importState;

        #region Getter

        public string Folder
        {
            get { return folder; }
        }

        public string DisplayMachineType
        {
            get { return displayMachineType; }
        }

        public Update Update
        {
            get { return update; }
        }

        public ImportUpdateState ImportState
        {
            get { return importState; }
            set { importState = value; }
        }

        public string ImportStateString
        {
            get
            {
                // Each of the four named states has its own message key; any other value falls to
                // the default, which shows the same text as NotStarted.
                switch (importState)
                {
                    case ImportUpdateState.NotStarted:
                        return LanguageManager.GetMessage ("Common_Download_Status_NotStarted");
                    case ImportUpdateState.Success:
                        return LanguageManager.GetMessage ("Common_Download_Status_Success");
                    case ImportUpdateState.Failed:
                        return LanguageManager.GetMessage ("Common_Download_Status_Failed");
                    case ImportUpdateState.Aborted:
                        return LanguageManager.GetMessage ("Common_Download_Status_Aborted");
                    default:
                        {
                            return LanguageManager.GetMessage ("Common_Download_Status_NotStarted");
                        }
                }
            }
        }
        #endregion

        public ImportUpdateView (Update u, string machinetype, string folderpath)
        {
            displayMachineType = machinetype;
            this.update = u;
            this.folder = folderpath;
            // A new view always reports NotStarted until a caller sets ImportState.
            this.importState = ImportUpdateState.NotStarted;
        }

        public enum ImportUpdateState { NotStarted, Success, Failed, Aborted };
    }
}
