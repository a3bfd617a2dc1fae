using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace IBM.Lib.xMgmtIntegrations.CommonHelpers
{
   /// <summary>
   /// The names of this machine: the workstation's computer name and lan group (domain or
   /// workgroup), and its host names.
   /// </summary>
   public class LocalHostNames
   {
      private readonly List<string> m_names = new List<string>();

      public LocalHostNames()
      {
         m_names.Add(Environment.MachineName);
         try
         {
            m_names.Add(Dns.GetHostName());
            m_names.Add(Dns.GetHostEntry("").HostName);
         }
         catch { }

         IntPtr pBuffer = IntPtr.Zero;
         try
         {
            if (0 == WinNativeAPIs.NetWkstaGetInfo(null, 100, out pBuffer))
            {
               WinNativeAPIs.WKSTA_INFO_100 info = WinNativeAPIs.PtrToWKSTA_INFO_100(pBuffer);
               m_names.Add(info.wki100_computername);
               m_names.Add(info.wki100_langroup);
            }
         }
         catch { }
         finally
         {
            if (IntPtr.Zero != pBuffer) WinNativeAPIs.NetApiBufferFree(pBuffer);
         }
      }

      /// <summary>
      /// Matches a name, or the first label of a DNS name, without regard to case.
      /// </summary>
      public bool Contains(string sName)
      {
         if (string.IsNullOrEmpty(sName)) return false;
         foreach (string sEach in m_names)
         {
            if (string.IsNullOrEmpty(sEach)) continue;
            if (sEach.Equals(sName, StringComparison.OrdinalIgnoreCase)
                || sEach.Split('.')[0].Equals(sName.Split('.')[0], StringComparison.OrdinalIgnoreCase))
               return true;
         }
         return false;
      }
   }

   /// <summary>
   /// Logs a user on through LogonUser and hands out the token for impersonation.
   /// </summary>
   public class LogonAs : IDisposable
   {
      public static TraceLog TraceLog = CommonHelpers.TraceLog.Global;

      private IntPtr m_token = IntPtr.Zero;
      private IntPtr m_tokenDuplicate = IntPtr.Zero;
      private readonly string m_userName;

      public string UserName { get { return m_userName; } }

      /// <summary>
      /// Throws a Win32Exception when the logon fails.
      /// </summary>
      public LogonAs(string sUserName, string sPassword, WinNativeAPIs.LOGON_TYPE_e logonType)
      {
         m_userName = sUserName;
         string sDomain = SecurityHelper.DomainOfUserName(sUserName);
         string sUser = sUserName;
         if (sUserName.IndexOf('\\') >= 0) sUser = sUserName.Substring(sUserName.IndexOf('\\') + 1);
         else if (sUserName.LastIndexOf('@') >= 0) sDomain = null;   // UPN form goes as it is

         if (!WinNativeAPIs.LogonUser(sUser, string.IsNullOrEmpty(sDomain) ? null : sDomain, sPassword,
                                      (int)logonType, (int)WinNativeAPIs.LOGON_PROVIDER_e.Default, ref m_token)
             || !WinNativeAPIs.DuplicateToken(m_token, (int)WinNativeAPIs.IMPERSONATION_LEVEL_e.Impersonation,
                                              ref m_tokenDuplicate))
         {
            Win32Exception ex = new Win32Exception(Marshal.GetLastWin32Error());
            Dispose();
            throw new Exception(TraceLog.LogException(LOG_LEVEL_e.Error, "LogonAs: Failed to log on as '" + sUserName + "'", ex, 1), ex);
         }
         TraceLog.LogMsg(LOG_LEVEL_e.Trace, "LogonAs: Logged on as '" + sUserName + "'", 1);
      }

      ~LogonAs()
      {
         Dispose();
      }

      public WindowsImpersonationContext Impersonate()
      {
         return new WindowsIdentity(m_tokenDuplicate).Impersonate();
      }

      public void Dispose()
      {
         if (IntPtr.Zero != m_tokenDuplicate) { WinNativeAPIs.CloseHandle(m_tokenDuplicate); m_tokenDuplicate = IntPtr.Zero; }
         if (IntPtr.Zero != m_token) { WinNativeAPIs.CloseHandle(m_token); m_token = IntPtr.Zero; }
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Local work logs on interactively; remote work uses the credentials only for outbound
      /// access.
      /// </summary>
      public static WinNativeAPIs.LOGON_TYPE_e LogonTypeToUse(bool bIsLocalHost)
      {
         return bIsLocalHost ? WinNativeAPIs.LOGON_TYPE_e.Interactive : WinNativeAPIs.LOGON_TYPE_e.NewCredentials;
      }

      /// <summary>
      /// For local operations the user must be of this machine or of its domain; otherwise a
      /// Win32Exception with NoSuchDomain is thrown.
      /// </summary>
      public static void ValidateUserDomainForLocalOps(string sDomain, LocalHostNames localHostNames)
      {
         if (string.IsNullOrEmpty(sDomain) || "." == sDomain || localHostNames.Contains(sDomain))
            return;
         string sError = "LogonAs: Domain '" + sDomain + "' is not valid for local operations";
         TraceLog.LogMsg(LOG_LEVEL_e.Error, sError, 1);
         throw new Win32Exception(Win32ErrorCode.NoSuchDomain, sError);
      }
   }
}
