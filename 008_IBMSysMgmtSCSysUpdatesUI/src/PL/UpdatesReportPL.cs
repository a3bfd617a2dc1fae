/*
 * Builds the update report screen and a text export from the persisted list of managed systems.
 * HasMachines and DataBind each reload that list into the shared systemList field. DataBind fills
 * one ListView row per machine type that has update data, with product family as the item text,
 * machine type in SubItems[1] and the update count in SubItems[2]. GetSelectedUpdates and
 * GenerateReport depend on that column layout. They read the checked rows and look up updates
 * again by the machine type in SubItems[1]. GenerateReport writes a comma-separated, UTF-8 text
 * report for those rows into a stream the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;
using System.IO;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.Persistence;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.System;
using System.Reflection;

namespace IBM.SysMgmt.SC.SysUpdates.UI.PL
{
    public class UpdatesReportPL
    {
        private ManagedSystemList systemList;

        public bool HasMachines()
        {
            systemList = PersistenceManager.Singleton.GetPersistenceObject(typeof(ManagedSystemList)) as ManagedSystemList;
            return (systemList != null && systemList.ManagedSystemArray.Count > 0);
        }

        /// <summary>
        /// The list is cleared before loading. If loading fails, for example because systemList is
        /// null, the error is logged and the view stays empty or partly filled.
        /// </summary>
        public void DataBind(ListView lv)
        {
            lv.Items.Clear();

            ILog Logger = LogManager.GetLogObject(UIConstants.LogName.UpdatesReportPL);
            try
            {
                Logger.Info("Report updates Databind");
                systemList = PersistenceManager.Singleton.GetPersistenceObject(typeof(ManagedSystemList)) as ManagedSystemList;

                foreach (ManagedSystemList.ManagedSystem managedSystem in systemList.ManagedSystemArray)
                {
                    List<UpdateView> UpdateViewList = UpdateManagement.GetUpdateViewListByMachineType(managedSystem.MachineType);
                    // A machine type whose lookup returns null gets no row, while an empty list
                    // still adds a row with count 0.
                    if (UpdateViewList != null)
                    {
                        ListViewItem lvi = new ListViewItem();
                        lvi.Text = managedSystem.ProductFamily;
                        lvi.SubItems.Add(managedSystem.MachineType);
                        lvi.SubItems.Add(UpdateViewList.Count.ToString());
                        lv.Items.Add(lvi);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Report updates DataBind failed with error message : " + ex.Message);
            }
        }

        public List<UpdateView> GetSelectedUpdates(ListView lv)
        {
            List<UpdateView> updateViewList = new List<UpdateView>();

            for (int i = 0; i < lv.Items.Count; i++)
            {
                if (lv.Items[i].Checked)
                {
                    updateViewList.AddRange(UpdateManagement.GetUpdateViewListByMachineType(lv.Items[i].SubItems[1].Text));
                }
            }

            return updateViewList;
        }

        /// <summary>
        /// Returns false when there is no stream, no list or no rows. An empty section is still
        /// written for every checked row.
        /// </summary>
        public bool GenerateReport(FileStream fs, ListView lv)
        {
            try
            {
                if (fs == null || lv == null || lv.Items.Count == 0)
                {
                    return false;
                }

                // The date and time parts are not zero-padded, so five past nine is written as
                // "9:5".
                string dateTime = String.Format("{0}-{1}-{2} {3}:{4}:{5}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                AddText(fs, String.Format("{0}, {1}\r\n{2}, " + dateTime + "\r\n\r\n", LanguageManager.GetMessage("Msg_00373"), Assembly.GetExecutingAssembly().GetName().Version.ToString(), LanguageManager.GetMessage("Msg_00374")));
                String machinetype = "";
                String productFamily = "";
                // Each checked row produces a title line, a column header line, one line per
                // update and a blank line.
                for (int i = 0; i < lv.Items.Count; i++)
                {
                    if (lv.Items[i].Checked)
                    {
                        machinetype = lv.Items[i].SubItems[1].Text;
                        productFamily = lv.Items[i].SubItems[0].Text;
                        string line = String.Format("{2}, {0}, {3}, {1}\r\n", machinetype, productFamily, LanguageManager.GetMessage("Common_ColHeader_MachineType"), LanguageManager.GetMessage("Common_ColHeader_MachineName"));
                        AddText(fs, line);

                        AddText(fs, String.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}\r\n", LanguageManager.GetMessage("Common_Report_UpdateName"), LanguageManager.GetMessage("Common_Report_LocalUpdateID"), LanguageManager.GetMessage("Common_Report_LocalUpdateVersion"), LanguageManager.GetMessage("Common_Report_LocalUpdateFolder"), LanguageManager.GetMessage("Common_Report_RemoteUpdateID"), LanguageManager.GetMessage("Common_Report_RemoteUpdateVersion"), LanguageManager.GetMessage("Common_Report_RemoteUpdateFolder"), LanguageManager.GetMessage("Common_Report_WSUSUpdateGUID"), LanguageManager.GetMessage("Common_Report_WSUSUpdateName"), LanguageManager.GetMessage("Common_Report_WSUSUpdateVersion")));
                        List<UpdateView> updateViewList = UpdateManagement.GetUpdateViewListByMachineType(machinetype);
                        if (updateViewList != null && updateViewList.Count > 0)
                        {
                            foreach (UpdateView uView in updateViewList)
                            {
                                // The name is quoted so that commas inside it do not split the
                                // field.
                                string printLine = String.Format("\"{0}\",", uView.Name);
                                if (uView.LocalUpdateExist)
                                {
                                    printLine += String.Format("{0},{1},{2},", ConvertToString(uView.LocalUpdate.ID), ConvertToString(uView.LocalUpdate.Version), ConvertToString(uView.LocalUpdate.FolderPath));
                                }
                                else
                                {
                                    // Each missing source pads three empty fields, which keeps the
                                    // later columns aligned with the header.
                                    printLine += String.Format(",,,");
                                }
                                if (uView.RemoteUpdateExist)
                                {
                                    printLine += String.Format("{0},{1},{2},", ConvertToString(uView.RemoteUpdate.ID), ConvertToString(uView.RemoteUpdate.Version), ConvertToString(uView.RemoteUpdate.FolderPath));
                                }
                                else
                                {
                                    printLine += String.Format(",,,");
                                }
                                if (uView.WSUSUpdateExist)
                                {
                                    // Each WSUS update adds three fields, so an update with two
                                    // WSUS entries gets three more fields than the ten header
                                    // columns.
                                    foreach (WsusUpdate wu in uView.WSUSUpdateList)
                                    {
                                        printLine += String.Format("{0},\"{1}\",{2},", ConvertToString(wu.PackageId), ConvertToString(wu.Name), ConvertToString(wu.Version));
                                    }
                                }
                                else
                                {
                                    printLine += String.Format(",,,");
                                }

                                // Drops the trailing comma. For an update with no local, remote or
                                // WSUS data, the line is the quoted name followed by nine commas,
                                // giving ten fields.
                                if (printLine.Substring(printLine.Length - 1) == ",")
                                {
                                    printLine = printLine.Substring(0, printLine.Length - 1);
                                }
                                printLine += "\r\n";
                                AddText(fs, printLine);
                            }
                        }

                        AddText(fs, "\r\n");
                    }
                }
                // The stream is closed only on this success path. An early false return or an
                // exception leaves fs open for the caller.
                fs.Close();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// GetBytes returns only the encoded text, with no byte-order mark. Flushing after each
        /// write sends every fragment to the file at once.
        /// </summary>
        private void AddText(FileStream fs, String value)
        {
            Byte[] info = new UTF8Encoding(true).GetBytes(value);
            fs.Write(info, 0, info.Length);
            fs.Flush();
        }

        /// <summary>
        /// Turns null values into empty strings so that missing fields become empty cells.
        /// </summary>
        private String ConvertToString(object ob)
        {
            if (ob == null)
            {
                return "";
            }
            return ob.ToString();
        }
    }
}
