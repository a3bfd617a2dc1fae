/*
 * Drives the UI side of updating the UXSPI tool: it lists supported machine types, downloads the
 * tool through the shared DownloadModule, and installs a newer copy. AcquireUxspi sets the state
 * to Processing, configures the module for a UXSPI download into the installation path, and
 * registers RequestEnded as the callback for when the request finishes. RequestEnded moves onto
 * the parent form's thread, where RequestEndedMethod maps the outcome to a result. On success it
 * runs UpdateUxLite to pick the downloaded package and record it. Every outcome is stored in
 * Result and ResultInfo and pushed as a localized message through ChangeResultNotice, which is
 * invoked without a null check.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.Language;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SystemUpdate.SUAP.Acquisition;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.MachineType;
using IBM.SysMgmt.Common.Log;
using System.Text.RegularExpressions;

namespace IBM.SysMgmt.SC.SysUpdates.UI.PL
{
    public class UpdateUxspiPL
    {
        /// <summary>
        /// Receives each localized status message as it is set. The same text is kept in
        /// ResultInfo.
        /// </summary>
        public delegate void ChangeResultDelegate(string str);
        /// <summary>
        /// Used only to move the download callback onto the UI thread, so its handle must exist
        /// when the request ends.
        /// </summary>
        private Form parentForm;
        private string resultInfo = "";
        /// <summary>
        /// Holds the enum's first value, Success, until a method sets it. AcquireUxspi sets
        /// Processing, and UpdateUxLite reads a value still at Processing after its scan as meaning
        /// no usable package.
        /// </summary>
        private UpgradeUxspiResultEnum result;

        public enum UpgradeUxspiResultEnum
        {
            Success,
            AlreadyLatest,
            Aborted,
            Failed,
            Processing
        };

        private delegate void RequestEndedDelegate(RequestEndedEventArgs e);

        public ChangeResultDelegate ChangeResultNotice;

        public UpdateUxspiPL(Form formInUse)
        {
            parentForm = formInUse;
        }

        public UpgradeUxspiResultEnum Result
        {
            get { return result; }
        }

        public string ResultInfo
        {
            get { return resultInfo; }
        }

        /// <summary>
        /// GetUXSPIVersion
        /// </summary>
        /// <returns></returns>
        public string GetUXSPIVersion()
        {
            ILog logger = LogManager.GetLogObject(UIConstants.LogName.UpdateUxspiPL);
            try
            {
                logger.Info("GetUXSPIVersion(ConfigurationManagement.GetUXSPIVersion)");
                return ConfigurationManagement.GetUXSPIVersion();
            }
            catch (Exception e)
            {
                logger.Error("GetUXSPIVersion  failed with error message : " + e.Message);
                // On any error the caller gets a localized message in place of a version string,
                // so the return value is not always a version.
                return LanguageHelper.LanguageManager.GetMessage("Msg_00376");
            }
        }

        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// Bind MachineTypelistView data  
        /// </summary>
        /// <param name="lv"></param>
        public void DataBind(ListView lv)
        {
            // The view is cleared before loading, so a failure or an empty machine-type list
            // leaves it empty. Errors are logged, not thrown.
            lv.Items.Clear();
            ILog logger = LogManager.GetLogObject(UIConstants.LogName.UpdateUxspiPL);
            try
            {
                ShowMachineTypePL pl = new ShowMachineTypePL();
                List<MachineTypeView> machineTypeViewList = pl.MakeMachineTypesViewList(pl.GetSupportMachineTypes());
                if (machineTypeViewList == null || machineTypeViewList.Count == 0)
                {
                    return;
                }

                //Sort the machine type list by display name
                machineTypeViewList.Sort(
                     (item1, item2) => Comparer<string>.Default.Compare(item1.MachineTypeDisplayName, item2.MachineTypeDisplayName)
                    );

                // Builds a list of type codes for the log line only, with a trailing separator
                // after the last code.
                string machinetypes = "";
                foreach (MachineTypeView machineType in machineTypeViewList)
                {
                    // Each row shows the display name, with the machine type code as its first
                    // subitem.
                    ListViewItem machineListItem = new ListViewItem();
                    machineListItem.Text = machineType.MachineTypeDisplayName;
                    machineListItem.SubItems.Add(machineType.MachineType);
                    lv.Items.Add(machineListItem);
                    machinetypes = machinetypes + machineType.MachineType + " , ";
                }

                logger.Info("SupportMachineType databinded, MachineType :" + machinetypes);
            }
            catch (Exception exc)
            {
                logger.Error("DataBind  failed with error message : " + exc.Message);
            }
        }

        /// <summary>
        /// Update System Support tool 
        /// </summary>
        //---------------------------------------------------------------------------------------------
        public void UpdateUxLite()
        {
            ILog logger = LogManager.GetLogObject(UIConstants.LogName.UpdateUxspiPL);
            try
            {
                logger.Info("UpdateUxspiPL(DownloadModule.GetUpdatePackageList)");
                // The count is logged before the null check, so a null list is logged as count 0.
                List<UpdatePackage> updateList = DownloadModule.GetUpdatePackageList();
                logger.Info("UpdateUxspiPL(DownloadModule.GetUpdatePackageList) return a list of UpdatePackage , count = " + (updateList == null ? 0 : updateList.Count).ToString());
                // No downloaded packages means failure at once, before the current version is
                // read.
                if (updateList == null || updateList.Count == 0)
                {
                    logger.Error("UpdateUxLite  failed with error message: No uxspi was downloaded. ");
                    resultInfo = LanguageHelper.LanguageManager.GetMessage("Msg_00375");
                    result = UpgradeUxspiResultEnum.Failed;
                    ChangeResultNotice(resultInfo);
                    return;
                }

                logger.Info("UpdateUxLite(ConfigurationManagement.GetUXSPIVersion)");
                string uxspiVersionCurrent = ConfigurationManagement.GetUXSPIVersion();
                logger.Info("UpdateUxLite(ConfigurationManagement.GetUXSPIVersion) return UXSPIVersion = " + uxspiVersionCurrent); 
                foreach(UpdatePackage updatePackage in updateList)
                {
                    // Only IDs containing the uxspi prefix are considered. The ID is lowercased
                    // first, so the prefix matches in any casing, and other packages are skipped
                    // without a message.
                    if (updatePackage.ID.ToLower().Contains("ibm_utl_uxspi_"))
                    {
                        if (updatePackage.Status == UpdateStatus.Success)
                        {
                             // The greedy Version group takes everything between the prefix and
                             // the last _winsrvr_32-64. For example, an ID such as
                             // ibm_utl_uxspi_9.10_winsrvr_32-64 yields 9.10. A Success package
                             // whose ID lacks that suffix is skipped and the scan continues.
                             Regex uxspiPattern = new Regex("ibm_utl_uxspi_(?<Version>.{1,})_winsrvr_32-64", RegexOptions.IgnoreCase); 
                             if (uxspiPattern.IsMatch(updatePackage.ID))
                             {
                                 Match match = uxspiPattern.Match(updatePackage.ID);   
                                 // File names are formed from the package ID, so they keep the
                                 // ID's original casing.
                                 string uxspiFileName = updatePackage.ID + ".exe";
                                 string uxspiXmlFileName = updatePackage.ID + ".xml";
                                 string uxspiVersionAvailable = match.Groups["Version"].Value;
                                 // Only a greater version is extracted. The configuration is
                                 // updated and Success reported whether or not extraction ran.
                                 if (ConfigurationManagement.CompareVersion(uxspiVersionAvailable, uxspiVersionCurrent) > 0)
                                 {
                                     logger.Info("UpdateUxLite(DownloadModule.ExtractUXSPi(" + uxspiFileName + "))");
                                     DownloadModule.ExtractUXSPi(uxspiFileName);
                                 }

                                 logger.Info("UpdateUxLite(ConfigurationManagement.UpdateUXSPiInfor(" + uxspiFileName + "," + uxspiXmlFileName + "," + uxspiVersionAvailable + "))");
                                 ConfigurationManagement.UpdateUXSPiInfor(uxspiFileName, uxspiXmlFileName, uxspiVersionAvailable);
                                 resultInfo = LanguageHelper.LanguageManager.GetMessage("Msg_00377");
                                 result = UpgradeUxspiResultEnum.Success;
                                 ConfigurationManagement.SetUpdateUxLiteFileFlag(true);
                                 ChangeResultNotice(resultInfo);
                                 // The loop stops at the first Success package that matches the
                                 // pattern, so later packages are not examined.
                                 break;
                            }
                        }
                        else if (updatePackage.Status == UpdateStatus.AlreadyExisted)
                        {
                            // An AlreadyExisted package sets AlreadyLatest without leaving the
                            // loop, so a later matching Success package can still overwrite the
                            // result and send a second notice.
                            resultInfo = LanguageHelper.LanguageManager.GetMessage("Msg_00378");
                            result = UpgradeUxspiResultEnum.AlreadyLatest;
                            ChangeResultNotice(resultInfo);
                        }
                    }
                }
                // If the result is still Processing here, no package set a result during the scan.
                // This check depends on AcquireUxspi having set Processing before the download.
                if (result == UpgradeUxspiResultEnum.Processing)
                {
                    logger.Error("UpdateUxLite  failed with error message: No uxspi was downloaded. ");
                    resultInfo = LanguageHelper.LanguageManager.GetMessage("Msg_00375");
                    result = UpgradeUxspiResultEnum.Failed;
                    ChangeResultNotice(resultInfo);
                }
           }
            catch (Exception e)
            {
                logger.Error("Update UxLite failed with error message: " + e.Message);
                resultInfo = LanguageHelper.LanguageManager.GetMessage("Msg_00379", new string[] { e.Message });
                result = UpgradeUxspiResultEnum.Failed;
                ChangeResultNotice(resultInfo);
                // After reporting the failure, the catch also tells the shared module to abort.
                AbortRequest();
            }
        }

        /// <summary>
        /// Download uxspi file from IBM web site
        /// </summary>
        public void AcquireUxspi()
        {
            ILog logger = LogManager.GetLogObject(UIConstants.LogName.UpdateUxspiPL);
            try
            {
                logger.Info("AcquireUxspi(DownloadModule.InitDownload)");
                // Processing is reported before the module is touched, and the final check in
                // UpdateUxLite depends on this value.
                resultInfo = LanguageHelper.LanguageManager.GetMessage("Msg_00380");
                result = UpgradeUxspiResultEnum.Processing;
                ChangeResultNotice(resultInfo);
                // The module is reset with InitDownload, then given the installation folder, the
                // UXSPI type and the callback, and only then asked to download. The callback is
                // assigned with =, so it replaces any handler set earlier.
                DownloadModule.InitDownload();
                DownloadModule.FolderName = ConfigurationManagement.GetInstallationPath();
                DownloadModule.UpdateType = DownloadType.UXSPI;
                DownloadModule.RequestEnded = new EventHandler<RequestEndedEventArgs>(this.RequestEnded);
                logger.Info("AcquireUxspi(DownloadModule.RequestDownload)");
                DownloadModule.RequestDownload();
             }
            catch (Exception exc)
            {
                logger.Error("Acquire Uxspi failed with error message: " + exc.Message);
                resultInfo = LanguageHelper.LanguageManager.GetMessage("Msg_00381", new string[] { exc.Message });
                result = UpgradeUxspiResultEnum.Failed;
                ChangeResultNotice(resultInfo);
                // As in UpdateUxLite, a caught error is reported and then the shared module is
                // told to abort.
                AbortRequest();
            }
        }

        /// <summary>
        /// refresh lastest updates after download uxspi 
        /// </summary>
        private void RequestEnded(object sender, RequestEndedEventArgs e)
        {
            ILog logger = LogManager.GetLogObject(UIConstants.LogName.UpdateUxspiPL);
            logger.Info("Invoke RequestEndedMethod ");
            // Invoke blocks until RequestEndedMethod has run on the form's thread, which it needs
            // because it raises UI notices. The event argument is passed through unchanged.
            parentForm.Invoke(new RequestEndedDelegate(RequestEndedMethod), new object[] { e });            
            
        }

        /// <summary>
        /// RequestEndedMethod
        /// </summary>
        /// <param name="e"></param>
        public void RequestEndedMethod(RequestEndedEventArgs e)
        {
            ILog logger = LogManager.GetLogObject(UIConstants.LogName.UpdateUxspiPL);
            // On success the result is decided by UpdateUxLite's scan of the downloaded packages.
            if (e.Success)
            {
                UpdateUxLite();
                logger.Info("RequestEndedMethod(ConfigurationManagement.SetUpdateUxLiteFileFlag(true))");
            }
            else
            {
                // Process errors are split by the module's own Result. Aborted gives the aborted
                // notice, and anything else is reported as failed with the event's message.
                if (e.Type == RequestEndedEventArgs.ErrorType.Process)
                {
                    logger.Info("RequestEndedEventArgs.ErrorType.Proces");
                    if (DownloadModule.Result == DownloadResult.Aborted)
                    {
                        logger.Info("DownloadResult.Aborted");
                        resultInfo = LanguageHelper.LanguageManager.GetMessage("Msg_00382");
                        result = UpgradeUxspiResultEnum.Aborted;
                        ChangeResultNotice(resultInfo);
                    }
                    else
                    {
                        logger.Info("DownloadResult.Failed");
                        resultInfo = LanguageHelper.LanguageManager.GetMessage("Msg_00383", new string[] { e.Message });
                        result = UpgradeUxspiResultEnum.Failed;
                        ChangeResultNotice(resultInfo);
                    }
                }
                else if (e.Type == RequestEndedEventArgs.ErrorType.Validate)
                {
                    // Validation errors are always reported as failures. An error type other than
                    // Process or Validate leaves Result and ResultInfo unchanged.
                    logger.Info("RequestEndedEventArgs.ErrorType.Validate");
                    resultInfo = LanguageHelper.LanguageManager.GetMessage("Msg_00384", new string[] { e.Message });
                    result = UpgradeUxspiResultEnum.Failed;
                    ChangeResultNotice(resultInfo);
                }
            }
        }

        /// <summary>
        /// AbortRequest
        /// </summary>
        public void AbortRequest()
        {
            ILog logger = LogManager.GetLogObject(UIConstants.LogName.UpdateUxspiPL);
            logger.Info("AbortRequest(DownloadModule.AbortRequest)");
            // Shared by both catch blocks, and callable by the UI to stop the module's running
            // request.
            DownloadModule.AbortRequest();
        }
    }
}
