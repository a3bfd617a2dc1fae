using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Text;
using Microsoft.Win32;

namespace IBM.Lib.xMgmtIntegrations.CommonHelpers
{
   public static class GeneralHelper
   {
      /// <summary>
      /// True for an empty name, "localhost", ".", the loopback addresses and this machine's
      /// names.
      /// </summary>
      public static bool IsLocalHost(string sHostName)
      {
         if (string.IsNullOrEmpty(sHostName) || "." == sHostName
             || "localhost".Equals(sHostName, StringComparison.OrdinalIgnoreCase))
            return true;

         IPAddress address;
         if (IPAddress.TryParse(sHostName, out address))
            return IPAddress.IsLoopback(address);

         return new LocalHostNames().Contains(sHostName);
      }

      /// <summary>
      /// "Type.Method" of the frame nCallFramesBack above the caller of this method.
      /// </summary>
      public static string GetCallerName(int nCallFramesBack)
      {
         MethodBase method = new StackFrame(1 + nCallFramesBack).GetMethod();
         if (null == method)
            return "<N/A>";
         return ((null == method.DeclaringType) ? "" : method.DeclaringType.Name + ".") + method.Name;
      }

      public static string ToHex(uint nValue)
      {
         return "0x" + nValue.ToString("X8");
      }

      public static byte[] GetBytes(string sText)
      {
         return Encoding.ASCII.GetBytes(sText);
      }

      public static string GetString(byte[] abText)
      {
         return Encoding.ASCII.GetString(abText);
      }
   }

   public static class RegKeyHelper
   {
      /// <summary>
      /// The hive of this machine, or the remote registry of sServer.
      /// </summary>
      public static RegistryKey OpenBaseKey(string sServer, RegistryHive hive)
      {
         if (GeneralHelper.IsLocalHost(sServer))
            return RegistryKey.OpenBaseKey(hive, RegistryView.Default);
         return RegistryKey.OpenRemoteBaseKey(hive, sServer);
      }

      /// <summary>
      /// True when the key is the base key of a hive (its name has no subkey part).
      /// </summary>
      public static bool IsLocalBaseKeyHive(RegistryKey key)
      {
         return (null != key) && (key.Name.IndexOf('\\') < 0);
      }
   }

   public static class ABXformGlobal
   {
      /// <summary>
      /// Binary to ASCII transform of the values kept in the registry.
      /// </summary>
      public static class Base64
      {
         public static string B2A(byte[] abData)
         {
            return Convert.ToBase64String(abData);
         }

         public static byte[] A2B(string sData)
         {
            return Convert.FromBase64String(sData);
         }
      }
   }

   public static class SecurityHelper
   {
      /// <summary>
      /// "DOMAIN\user" gives "DOMAIN", "user@domain" gives "domain", and a bare name "".
      /// </summary>
      public static string DomainOfUserName(string sUserName)
      {
         if (string.IsNullOrEmpty(sUserName))
            return "";
         int nIndex = sUserName.IndexOf('\\');
         if (0 <= nIndex)
            return sUserName.Substring(0, nIndex);
         nIndex = sUserName.LastIndexOf('@');
         if (0 <= nIndex)
            return sUserName.Substring(nIndex + 1);
         return "";
      }
   }
}
