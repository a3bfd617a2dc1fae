using System;
using System.Runtime.InteropServices;

namespace IBM.Lib.xMgmtIntegrations.CommonHelpers
{
   /// <summary>
   /// Win32 SYSTEMTIME, filled by GetSystemTime and FileTimeToSystemTime.
   /// </summary>
   [StructLayout(LayoutKind.Sequential)]
   public struct SYSTEMTIME
   {
      public ushort wYear;
      public ushort wMonth;
      public ushort wDayOfWeek;
      public ushort wDay;
      public ushort wHour;
      public ushort wMinute;
      public ushort wSecond;
      public ushort wMilliseconds;
   }

   /// <summary>
   /// Win32 FILETIME with unsigned halves; it hides System.Runtime.InteropServices.FILETIME,
   /// whose fields are int.
   /// </summary>
   [StructLayout(LayoutKind.Sequential)]
   public struct FILETIME
   {
      public uint dwLowDateTime;
      public uint dwHighDateTime;
   }

   /// <summary>
   /// A lower number is more severe; Silent lies below all, so a Silent filter logs nothing.
   /// The LFL_* names are the ones the licence management uses.
   /// </summary>
   public enum LOG_LEVEL_e
   {
      Silent = -1,
      Fatal = 0,
      Error = 1,
      Warning = 2,
      Vital = 3,
      Info = 4,
      Trace = 5,

      LFL_ERROR_ONLY = Error,
      LFL_WARNING = Warning,
      LFL_SUCCESS = Vital,
      LFL_GENERIC = Info,
      LFL_INFOMATIONAL = Trace
   };
}
