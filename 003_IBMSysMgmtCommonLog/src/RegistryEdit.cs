/*
 * Wraps one static current registry key under HKEY_LOCAL_MACHINE. Opening or creating a path first
 * closes the previous key, then replaces it. Calls must follow the order Open or Set, then
 * GetValue or SetKeyValue, then CloseTargetPath, as LogManager.GetLogObject does.
 */
using Microsoft.Win32;

namespace IBM.SysMgmt.Common.Log
{
    public class RegistryEdit
    {
        private static RegistryKey reg_key;
        public static RegistryKey SetTargetPath(string path)
        {
            if (null != reg_key)
                reg_key.Close();
            reg_key = Registry.LocalMachine.CreateSubKey(path);
            return reg_key;
        }
        /// <summary>
        /// OpenSubKey returns null when the path is missing, and the later GetValue and SetKeyValue
        /// calls then return null.
        /// </summary>
        public static RegistryKey OpenTargetPath(string path)
        {
            if (null != reg_key)
                reg_key.Close();
            reg_key = Registry.LocalMachine.OpenSubKey(path, true);
            return reg_key;
        }

        public static string SetKeyValue(string key, string value)
        {
            if (reg_key != null)
            {
                reg_key.SetValue(key, value);
                return (string)reg_key.GetValue(key);
            }
            return null;
        }

        public static string GetValue(string key)
        {
            if (reg_key != null)
                return (string)reg_key.GetValue(key);
            return null;
        }

        public static void CloseTargetPath()
        {
            if (null != reg_key)
                reg_key.Close();
        }
    }
}
