/*
 * Converts between FILETIME structures, their 64-bit tick counts and "yyyy-MM-dd
 * HH:mm:ss.fff(UTC)" text, reads the current UTC time through the WinNativeAPIs imports, and
 * counts whole days since the 1970 epoch. The values for 1970 and for one day are computed once
 * from DateTime.ToFileTimeUtc, in 100-nanosecond ticks since 1601, and the day helpers add or
 * divide by them. The text helpers go from FILETIME to SYSTEMTIME to a zero-padded string.
 */
using System;
using System.Runtime.InteropServices;

namespace IBM.Lib.xMgmtIntegrations.CommonHelpers
{
   public class TimeHelper
   {
      /// <summary>
      /// Ticks from 1601 to 1970 UTC, 116444736000000000; FileTimeUInt64OfDaysSince1970 and
      /// NumDaysSince1970AsOfNow both offset by it.
      /// </summary>
      public static readonly UInt64 FileTimeUInt64Of1970
            #region value
                  = (UInt64)( (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).ToFileTimeUtc() );
            #endregion

      /// <summary>
      /// One day in ticks: 86,400 seconds × 10,000,000 = 864,000,000,000.
      /// </summary>
      public static readonly UInt64 FileTimeUInt64Of1Day
            #region value
                  = (UInt64)((new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc)).ToFileTimeUtc()) 
                     - (UInt64)((new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).ToFileTimeUtc());
            #endregion
      /// <summary>
      /// Static initializers run in text order, so these two read the UInt64 fields above after
      /// they are already set.
      /// </summary>
      public static readonly FILETIME FileTimeOf1970 = UInt64ToFileTime( FileTimeUInt64Of1970 );
      public static readonly FILETIME FileTimeOf1Day = UInt64ToFileTime( FileTimeUInt64Of1Day );

      #region helper
      public static UInt64 FileTimeToUInt64(FILETIME fileTime)
      {
         // Joins the high and low halves; the mask keeps the low half to 32 bits so it adds only
         // into bits 0 to 31. Example: high 1 and low 5 give 4,294,967,301.
         return ((UInt64)fileTime.dwHighDateTime << 32) + (fileTime.dwLowDateTime & 0xFFFFFFFFu);
      }

      public static FILETIME UInt64ToFileTime(UInt64 fileTimeUInt64)
      {
         FILETIME fileTime = new FILETIME();
         // The shift takes the top 32 bits and the mask the bottom 32, the inverse of
         // FileTimeToUInt64.
         fileTime.dwHighDateTime = (uint)(fileTimeUInt64 >> 32);
         fileTime.dwLowDateTime  = (uint)(fileTimeUInt64 & 0x0FFFFFFFFu);

         return fileTime;
      }

      public static SYSTEMTIME FileTimeToSystemTime(FILETIME fileTime)
      {
         SYSTEMTIME systemTime;
         WinNativeAPIs.FileTimeToSystemTime(ref fileTime, out systemTime);
         return systemTime;
      }

      public static string FileTimeToTextInUTC(FILETIME fileTime)
      {
         return SystemTimeToTextInUTC(FileTimeToSystemTime(fileTime));
      }

      public static string SystemTimeToTextInUTC(SYSTEMTIME sysTime)
      {
         // Pads the year to four digits, milliseconds to three and the rest to two, so wMonth 3
         // becomes "03" and wMilliseconds 7 becomes "007"; the fields are printed as given, so the
         // text is UTC only when they are.
         return sysTime.wYear.ToString("0000") + "-"
                  + sysTime.wMonth.ToString("00") + "-"
                  + sysTime.wDay.ToString("00") + " "
                  + sysTime.wHour.ToString("00") + ":"
                  + sysTime.wMinute.ToString("00") + ":"
                  + sysTime.wSecond.ToString("00") + "."
                  + sysTime.wMilliseconds.ToString("000")
                  + "(UTC)";
      }

      public static FILETIME GetCurrentTimeAsFileTime()
      {
         FILETIME systemTimeAsFileTime = new FILETIME();
         WinNativeAPIs.GetSystemTimeAsFileTime(ref systemTimeAsFileTime);
         return systemTimeAsFileTime;
      }

      public static UInt64 GetCurrentTimeAsFileTimeUInt64()
      {
         return FileTimeToUInt64(GetCurrentTimeAsFileTime());
      }

      /// <summary>
      /// Reads SYSTEMTIME straight from GetSystemTime instead of going through FILETIME, giving the
      /// same text form.
      /// </summary>
      public static string GetCurrentTimeAsTextInUTC()
      {
         SYSTEMTIME systemTime = new SYSTEMTIME();
         WinNativeAPIs.GetSystemTime(ref systemTime);
         return SystemTimeToTextInUTC(systemTime);
      }
      #endregion

      #region calculating time interval
      /*
       * return in format that matches CommonFileTime, where 1 == 100-nanosecond interval (= 10,000,000 intervals per second)
       */
      
      public static UInt64 FileTimeUInt64OfDaysSince1970(UInt32 nDaysSince1970)
      {
         // Example: nDaysSince1970 = 2 gives the 1970 ticks plus 1,728,000,000,000, which is
         // midnight UTC two days after the epoch.
         return FileTimeUInt64Of1970 + FileTimeUInt64Of1Day * (UInt64)nDaysSince1970;
      }

      public static FILETIME FileTimeOfDaysSince1970(UInt32 nDaysSince1970)
      {
         return UInt64ToFileTime( FileTimeUInt64OfDaysSince1970(nDaysSince1970) );
      }
      
      public static UInt32 NumDaysSince1970AsOfNow() 
      {
         // Integer division truncates, so a moment 1.5 days after the epoch counts as 1.
         UInt64 nDaysSince1970 = (GetCurrentTimeAsFileTimeUInt64() - FileTimeUInt64Of1970) / FileTimeUInt64Of1Day;
         // Clamps to the largest UInt32 instead of letting the cast wrap.
         if (UInt32.MaxValue < nDaysSince1970)
         {
            return UInt32.MaxValue;
         }
         return (UInt32)nDaysSince1970;
      }
      #endregion
   }
}
