/*
 * Reports drive free space, drive total size and recursive directory size as display strings. Each
 * public method first checks the path with Validator.isFilePath and returns an empty string if the
 * check fails. Free space is shown in gigabytes to two decimals. Total and directory sizes are
 * split into whole GB, MB and KB parts.
 */
using System;
using System.IO;
namespace IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility
{
    public class DriverInfoManager
    {
        /// <summary>
        /// calculate drive free space
        /// </summary>
        /// <returns>drive free space in GB.  For example, "80.25 GB"</returns>
        public static string GetDriverFreeSpace(string path)
        {
            // Integer GB counts divide bytes by 1073741824 (1024^3), so 86167781376 free bytes
            // format as "80.25 GB".
            string strDriverFree = "";
            if(Validator.isFilePath(path) == false)
            {
                return string.Empty;
            }
           
            DriveInfo dinfo = new DriveInfo(path);
            float freeSizeValue = (float)dinfo.TotalFreeSpace;
            //(float)1073741824 (Byte) == (float)1GB
            strDriverFree = (freeSizeValue / (float)1073741824).ToString("f2") + " GB";
            return strDriverFree;
        }

        public static string  GetDriverTotalSpace(string path)
        {
            string strDriverTotal = "";
            if(Validator.isFilePath(path) == false)
            {
                return string.Empty;
            }

            DriveInfo dinfo = new DriveInfo(path);
            long totalSizeValue = dinfo.TotalSize;

            // For 1078987776 bytes this gives "1 GB 5 MB 3 KB ", with a trailing space; leftover
            // bytes under 1 KB are dropped.
            strDriverTotal = (totalSizeValue / 1073741824).ToString() + " GB " +
                (totalSizeValue / 1048576 % 1024).ToString() + " MB " + (totalSizeValue / 1024 % 1024).ToString() + " KB ";
                
            return strDriverTotal;
        }

        public static string GetDirectorySize(string path)
        {
            // A -1 from the helper means the path failed validation, and it becomes an empty
            // string here.
            long dirValue = getDirectorySize(path);
            if (dirValue == -1)
                return string.Empty;
            string strDirSize = (dirValue / 1073741824).ToString() + " GB " +
                (dirValue / 1048576 % 1024).ToString() + " MB " + (dirValue / 1024 % 1024).ToString() + " KB ";
            return strDirSize;
        }
        /// <summary>
        /// Adds up the lengths of the files directly in the directory, then recurses into each
        /// subdirectory. Every subdirectory path goes through the same validation.
        /// </summary>
        private static long getDirectorySize(string path)
        {
            long sizeValue = 0;
            if (Validator.isFilePath(path) == false)
            {
                return -1;
            }
            //get directory
            DirectoryInfo childDir = new DirectoryInfo(path);
            //walk through each file in this directory
            foreach (FileInfo fi in childDir.GetFiles())
            {
                sizeValue += fi.Length;
            }
            //recurively summ up the subdir files' size
            foreach (DirectoryInfo di in childDir.GetDirectories())
            {
                sizeValue += getDirectorySize(di.FullName);
            }
            return sizeValue;
        }    
     
    }
}
