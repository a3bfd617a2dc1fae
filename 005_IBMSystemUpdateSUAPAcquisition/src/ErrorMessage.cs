/*
 * Maps numeric error codes to localized message text obtained from LanguageManager. The public
 * ErrMsg property rebuilds the whole table on every read by calling GetErrorMessage. That call
 * replaces the shared static field and returns the new dictionary, so each reader gets its own
 * instance.
 */
using System.Collections.Generic;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SystemUpdate.SUAP.Acquisition
{
    /// <summary>
    /// Error message in dictionary
    /// </summary>
    public static class ErrorMessage
    {
        /// <summary>
        /// Holds the table from the most recent build; every ErrMsg read replaces it.
        /// </summary>
        private static Dictionary<int, string> errMsg;

        private static Dictionary<int, string> GetErrorMessage()
        {
            // Building a new dictionary each call repeats every message lookup, so the text is
            // whatever LanguageManager returns at that moment.
            errMsg = new Dictionary<int, string>();

            // Keys are sparse, 28 codes from 0 to 101 with gaps; an absent code such as 3 or 50
            // makes the indexer throw KeyNotFoundException, while TryGetValue does not.
            errMsg.Add(0, LanguageManager.GetMessage("Msg_00034"));
            errMsg.Add(1, LanguageManager.GetMessage("Msg_00035"));
            errMsg.Add(2, LanguageManager.GetMessage("Msg_00036"));
            errMsg.Add(10, LanguageManager.GetMessage("Msg_00037"));
            errMsg.Add(20, LanguageManager.GetMessage("Msg_00038"));
            errMsg.Add(30, LanguageManager.GetMessage("Msg_00039"));
            errMsg.Add(31, LanguageManager.GetMessage("Msg_00040"));
            errMsg.Add(32, LanguageManager.GetMessage("Msg_00041"));
            errMsg.Add(33, LanguageManager.GetMessage("Msg_00042"));
            errMsg.Add(34, LanguageManager.GetMessage("Msg_00043"));
            errMsg.Add(35, LanguageManager.GetMessage("Msg_00044"));
            errMsg.Add(40, LanguageManager.GetMessage("Msg_00045"));
            errMsg.Add(60, LanguageManager.GetMessage("Msg_00046"));
            errMsg.Add(61, LanguageManager.GetMessage("Msg_00047"));
            errMsg.Add(70, LanguageManager.GetMessage("Msg_00048"));
            errMsg.Add(71, LanguageManager.GetMessage("Msg_00049"));
            errMsg.Add(72, LanguageManager.GetMessage("Msg_00050"));
            errMsg.Add(73, LanguageManager.GetMessage("Msg_00051"));
            errMsg.Add(74, LanguageManager.GetMessage("Msg_00052"));
            errMsg.Add(75, LanguageManager.GetMessage("Msg_00053"));
            errMsg.Add(76, LanguageManager.GetMessage("Msg_00054"));
            errMsg.Add(77, LanguageManager.GetMessage("Msg_00055"));
            errMsg.Add(78, LanguageManager.GetMessage("Msg_00056"));
            errMsg.Add(79, LanguageManager.GetMessage("Msg_00057"));
            errMsg.Add(80, LanguageManager.GetMessage("Msg_00058"));
            errMsg.Add(91, LanguageManager.GetMessage("Msg_00059"));
            errMsg.Add(100, LanguageManager.GetMessage("Msg_00060"));
            errMsg.Add(101, LanguageManager.GetMessage("Msg_00061"));

            return errMsg;
        }

        /// <summary>
        /// Each read rebuilds all 28 entries, so reading it inside a loop repeats that work every
        /// time.
        /// </summary>
        public static Dictionary<int, string> ErrMsg
        {
            get { return GetErrorMessage(); }
        }
    }
}
