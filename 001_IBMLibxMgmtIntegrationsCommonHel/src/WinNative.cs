/*
 * Declares P/Invoke entry points into kernel32, advapi32 and netapi32 for reading the system time,
 * logging on and duplicating tokens, and querying workstation info. It also holds the enums whose
 * values these calls take and a helper that copies a returned workstation buffer into a struct.
 * Win32ErrorCode keeps error numbers to compare against the results of failed calls.
 */
using System;
using System.Runtime.InteropServices;

namespace IBM.Lib.xMgmtIntegrations.CommonHelpers
{
   //should try not to depend on any other classes rather than the native aspect
   public struct WinNativeAPIs
   {
      #region Native Windows APIs

      #region API for time/date related
      /// <summary>
      /// Fills the SYSTEMTIME with the current time in UTC, which is what the text helpers label it
      /// as.
      /// </summary>
      [DllImport("kernel32.dll", EntryPoint = "GetSystemTime")]
      public static extern void GetSystemTime(ref SYSTEMTIME sysTime );

      [DllImport("kernel32.dll", EntryPoint = "GetSystemTimeAsFileTime")]
      public static extern void GetSystemTimeAsFileTime( ref FILETIME pSystemTimeAsFileTime );

      /// <summary>
      /// Returns false when the FILETIME cannot be converted.
      /// </summary>
      [DllImport("kernel32.dll", EntryPoint = "FileTimeToSystemTime")]
      public static extern Boolean FileTimeToSystemTime([In] ref FILETIME pFileTime, out SYSTEMTIME lpSystemTime);
      #endregion

      #region API for logon
      [DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
      public static extern bool CloseHandle(IntPtr handle);

      /// <summary>
      /// SetLastError lets callers read the failure code with Marshal.GetLastWin32Error; the token
      /// returned in phToken must be closed with CloseHandle.
      /// </summary>
      [DllImport("advapi32.dll", EntryPoint = "LogonUser", SetLastError = true, CharSet = CharSet.Auto)]
      public static extern bool LogonUser(String pszUsername, String pszDomain, String pszPassword,
                                          int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

      /// <summary>
      /// The level argument takes an IMPERSONATION_LEVEL_e value cast to int; the duplicate handle
      /// also needs CloseHandle.
      /// </summary>
      [DllImport("advapi32.dll", EntryPoint = "DuplicateToken", SetLastError = true, CharSet = CharSet.Auto)]
      public static extern bool DuplicateToken(IntPtr ExistingTokenHandle,
                                               int SECURITY_IMPERSONATION_LEVEL, ref IntPtr DuplicateTokenHandle);

      /// <summary>
      /// Values for LogonUser's dwLogonType argument, passed as int.
      /// </summary>
      public enum LOGON_TYPE_e
      {
         Interactive = 2,
         Network = 3,
         Batch = 4,
         Service = 5,
         Unlock = 7,
         NetworkClearText = 8,
         NewCredentials = 9
      };

      /// <summary>
      /// Values for LogonUser's dwLogonProvider argument, passed as int.
      /// </summary>
      public enum LOGON_PROVIDER_e
      {
         Default = 0,
         WinNT35 = 1,
         WinNT40 = 2,
         WinNT50 = 3
      };

      public enum IMPERSONATION_LEVEL_e
      {
         Anonymous = 0,
         Identification = 1,
         Impersonation = 2,
         Delegation = 3
      };
      #endregion

      #region API for getting hostname
      /// <summary>
      /// Returns 0 on success; with level 100 the buffer holds a WKSTA_INFO_100 and must be
      /// released with NetApiBufferFree.
      /// </summary>
      [DllImport("netapi32.dll", EntryPoint = "NetWkstaGetInfo", CharSet = CharSet.Auto, SetLastError = true)]
      public static extern int NetWkstaGetInfo([MarshalAs(UnmanagedType.LPWStr)] string servername,
                                               int level, out IntPtr bufptr);

      [DllImport("netapi32.dll", EntryPoint = "NetApiBufferFree")]
      public static extern int NetApiBufferFree(IntPtr bufptr);

      /// <summary>
      /// Sequential layout keeps the fields in the native order so PtrToStructure reads them at the
      /// right offsets.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
      public struct WKSTA_INFO_100
      {
         public int wki100_platform_id;
         [MarshalAs(UnmanagedType.LPWStr)] public string wki100_computername;
         [MarshalAs(UnmanagedType.LPWStr)] public string wki100_langroup;
         public int wki100_ver_major;
         public int wki100_ver_minor;
      }

      #endregion
      #endregion
	
      #region helper methods
      /// <summary>
      /// Copies the fields and strings into managed memory, so the native buffer can be freed right
      /// after this call.
      /// </summary>
      public static WKSTA_INFO_100 PtrToWKSTA_INFO_100(IntPtr pBuffer)
      {
         return (WKSTA_INFO_100)Marshal.PtrToStructure(pBuffer, typeof(WKSTA_INFO_100));
      }
      #endregion
   }

   internal class Win32ErrorCode
   {
      // Win32 error code
      public const int NoSuchDomain = 1355; //0x0000054B
      public const int InvalidWorkstation = 1329; //0x00000531
      public const int NoLogonServers = 1311; //0x0000051F

      // WBEM error codes
      public const UInt32 WbemLocalCredentials = 0x80041064;
      public const UInt32 RPCServerUnavailable = 0x800706BA;
   }
}
