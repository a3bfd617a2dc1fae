/*
 * Static yes-or-no checks for user input: port-style numbers, host names or IPv4 addresses, user
 * names, directory and file existence, and blank strings. The methods share no state, so callers
 * may use them in any order. isInt16Number and hasFilePath catch exceptions and return false.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility
{
    /// <summary>
    ///this class supporting fuction for validating various inputs.
    /// </summary>
    public class Validator
    {

        #region is int tpye

        /// <summary>
        /// check if the str is a number from 1 to 65535
        /// </summary>
        public static bool isInt16Number(string str)
        {
            try
            {
                // Only a run of digits passes, so signs, spaces and decimals fail here. A null str
                // makes IsMatch throw, and the catch turns that into false.
                Regex regex = new Regex("^\\d+$");
                if(regex.IsMatch(str))
                {
                    // A digit run too long for Int32, such as "99999999999", throws
                    // OverflowException and ends in the catch as false.
                    int portNumber = Convert.ToInt32(str);
                    // The range is inclusive at both ends: "0" and "65536" give false, and "443"
                    // gives true.
                    if (portNumber >= 1 && portNumber <= 65535)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        #region is hostname

        /// <summary>
        /// 1. “A-Z” or “0-9” or “-”(1~63 characters),
        /// eg. 1.1.1.1 or old-address or bimm.new.company.com
        /// </summary>
        public static bool isHostName(string name)
        {
            //1. “A-Z” or “0-9” or “-”
            Regex regex = new Regex("[\\(\\:\\^\\)\\~\\!\\@\\`\\#\\%\\\\\\*\\+\\$\\|\\,\\&\\=\\'\\[\\\"\"\\]\\/\\<\\{\\;\\?\\>\\}]");
            // Any of the listed punctuation characters anywhere in the name rejects it before the
            // pattern checks run.
            if (regex.IsMatch(name))
            {
                return false;
            }
            // Matches names with no dot, such as "old-address": 1 to 63 letters, digits or
            // hyphens, then up to three more runs of letters or digits.
            regex = new Regex("^[A-Za-z0-9\\-]{1,63}([A-Za-z0-9]{1,63}){0,3}$");
            if (regex.IsMatch(name))
            {
                return true;
            }

            //2. IP address check
            regex = new Regex("^((?:(?:25[0-5]|2[0-4]\\d|[01]?\\d?\\d)\\.){3}(?:25[0-5]|2[0-4]\\d|[01]?\\d?\\d))$");
            if (regex.IsMatch(name))
            {
                return true;
            }

            //3.
            regex = new Regex("^[A-Za-z0-9\\-]{1,63}(.[A-Za-z0-9]{1,63}){0,3}$");
            // Accepts a first label of letters, digits or hyphens, followed by up to three
            // segments of one character plus 1 to 63 letters or digits, as in
            // "bimm.new.company.com".
            if (regex.IsMatch(name))
            {
                return true;
            }

            return false;
        }
        #endregion

        #region isUserName
        public static bool isUserName(String name)
        {
            //beware of null pointer exception
            if (name == null)
            {
                return false;
            }
            // Trimming first means a name made only of spaces counts as missing.
            String  str = name.Trim();
            if(String.IsNullOrEmpty(str))
            {
                return false;
            } 
            return true;
        }
        #endregion

        #region isPassword
        public static bool isPassword(String name)
        {
            return true;
        }

        #endregion

        #region is file path
        /// <summary>
        /// Dose the path exist ;
        /// </summary>
        public static bool isFilePath(string path)
        {
            // Tests for a directory, so a path to an existing file returns false.
            return System.IO.Directory.Exists(path);
        }
        #endregion

        #region is empty
        /// <summary>
        /// Are there no characters in this string instance?
        /// </summary>
        public static bool isEmpty(String str)
        {
            return str.Trim().Length <= 0;
        }
        #endregion

        #region is file   
        public static bool isFile(String path)
        {
            return File.Exists(path);
        }

        /** Dose the path exist. */
        public static bool hasFilePath(String filename)
        {
            try
            {
                FileInfo file = new FileInfo(filename);
                // An empty or malformed filename makes FileInfo throw, which gives false.
                // Otherwise only the containing directory must exist, not the file itself.
                return Directory.Exists(file.DirectoryName);
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region authorized
        /// <summary>
        /// Dose the user have authorized.
        /// </summary>
        public static bool IsAuthorized()
        {
            return true;
        }

        #endregion

        #endregion
    }
}
