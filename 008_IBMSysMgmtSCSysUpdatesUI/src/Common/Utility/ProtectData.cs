/*
 * Converts values to and from the Base64 form of their UTF-8 text. OutBoundConnectivity uses it
 * for its serialized Password.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility
{
    public static class ProtectData
    {
        private static byte[] optionalEntropy = { 0, 0, 0 };

        public static string Protect(Object data)
        {
            try
            {
                // Calling ToString on null data throws; the exception is caught, and the method
                // returns an empty string.
                byte[] toEncryptedArray = System.Text.UTF8Encoding.UTF8.GetBytes(data.ToString());
                return System.Convert.ToBase64String(toEncryptedArray);
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string unProtect(Object data)
        {
            try
            {
                // Example: "YWI=" returns "ab"; malformed Base64 or null input returns an empty
                // string.
                return System.Text.UTF8Encoding.UTF8.GetString(System.Convert.FromBase64String(data.ToString()));
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
