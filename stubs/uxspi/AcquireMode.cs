// Stand-in for the UXSPi command-line tool: its "acquire" mode, which the acquisition library
// (005) runs to list and download updates, and "--extract", which unpacks an update of the tool
// itself. It is not the vendor's tool. The vendor's web site is a local folder, or several joined
// by the path separator (';' on Windows, ':' here), named by the environment variable UXSPI_SITE;
// each update there is a descriptor <id>.xml, with the files it names beside it or in another of
// those folders. Progress goes to %SystemDrive%\IBM_Support\ac_result.xml. Optional UXSPI_DELAY:
// milliseconds each download takes.
//
//   uxspi acquire [-u] [--xml] [-o windows] [--report] [--latest] [--meta-only]
//                 (-m <machine type> | -i <id,id,...> | --check-update) [-l <folder>]
//                 [--no-proxy | --proxy-address=<host> --proxy-port=<port> [--proxy-user=<u> [--proxy-password=<p>]]]
//   -m takes the machine type's update packs (ibm_utl_uxsp_*, which bring the updates they list),
//   or with --latest the newest of each of its individual updates; -i takes those updates.
//   --report lists them, else they are downloaded into -l (with --meta-only the descriptors
//   alone). --check-update places the newest tool update
//   ibm_utl_uxspi_<ver>_winsrvr_32-64 in -l: its .xml from the site and, as its .exe, this program,
//   which run as "<that exe> --extract <folder>" puts the tool (this program) into <folder>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Uxspi
{
    static class AcquireMode
    {
        // Exit codes, as the acquisition library's ErrorMessage table names them.
        const int BadCommandLine = 1, UnknownUpdate = 20, SiteUnreachable = 30, ProxyUnreachable = 31,
            FetchFailed = 34, TargetNotWritable = 40;

        class Package
        {
            public string Id, Name, Category, Date, File;
            public List<string> Files = new List<string>(), Members = new List<string>();
            public List<string> MachineTypes = new List<string>();
            public string Status;
            public long Size;
        }

        public static int Run(string[] args)
        {
            TakeToolName(args);
            string machineType = null, ids = null, target = null, proxyHost = null, proxyPort = null;
            bool report = false, latest = false, metaOnly = false, checkUpdate = false;
            for (int i = 1; i < args.Length; i++)
            {
                string a = args[i];
                if (a == "-m" && i + 1 < args.Length) machineType = args[++i].Trim('"');
                else if (a == "-i" && i + 1 < args.Length) ids = args[++i];
                else if (a == "-l" && i + 1 < args.Length) target = args[++i].Trim('"');
                else if (a == "-o" && i + 1 < args.Length) i++; // the stand-in serves one operating system
                else if (a == "--report") report = true;
                else if (a == "--latest") latest = true;
                else if (a == "--meta-only") metaOnly = true;
                else if (a == "--check-update") checkUpdate = true;
                else if (a.StartsWith("--proxy-address=")) proxyHost = a.Substring(16);
                else if (a.StartsWith("--proxy-port=")) proxyPort = a.Substring(13);
                else if (a.StartsWith("--proxy-user=") || a.StartsWith("--proxy-password=")) { } // the site needs no sign-in
                else if (a != "-u" && a != "--xml" && a != "--no-proxy")
                {
                    Console.WriteLine("Unknown option: " + a);
                    return BadCommandLine;
                }
            }
            Console.WriteLine("uxspi acquire " + string.Join(" ", args.Skip(1)));
            if ((machineType == null && ids == null && !checkUpdate) || (!report && target == null))
            {
                Console.WriteLine("Give -m, -i or --check-update, and -l unless --report.");
                return BadCommandLine;
            }

            // A proxy must at least answer on its port; the site itself is a folder.
            int port;
            if (proxyHost != null)
            {
                if (!int.TryParse(proxyPort, out port) || port <= 0 || port > 65535)
                    return BadCommandLine;
                try
                {
                    using (TcpClient client = new TcpClient())
                        if (!client.ConnectAsync(proxyHost, port).Wait(10000))
                            return ProxyUnreachable;
                }
                catch (Exception e)
                {
                    Console.WriteLine("Proxy " + proxyHost + ":" + port + ": " + e.Message);
                    return ProxyUnreachable;
                }
            }

            string[] sites = (Environment.GetEnvironmentVariable("UXSPI_SITE") ?? "")
                .Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries).Where(Directory.Exists).ToArray();
            if (sites.Length == 0)
            {
                Console.WriteLine("The web site (UXSPI_SITE) cannot be reached.");
                return SiteUnreachable;
            }
            List<Package> site = sites.SelectMany(folder => ReadSite(folder, sites)).ToList();
            // An update pack brings the updates it lists.
            foreach (Package pack in site.Where(p => IsPack(p.Id)))
                foreach (Package member in site.Where(p => !IsPack(p.Id) && pack.Members.Contains(p.Id, StringComparer.OrdinalIgnoreCase)))
                {
                    pack.Files = pack.Files.Union(new[] { member.File }.Concat(member.Files)).ToList();
                    pack.Size = new FileInfo(pack.File).Length + pack.Files.Sum(f => new FileInfo(f).Length);
                }

            List<Package> packages;
            if (checkUpdate)
                packages = site.Where(p => IsTool(p.Id)).OrderBy(p => p.Date).ThenBy(p => p.Id, StringComparer.Ordinal)
                    .Reverse().Take(1).ToList();
            else if (ids != null)
            {
                packages = new List<Package>();
                foreach (string id in ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Package p = site.FirstOrDefault(s => string.Equals(s.Id, id.Trim(), StringComparison.OrdinalIgnoreCase));
                    if (p == null)
                    {
                        Console.WriteLine("Update " + id + " is not on the web site.");
                        return UnknownUpdate;
                    }
                    packages.Add(p);
                }
            }
            else
            {
                packages = site.Where(p => !IsTool(p.Id) && IsPack(p.Id) != latest
                    && p.MachineTypes.Contains(machineType, StringComparer.OrdinalIgnoreCase)).ToList();
                if (latest)
                    packages = packages.Where(p => !packages.Any(q => q.Name == p.Name
                        && string.CompareOrdinal(q.Date + q.Id, p.Date + p.Id) > 0)).ToList();
            }

            string result = Path.Combine(Environment.GetEnvironmentVariable("SystemDrive") + Path.DirectorySeparatorChar, "IBM_Support");
            Directory.CreateDirectory(result);
            result = Path.Combine(result, "ac_result.xml");
            foreach (Package p in packages)
                p.Status = report ? "Remotely available" : "Not Started";
            WriteResult(result, packages);
            if (report)
                return 0;

            try
            {
                Directory.CreateDirectory(target);
            }
            catch (Exception e)
            {
                Console.WriteLine("Cannot create " + target + ": " + e.Message);
                return TargetNotWritable;
            }
            int delay;
            int.TryParse(Environment.GetEnvironmentVariable("UXSPI_DELAY"), out delay);
            int rc = 0;
            foreach (Package p in packages)
            {
                p.Status = "Acquiring";
                WriteResult(result, packages);
                Thread.Sleep(delay);
                // The tool update's payload is this program, renamed as the update's self-extractor.
                List<string> from = new List<string> { p.File };
                if (checkUpdate)
                    from.Add(Assembly.GetEntryAssembly().Location);
                else if (!metaOnly)
                    from.AddRange(p.Files);
                List<string> to = from.Select(f => Path.Combine(target, Path.GetFileName(f))).ToList();
                if (checkUpdate)
                    to[1] = Path.Combine(target, p.Id + ".exe");
                if (from.Any(f => !System.IO.File.Exists(f)))
                {
                    Console.WriteLine(p.Id + ": a file is missing on the web site.");
                    p.Status = "Error";
                    rc = FetchFailed;
                }
                else if (Enumerable.Range(0, from.Count).All(k => System.IO.File.Exists(to[k]) && new FileInfo(to[k]).Length == new FileInfo(from[k]).Length))
                    p.Status = "Already Downloaded";
                else
                {
                    try
                    {
                        for (int k = 0; k < from.Count; k++)
                            System.IO.File.Copy(from[k], to[k], true);
                        p.Status = "Done";
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(p.Id + ": " + e.Message);
                        p.Status = "Error";
                        rc = TargetNotWritable;
                    }
                }
                Console.WriteLine(p.Id + ": " + p.Status);
                WriteResult(result, packages);
            }
            return rc;
        }

        /// <summary>"--extract &lt;folder&gt;": puts the tool, that is this program, into the folder
        /// under the command-line tool's name, uxspi.exe.</summary>
        public static int Extract(string[] args)
        {
            if (args.Length < 2)
                return BadCommandLine;
            string folder = args[1].Trim('"');
            try
            {
                Directory.CreateDirectory(folder);
                System.IO.File.Copy(Assembly.GetEntryAssembly().Location,
                    Path.Combine(folder, "uxspi.exe"), true);
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Cannot extract into " + folder + ": " + e.Message);
                return TargetNotWritable;
            }
        }

        static bool IsTool(string id)
        {
            return id.StartsWith("ibm_utl_uxspi_", StringComparison.OrdinalIgnoreCase);
        }

        static bool IsPack(string id)
        {
            return id.StartsWith("ibm_utl_uxsp_", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Each readable descriptor of the folder (an update pack's id is its IdentifyingNumber); the
        /// files it names, found beside it or else in another site folder, are its payload.
        /// </summary>
        static IEnumerable<Package> ReadSite(string folder, string[] sites)
        {
            foreach (string file in Directory.GetFiles(folder, "*.xml"))
            {
                XDocument doc;
                try
                {
                    doc = XDocument.Load(file);
                }
                catch (Exception)
                {
                    continue;
                }
                Func<string, string> value = name => doc.Descendants("PROPERTY").Where(e => (string)e.Attribute("NAME") == name)
                    .Select(e => ((string)e.Element("VALUE") ?? "").Trim()).FirstOrDefault();
                Package p = new Package { Id = value("IdentifyingNumber") ?? value("identificationCode"), File = file };
                if (string.IsNullOrEmpty(p.Id))
                    continue;
                p.Members = doc.Descendants("PROPERTY").Where(e => (string)e.Attribute("NAME") == "identificationCode")
                    .Select(e => ((string)e.Element("VALUE") ?? "").Trim()).ToList();
                p.Name = value("Name") ?? p.Id;
                p.Category = value("category") ?? "";
                p.Date = value("releaseDate") ?? "";
                foreach (XElement array in doc.Descendants("PROPERTY.ARRAY").Where(e => (string)e.Attribute("NAME") == "applicableMachineTypes"))
                    foreach (XElement v in array.Descendants("VALUE"))
                    {
                        string text = v.Value;
                        int open = text.LastIndexOf('['), close = text.LastIndexOf(']');
                        p.MachineTypes.Add(open >= 0 && close > open ? text.Substring(open + 1, close - open - 1).Trim() : text.Trim());
                    }
                foreach (string name in doc.Descendants("VALUE").Select(v => v.Value.Trim()).Distinct())
                {
                    string named = name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ? null
                        : new[] { folder }.Concat(sites).Select(f => Path.Combine(f, name)).FirstOrDefault(System.IO.File.Exists);
                    if (named != null && named != file)
                        p.Files.Add(named);
                }
                p.Size = new FileInfo(file).Length + p.Files.Sum(f => new FileInfo(f).Length);
                yield return p;
            }
        }

        static void WriteResult(string path, List<Package> packages)
        {
            XElement root = new XElement("ACQUIRE", new XElement("TOTAL", packages.Count),
                packages.Select(p => new XElement("PACKAGE", new XElement("UPDATEID", p.Id), new XElement("COMPONENT", p.Category),
                    new XElement("SIZE", p.Size), new XElement("STATUS", p.Status))));
            System.IO.File.WriteAllText(path, root.ToString(), Encoding.UTF8);
        }

        [DllImport("libc", SetLastError = true)]
        static extern int readlink(string path, byte[] buffer, int size);

        [DllImport("libc", SetLastError = true)]
        static extern int link(string existing, string created);

        [DllImport("libc", SetLastError = true)]
        static extern int execv(string path, string[] argv);

        /// <summary>
        /// The library waits for the tool by a process name holding the tool's file name. Under
        /// Mono every program shows the runtime's name, so here the process starts the runtime
        /// again in its own place (the same process id) through a hard link named like this program.
        /// </summary>
        static void TakeToolName(string[] args)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                return;
            byte[] buffer = new byte[4096];
            int length = readlink("/proc/self/exe", buffer, buffer.Length);
            string self = Assembly.GetEntryAssembly().Location;
            string name = Path.GetFileNameWithoutExtension(self).ToLower();
            if (length <= 0)
                return;
            string runtime = Encoding.UTF8.GetString(buffer, 0, length);
            if (Path.GetFileName(runtime).Contains(name))
                return;
            string host = Path.Combine(Path.GetTempPath(), "uxspi-host");
            Directory.CreateDirectory(host);
            host = Path.Combine(host, name);
            try
            {
                if (!System.IO.File.Exists(host) && link(runtime, host) != 0)
                    System.IO.File.Copy(runtime, host);
            }
            catch (IOException)
            {
            }
            execv(host, new[] { host, self }.Concat(args).Concat(new string[] { null }).ToArray());
        }
    }
}
