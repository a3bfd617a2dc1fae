/*
 * Runs xUnit facts against the update library's outbound proxy check, WSUS server calls,
 * repository handling, trial licence and helper tools. Every WSUS fact first calls UseWsusServer,
 * which writes the loopback host and a port no earlier call used into the shared configuration, so
 * no fact sees another's server state. Publish then creates a self-signed signing certificate
 * before it publishes the package from the test data, since publishing needs that certificate. The
 * proxy facts set static InternetConnection fields through SetProxy and answer from a one-shot TCP
 * listener on a background thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.WSUSManager;
using Microsoft.UpdateServices.Administration;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    /// <summary>
    /// 006 + 010 (IBM.SysMgmt.SC.SysUpdates): configuration, repository, tools and the WSUS server
    /// (the stand-in, one server per port below TestEnv's WSUS_STANDIN_DIR).
    /// </summary>
    public class SysUpdatesTests
    {
        /// <summary>
        /// Must equal the update id inside the package file that Publish sends; the listing fact
        /// compares the server's update id with it, and the export and expiry facts address the
        /// update by it.
        /// </summary>
        private const string UpdateGuid = "5d1c7a53-2b1e-4c55-9a0e-79790000a001";
        /// <summary>
        /// Shared by every instance, since xUnit builds a new instance per fact.
        /// Interlocked.Increment returns the incremented value, so the first server gets port
        /// 18531.
        /// </summary>
        private static int nextPort = 18530;

        public SysUpdatesTests()
        {
            // Reading TestEnv.Root runs TestEnv's static constructor. That sets the registry
            // folder, system drive and environment variables the library reads before any fact
            // body starts.
            Assert.NotNull(TestEnv.Root);
        }

        #region Outbound connection

        /// <summary>
        /// Only the status line of the proxy's answer differs between the two calls: a 200 answer
        /// must pass and a 407 answer must fail.
        /// </summary>
        [Fact]
        public void OutboundConnectionThroughALocalProxySucceeds()
        {
            string msg;
            // The message is passed as the assertion text, so a failed connection shows the
            // library's reason.
            Assert.True(TestConnectionThroughProxy("200 OK", out msg), msg);
            Assert.Equal("The outbound connection works.", msg);
            // A proxy that refuses the credentials lets nothing through.
            Assert.False(TestConnectionThroughProxy("407 Proxy Authentication Required", out msg));
            // Only the prefix is checked, because the test does not fix the text after it.
            Assert.StartsWith("The outbound connection failed: ", msg);
        }

        /// <summary>Tests the connection through a proxy on this machine that answers once with the status.</summary>
        private static bool TestConnectionThroughProxy(string status, out string msg)
        {
            // Port 0 lets the operating system pick a free port, which is read back from
            // LocalEndpoint when the proxy is configured.
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            // Serves exactly one connection: it reads the request headers, writes one reply and
            // closes the client.
            Thread answer = new Thread(() =>
            {
                using (TcpClient client = proxy.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    // With a 10 second read timeout, a client that never finishes its headers
                    // makes Read throw instead of blocking the thread forever.
                    stream.ReadTimeout = 10000;
                    byte[] buffer = new byte[4096];
                    string request = "";
                    // A blank line ends the HTTP headers. Any body after it is not read.
                    while (!request.Contains("\r\n\r\n"))
                        request += Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                    // Content-Length 2 matches the two-byte body "ok". Connection: close tells the
                    // client that no further request uses this socket.
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
                    stream.Write(reply, 0, reply.Length);
                }
            });
            // A background thread does not keep the test process alive if no client ever connects.
            answer.IsBackground = true;
            answer.Start();
            try
            {
                // The proxy is set only after the listener is started, so the client's connect
                // finds it listening.
                SetProxy("127.0.0.1", ((IPEndPoint)proxy.LocalEndpoint).Port);
                return InternetConnection.TestConnection(out msg);
            }
            finally
            {
                // Releases the port whether TestConnection returned or threw.
                proxy.Stop();
            }
        }

        [Fact]
        public void OutboundConnectionFailsWithoutListenerOrHost()
        {
            // Binding to port 0 and stopping at once yields a port that was free a moment ago, so
            // the connection to it should be refused.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string msg;
            SetProxy("127.0.0.1", port);
            Assert.False(InternetConnection.TestConnection(out msg));
            Assert.StartsWith("The outbound connection failed: ", msg);

            // An empty host reaches the branch that reports no proxy, with an exact message
            // instead of a connection error.
            SetProxy("", 0);
            Assert.False(InternetConnection.TestConnection(out msg));
            Assert.Equal("No proxy server is specified.", msg);
        }

        /// <summary>
        /// These are static fields, so the values stay in force for later facts until another call
        /// overwrites them. Authenticate is off so no credentials are sent.
        /// </summary>
        private static void SetProxy(string host, int port)
        {
            InternetConnection.HostName = host;
            InternetConnection.Port = port;
            InternetConnection.Authenticate = false;
        }

        #endregion

        #region WSUS

        [Fact]
        public void WsusConnectionAndSigningCertificates()
        {
            int port = UseWsusServer();
            int state;
            string msg;
            // The state codes, as these asserts fix them: 1 when the server answers but has no
            // signing certificate, 2 once one is set, and 0 when the host cannot be reached.
            Assert.True(WSUSManagement.TestConnectionWithWSUS("127.0.0.1", port, false, out state, out msg));
            Assert.Equal(1, state);

            // true asks for a self-signed certificate, so no pfx file or password is passed.
            Assert.True(WSUSManagement.CreateWSUSCertificate("127.0.0.1", port, false, true, null, null, out msg), msg);
            WSUSManagement.TestConnectionWithWSUS("127.0.0.1", port, false, out state, out msg);
            Assert.Equal(2, state);
            Assert.True(WSUSCertificate.GetWSUSCertInfo("127.0.0.1", port, false));
            Assert.Contains("WSUS Publishers Self-signed", WSUSCertificate.CertInfoIssuer);

            // The same pfx file is rejected with the password "wrong" and accepted with "test".
            // After that the issuer read back is the file's subject.
            string pfx = TestEnv.Data(Path.Combine("wsus", "publisher.pfx"));
            Assert.False(WSUSManagement.CreateWSUSCertificate("127.0.0.1", port, false, false, pfx, "wrong", out msg));
            Assert.StartsWith("The certificate cannot be set on the WSUS server: ", msg);
            Assert.True(WSUSManagement.CreateWSUSCertificate("127.0.0.1", port, false, false, pfx, "test", out msg), msg);
            Assert.True(WSUSCertificate.GetWSUSCertInfo("127.0.0.1", port, false));
            Assert.Equal("CN=Test Publisher", WSUSCertificate.CertInfoIssuer);
            // CertInfoDate must parse with DateTime.Parse under the current culture and lie more
            // than five years ahead.
            Assert.True(DateTime.Parse(WSUSCertificate.CertInfoDate) > DateTime.Now.AddYears(5));

            // Names under .invalid are reserved never to resolve, so the lookup fails and state
            // falls to 0.
            Assert.False(WSUSManagement.TestConnectionWithWSUS("wsus.invalid", port, false, out state, out msg));
            Assert.Equal(0, state);
            Assert.Equal("Cannot connect to the WSUS server wsus.invalid.", msg);
        }

        [Fact]
        public void PublishedUpdateIsListedByMachineTypeAndName()
        {
            // A fresh server with the package published on it, so only that one update can be
            // listed.
            Publish(UseWsusServer());
            List<IUpdate> updates;
            string msg;
            Assert.True(WSUSManagement.GetIBMUpdatesByMachineType("7979", out updates, out msg), msg);
            IUpdate update = Assert.Single(updates);
            // Titles take the form "[machine type]name - version".
            Assert.Equal("[7979]Test Firmware Update - 1.00", update.Title);
            Assert.Equal("7979", update.ProductTitles[0]);
            Assert.Equal(new Guid(UpdateGuid), update.Id.UpdateId);

            // "test firmware" is lower case yet matches "Test Firmware Update", so the name match
            // ignores case. "NIC Driver" matches nothing and makes the call return false.
            Assert.True(WSUSManagement.GetIBMUpdatesByNameMachineType("test firmware", "7979", out updates, out msg));
            Assert.Single(updates);
            Assert.False(WSUSManagement.GetIBMUpdatesByNameMachineType("NIC Driver", "7979", out updates, out msg));
            // A machine type with no updates returns false together with a message naming the
            // type.
            Assert.False(WSUSManagement.GetIBMUpdatesByMachineType("8871", out updates, out msg));
            Assert.Equal("The WSUS server has no updates for machine type 8871.", msg);
        }

        [Fact]
        public void PublishedUpdateMetadataIsExportedAndTheUpdateExpires()
        {
            Publish(UseWsusServer());
            string msg;
            string sdp = Path.Combine(TestEnv.NewFolder("sdp"), "export.sdp");
            // The export target must already exist. Before the file is created the call fails with
            // this message, and an empty file is enough for it to succeed.
            Assert.False(WSUSManagement.GetUpdateMetadata(UpdateGuid, sdp, out msg));
            Assert.Equal("The metadata file does not exist.", msg);
            File.WriteAllText(sdp, "");
            Assert.True(WSUSManagement.GetUpdateMetadata(UpdateGuid, sdp, out msg), msg);
            // Reads the exported package back and checks its installability rule text.
            Assert.Contains("Processor Architecture=\"0\"", new SoftwareDistributionPackage(sdp).IsInstallable);

            int published;
            // The flag reads 0 after an ordinary publish and 1 after PublishExpireUpdateToWSUS.
            // Both calls return true because the update is on the server.
            Assert.True(WSUSManagement.IsUpdatePublished(UpdateGuid, out published));
            Assert.Equal(0, published);
            Assert.True(WSUSManagement.PublishExpireUpdateToWSUS(UpdateGuid, out msg), msg);
            Assert.True(WSUSManagement.IsUpdatePublished(UpdateGuid, out published));
            Assert.Equal(1, published);

            // An id that is not on the server makes both the check and the expiry return false.
            Assert.False(WSUSManagement.IsUpdatePublished(Guid.NewGuid().ToString(), out published));
            Assert.False(WSUSManagement.PublishExpireUpdateToWSUS(Guid.NewGuid().ToString(), out msg));
            Assert.Equal("The update is not on the WSUS server.", msg);
        }

        [Fact]
        public void PublishingFailsWithoutPayloadOrPublishedPackage()
        {
            int port = UseWsusServer();
            string msg;
            // The certificate is created first, so each failure below comes from the payload or
            // package and not from signing.
            WSUSManagement.CreateWSUSCertificate("127.0.0.1", port, false, true, null, null, out msg);
            string sdp = TestEnv.Data(Path.Combine("wsus", "update.sdp"));
            // An empty folder holds no payload for the package, so publishing fails.
            Assert.False(WSUSManagement.PublishUpdateToWSUS(new DirectoryInfo(TestEnv.NewFolder("empty")), sdp, false, out msg));
            Assert.StartsWith("The update cannot be published to the WSUS server: ", msg);
            // true asks for a metadata revision. On this fresh server the package was never
            // published, so the revision fails, with no payload folder passed at all.
            Assert.False(WSUSManagement.PublishUpdateToWSUS(null, sdp, true, out msg));
            Assert.StartsWith("The update metadata cannot be revised on the WSUS server: ", msg);
        }

        /// <summary>Points the settings at a new server of this machine and returns its port.</summary>
        private static int UseWsusServer()
        {
            // Each call gets a port no earlier call in this run received, so every server starts
            // empty.
            int port = Interlocked.Increment(ref nextPort);
            // false selects a remote server, so the host address and port below are used. Library
            // calls that take no host, such as the machine type listing, read these settings.
            ConfigurationManagement.SetWsusServerLocalLocation(false);
            ConfigurationManagement.SetWsusServerHostAddr("127.0.0.1");
            ConfigurationManagement.SetWsusServerPort(port);
            ConfigurationManagement.SetWsusServerSSL(false);
            return port;
        }

        /// <summary>
        /// The certificate must exist before PublishUpdateToWSUS can sign the package; the
        /// assertion texts show any failure message.
        /// </summary>
        private static void Publish(int port)
        {
            string msg;
            Assert.True(WSUSManagement.CreateWSUSCertificate("127.0.0.1", port, false, true, null, null, out msg), msg);
            Assert.True(WSUSManagement.PublishUpdateToWSUS(new DirectoryInfo(TestEnv.Data("updates")), TestEnv.Data(Path.Combine("wsus", "update.sdp")), false, out msg), msg);
        }

        #endregion

        #region Repository

        [Fact]
        public void RepositoryUpdateFilesAreDeletedAndFreeSpaceIsShown()
        {
            string repo = TestEnv.NewFolder("repo");
            // DeleteUpdate and FreeSpace work on the configured repository, so it is set to a new
            // folder first.
            ConfigurationManagement.SetUpdateRepositoryPath(repo);
            string file = Path.Combine(repo, "update.xml");
            File.WriteAllText(file, "x");
            string msg;
            Assert.True(RepositoryManagement.DeleteUpdate(file, out msg));
            Assert.False(File.Exists(file));
            // Deleting a file that no longer exists still returns true, with a message naming the
            // file.
            Assert.True(RepositoryManagement.DeleteUpdate(file, out msg));
            Assert.Equal("The file " + file + " does not exist.", msg);

            // 1073741824 bytes is 2^30, one GB. Integer division truncates, so with 12.7 GB free
            // gb is 12 and FreeSpace must start with "12.". This holds unless free space crosses a
            // whole GB between the two reads.
            long gb = new DriveInfo(repo).TotalFreeSpace / 1073741824;
            Assert.StartsWith(gb + ".", RepositoryManagement.FreeSpace);
            Assert.EndsWith("GB", RepositoryManagement.FreeSpace);
        }

        [Fact]
        public void RepositoryChangesPositionByCopyMoveOrNone()
        {
            // After each call the configured path points at the new folder, and the next call
            // starts from there.
            string repo = NewRepository();
            string copy = TestEnv.NewFolder("copy"), moved = TestEnv.NewFolder("moved"), other = TestEnv.NewFolder("other");
            string msg;
            ConfigurationManagement.SetUpdateRepositoryPath(repo);
            // Mode 1 copies: the file appears in the new folder and stays in the old one.
            Assert.True(RepositoryManagement.ChangePosition(copy, 1, out msg), msg);
            Assert.True(File.Exists(Path.Combine(copy, "7979", "individual", "a.xml")));
            Assert.True(File.Exists(Path.Combine(repo, "7979", "individual", "a.xml")));
            Assert.Equal(copy, ConfigurationManagement.GetUpdateRepositoryPath());

            // Mode 2 moves: the file leaves the previous folder, which mode 1 had made the
            // repository.
            Assert.True(RepositoryManagement.ChangePosition(moved, 2, out msg), msg);
            Assert.True(File.Exists(Path.Combine(moved, "7979", "individual", "a.xml")));
            Assert.False(File.Exists(Path.Combine(copy, "7979", "individual", "a.xml")));
            Assert.Equal(moved, ConfigurationManagement.GetUpdateRepositoryPath());

            // Mode 0 only changes the configured path and moves no files.
            Assert.True(RepositoryManagement.ChangePosition(other, 0, out msg));
            Assert.Equal(other, ConfigurationManagement.GetUpdateRepositoryPath());
            // A folder that does not exist makes the call fail with a message naming it.
            Assert.False(RepositoryManagement.ChangePosition(Path.Combine(other, "missing"), 1, out msg));
            Assert.Equal("The folder " + Path.Combine(other, "missing") + " does not exist.", msg);
        }

        /// <summary>
        /// Gives machine type 7979 one file under individual and one file directly under the type
        /// folder; the facts check only the first.
        /// </summary>
        private static string NewRepository()
        {
            string repo = TestEnv.NewFolder("repo");
            Directory.CreateDirectory(Path.Combine(repo, "7979", "individual"));
            File.WriteAllText(Path.Combine(repo, "7979", "individual", "a.xml"), "a");
            File.WriteAllText(Path.Combine(repo, "7979", "b.txt"), "b");
            return repo;
        }

        #endregion

        #region Licence

        [Fact]
        public void PremiumFeaturesFollowTheTrialTheInstallerStarts()
        {
            // With no trial keys written yet the premium feature is off.
            Assert.False(PremiumFeatureInNewDomain());
            string product = @"IBM\Systems Management Integrations\IBM System Updates";
            // The product key and its Trial subkey get Installed markers, as an installer would
            // leave them before the trial program runs.
            TestEnv.SetRegistryValue(@"SOFTWARE\" + product, "Installed", "1");
            TestEnv.SetRegistryValue(@"SOFTWARE\" + product + @"\Trial", "Installed", "1");
            string output;
            // The arguments are the flag key path, the flag name "trial" and the product key path.
            // Run doubles the backslashes because mono splits the string. The trial program must
            // exit with 0.
            Assert.Equal(0, TestEnv.Run("IBM.SysMgmt.Trial.exe", "\"" + product + "\\Trial\" trial \"" + product + "\"", TestEnv.Root, out output));
            // The program's output is the assertion text, so a failed start shows why.
            Assert.True(PremiumFeatureInNewDomain(), output);
        }

        /// <summary>
        /// Starts the licence module as the program does, in a new application domain: this
        /// process's registry keeps the keys it opened before the trial was written.
        /// </summary>
        private static bool PremiumFeatureInNewDomain()
        {
            // Uses the current setup information, so the new domain loads the same assemblies from
            // the same base directory.
            AppDomain domain = AppDomain.CreateDomain("licence", null, AppDomain.CurrentDomain.SetupInformation);
            domain.DoCallBack(() =>
            {
                ConfigurationManagement.InitToolLicenseModule();
                // The result is stored in the new domain's data and read back by GetData once
                // DoCallBack returns; a bool crosses domains by value.
                AppDomain.CurrentDomain.SetData("premium", ConfigurationManagement.IfEnablePremiumFeature("Check_WSUS_Updates"));
            });
            return (bool)domain.GetData("premium");
        }

        #endregion

        #region Tools and the supported machine types

        [Fact]
        public void DeploymentJournalToolIsStarted()
        {
            // IBM_Support is the link TestEnv makes to ibm_support, so the journal lands in the
            // one real folder.
            string journal = Path.Combine(TestEnv.SystemDrive, "IBM_Support", "SUAP", "upd1");
            Directory.CreateDirectory(journal);
            File.WriteAllText(Path.Combine(journal, "up_result.xml"), "<UP/>");
            // The tool is expected to copy the journal to DeploymentResults/<machine name>/upd1
            // below the installation path.
            string retrieved = Path.Combine(ConfigurationManagement.GetInstallationPath(), "DeploymentResults", Environment.MachineName, "upd1", "up_result.xml");
            // Clears a copy left by an earlier run, so the wait below passes only on a fresh copy.
            // File.Delete does not throw on a missing file.
            File.Delete(retrieved);

            // The call returns before the copy exists, so the loop below polls for it.
            AppCmd.RetrieveDeploymentLaunch();
            // At most 300 polls of 100 ms each, so the fact waits up to 30 seconds.
            for (int i = 0; i < 300 && !File.Exists(retrieved); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(retrieved));
        }

        [Fact]
        public void SupportedMachineTypesComeFromTheToolDescriptor()
        {
            // Sets up the descriptor file name that GetUpdateUxLiteFile returns before that name
            // is used.
            ConfigurationManagement.InitUxliteFile();
            Hashtable types = ConfigurationManagement.GetSUAPSupportList(Path.Combine(ConfigurationManagement.GetInstallationPath(), ConfigurationManagement.GetUpdateUxLiteFile()));
            // The table maps machine type to product family name.
            Assert.Equal("Test Server", types["7979"]);
            Assert.True(types.ContainsKey("8871"));
            // A missing file yields an empty table rather than an exception.
            Assert.Empty(ConfigurationManagement.GetSUAPSupportList(Path.Combine(TestEnv.Root, "missing.xml")));
        }

        [Fact]
        public void VersionsCompareByNumericParts()
        {
            // Parts compare as numbers: 10 > 9, so the result is 1, where a text comparison would
            // put "10" before "9".
            Assert.Equal(1, ConfigurationManagement.CompareVersion("10.0", "9.21"));
            Assert.Equal(-1, ConfigurationManagement.CompareVersion("1.00", "1.10"));
            // "1.0" equals "1.00.0", so leading zeros and trailing zero parts do not count.
            Assert.Equal(0, ConfigurationManagement.CompareVersion("1.0", "1.00.0"));
            // When the numbers tie, the letters decide: b after a gives 1.
            Assert.Equal(1, ConfigurationManagement.CompareVersion("2.1b", "2.1a"));
        }

        #endregion
    }
}
