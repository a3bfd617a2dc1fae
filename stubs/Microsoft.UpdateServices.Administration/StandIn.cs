// Stand-in for Microsoft.UpdateServices.Administration, the administration API of a WSUS server.
// It is not the vendor's library: it holds only the members this product calls and keeps the server
// of this machine in files, so that separate runs see the same data. Each server (this machine's
// names, one port) is a folder below %WSUS_STANDIN_DIR% (default: <temp>/wsus-standin):
//   signing.cer, signing.pfx   the signing certificate (public part, and with its key)
//   updates/<guid>.sdp         the package metadata as published; <guid>.sdp.expired once expired
//   content/<guid>/            the package files copied at publishing
// A package (SDP) is read by element names, whatever their prefixes: the PackageID attribute, the
// first Title and Description, VendorName (top category), each ProductName (its sub-category),
// IsInstallable, and the FileName attribute of each OriginFile (files taken from the source folder).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Microsoft.UpdateServices.Administration
{
    public enum PublicationState { Published, Expired }

    public class UpdateRevisionId
    {
        public UpdateRevisionId(Guid updateId) { UpdateId = updateId; }

        public Guid UpdateId { get; private set; }
    }

    public interface IUpdateServer
    {
        IUpdateServerConfiguration GetConfiguration();
        UpdateCategoryCollection GetUpdateCategories();
        IUpdate GetUpdate(UpdateRevisionId id);
        void ExportPackageMetadata(UpdateRevisionId id, string fileName);
        IPublisher GetPublisher(string sdpFile);
    }

    public interface IUpdateServerConfiguration
    {
        void GetSigningCertificate(string fileName);
        void SetSigningCertificate();
        void SetSigningCertificate(string pfxFile, string password);
        void Save();
    }

    public interface IUpdateCategory
    {
        string Title { get; }
        UpdateCategoryCollection GetSubcategories();
        UpdateCollection GetUpdates();
    }

    public interface IUpdate
    {
        UpdateRevisionId Id { get; }
        string Title { get; }
        string Description { get; }
        StringCollection ProductTitles { get; }
        PublicationState PublicationState { get; }
        DateTime CreationDate { get; }
        void ExpirePackage();
    }

    public interface IPublisher
    {
        void RevisePackage();
        void PublishPackage(string sourcePath, string additionalSourcePath);
    }

    public class UpdateCollection : List<IUpdate> { }

    public class UpdateCategoryCollection : List<IUpdateCategory> { }

    public sealed class AdminProxy
    {
        private const int LocalPort = 8530;

        /// <summary>The server of this machine on its default port.</summary>
        public static IUpdateServer GetUpdateServer()
        {
            return GetUpdateServer("localhost", false, LocalPort);
        }

        /// <summary>Only this machine runs a server; any other name cannot be reached.</summary>
        public static IUpdateServer GetUpdateServer(string serverName, bool useSecureConnection, int portNumber)
        {
            // This stub ignores useSecureConnection and connects only to names of this machine,
            // unlike WSUS, which uses HTTPS when that flag is true and can reach remote servers.
            string[] local = { "localhost", "127.0.0.1", "::1", Dns.GetHostName() };
            if (!local.Any(n => string.Equals(n, serverName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new WebException("Unable to connect to the remote server " + serverName + ":" + portNumber, WebExceptionStatus.ConnectFailure);
            }
            string root = Environment.GetEnvironmentVariable("WSUS_STANDIN_DIR");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Path.GetTempPath(), "wsus-standin");
            }
            return new UpdateServer(Path.Combine(root, "localhost_" + portNumber));
        }
    }

    public class SoftwareDistributionPackage
    {
        internal Guid PackageId;
        internal string Title, Description, VendorName;
        internal StringCollection ProductNames = new StringCollection();
        internal List<string> OriginFiles = new List<string>();

        public SoftwareDistributionPackage(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlAttribute id = doc.SelectSingleNode("//@PackageID") as XmlAttribute;
            if (id == null)
            {
                throw new InvalidDataException(path + " is no software distribution package: PackageID is missing.");
            }
            PackageId = new Guid(id.Value);
            Title = Text(doc, "Title");
            Description = Text(doc, "Description");
            VendorName = Text(doc, "VendorName");
            foreach (XmlNode n in doc.SelectNodes("//*[local-name()='ProductName']"))
            {
                ProductNames.Add(n.InnerText);
            }
            foreach (XmlNode n in doc.SelectNodes("//*[local-name()='OriginFile']/@FileName"))
            {
                OriginFiles.Add(n.Value);
            }
            XmlNode installable = doc.SelectSingleNode("//*[local-name()='IsInstallable']");
            IsInstallable = installable == null ? "" : installable.InnerXml;
        }

        public string IsInstallable { get; private set; }

        private static string Text(XmlDocument doc, string name)
        {
            XmlNode n = doc.SelectSingleNode("//*[local-name()='" + name + "']");
            return n == null ? "" : n.InnerText;
        }
    }

    internal class UpdateServer : IUpdateServer
    {
        internal readonly string Folder;

        internal UpdateServer(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(Path.Combine(folder, "updates"));
        }

        internal string SdpPath(Guid id)
        {
            return Path.Combine(Folder, "updates", id.ToString() + ".sdp");
        }

        internal List<IUpdate> Updates()
        {
            return Directory.GetFiles(Path.Combine(Folder, "updates"), "*.sdp").Select(f => (IUpdate)new Update(f)).ToList();
        }

        public IUpdateServerConfiguration GetConfiguration()
        {
            return new ServerConfiguration(Folder);
        }

        public UpdateCategoryCollection GetUpdateCategories()
        {
            UpdateCategoryCollection categories = new UpdateCategoryCollection();
            // Categories here come only from the vendor names of stored packages, with their
            // product names one level below; WSUS instead returns the server's full category list,
            // including categories that have no updates.
            foreach (string vendor in Updates().Select(u => ((Update)u).Package.VendorName).Distinct())
            {
                categories.Add(new Category(this, vendor, null));
            }
            return categories;
        }

        public IUpdate GetUpdate(UpdateRevisionId id)
        {
            string path = SdpPath(id.UpdateId);
            // An update that is not on the server gives null in this stub, unlike WSUS, whose
            // GetUpdate throws WsusObjectNotFoundException.
            return File.Exists(path) ? new Update(path) : null;
        }

        public void ExportPackageMetadata(UpdateRevisionId id, string fileName)
        {
            string path = SdpPath(id.UpdateId);
            if (!File.Exists(path))
            {
                throw new InvalidOperationException("The update " + id.UpdateId + " is not on the server.");
            }
            File.Copy(path, fileName, true);
        }

        public IPublisher GetPublisher(string sdpFile)
        {
            return new Publisher(this, sdpFile);
        }
    }

    internal class Category : IUpdateCategory
    {
        private readonly UpdateServer server;
        private readonly string vendor, product;

        internal Category(UpdateServer server, string vendor, string product)
        {
            this.server = server;
            this.vendor = vendor;
            this.product = product;
        }

        public string Title
        {
            get { return product ?? vendor; }
        }

        public UpdateCategoryCollection GetSubcategories()
        {
            UpdateCategoryCollection subs = new UpdateCategoryCollection();
            if (product == null)
            {
                foreach (string p in GetUpdates().SelectMany(u => u.ProductTitles.Cast<string>()).Distinct())
                {
                    subs.Add(new Category(server, vendor, p));
                }
            }
            return subs;
        }

        public UpdateCollection GetUpdates()
        {
            UpdateCollection updates = new UpdateCollection();
            updates.AddRange(server.Updates().Where(u => ((Update)u).Package.VendorName == vendor && (product == null || u.ProductTitles.Contains(product))));
            return updates;
        }
    }

    internal class Update : IUpdate
    {
        private readonly string path;
        internal readonly SoftwareDistributionPackage Package;

        internal Update(string path)
        {
            this.path = path;
            Package = new SoftwareDistributionPackage(path);
        }

        public UpdateRevisionId Id { get { return new UpdateRevisionId(Package.PackageId); } }
        public string Title { get { return Package.Title; } }
        public string Description { get { return Package.Description; } }
        public StringCollection ProductTitles { get { return Package.ProductNames; } }
        public DateTime CreationDate { get { return File.GetLastWriteTime(path); } }

        public PublicationState PublicationState
        {
            get { return File.Exists(path + ".expired") ? PublicationState.Expired : PublicationState.Published; }
        }

        public void ExpirePackage()
        {
            File.WriteAllText(path + ".expired", DateTime.Now.ToString("o"));
        }
    }

    internal class Publisher : IPublisher
    {
        private readonly UpdateServer server;
        private readonly string sdpFile;
        private readonly SoftwareDistributionPackage package;

        internal Publisher(UpdateServer server, string sdpFile)
        {
            this.server = server;
            this.sdpFile = sdpFile;
            package = new SoftwareDistributionPackage(sdpFile);
        }

        /// <summary>Copies the package files from sourcePath and registers the package as published.</summary>
        public void PublishPackage(string sourcePath, string additionalSourcePath)
        {
            // This stub only checks that a signing certificate file exists, then copies the files
            // unsigned and ignores additionalSourcePath; WSUS signs the published content with the
            // server's signing certificate.
            if (!File.Exists(Path.Combine(server.Folder, "signing.pfx")))
            {
                throw new InvalidOperationException("The server has no signing certificate.");
            }
            string content = Path.Combine(server.Folder, "content", package.PackageId.ToString());
            Directory.CreateDirectory(content);
            foreach (string name in package.OriginFiles)
            {
                File.Copy(Path.Combine(sourcePath, name), Path.Combine(content, name), true);
            }
            string target = server.SdpPath(package.PackageId);
            File.Copy(sdpFile, target, true);
            File.Delete(target + ".expired");
        }

        /// <summary>Replaces the metadata of a package already on the server.</summary>
        public void RevisePackage()
        {
            string target = server.SdpPath(package.PackageId);
            if (!File.Exists(target))
            {
                throw new InvalidOperationException("The update " + package.PackageId + " is not on the server.");
            }
            File.Copy(sdpFile, target, true);
        }
    }

    internal class ServerConfiguration : IUpdateServerConfiguration
    {
        private readonly string folder;
        private byte[] cer, pfx;

        internal ServerConfiguration(string folder)
        {
            this.folder = folder;
        }

        public void GetSigningCertificate(string fileName)
        {
            string path = Path.Combine(folder, "signing.cer");
            if (!File.Exists(path))
            {
                throw new InvalidOperationException("The server has no signing certificate.");
            }
            File.Copy(path, fileName, true);
        }

        /// <summary>Makes a new self-signed signing certificate (RSA 2048, SHA-256, three years).</summary>
        public void SetSigningCertificate()
        {
            SecureRandom random = new SecureRandom();
            RsaKeyPairGenerator keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();
            X509Name name = new X509Name("CN=WSUS Publishers Self-signed");
            X509V3CertificateGenerator gen = new X509V3CertificateGenerator();
            gen.SetSerialNumber(BigInteger.ProbablePrime(64, random));
            gen.SetIssuerDN(name);
            gen.SetSubjectDN(name);
            gen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            gen.SetNotAfter(DateTime.UtcNow.AddYears(3));
            gen.SetPublicKey(pair.Public);
            Org.BouncyCastle.X509.X509Certificate cert = gen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("signing", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(cert) });
            using (MemoryStream ms = new MemoryStream())
            {
                store.Save(ms, new char[0], random);
                pfx = ms.ToArray();
            }
            cer = cert.GetEncoded();
        }

        /// <summary>Takes a certificate with its private key from a PFX file.</summary>
        public void SetSigningCertificate(string pfxFile, string password)
        {
            X509Certificate2 cert = new X509Certificate2(pfxFile, password, X509KeyStorageFlags.Exportable);
            if (!cert.HasPrivateKey)
            {
                throw new ArgumentException(pfxFile + " holds no private key.");
            }
            pfx = File.ReadAllBytes(pfxFile);
            cer = cert.RawData;
        }

        public void Save()
        {
            // Save writes nothing unless a certificate was set on this same configuration object,
            // and it keeps no other server settings, unlike WSUS, where Save stores every
            // configuration change.
            if (cer != null)
            {
                File.WriteAllBytes(Path.Combine(folder, "signing.pfx"), pfx);
                File.WriteAllBytes(Path.Combine(folder, "signing.cer"), cer);
            }
        }
    }
}
