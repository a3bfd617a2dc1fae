/*
 * Holds the display fields of one update in three parallel sets: local, remote, and a list of WSUS
 * entries. This lets a form show the same update as found in each place. Most string fields start
 * as "N/A", and their setters ignore an empty string, so a blank source value keeps the
 * placeholder instead of clearing it. Setting ApplyOSList or RemoteApplyOSList also rebuilds the
 * matching indented text that StrostList and RemoteStrostList return. The three existence flags
 * are plain booleans set by the caller; nothing here ties them to whether the matching fields hold
 * data.
 */
using System.Collections.Generic;
using System.Text;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;

namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Update
{
    using Update = IBM.SysMgmt.SC.SysUpdates.UpdateManager.Update;

    public class UpdateInfo
    {
        /// <summary>
        /// Starts as an empty string rather than "N/A", and the ID setter stores any value,
        /// including "" or null.
        /// </summary>
        private string _id = "";
        /// <summary>
        /// Zero until set; this class only stores the number and never compares it with any package
        /// kind.
        /// </summary>
        private int _packageType = 0;
        //Entity.Update for Local Info
        private string _localname = "N/A";
        private bool _isNeedSyc = false;
        private string _name = string.Empty;
        private string _description = "N/A";
        private string _category = "N/A";
        private string _manufacturer = "N/A";
        private string _updateselection = "N/A";
        /// <summary>
        /// Preset with the same four-space indent that ApplyOSList puts before each line it writes,
        /// so the text lines up whether or not a list was ever set.
        /// </summary>
        private string _strostList = "    N/A";
        private string _payloadFile = "N/A";
        private string _payloadSize = "N/A";
        private string _installCmd = "N/A";
        private string _installNotes = "N/A";
        private string _uninstallCmd = "N/A";
        /// <summary>
        /// Empty until IndexID is set; its setter is unguarded.
        /// </summary>
        private string _indexId = string.Empty;

        private bool _localUpdateExist = false;
        private string _versioninlocal = string.Empty;
        /// <summary>
        /// Null until ApplyOSList is set. _strostList is a text copy taken at that moment, so later
        /// changes made to the same list object do not show up in the text.
        /// </summary>
        private List<string> _ostList;
        /// <summary>
        /// Null until assigned; UpdateList stores whatever reference it is given.
        /// </summary>
        private List<Update> _updateList = null;
        private string _readmeFile;
        private string _revisionHis;
        private string _foldpath;
        /// <summary>
        /// Holds -1 until UpdateArch is set; the setter accepts any int.
        /// </summary>
        private int _updateArch = -1;

        //Entity.Update for WSUS Info
        private bool _WSUSUpdateExist = false;
        /// <summary>
        /// Public field with no property and no default list, so it is null until a caller assigns
        /// one.
        /// </summary>
        public List<WSUSUpdateInfo> _listWSUSUpdateInfo;

        //Entity.Update for Remote Info
        private bool _remoteUpdateExist = false;
        private string _Remotename = "N/A";
        /// <summary>
        /// Starts empty, and RemoteVersion stores any value, so unlike RemoteName it can be set to
        /// "".
        /// </summary>
        private string _Remoteversion = string.Empty;
        /// <summary>
        /// Starts as "" and the RemoteID setter ignores "", so the field stays empty until a
        /// non-empty value arrives.
        /// </summary>
        private string _RemoteID = "";
        private List<Update> _RemoteupdateList = null;
        private string _RemotestrostList = "    N/A";
        private string _RemotepayloadFile = "N/A";
        private string _RemotepayloadSize = "N/A";
        private string _RemoteinstallCmd = "N/A";
        private string _RemoteinstallNotes = "N/A";
        private string _RemoteuninstallCmd = "N/A";
        private List<string> _RemoteostList;
        private string _Remotefoldpath;
        private string _Remotedescription = "N/A";
        private string _Remotecategory = "N/A";
        private string _Remotemanufacturer = "N/A";
        private string _RemoteUpdateSelection = "N/A";

        //new for inv
        private string _minFlashModule = "N/A";
        /// <summary>
        /// The setters of this group store any value, so here an empty string does replace the
        /// "N/A" placeholder, unlike the guarded setters of the local and remote fields.
        /// </summary>
        private string _payload = "N/A";
        private string _coReq = "N/A";
        private string _preReq = "N/A";
        private string _supersede = "N/A";

        //new for inv remote
        private string _remoteminFlashModule = "N/A";
        /// <summary>
        /// Starts as an empty string, while its local counterpart _payload starts as "N/A".
        /// </summary>
        private string _remotepayload = "";
        private string _remotecoReq = "N/A";
        private string _remotepreReq = "N/A";
        private string _remotesupersede = "N/A";

        public string IndexID
        {
            get { return _indexId; }
            set { _indexId = value; }
        }
        /// <summary>
        /// Unguarded setter; Name starts empty rather than "N/A".
        /// </summary>
        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }

        public int PackageType
        {
            set { _packageType = value; }
            get { return _packageType; }
        }
        public bool IsNeedSyc
        {
            set { _isNeedSyc = value; }
            get { return _isNeedSyc; }
        }
        public string ID
        {
            set { _id = value; }
            get { return _id; }
        }
        public string LocalName
        {
            // Only an empty string is rejected: "" keeps the current value, either the "N/A"
            // default or an earlier one, while null passes the check and is stored. For example,
            // setting "X" and then "" leaves "X". The other guarded string setters follow this
            // same rule unless noted.
            set
            {
                if (value != "")
                {
                    _localname = value; 
                }
            }
            get { return _localname; }
        }
        public string Description
        {
            set
            {
                if (value != "")
                {
                    _description = value; 
                }
                
            }
            get { return _description; }
        }
        public string Category
        {
            set
            {
                if (value != "")
                {
                    _category = value;
                }
            }
            get { return _category; }
        }
        public string Manufacturer
        {
            set
            {
                if (value != "")
                {
                    _manufacturer = value;
                }      
            }
            get { return _manufacturer; }
        }
        public string UpdateSelection
        {
            set
            {
                if (value != "")
                {
                    _updateselection = value;
                }      
            }
            get { return _updateselection; }
        }
        /// <summary>
        /// Unguarded and empty by default, so an unset local version reads as "".
        /// </summary>
        public string Versioninlocal
        {
            set { _versioninlocal = value; }
            get { return _versioninlocal; }
        }

        public List<string> ApplyOSList
        {
            // Stores the list and rebuilds _strostList from it, putting each entry on its own line
            // after four spaces. For ["A","B"] the text becomes "    A" and "    B", each followed
            // by a line break. An empty list yields "", which replaces the "    N/A" default. The
            // value must not be null, because the loop enumerates it.
            set { _ostList = value; 
                StringBuilder sb=new StringBuilder();
                foreach (string _os in _ostList)
                {
                    sb.AppendLine("    "+ _os);
                }
                _strostList = sb.ToString();}
            get { return _ostList; }
        }
        public List<Update> UpdateList
        {
            set { _updateList = value; }
            get { return _updateList; }
        }
        /// <summary>
        /// Setting this replaces the text without touching _ostList; the next ApplyOSList
        /// assignment rebuilds the text from the list again.
        /// </summary>
        public string StrostList
        {
            set { _strostList = value; }
            get { return _strostList; }
        }
        /// <summary>
        /// ReadmeFile, RevisionHistory and Foldpath have no default and are null until set.
        /// </summary>
        public string ReadmeFile
        {
            set { _readmeFile = value; }
            get { return _readmeFile; }
        }
        public string RevisionHistory
        {
            set { _revisionHis = value; }
            get { return _revisionHis; }
        }
        public string PayloadFile
        {
            set
            {
                if (value !="")
                {
                    _payloadFile = value; 
                }
                
            }
            get { return _payloadFile; }
        }
        public string PayloadSize
        {
            set
            {
                if (value != "")
                {
                    _payloadSize = value;
                }
            }
            get { return _payloadSize; }
        }
        public string InstallCmd
        {
            set
            {
                if (value != "")
                {
                    _installCmd = value;
                }
            }
            get { return _installCmd; }
        }
        public string InstallNotes
        {
            set
            {
                // Unlike the other guarded setters, this one tests for null, not empty. Null keeps
                // the current notes, while "" is stored and replaces "N/A".
                if (value != null)
                {
                    _installNotes = value;
                }
            }
            get { return _installNotes; }
        }
        public string UninstallCmd
        {
            set
            {
                if (value != "")
                {
                    _uninstallCmd = value;
                }
            }
            get { return _uninstallCmd; }
        }
        public int UpdateArch
        {
            set
            {
                _updateArch = value;
            }
            get
            {
                return _updateArch;
            }
        }
        public string Foldpath
        {
            set 
            {
                _foldpath = value;
            }
            get{return _foldpath; }
        }
        /// <summary>
        /// The three existence flags are independent and default to false; none of them is changed
        /// by setting data fields.
        /// </summary>
        public bool LocalUpdateExist
        {
            set { _localUpdateExist = value; }
            get { return _localUpdateExist; }
        }
        public bool WSUSUpdateExist
        {
            set { _WSUSUpdateExist = value; }
            get { return _WSUSUpdateExist; }
        }
        public bool RemoteUpdateExist
        {
            set { _remoteUpdateExist = value; }
            get { return _remoteUpdateExist; }
        }
        public string RemoteName
        {
            set
            {
                if (value != "")
                {
                    _Remotename = value;
                }
                
            }
            get { return _Remotename; }
        }
        public string RemoteVersion
        {
            set { _Remoteversion = value; }
            get { return _Remoteversion; }
        }
        public string RemoteID
        {
            set 
            {
                if (value != "")
                {
                    _RemoteID = value;
                }
            }
            get { return _RemoteID; }
        }
        public List<Update> RemoteUpdateList
        {
            set { _RemoteupdateList = value; }
            get { return _RemoteupdateList; }
        }
        public string RemoteStrostList
        {
            set { _RemotestrostList = value; }
            get { return _RemotestrostList; }
        }
        public string RemotePayloadFile
        {
            set
            {
                if (value != "")
                {
                    _RemotepayloadFile = value;
                }
            }
            get { return _RemotepayloadFile; }
        }
        public string RemotePayloadSize
        {
            set
            {
                if (value != "")
                {
                    _RemotepayloadSize = value;
                }
            }
            get { return _RemotepayloadSize; }
        }
        public string RemoteInstallCmd
        {
            set
            {
                if (value != "")
                {
                    _RemoteinstallCmd = value;
                }
            }
            get { return _RemoteinstallCmd; }
        }
        public string RemoteInstallNotes
        {
            // Ignores "" but stores null, the reverse of InstallNotes.
            set
            {
                if (value != "")
                {
                    _RemoteinstallNotes = value;
                }
            }
            get { return _RemoteinstallNotes; }
        }
        public string RemoteUninstallCmd
        {
            set
            {
                if (value != "")
                {
                    _RemoteuninstallCmd = value;
                }
            }
            get { return _RemoteuninstallCmd; }
        }
        public string RemoteFoldpath
        {
            set { _Remotefoldpath = value; }
            get { return _Remotefoldpath; }
        }
        public List<string> RemoteApplyOSList
        {
            // Works like ApplyOSList but fills _RemotestrostList. The value must not be null, and
            // an empty list yields "" in place of "    N/A".
            set 
            {
                _RemoteostList = value;
                StringBuilder sb = new StringBuilder();
                foreach (string _os in _RemoteostList)
                { 
                    sb.AppendLine("    "+_os); 
                }
                _RemotestrostList = sb.ToString();
            }
            get { return _RemoteostList; }
        }
        public string RemoteDescription
        {
            set
            {
                if (value != "")
                {
                    _Remotedescription = value;
                }
            }
            get { return _Remotedescription; }
        }
        public string RemoteCategory
        {
            set
            {
                if (value != "")
                {
                    _Remotecategory = value;
                }
            }
            get { return _Remotecategory; }
        }
        public string RemoteManufacturer
        {
            set
            {
                if (value != "")
                {
                    _Remotemanufacturer = value;
                }
            }
            get { return _Remotemanufacturer; }
        }
        public string RemoteUpdateSelection
        {
            set
            {
                if (value != "")
                {
                    _RemoteUpdateSelection = value;
                }
            }
            get { return _RemoteUpdateSelection; }
        }


        //for inv
        public string Payload
        {
            set{_payload = value;}
            get{return _payload;}
        }
        public string MinFlashModule
        {
            get { return _minFlashModule; }
            set { _minFlashModule = value; }
        }
        public string CoReq
        {
            get { return _coReq; }
            set { _coReq = value; }
        }
        public string PreReq
        {
            get { return _preReq; }
            set { _preReq = value; }
        }
        public string Supersede
        {
            get { return _supersede; }
            set { _supersede = value; }
        }

        //for inv  remote
        public string RemotePayload
        {
            set { _remotepayload = value; }
            get { return _remotepayload; }
        }

        public string RemoteMinFlashModule
        {
            get { return _remoteminFlashModule; }
            set { _remoteminFlashModule = value; }
        }
        public string RemoteCoReq
        {
            get { return _remotecoReq; }
            set { _remotecoReq = value; }
        }
        public string RemotePreReq
        {
            get { return _remotepreReq; }
            set { _remotepreReq = value; }
        }
        public string RemoteSupersede
        {
            get { return _remotesupersede; }
            set { _remotesupersede = value; }
        }



        //Entity.Update for WSUS Info
        public class WSUSUpdateInfo
        {
            /// <summary>
            /// Every field of a WSUS entry starts as "N/A", and its setter ignores "", except
            /// _WSUSversion, which starts null and whose setter stores anything.
            /// </summary>
            private string _WSUSname = "N/A";
            private string _WSUSdescription = "N/A";
            private string _WSUSupdateID = "N/A";
            private string _WSUSmanufacturer = "N/A";
            private string _WSUStitle = "N/A";
            private string _WSUSpackagedescription = "N/A";
            private string _WSUSpackageID = "N/A";
            private string _WSUSstate = "N/A";
            private string _WSUSpublishdate = "N/A";
            private string _WSUSversion;
            public string WSUSVersion
            {
                set { _WSUSversion = value; }
                get { return _WSUSversion; }
            }
            public string WSUSname
            {
                set
                {
                    if (value != "")
                    {
                        _WSUSname = value;
                    }
                }
                get { return _WSUSname; }
            }
            public string WSUSDescription
            {
                set
                {
                    if (value !="")
                    {
                        _WSUSdescription = value;
                    } 
                }
                get
                {
                    return _WSUSdescription;
                }
            }
            public string WSUSUpdateID
            {
                set
                {
                    if (value != "")
                    {
                        _WSUSupdateID = value;
                    }
                }
                get
                {
                    return _WSUSupdateID;
                }
            }
            public string WSUSManufacturer
            {
                set
                {
                    if (value != "")
                    {
                        _WSUSmanufacturer = value;
                    }
                }
                get
                {
                    return _WSUSmanufacturer;
                }
            }
            public string WSUSTitle
            {
                set
                {
                    if (value != "")
                    {
                        _WSUStitle = value;
                    }
                }
                get
                {
                    return _WSUStitle;
                }
            }
            public string WSUSPackageDescription
            {
                set
                {
                    if (value != "")
                    {
                        _WSUSpackagedescription = value;
                    }
                }
                get
                {
                    return _WSUSpackagedescription;
                }
            }
            public string WSUSPackageID
            {
                set
                {
                    if (value != "")
                    {
                        _WSUSpackageID = value;
                    }
                }
                get
                {
                    return _WSUSpackageID;
                }
            }
            public string WSUSState
            {
                set
                {
                    if (value != "")
                    {
                        _WSUSstate = value;
                    }
                }
                get
                {
                    return _WSUSstate;
                }
            }
            /// <summary>
            /// Kept as text only; the value is never parsed as a date here.
            /// </summary>
            public string WSUSPublishDate
            {
                set
                {
                    if (value != "")
                    {
                        _WSUSpublishdate = value;
                    }
                }
                get
                {
                    return _WSUSpublishdate;
                }
            }
        }
    }
}
