namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Configuration
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;

    /// <summary>
    /// The user's settings (repository, outbound connection, WSUS server, shown columns), stored in
    /// Preference.xml beside the program.
    /// </summary>
    public class Preference : IPersistence
    {
        public class LicenseInfo
        {
        }

        private string _localRepository;
        private OutBoundConnectivity _outBoundConnect;
        private WSUSSetting _wsusSetting;
        private string _uxspiVersion;
        private int _columnItemRule;
        private List<LicenseInfo> _licenseInfoList;

        public string LocalRepository
        {
            get { return _localRepository; }
            set { _localRepository = value; }
        }

        public OutBoundConnectivity OutBoundConnect
        {
            get { return _outBoundConnect; }
            set { _outBoundConnect = value; }
        }

        public WSUSSetting WSUSSetting
        {
            get { return _wsusSetting; }
            set { _wsusSetting = value; }
        }

        public string UXSPIVersion
        {
            get { return _uxspiVersion; }
            set { _uxspiVersion = value; }
        }

        /// <summary>
        /// Bits of the version columns shown (UIConstants.Show*Column); 0 when never saved.
        /// </summary>
        public int ColumnItemRule
        {
            get { return _columnItemRule; }
            set { _columnItemRule = value; }
        }

        public List<LicenseInfo> LicenseInfoList
        {
            get { return _licenseInfoList; }
            set { _licenseInfoList = value; }
        }

        /// <summary>
        /// True while the settings were never made, e.g. for a new object.
        /// </summary>
        public bool IsEmpty()
        {
            return _wsusSetting == null || _outBoundConnect == null || string.IsNullOrEmpty(_localRepository);
        }

        public string GetSerilizePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Preference.xml");
        }
    }
}
