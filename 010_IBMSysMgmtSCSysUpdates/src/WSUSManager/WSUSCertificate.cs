/*
 * Retrieves a WSUS server's signing certificate and keeps its issuer name and expiry date in
 * static properties. GetWSUSCertInfo drives the flow: InitTempCertPath resets the shared relative
 * path and clears any leftover file, GetWSUSCertFromServer connects through WSUSManagement and
 * writes the certificate to that path, the file is loaded to read its fields, and
 * DeleteTempCertPath removes it. Every method works on the static CertificatePath, so calls share
 * one temp file. When the download fails or an exception is caught, both info properties become
 * "N/A".
 */
using System;

using Microsoft.UpdateServices.Administration;
using System.IO;
using IBM.SysMgmt.Common.Log;
using System.Security.Cryptography.X509Certificates;

namespace IBM.SysMgmt.SC.SysUpdates.WSUSManager
{
    public static class WSUSCertificate
    {
        #region Private variables

        private const string IBM_SYSTEMUPDATE_WSUSMANAGER = "IBM.SysMgmt.SC.SysUpdates.WSUSManager";

        // logger object
        static ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_WSUSMANAGER);

        //Certificate file default path
        static string certificatePath = "temp/wsus.cert";

        static string certInfoServer = "localhost";

        static string certInfoIssuer = "localhost";

        /// <summary>
        /// Stays as the reported date until a call that gets past InitTempCertPath replaces it.
        /// </summary>
        static string certInfoDate = "2010-12-30";
        #endregion

        #region Public properties
        /// <summary>
        /// The public setter has no lasting effect on GetWSUSCertInfo, because InitTempCertPath
        /// reassigns the path at the start of each call.
        /// </summary>
        public static string CertificatePath
        {
            get
            {
                return certificatePath;
            }
            set            {
                certificatePath = value;
            }
        }

        /// <summary>
        /// Holds the issuer distinguished name after a successful read, or "N/A" after a failed
        /// one.
        /// </summary>
        public static String CertInfoIssuer
        {
            get
            {
                return certInfoIssuer;
            }
            internal set
            {
                certInfoIssuer = value;
            }
        }

        /// <summary>
        /// Holds the certificate's NotAfter as text in the current culture's format, or "N/A" after
        /// a failure.
        /// </summary>
        public static string CertInfoDate
        {
            get
            {
                return certInfoDate;
            }
            internal set
            {
                certInfoDate = value;
            }
        }

        #endregion

        /// <summary>
        /// Get the WSUS certificate information
        /// </summary>
        public static bool GetWSUSCertInfo (string ip, int port, bool ssl)
        {
            // Stays false when InitTempCertPath fails, and in that case neither info property is
            // changed.
            bool isSuccess = false;
            X509Certificate2 certificate = null;
            try
            {
                //Initiates the temp certificate file path
                if (InitTempCertPath())
                {
                    if (GetWSUSCertFromServer(ip, port, ssl))
                    {
                        // Reads the file that GetWSUSCertFromServer just wrote at the same shared
                        // path.
                        certificate = new X509Certificate2(CertificatePath);
                        CertInfoIssuer = certificate.IssuerName.Name;
                        CertInfoDate = certificate.NotAfter.ToString();
                        // Skipped if reading the issuer or date throws, leaving disposal to
                        // garbage collection.
                        certificate.Dispose();
                        isSuccess = true;
                    }
                    else
                    {
                        log.Info("Fail to get WSUS Certificate file from WSUS.");
                        CertInfoIssuer = "N/A";
                        CertInfoDate = "N/A";
                    }
                    // Runs only when InitTempCertPath succeeded, whether or not the download
                    // worked. An exception while loading the certificate jumps past it, so the
                    // temp file stays until the next call's InitTempCertPath deletes it.
                    DeleteTempCertPath();
                }                
            }
            catch (Exception e)
            {
                log.Info("Fail to get WSUS Certificate Information: " + e.Message);
                CertInfoIssuer = "N/A";
                CertInfoDate = "N/A";
            }
            return isSuccess;
        }
          
        private static bool GetWSUSCertFromServer(string ip, int port, bool ssl)
        {
            bool bRC = false;
            String nlsMsg = "";
            IUpdateServer updateServer = null;
            IUpdateServerConfiguration configuration = null;

            // On a failed connection this returns false at once, and the message from nlsMsg is
            // not used here.
            bRC = WSUSManagement.CreateConnectionWithWSUS(ip, port, ssl, out updateServer, out nlsMsg);
            if (bRC)
            {
                try
                {
                    configuration = updateServer.GetConfiguration();
                    // The WSUS API writes the signing certificate to the given file path rather
                    // than returning it.
                    configuration.GetSigningCertificate(CertificatePath);
                    bRC = true;
                }
                catch (IOException e)
                {
                    log.Warn("IOException when getting certificate file from WSUS.", e);
                    bRC = false;
                }
                catch (Exception e)
                {
                    log.Warn("Exception when getting certificate file from WSUS.", e);
                    bRC = false;
                }
            }
            // Both exception branches give false, so the caller only sees success or failure, and
            // the details go to the log.
            return bRC;
        }

        private static bool InitTempCertPath()
        {
            bool bRC = false;
            // The path is relative, so it resolves against the process's current working
            // directory.
            CertificatePath = "temp/wsus.cert";

            try
            {
               // Removes a file left by an earlier call whose cleanup was skipped, so that stale
               // file is never loaded as the new download.
               if (File.Exists(CertificatePath))
                {
                    log.Warn("Temp certificate file already exists, delete it.");
                    File.Delete(CertificatePath);
                }
               // When "temp" is missing, the file check above simply finds nothing, so the
               // directory is created only after it.
               if (!Directory.Exists("temp"))
               {
                   Directory.CreateDirectory("temp");
               }
                bRC = true;
            }
            catch (Exception e)
            {
                log.Info("Fail to creat the certificate file path: " + CertificatePath + " Error:" + e.Message);
                bRC = false;
            }
            return bRC;
        }

        /// <summary>
        /// Returns true whether or not a file was found, and GetWSUSCertInfo ignores the result.
        /// </summary>
        private static bool DeleteTempCertPath()
        {
            bool bRC = false;
            try
            {
                if (File.Exists(CertificatePath))
                {
                    log.Info("Get certificate file from WSUS successfully. Now delete the local temp file");
                    File.Delete(CertificatePath);
                }
                else
                {
                    log.Info("Not found the local temp certificate file, not delete.");
                }
                bRC = true;
            }
            catch (Exception e)
            {
                log.Warn("Fail to delete the local temp certificate temp file", e);
                bRC = false;
            }
            return bRC;            
        }
    } 
}
