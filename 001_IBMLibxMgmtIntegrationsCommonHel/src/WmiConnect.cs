/*
 * Opens a WMI management scope on a named host, either remotely with explicit credentials or
 * locally, where a supplied user name can lead to impersonating that account on the calling
 * thread. The constructor picks the path: a host recognized as local, or a remote attempt that
 * fails with the local-credentials error code, goes through localWmiConnect, which drops the
 * connection options and connects to the bare namespace. Query then runs a WQL query against
 * whichever scope was connected. Local impersonation is held in a nested object that Dispose
 * undoes, so Dispose should run on the thread that built the instance.
 */
using System;
using System.Security.Principal;
using System.Management;

namespace IBM.Lib.xMgmtIntegrations.CommonHelpers
{

    public class WmiConnect : IDisposable
    {

        private static LocalHostNames m_localHostNames = new LocalHostNames();
        public static LOG_LEVEL_e LogFilterLevelBase = LOG_LEVEL_e.Trace;
        public static TraceLog TraceLog = CommonHelpers.TraceLog.Global;

        // class fields
        private string m_targetHost = null;
        public string TargetHost { get { return m_targetHost; } }

        private ConnectionOptions m_connOptions = null;
        private ManagementScope m_wmiScope = null;
        public ManagementScope WmiScope { get { return m_wmiScope; } }
        /// <summary>
        /// After a local connect the connection options are null, so this falls back to the
        /// impersonated logon's user name, or null when no logon was made.
        /// </summary>
        public string UserName { get { return (null != m_connOptions) ? m_connOptions.Username : ((null != m_localWmiOp.LogonAs) ? m_localWmiOp.LogonAs.UserName : null); } }
        internal class localWmiOp : IDisposable
        {
            /// <summary>
            /// Static, so it applies to every instance; when false, a local connection ignores the
            /// supplied user and password and runs as the current identity.
            /// </summary>
            public static bool ToImpersonate = false;
            public LogonAs LogonAs = null;
            public WindowsImpersonationContext Impersonated = null;

            public void Dispose()
            {
                // The impersonation is undone before the logon it came from is released.
                if (null != Impersonated) { Impersonated.Undo(); Impersonated = null; }
                if (null != LogonAs) { LogonAs.Dispose(); LogonAs = null; }
            }
        };
        private localWmiOp m_localWmiOp = new localWmiOp();

        public WmiConnect(String sComputerName, String sWmiNamespace, String sUserName, String sPassword)
        {
            m_targetHost     = sComputerName;
            m_connOptions = new ConnectionOptions();
            m_connOptions.Username = sUserName;
            m_connOptions.Password = sPassword;
            
            m_connOptions.Impersonation = ImpersonationLevel.Impersonate;
            // A null or empty namespace defaults here; for example, host "srv1" with no namespace
            // gives the scope path \\srv1\root\DEFAULT.
            if (string.IsNullOrEmpty(sWmiNamespace)) sWmiNamespace = @"root\DEFAULT";
            if (GeneralHelper.IsLocalHost(sComputerName))
                this.localWmiConnect(sUserName, sPassword, sWmiNamespace);
            else
            {
                try
                {
                    m_wmiScope = new ManagementScope(@"\\" + sComputerName + @"\" + sWmiNamespace, m_connOptions);
                    m_wmiScope.Connect();
                }
                catch (ManagementException xMgt)
                {
                    // Only this error code falls back to a local connection; any other
                    // ManagementException is rethrown as a plain Exception with the same message,
                    // keeping the original as its inner exception.
                    if ((uint)xMgt.ErrorCode == Win32ErrorCode.WbemLocalCredentials)
                    {
                        TraceLog.LogException(LOG_LEVEL_e.Info, "WmiConnect: Failed to new the MgmtScope or failed to connect to '" + sComputerName + "', expected for local WMI operations. Will connect to local WMI w/o user credential or by impersonation.", xMgt, null, 1);
                        this.localWmiConnect(sUserName, sPassword, sWmiNamespace);
                    }
                    else throw new Exception(xMgt.Message, xMgt);
                }
            }
        }

        // destructor: an impersonation can be undone only on its own thread (Dispose), so only
        // the logon is released here.
        ~WmiConnect()
        {
            if (null != m_localWmiOp.LogonAs) m_localWmiOp.LogonAs.Dispose();
        }

        /// <summary>
        /// Undoes the impersonation of a local connection; call it on the thread that connected.
        /// </summary>
        public void Dispose()
        {
            m_localWmiOp.Dispose();
            GC.SuppressFinalize(this);
        }

        private void localWmiConnect(String sUserName, String sPassword, String sWmiNamespace)
        {
            // Credentials are cleared so the local scope is built without connection options,
            // which is why the constructor's fallback path can succeed where the credentialed
            // attempt failed.
            m_connOptions = null;
            m_wmiScope = null;
            // An empty user name releases any earlier impersonation and logon, so the scope
            // connects as the thread's current identity.
            if (string.IsNullOrEmpty(sUserName)) m_localWmiOp.Dispose();
            else if (localWmiOp.ToImpersonate)
            {
                TraceLog.LogMsg(LOG_LEVEL_e.Vital, "localWmiConnect: Impersonating as '" + sUserName + "'...", 2);
                // The user's domain is checked against the local host names before any logon is
                // attempted.
                LogonAs.ValidateUserDomainForLocalOps(SecurityHelper.DomainOfUserName(sUserName), m_localHostNames);
                m_localWmiOp.LogonAs = new LogonAs(sUserName, sPassword, WinNativeAPIs.LOGON_TYPE_e.Interactive);
                // Impersonation stays active on the calling thread until Dispose, or a later call
                // with an empty user name.
                m_localWmiOp.Impersonated = m_localWmiOp.LogonAs.Impersonate();
                TraceLog.LogMsg(LOG_LEVEL_e.Trace, "localWmiConnect: Impersonated as '" + sUserName + "'", 2);
            }
            else
            {
                TraceLog.LogMsg(LOG_LEVEL_e.Vital, "localWmiConnect: User/password for '" + sUserName + "' ignored!!", 2);
            }
            // A namespace without a host prefix makes the scope resolve on the local machine.
            m_wmiScope = new ManagementScope(sWmiNamespace);
            m_wmiScope.Connect();
        }

        /// <summary>
        /// Query by based on the passed parameters
        /// </summary>
        /// <param name="sQuery">"Select * From Cim_ComputerSystem" or "Select * From Win32_ComputerSystem"</param>
        /// <returns>return a ManagementObjectCollection</returns>
        public ManagementObjectCollection Query(String sQuery)
        {
            ManagementObjectSearcher moSearcher = null;
            ManagementObjectCollection moCollection = null;
            try
            {
                ObjectQuery objQuery = new ObjectQuery(sQuery);
                moSearcher = new ManagementObjectSearcher(m_wmiScope, objQuery);
                moCollection = moSearcher.Get();
            }
            finally
            {
                // The searcher is disposed even if Get throws; the returned collection is not
                // disposed here, so the caller owns it.
                if (null != moSearcher) moSearcher.Dispose();
            }
            return moCollection;
        }
    }

}
