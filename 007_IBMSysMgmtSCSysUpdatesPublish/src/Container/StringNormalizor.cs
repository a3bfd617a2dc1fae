/*
 * Normalizes strings from update descriptors with static, independent methods. They clean up
 * whitespace, pad versions to four dot-separated numeric segments, and cut update id strings into
 * version, build number and key parts at the positions of '-', '(' and '_'.
 */
using System;
using System.Text.RegularExpressions;
using IBM.SysMgmt.Common.Log;

namespace IBM.SysMgmt.SC.SysUpdates.Container
{
    public class StringNormalizor
    {
        private static ILog log = LogManager.GetLogObject("common");

        /// <summary>
        /// regularize a string 'target'
        /// convert all space|\t|\r|\n to single space
        /// </summary>
        /// <param name="target">a string where we do regualrized</param>
        /// <returns>a string regularized</returns>
        public static string RegularStringBySpace(string target)
        {
            string t = target.Replace("\t", " ");
            t = t.Replace("\r", " ");
            t = t.Replace("\n", " ");
            // Runs of spaces, including those made by the replacements above, collapse to one: "a
            // \t\r\nb" gives "a b", and leading or trailing whitespace stays as a single space.
            Regex reg = new Regex("( )+");
            t = reg.Replace(t, " ");

            return t;
        }

        /// <summary>
        /// similar to 'RegularStringBySpace', but removes \t|\r|\n instead of replacing them with a space
        /// </summary>
        /// <see cref="RegularStringBySpace(string)"/>
        public static string RegularStringByDeletion(string target)
        {
            // Spaces are left as they are, so "a \r\nb" gives "a b" and "a\r\nb" gives "ab".
            string t = target.Replace("\t", "");
            t = t.Replace("\r", "");
            t = t.Replace("\n", "");

            return t;
        }

        public static string VersionNormalize(string v)
        {
            // An empty version is taken as "0", so it comes out as "0.0.0.0".
            string converted = v.Length == 0 ? "0" : null;

            //lower case
            int i;
            for (i = 0; i < v.Length; i++)
            {
                if (Char.IsLetter(v[i]))
                {
                    char c = Char.ToLower(v[i]);
                    converted = converted + (c - 'a' + 10);
                }
                else
                {
                    converted = converted + v[i];
                }
            }

            converted = converted.Replace('_', '.');
            converted = converted.Replace('-', '.');

            string normalized = null;
            int dot_count = 0;
            int segment_length = 0;
            for (int j = 0; j < converted.Length; j++)
            {
                if (converted[j] != '.')
                {
                    segment_length++;
                    if (segment_length <= 5)
                        normalized += converted[j];
                }
                else
                {
                    segment_length = 0;
                    dot_count++;
                    normalized += '.';
                }
            }

            for (int l = dot_count; l < 3; l++)
                normalized += ".0";

            log.Info("Version normalize: " + v + " -> " + normalized);
            return normalized;
        }

        /// <summary>
        /// Returns the text after the first '-', else the text between the first '(' and the last
        /// character, else "0": "x_1-v2" gives "v2" and "x_1_(123)" gives "123".
        /// </summary>
        public static string BuildNumExtract(string v)
        {
            if (null == v)
                return "0";

            int t = v.IndexOf('-');
            if (-1 == t)
            {
                t = v.IndexOf('(');
                if (-1 != t)
                {
                    //m57_outofband_6_20_0_9065_(10092010)
                    return v.Substring(t + 1, v.Length - t - 2);
                }
                return "0";
            }

            //CNLM36_Chipkill_DIMM_LUT_v2.5_[10092010]-v2.5
            return v.Substring(t + 1);
        }

        /// <summary>
        /// Counterpart of BuildNumExtract. It returns the text before the first '-', else before
        /// the first '(', else the whole string, so "x_1-v2" gives "x_1" and "x_1_(123)" gives
        /// "x_1_".
        /// </summary>
        public static string VersionExtract(string v)
        {
            if (null == v)
                return "0.0.0.0";

            int t = v.IndexOf('-');
            if (-1 == t)
            {
                t = v.IndexOf('(');
                if (-1 != t)
                {
                    //m57_outofband_6_20_0_9065_(10092010)
                    return v.Substring(0, t);
                }
                return v;
            }

            //CNLM36_Chipkill_DIMM_LUT_v2.5_[10092010]-v2.5
            return v.Substring(0, t);
        }

        /// <summary>
        /// Returns what follows the first '-' in the segment between the third and fourth
        /// underscores: "a_b_c_x-1.2_e" gives "1.2". Fewer than four underscores, or no '-' in that
        /// segment, throws.
        /// </summary>
        public static string UXSPVersionExtract(string v)
        {
            int i = 0;
            int segment_start = 0;
            int count = 0;
            // The search starts at index 1, so an underscore in the very first position is not
            // counted.
            while (i != -1 && count < 4)
            {
                segment_start = i + 1;
                i = v.IndexOf('_', segment_start);
                if (-1 != i)
                    count++;
            }
            if (4 != count)
                throw new Exception("Could not Get Version from UXSP UpdateID: " + v);

            string s = v.Substring(segment_start, i - segment_start);
            i = s.IndexOf('-');
            if (-1 != i)
                return s.Substring(i + 1);
            else
                throw new Exception("Could not find version info from " + s);
        }

        /// <summary>
        /// When version occurs in updateID, returns the text before it minus the one separator in
        /// front: "abc_def_1.0" with "1.0" gives "abc_def". Otherwise it returns the text before
        /// the third underscore, so "a_b_c_d" gives "a_b_c", and fewer than three underscores
        /// throws.
        /// </summary>
        public static string UpdateKeyExtract(string updateID, string version)
        {
            int i;
            if (null != version)
            {
                i = updateID.IndexOf(version);
                if (-1 != i)
                    return updateID.Substring(0, i - 1);
            }

            i = -1;
            int j = 0;
            int count = 0;
            do
            {
                i = updateID.IndexOf('_', j);
                j = i + 1;
                if (-1 != i)
                    count++;
            } while (i != -1 && count < 3);
            if (3 != count)
                throw new Exception("Could not Get UpdateKey from UpdateID: " + updateID);
            return updateID.Substring(0, i);
        }
    }
}
