/*
 * Keeps a trial start time in HKLM\SOFTWARE registry values, stored as a decimal UTC tick count
 * whose digits are swapped through a lookup table and then Base64 encoded from default-code-page
 * bytes. UpdateInstallTime is the entry point: it first writes the current time under the product
 * key, then, if a first flag exists under the flag key, puts that older time back while it lies in
 * the past and within the trial length, and refreshes a second flag. Reads hand their results over
 * through the FlagVaule and SecondFlagValue fields, so the lookups must run before those fields
 * are used.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Microsoft.Win32;
namespace IBM.SysMgmt.Trial
{
    class InitTrialInformation
    {
        /// <summary>
        /// Compared against TimeSpan.Days, which counts whole days, so a gap of 90 days and 23
        /// hours still falls inside the trial.
        /// </summary>
        private const int TotalTrialDays = 90;
        private const string KeyInstallTime = "TrialActivationKey";
        /// <summary>
        /// Raw Base64 text of the first flag, set only by HasBeenInstalled; it stays empty when no
        /// flag was found.
        /// </summary>
        private String FlagVaule = String.Empty;
        /// <summary>
        ///  编码错谁，需要编码对应关系如下
        /// </summary>
        private char[] EncodeCode = { '1', '5', '0', '2', '6', '8', '3', '9', '7', '4' };
        /// <summary>
        /// Inverse of EncodeCode: for every digit d, looking up EncodeCode[d] here gives d back, so
        /// DecodeString undoes EncodeString.
        /// </summary>
        private char[] DecodeCode = { '2', '0', '3', '6', '9', '1', '4', '8', '5', '7' };
        /// <summary>
        /// Raw Base64 text of the second flag, set only by GetSecondFlagTime.
        /// </summary>
        private String SecondFlagValue = String.Empty;

        public InitTrialInformation()
        {
        }
        public void UpdateInstallTime(string flagpath, string flagdecode, string productregpath)
        {
            // The value names under flagpath are not flagdecode itself but the Base64 of its
            // bytes; the second name appends "E" before encoding, so the two names differ.
            byte[] Encoded1 = System.Text.Encoding.Default.GetBytes(flagdecode);
            String DeFlag1 = Convert.ToBase64String(Encoded1);
            String SecondFlagDecode = flagdecode + "E";
            byte[] Encoded2 = System.Text.Encoding.Default.GetBytes(SecondFlagDecode);
            String DeFlag2 = Convert.ToBase64String(Encoded2);
            // Runs before the flag check, so the product key always gets the current time first;
            // the branch below may then overwrite it with the older stored flag.
            InitSetupTime(productregpath);
            if (HasBeenInstalled(flagpath, DeFlag1))
            {
                // Must follow HasBeenInstalled, which has just filled FlagVaule for the decoding
                // on the next lines.
                bool DualSignSuc = GetSecondFlagTime(flagpath, DeFlag2);
                byte[] bb = Convert.FromBase64String(FlagVaule);//获得字符串的二进制数据
                String TTT = Encoding.Default.GetString(bb);//再把二进制数据 转换回字符串
                long oldFlagLong = 0;
                if (DualSignSuc)
                {
                    byte[] bb0 = Convert.FromBase64String(SecondFlagValue);//获得字符串的二进制数据
                    String TTT1 = Encoding.Default.GetString(bb0);//再把二进制数据 转换回字符串
                    String TTT2 = DecodeString(TTT1);
                    oldFlagLong = Convert.ToInt64(TTT2);
                }
                else
                {
                    // Without a second flag, the previous second-flag time is taken as now, so the
                    // check further down compares the clock against a moment only just before it.
                    oldFlagLong = DateTime.UtcNow.Ticks;
                }
                // Any exception from decoding or parsing the first flag, or from the registry
                // writes, is swallowed, leaving whatever was already written in place.
                try
                {
                    String TTT0 = DecodeString(TTT);
                    long installTimeLong = Convert.ToInt64(TTT0);
                    TimeSpan installTimeSpan = new TimeSpan(installTimeLong);
                    TimeSpan currentspan = new TimeSpan(DateTime.UtcNow.Ticks);
                    // Duration makes the gap absolute, so a stored time in the future can also
                    // pass the day check; the tick comparison below then keeps it from being
                    // restored.
                    TimeSpan diff = currentspan.Subtract(installTimeSpan).Duration();
                    if (diff.Days <= TotalTrialDays)
                    {
                        // Example: a flag written 30 days ago gives diff.Days 30 and a tick count
                        // below now, so the product key gets the old flag text back, replacing the
                        // time InitSetupTime just wrote.
                        if (DateTime.UtcNow.Ticks > installTimeLong)
                        {
                            object keyValue = FlagVaule;
                            TrySetLocalSoftwareRegistryKeyValue(productregpath, KeyInstallTime, keyValue);
                        }
                    }
                    // The second flag is refreshed only when now is later than the time it held,
                    // so a clock set backwards leaves the stored value unchanged.
                    if (DateTime.UtcNow.Ticks > oldFlagLong)
                    {
                        String ABC = DateTime.UtcNow.Ticks.ToString();
                        String SSS = EncodeString(ABC);
                        object SSSS3 = ConverStrToBase64(SSS);
                        TrySetLocalSoftwareRegistryKeyValue(flagpath, DeFlag2, SSSS3);
                    }
                }
                catch (System.Exception ex)
                {
                }
            }
            else
            {
                // No first flag: only the second flag gets the current time, and the product key
                // keeps the time InitSetupTime wrote.
                String ABC = DateTime.UtcNow.Ticks.ToString();
                String SSS = EncodeString(ABC);
                object SSSS3 = ConverStrToBase64(SSS);
                TrySetLocalSoftwareRegistryKeyValue(flagpath, DeFlag2, SSSS3);
            }
        }

        private void InitSetupTime(string productregpath)
        {
            //设置安装时间戳
            String ABC = DateTime.UtcNow.Ticks.ToString();
            String SSS = EncodeString(ABC);
            object SSSS = ConverStrToBase64(SSS);
            TrySetLocalSoftwareRegistryKeyValue(productregpath, KeyInstallTime, SSSS);
        }

        /// <summary>
        /// Reports whether the second flag exists; on success the value is left in SecondFlagValue
        /// rather than returned.
        /// </summary>
        private bool GetSecondFlagTime(string regpath, string keyname)
        {
            object oldkeyvalue;
            bool result = TryGetLocalSoftwareRegistryKeyValue(regpath, keyname, out oldkeyvalue);
            if (result)
            {
                SecondFlagValue = oldkeyvalue.ToString();
            }
            return result;
        }

        /// <summary>
        /// On success the raw value is kept in FlagVaule for UpdateInstallTime to decode.
        /// </summary>
        public bool HasBeenInstalled(string regpath, string keyname)
        {
            object oldkeyvalue;
            bool result = TryGetLocalSoftwareRegistryKeyValue(regpath, keyname, out oldkeyvalue);
            if (result)
            {
                FlagVaule = oldkeyvalue.ToString();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Stores the current time, encoded the same way as InitSetupTime, under any given key path
        /// and value name.
        /// </summary>
        public void WriteInstallationFlag(string regpath, string keyname)
        {
            String ABC = DateTime.UtcNow.Ticks.ToString();
            String SSS = EncodeString(ABC);
            object SSSS3 = ConverStrToBase64(SSS);
            TrySetLocalSoftwareRegistryKeyValue(regpath, keyname, SSSS3);
        }
        /// <summary>
        /// Returns the Base64 text as object so it can go straight to SetValue, which stores it as
        /// a string value.
        /// </summary>
        private object ConverStrToBase64(string strSrc)
        {
            byte[] Encoded1 = System.Text.Encoding.Default.GetBytes(strSrc);
            String SSSS2 = Convert.ToBase64String(Encoded1);
            object SSSS3 = SSSS2;
            return SSSS3;
        }

        /// <summary>
        /// Replaces each character c with EncodeCode[c - '0']; a character outside '0' to '9' gives
        /// an index outside the table, the exception is caught and that character is dropped.
        /// </summary>
        private string EncodeString(string src)
        {
            string dst = string.Empty;
            for (int i = 0; i < src.Length; i++)
            {
                try
                {
                    char k1 = src[i];
                    int kk1 = k1 - '0';
                    dst = dst + this.EncodeCode[kk1];
                }
                catch (System.Exception ex)
                {
                }
            }
            return dst;
        }
        /// <summary>
        /// Non-digits are dropped the same way; an input with no digits gives an empty string,
        /// which Convert.ToInt64 then rejects with a FormatException.
        /// </summary>
        private string DecodeString(string src)
        {
            string dst = string.Empty;
            for (int i = 0; i < src.Length; i++)
            {
                try
                {
                    char k1 = src[i];
                    int kk1 = k1 - '0';
                    dst = dst + this.DecodeCode[kk1];
                }
                catch (System.Exception ex)
                {
                }
            }
            return dst;
        }
        /// <summary>
        /// Looks under HKLM\SOFTWARE first, then under HKLM\SOFTWARE\Wow6432Node; the first
        /// non-null value found wins.
        /// </summary>
        private bool TryGetLocalSoftwareRegistryKeyValue(string regPath, string regkeyName, out object regkeyValue)
        {
            regkeyValue = null;
            if (TryGetLocalSoftwareRegistryKeyValue(regPath, regkeyName, false, out regkeyValue))
            {
                return true;
            }
            if (TryGetLocalSoftwareRegistryKeyValue(regPath, regkeyName, true, out regkeyValue))
            {
                return true;
            }
            return false;
        }
        private bool TryGetLocalSoftwareRegistryKeyValue(string regPath, string regkeyName, bool underWow6432Node, out object regkeyValue)
        {
            regkeyValue = null;
            RegistryKey regkeyParent = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE");
            if (regkeyParent == null)
            {
                return false;
            }
            if (underWow6432Node)
            {
                regkeyParent = regkeyParent.OpenSubKey("Wow6432Node");
                if (regkeyParent == null)
                {
                    return false;
                }
            }
            // A missing subkey and a missing value both report false, with regkeyValue left null.
            RegistryKey regkey = regkeyParent.OpenSubKey(regPath);
            if (regkey != null)
            {
                object o = regkey.GetValue(regkeyName);
                if (o != null)
                {
                    regkeyValue = o;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Falls back to Wow6432Node only when the write under SOFTWARE returns false.
        /// </summary>
        private bool TrySetLocalSoftwareRegistryKeyValue(string regPath, string regkeyName, object regkeyValue)
        {
            if (TrySetLocalSoftwareRegistryKeyValue(regPath, regkeyName, false, regkeyValue))
            {
                return true;
            }
            if (TrySetLocalSoftwareRegistryKeyValue(regPath, regkeyName, true, regkeyValue))
            {
                return true;
            }
            return false;
        }
        private bool TrySetLocalSoftwareRegistryKeyValue(string regPath, string regkeyName, bool underWow6432Node, object regkeyValue)
        {
            RegistryKey regkeyParent = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE");
            if (regkeyParent == null)
            {
                return false;
            }
            if (underWow6432Node)
            {
                regkeyParent = regkeyParent.OpenSubKey("Wow6432Node");
                if (regkeyParent == null)
                {
                    return false;
                }
            }
            // Opened writable but never created: if regPath does not already exist, nothing is
            // written and false is returned.
            RegistryKey regkey = regkeyParent.OpenSubKey(regPath, true);
            if (regkey != null)
            {
                regkey.SetValue(regkeyName, regkeyValue);
                return true;
            }
            return false;
        }
    }
}
