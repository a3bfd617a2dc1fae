/*
 * Decides whether an update's package files are present on disk before it is used. An individual
 * update is checked directly, while UXSP and sequence packages check every child in their
 * UpdateList and stop at the first one that fails. A package passes when its folder holds an .xml
 * file named by its ID plus at least one .exe, .zip or .uxz file with the same name.
 */
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using System.IO;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    internal static class FileConsistency
    {
        private const string EXE = ".exe";
        private const string XML = ".xml";
        private const string ZIP = ".zip";
        private const string UXZ = ".uxz";

        public static bool CheckUpdateConsistency(Update update)
        {
            // Starts true, so a package type the switch does not handle, or a bundle with an empty
            // UpdateList, counts as consistent.
            bool bUpdateConsistent = true;

            switch (update.Packagetype)
            {
                case PackageType.Individual:
                    {
                        bUpdateConsistent = CheckPackageConsistency(update.ID, update.FolderPath);
                        break;
                    }
                case PackageType.UXSP:
                    {
                        foreach (Update childUpdate in update.UpdateList)
                        {
                            // One child with missing files makes the whole bundle inconsistent, so
                            // the loop stops checking the rest.
                            if (!CheckPackageConsistency(childUpdate.ID, childUpdate.FolderPath))
                            {
                                bUpdateConsistent = false;
                                break;
                            }
                        }
                        break;
                    }
                case PackageType.SeqPackage:
                    {
                        foreach (Update seqUpdate in update.UpdateList)
                        {
                            if (!CheckPackageConsistency(seqUpdate.ID, seqUpdate.FolderPath))
                            {
                                bUpdateConsistent = false;
                                break;
                            }
                        }
                        break;
                    }
            }

            return bUpdateConsistent;
        }

        private static bool CheckPackageConsistency(string id, string folderPath)
        {
            bool consistent = true;

            string exePath = folderPath + @"\" + id + EXE;
            string xmlPath = folderPath + @"\" + id + XML;
            string zipPath = folderPath + @"\" + id + ZIP;
            string uxzPath = folderPath + @"\" + id + UXZ;

            // Fails if the .xml file is missing, or if none of the three payload files exists.
            if (!((File.Exists(exePath) || File.Exists(zipPath) || File.Exists(uxzPath)) && File.Exists(xmlPath)))
            {
                consistent = false;
            }

            return consistent;
        }
    }
}
