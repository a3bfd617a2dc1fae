/*
 * Runs publish and expire jobs against a WSUS server for updates found in the local repository.
 * PublishUpdates tests the WSUS connection, copies the caller's list into the shared publishList
 * and starts PublishHandler on a background thread. The handler takes the entries one by one and
 * marks each with the state returned by PublishUpdate or ExpireUpdate. All run state is static and
 * read or written only under syncObj, so the polling getters can run on another thread while the
 * handler works. PublishUpdate derives a stable package id, copies the update's files into a
 * temporary folder, writes an SDP file describing them and hands both to WSUSManagement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.WSUSManager;
using Microsoft.UpdateServices.Administration;

namespace IBM.SysMgmt.SC.SysUpdates.Publish
{
    /// <summary>
    /// Turns repository updates into software distribution packages (SDP) and publishes them to,
    /// or expires them on, the WSUS server. PublishUpdates starts the work on a background thread;
    /// the caller then polls the progress members until IsPublishCompleted.
    /// </summary>
    public static class PublishManager
    {
        private static ILog log = LogManager.GetLogObject("Publish");

        private const string VENDOR = "IBM";
        /// <summary>
        /// Written into every SDP description after the update id.
        /// </summary>
        private const string SUAP_VERSION = "2.1";
        /// <summary>
        /// The program that installs the package: UXSPI_CONTAINER for updates that
        /// UpdateManagement.IsSep accepts, INVOKER for the rest, both taken from the installation
        /// folder.
        /// </summary>
        private const string INVOKER = "Update_Container_Invoker.exe";
        private const string UXSPI_CONTAINER = "UXSPi_Container.exe";
        /// <summary>
        /// Prefix of the update ids of the UXSPi tool, looked for in the "UpdateID: [" part of the
        /// WSUS descriptions.
        /// </summary>
        private const string UXSPI_ID = "ibm_utl_uxspi_";

        /// <summary>
        /// Guards every run field below, and the getters take it too, so a poller never sees one
        /// field of a new run together with another from the old one.
        /// </summary>
        private static object syncObj = new object();
        private static List<PublishUpdateInfo> publishList = new List<PublishUpdateInfo>();
        /// <summary>
        /// Starts true so the first PublishUpdates call is accepted; a run sets it false and
        /// PublishHandler sets it back once the last entry is done.
        /// </summary>
        private static bool publishCompleted = true;
        private static bool abortFlag = false;
        /// <summary>
        /// Counts entries that reached a final state, aborted ones included, so it reaches
        /// publishList.Count at the end of every run.
        /// </summary>
        private static int finishedCount = 0;
        private static string publishingTitle = "";
        /// <summary>
        /// Gets one line per failed update, "id: message", which GetPublishState appends after its
        /// counts.
        /// </summary>
        private static StringBuilder failMessages = new StringBuilder();
        private static Hashtable workAroundUpdates = new Hashtable();

        #region force flags
        /// <summary>
        /// These flags are read while a run works rather than copied when it starts. ForceDowngrade
        /// picks each update's package ids and title suffix, and all three flags go into its
        /// install arguments, so a change during a run reaches only updates taken after it.
        /// SDPHelper.bDownGrade gets ForceDowngrade once, when the run begins.
        /// </summary>
        public static bool ForceUndetectedInstall { get; set; }
        public static bool ForceNewInstall { get; set; }
        public static bool ForceDowngrade { get; set; }
        #endregion

        #region publish queue
        /// <summary>
        /// Starts publishing (or, with expire set, expiring) the given updates on a background
        /// thread and returns at once. False with a message when a run is still going, the list is
        /// empty or the WSUS server can not be reached.
        /// </summary>
        public static bool PublishUpdates(List<PublishUpdateInfo> list, bool expire, out string msg)
        {
            msg = "";
            log.Info("PublishUpdates: expire " + expire + ", count " + (list == null ? 0 : list.Count));
            // Refused while a run is going, because a new run would replace publishList and the
            // counters under the running handler.
            if (!IsPublishCompleted())
            {
                msg = "A publishing run is still in progress.";
                return false;
            }
            if (list == null || list.Count == 0)
            {
                msg = "No update is selected to publish.";
                return false;
            }
            IUpdateServer server;
            // The connection is tried before any run state changes, so a refused call leaves the
            // last run's results and states readable.
            if (!WSUSManagement.CreateConnectionWithWSUS(out server, out msg))
            {
                log.Error("PublishUpdates: can not connect to WSUS: " + msg);
                return false;
            }

            lock (syncObj)
            {
                publishList = new List<PublishUpdateInfo>();
                foreach (PublishUpdateInfo info in list)
                {
                    // The handler works on copies, so the caller's objects never change, and each
                    // copy starts as queued whatever state it came with.
                    PublishUpdateInfo copy = Copy(info);
                    copy.State = UpdatePublishState.queued;
                    publishList.Add(copy);
                }
                finishedCount = 0;
                publishingTitle = "";
                failMessages = new StringBuilder();
                abortFlag = false;
                // Set before the thread starts, so IsPublishCompleted is already false when this
                // method returns true.
                publishCompleted = false;
            }
            // The anonymous method captures expire, so a whole run either publishes or expires.
            Thread thread = new Thread(delegate() { PublishHandler(expire); });
            // A background thread does not keep the process alive once the application exits.
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        public static bool IsPublishCompleted()
        {
            lock (syncObj) { return publishCompleted; }
        }

        /// <summary>A copy of the entry at the index of the list given to PublishUpdates.</summary>
        public static PublishUpdateInfo GetPublishUpdatesInfo(int index)
        {
            // Another copy, so the caller can not change the shared entry; an index outside the
            // list throws ArgumentOutOfRangeException.
            lock (syncObj) { return Copy(publishList[index]); }
        }

        public static int GetPublishUpdatesCount()
        {
            lock (syncObj) { return publishList.Count; }
        }

        public static int GetFinishedUpdatesCount()
        {
            lock (syncObj) { return finishedCount; }
        }

        /// <summary>True when every update of the last run was published or needed nothing.</summary>
        public static bool IsPublishSuccess()
        {
            lock (syncObj)
            {
                foreach (PublishUpdateInfo info in publishList)
                {
                    if (info.State != UpdatePublishState.published && info.State != UpdatePublishState.notRequired)
                    {
                        return false;
                    }
                }
                // Every entry is published or notRequired here, and publishCompleted still
                // decides. That covers the moment between the last entry's state and the end of
                // the run, and an empty list.
                return publishCompleted;
            }
        }

        /// <summary>The outcome of the last run: counts, then the message of each failed update.</summary>
        public static string GetPublishState()
        {
            lock (syncObj)
            {
                int published = 0, failed = 0, aborted = 0;
                foreach (PublishUpdateInfo info in publishList)
                {
                    // notRequired counts as finished, and entries still queued or publishing fall
                    // in none of the counts: 5 entries with 3 published, 1 failed and 1 aborted
                    // give "3 of 5 updates finished, 1 failed, 1 aborted." followed by the failure
                    // lines.
                    if (info.State == UpdatePublishState.published || info.State == UpdatePublishState.notRequired) published++;
                    else if (info.State == UpdatePublishState.failed) failed++;
                    else if (info.State == UpdatePublishState.abort) aborted++;
                }
                return published + " of " + publishList.Count + " updates finished, " + failed + " failed, " + aborted + " aborted."
                    + failMessages.ToString();
            }
        }

        public static string GetPublishingTitle()
        {
            lock (syncObj) { return publishingTitle; }
        }

        /// <summary>With the flag set, the updates not yet started are left with state abort.</summary>
        public static void SetAbortPublishFlag(bool flag)
        {
            // The handler reads the flag before each entry, so the update being published still
            // finishes; the next PublishUpdates resets the flag.
            lock (syncObj) { abortFlag = flag; }
        }

        /// <summary>
        /// Copies machine type, name, update id, architecture and state, which are all the fields
        /// GetLocalUpdate, GetPackageGuid and the reports read.
        /// </summary>
        private static PublishUpdateInfo Copy(PublishUpdateInfo info)
        {
            PublishUpdateInfo copy = new PublishUpdateInfo();
            copy.MachineType = info.MachineType;
            copy.updateName = info.updateName;
            copy.UpdateId = info.UpdateId;
            copy.Arch = info.Arch;
            copy.State = info.State;
            return copy;
        }

        private static void PublishHandler(bool expire)
        {
            SDPHelper.bDownGrade = ForceDowngrade;
            // Read once, because PublishUpdates refuses new runs until this handler ends, so
            // publishList is not replaced during the loop.
            int count = GetPublishUpdatesCount();
            for (int i = 0; i < count; i++)
            {
                PublishUpdateInfo info;
                lock (syncObj)
                {
                    info = publishList[i];
                    // After an abort every remaining entry is marked abort and counted as
                    // finished, so finishedCount still reaches count.
                    if (abortFlag)
                    {
                        info.State = UpdatePublishState.abort;
                        finishedCount++;
                        continue;
                    }
                    info.State = UpdatePublishState.publishing;
                    // info is the shared entry itself, so pollers see the publishing state and the
                    // title while the work below runs.
                    publishingTitle = info.updateName;
                }
                string msg = "";
                UpdatePublishState state;
                try
                {
                    // The slow work runs outside the lock so the getters do not wait for it; an
                    // exception fails only this update and the loop goes on.
                    state = expire ? ExpireUpdate(info, out msg) : PublishUpdate(info, out msg);
                }
                catch (Exception e)
                {
                    log.Error("Fail to publish update " + info.UpdateId, e);
                    state = UpdatePublishState.failed;
                    msg = e.Message;
                }
                lock (syncObj)
                {
                    info.State = state;
                    if (state == UpdatePublishState.failed)
                    {
                        failMessages.Append(Environment.NewLine + info.UpdateId + ": " + msg);
                    }
                    finishedCount++;
                }
                log.Info("Update " + info.UpdateId + " of " + info.MachineType + ": " + state);
            }
            // Set after the last entry, so a poller that sees the run completed also sees every
            // final state.
            lock (syncObj)
            {
                publishingTitle = "";
                publishCompleted = true;
            }
        }
        #endregion

        #region one update
        /// <summary>
        /// Builds the SDP of one repository update and publishes it with its files. An update
        /// already published under its package id has its metadata revised; one expired there is
        /// published under the next package id.
        /// </summary>
        private static UpdatePublishState PublishUpdate(PublishUpdateInfo info, out string msg)
        {
            Update update = GetLocalUpdate(info, out msg);
            if (update == null)
            {
                return UpdatePublishState.failed;
            }

            // -1 means no package of the update is on WSUS yet; the code treats 0 from
            // IsUpdatePublished as published.
            int published = -1;
            Guid packageId = Guid.Empty;
            // Walks revisions 0, 1, 2 and so on of the package id. It stops at the first id WSUS
            // does not know, giving a new package, or at the first published one, whose metadata
            // is revised; an id WSUS knows but reports as not published is passed over. With
            // revision 0 expired and revision 1 unknown, the update goes out as revision 1.
            for (int n = 0; ; n++)
            {
                packageId = GetPackageGuid(info, ForceDowngrade, n);
                if (!WSUSManagement.IsUpdatePublished(packageId, out published))
                {
                    published = -1;
                    break;
                }
                if (published == 0)
                {
                    break;
                }
            }

            string workDir = Path.Combine(Path.GetTempPath(), "IBMSysUpdatesPublish");
            DirectoryInfo packDir = new DirectoryInfo(Path.Combine(workDir, packageId.ToString()));
            string sdpFile = Path.Combine(workDir, packageId + ".sdp");
            try
            {
                // An earlier folder with the same id is deleted first, because WriteSdp lists
                // every file in the folder and leftover files would end up in the package.
                if (packDir.Exists)
                {
                    packDir.Delete(true);
                }
                packDir.Create();
                string program = StagePackageFiles(update, packDir.FullName);
                WriteSdp(sdpFile, packageId, info, update, program, packDir.FullName);
                // The third argument is true when the package is already published and only its
                // metadata is revised.
                bool ret = WSUSManagement.PublishUpdateToWSUS(packDir, sdpFile, published == 0, out msg);
                return ret ? UpdatePublishState.published : UpdatePublishState.failed;
            }
            finally
            {
                // Cleanup runs after success and failure alike; failing to delete only logs a
                // warning and leaves the returned state unchanged.
                try
                {
                    packDir.Delete(true);
                    File.Delete(sdpFile);
                }
                catch (Exception e)
                {
                    log.Warn("Fail to delete the publish work files of " + info.UpdateId, e);
                }
            }
        }

        /// <summary>
        /// Expires every published package of the update (plain and downgrade). notRequired when
        /// none is published.
        /// </summary>
        private static UpdatePublishState ExpireUpdate(PublishUpdateInfo info, out string msg)
        {
            msg = "";
            bool found = false;
            // Both the plain and the downgrade package ids are checked, since ForceDowngrade
            // decides which of the two a publish used.
            foreach (bool downgrade in new bool[] { false, true })
            {
                int published;
                // Follows revisions while WSUS knows the id and expires each published one: with
                // revision 0 expired, 1 published and 2 unknown, only revision 1 is expired. The
                // first failure returns failed and leaves later revisions as they are.
                for (int n = 0; WSUSManagement.IsUpdatePublished(GetPackageGuid(info, downgrade, n), out published); n++)
                {
                    if (published == 0)
                    {
                        if (!WSUSManagement.PublishExpireUpdateToWSUS(GetPackageGuid(info, downgrade, n), out msg))
                        {
                            return UpdatePublishState.failed;
                        }
                        found = true;
                    }
                }
            }
            // published here means at least one package was expired.
            return found ? UpdatePublishState.published : UpdatePublishState.notRequired;
        }

        private static Update GetLocalUpdate(PublishUpdateInfo info, out string msg)
        {
            msg = "";
            UpdateView view = UpdateManagement.GetUpdateViewInfoByNameMachineID(info.updateName, info.MachineType, info.UpdateId, info.Arch);
            if (view == null || !view.LocalUpdateExist)
            {
                msg = "The update " + info.UpdateId + " of machine type " + info.MachineType + " is not in the local repository.";
                return null;
            }
            return view.LocalUpdate;
        }

        /// <summary>
        /// The package id is fixed by machine type, update id, downgrade and a revision number, so
        /// a later run finds the package it published before.
        /// </summary>
        private static Guid GetPackageGuid(PublishUpdateInfo info, bool downgrade, int revision)
        {
            // Machine type "1234" and update id "abc" at revision 2 with downgrade give the key
            // "1234|abc|Downgrade|2". Its 16-byte MD5 hash fills the Guid exactly, so the same
            // inputs always give the same id. WriteSdp uses revision -1 for the installable item
            // id, which no package revision reaches.
            string key = info.MachineType + "|" + info.UpdateId + (downgrade ? "|Downgrade" : "") + "|" + revision;
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(key)));
            }
        }

        /// <summary>
        /// Copies the descriptor and payload of the update (of each member for a UXSP or a
        /// sequence package) and the program that installs it into the package folder; returns
        /// that program's file name.
        /// </summary>
        private static string StagePackageFiles(Update update, string packDir)
        {
            List<Update> files = new List<Update>();
            files.Add(update);
            // UXSP and sequence packages carry their member updates' descriptors and payloads as
            // well.
            if (update.Packagetype == PackageType.UXSP || update.Packagetype == PackageType.SeqPackage)
            {
                files.AddRange(update.UpdateList);
            }
            foreach (Update u in files)
            {
                foreach (string name in new string[] { u.XmlFile, u.Payload })
                {
                    // A sequence package may name no file of its own; its members carry the files.
                    if (string.IsNullOrEmpty(name) || (u.Packagetype == PackageType.SeqPackage && !File.Exists(Path.Combine(u.FolderPath, name))))
                    {
                        continue;
                    }
                    // Existing files are overwritten. A missing descriptor or payload of anything
                    // but a sequence package throws from File.Copy, which PublishHandler turns
                    // into a failed state.
                    File.Copy(Path.Combine(u.FolderPath, name), Path.Combine(packDir, name), true);
                }
            }
            string program = UpdateManagement.IsSep(update) ? UXSPI_CONTAINER : INVOKER;
            string programFile = Path.Combine(ConfigurationManagement.GetInstallationPath(), program);
            if (File.Exists(programFile))
            {
                File.Copy(programFile, Path.Combine(packDir, program), true);
            }
            else
            {
                log.Warn("The install program " + programFile + " is not found; the package is published without it.");
            }
            // The name is returned even when the file is missing, so the SDP command still names
            // it.
            return program;
        }

        /// <summary>The install command arguments of the update for the program of its kind.</summary>
        private static string GetInstallArguments(Update update)
        {
            // A SEP package gets "-s", its id and its version. Other kinds get "-i", "-u" for UXSP
            // or "-p" for a sequence package, then the id and the three force flags as True or
            // False, for example "-u abc False False True".
            if (UpdateManagement.IsSep(update))
            {
                return "-s " + update.ID + " " + update.Version;
            }
            string option = "-i ";
            if (update.Packagetype == PackageType.UXSP)
            {
                option = "-u ";
            }
            else if (update.Packagetype == PackageType.SeqPackage)
            {
                option = "-p ";
            }
            return option + update.ID + " " + ForceUndetectedInstall + " " + ForceNewInstall + " " + ForceDowngrade;
        }

        /// <summary>Installed and installable rules of the update, from SDPHelper.</summary>
        private static void GetRules(Update update, string machineType, out string installed, out string installable)
        {
            // Each rule joins its parts with lar:And, so an update is installable only when every
            // part holds.
            if (UpdateManagement.IsSep(update))
            {
                installed = SDPHelper.CreateSepInstalledRule(update);
                installable = "<lar:And>" + SDPHelper.CreateSepInstallable(update.OrderedInfoList, machineType)
                    + SDPHelper.CreateSepInstallableRule(update) + "</lar:And>";
            }
            else if (update.Packagetype == PackageType.UXSP)
            {
                installed = SDPHelper.CreateUXSPInstalledRule(update.Version);
                installable = "<lar:And>" + SDPHelper.CreateBarMachineType(machineType) + SDPHelper.CreateBarWinVers(update.OSList)
                    + SDPHelper.CreatePreUXSPiInstalled() + SDPHelper.CreateUXSPInstallableRule(update.Version) + "</lar:And>";
            }
            else if (update.Packagetype == PackageType.SeqPackage)
            {
                // A sequence package counts as installed only when every member is installed. It
                // counts as installable when the machine rules and CreatePreUXSPiInstalled hold
                // and at least one member is installable, through the lar:Or.
                StringBuilder members = new StringBuilder();
                StringBuilder memberRules = new StringBuilder();
                foreach (Update member in update.UpdateList)
                {
                    members.Append(SDPHelper.CreateIUInstalledRule(member));
                    memberRules.Append("<lar:And>" + SDPHelper.CreateIUInstallableRule(member) + "</lar:And>");
                }
                installed = "<lar:And>" + members + "</lar:And>";
                installable = "<lar:And>" + SDPHelper.CreateIUInstallable(update.OrderedInfoList, machineType)
                    + SDPHelper.CreatePreUXSPiInstalled() + "<lar:Or>" + memberRules + "</lar:Or></lar:And>";
            }
            else
            {
                installed = SDPHelper.CreateIUInstalledRule(update);
                installable = "<lar:And>" + SDPHelper.CreateIUInstallable(update.OrderedInfoList, machineType)
                    + SDPHelper.CreatePreUXSPiInstalled() + "<lar:And>" + SDPHelper.CreateIUInstallableRule(update) + "</lar:And></lar:And>";
            }
        }

        /// <summary>
        /// Writes the software distribution package: properties (title, description, vendor and
        /// machine type as product, which give the WSUS categories), applicability rules, the
        /// install command and the files of the package folder.
        /// </summary>
        private static void WriteSdp(string sdpFile, Guid packageId, PublishUpdateInfo info, Update update, string program, string packDir)
        {
            string installed, installable;
            GetRules(update, info.MachineType, out installed, out installable);
            // The title takes the form "[machine type]name - version", with " - [Downgrade]"
            // appended when ForceDowngrade is set. GetLatestUXSPiVersionFromWSUS reads the version
            // back from after the last " - ", so the two must change together.
            string title = "[" + info.MachineType + "]" + update.Name + " - " + update.Version + (ForceDowngrade ? " - [Downgrade]" : "");
            // The "UpdateID: [id]" part is what GetLatestUXSPiVersionFromWSUS searches for.
            string description = SDPHelper.GetDescription(update) + " UpdateID: [" + update.ID + "] SUAP version: [" + SUAP_VERSION + "]";

            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.Append("<sdp:SoftwareDistributionPackage xmlns:sdp=\"http://schemas.microsoft.com/wsus/2005/04/CorporatePublishing/SoftwareDistributionPackage.xsd\"");
            sb.Append(" xmlns:cmd=\"http://schemas.microsoft.com/wsus/2005/04/CorporatePublishing/Installers/CommandLineInstallation.xsd\"");
            sb.Append(" xmlns:bar=\"http://schemas.microsoft.com/wsus/2005/04/CorporatePublishing/BaseApplicabilityRules.xsd\"");
            sb.Append(" xmlns:lar=\"http://schemas.microsoft.com/wsus/2005/04/CorporatePublishing/LogicalApplicabilityRules.xsd\"");
            sb.Append(" PackageID=\"" + packageId + "\" SchemaVersion=\"1.0\">");
            sb.Append("<sdp:Properties PackageType=\"Update\" CreationDate=\"" + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + "\">");
            // Repository text is escaped with SecurityElement.Escape, so &, <, >, quotes and
            // apostrophes become entities; the rule strings from GetRules are inserted as XML
            // unchanged.
            sb.Append("<sdp:Title>" + SecurityElement.Escape(title) + "</sdp:Title>");
            sb.Append("<sdp:Description>" + SecurityElement.Escape(description) + "</sdp:Description>");
            sb.Append("<sdp:VendorName>" + VENDOR + "</sdp:VendorName>");
            sb.Append("<sdp:ProductName>" + SecurityElement.Escape(info.MachineType) + "</sdp:ProductName>");
            sb.Append("</sdp:Properties>");
            sb.Append("<sdp:IsInstalled>" + installed + "</sdp:IsInstalled>");
            sb.Append("<sdp:IsInstallable>" + installable + "</sdp:IsInstallable>");
            // The same rules appear at package level and in the installable item. The item id
            // comes from revision -1, so it stays the same for every revision of the package.
            sb.Append("<sdp:InstallableItem ID=\"" + GetPackageGuid(info, ForceDowngrade, -1) + "\">");
            sb.Append("<sdp:ApplicabilityRules><sdp:IsInstalled>" + installed + "</sdp:IsInstalled>");
            sb.Append("<sdp:IsInstallable>" + installable + "</sdp:IsInstallable></sdp:ApplicabilityRules>");
            // Only return code 0 is listed, so any other code from the install program reports
            // failure, and no reboot is requested.
            sb.Append("<cmd:CommandLineInstallerData Program=\"" + program + "\" Arguments=\"" + SecurityElement.Escape(GetInstallArguments(update)) + "\" RebootByDefault=\"false\" DefaultResult=\"Failed\">");
            sb.Append("<cmd:ReturnCode Code=\"0\" Result=\"Succeeded\" Reboot=\"false\"/></cmd:CommandLineInstallerData>");
            using (SHA1 sha1 = SHA1.Create())
            {
                // Every file in the package folder, the install program included when it was
                // found, gets an OriginFile entry with its SHA-1 digest in Base64, its size, UTC
                // time and file URI.
                foreach (string file in Directory.GetFiles(packDir))
                {
                    FileInfo fi = new FileInfo(file);
                    string digest;
                    using (FileStream fs = fi.OpenRead())
                    {
                        digest = Convert.ToBase64String(sha1.ComputeHash(fs));
                    }
                    sb.Append("<sdp:OriginFile Digest=\"" + digest + "\" FileName=\"" + SecurityElement.Escape(fi.Name) + "\" Size=\"" + fi.Length
                        + "\" Modified=\"" + fi.LastWriteTimeUtc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + "\" OriginUri=\"" + SecurityElement.Escape(new Uri(fi.FullName).AbsoluteUri) + "\"/>");
                }
            }
            sb.Append("</sdp:InstallableItem></sdp:SoftwareDistributionPackage>");
            File.WriteAllText(sdpFile, sb.ToString(), Encoding.UTF8);
        }
        #endregion

        #region rules data
        /// <summary>
        /// The SEP packages of the machine type that are not yet published on WSUS, that is the
        /// prerequisites still to publish before its updates; msg tells when the machine type has
        /// no SEP package at all.
        /// </summary>
        public static List<PublishUpdateInfo> CheckPublishPrerequisite(List<PublishUpdateInfo> sepList, string MT, out string msg)
        {
            msg = "";
            List<PublishUpdateInfo> result = new List<PublishUpdateInfo>();
            bool hasSep = false;
            foreach (PublishUpdateInfo info in sepList)
            {
                // Only entries whose machine type equals MT exactly, case included, count.
                if (info.MachineType != MT)
                {
                    continue;
                }
                hasSep = true;
                int published;
                // Only revision 0 of the plain package id is checked; an entry is listed when WSUS
                // does not know that id or reports it as not published.
                if (!WSUSManagement.IsUpdatePublished(GetPackageGuid(info, false, 0), out published) || published != 0)
                {
                    result.Add(info);
                }
            }
            if (!hasSep)
            {
                msg = "No SEP package of machine type " + MT + " is in the repository.";
            }
            log.Info("CheckPublishPrerequisite: " + result.Count + " SEP packages of " + MT + " to publish. " + msg);
            return result;
        }

        /// <summary>
        /// The highest version of the UXSPi tool published on WSUS, "0.0" when there is none
        /// (or WSUS can not be read).
        /// </summary>
        public static string GetLatestUXSPiVersionFromWSUS()
        {
            string latest = "0.0";
            UpdateCollection updates;
            string msg;
            if (WSUSManagement.GetIBMAllUpdates(out updates, out msg))
            {
                foreach (IUpdate update in updates)
                {
                    // UXSPi updates are found by the UXSPI_ID prefix inside the description that
                    // WriteSdp wrote.
                    if (update.Description.Contains("UpdateID: [" + UXSPI_ID))
                    {
                        // The version is read from the title WriteSdp wrote: "[1234]UXSPi - 9.1 -
                        // [Downgrade]" becomes "[1234]UXSPi - 9.1" and then "9.1".
                        string version = update.Title.Replace(" - [Downgrade]", "");
                        version = version.Substring(version.LastIndexOf(" - ") + 3);
                        // A version replaces latest only when CompareVersion(version, latest)
                        // returns 1.
                        if (ConfigurationManagement.CompareVersion(version, latest) == 1)
                        {
                            latest = version;
                        }
                    }
                }
            }
            return latest;
        }

        /// <summary>
        /// Update id → {version to match, version to publish instead}, for updates whose descriptor
        /// version differs from what they record when installed. None are known.
        /// </summary>
        public static Hashtable GetWorkAroundUpdates()
        {
            // The shared table itself is returned, so entries a caller adds are seen by every
            // later caller.
            return workAroundUpdates;
        }
        #endregion
    }
}
