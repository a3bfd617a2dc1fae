/*
 * Wraps one static HKEY_LOCAL_MACHINE subkey shared by all callers: SetTargetPath opens or creates
 * it, SetKeyValue and GetValue use it, and CloseTargetPath releases it, so calls must follow that
 * order.
 */
using Microsoft.Win32;

namespace IBM.SystemUpdate.SUAP.Log
{
	public class RegistryEdit
	{
		static Microsoft.Win32.RegistryKey reg_key;
		public static void SetTargetPath(string path)
		{
			reg_key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(path);
		}
		public static void SetKeyValue(string key, string value)
		{
			reg_key.SetValue(key,value);
		}
		public static string GetValue(string key)
		{
			// Returns null when the value is absent; a non-string value makes the cast throw.
			return (string)reg_key.GetValue(key);
		}
		public static void CloseTargetPath()
		{
			reg_key.Close();
		}
	}
}
