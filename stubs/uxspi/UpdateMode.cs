// Stand-in for the UXSPi command-line tool: its "up" (compare and update) mode.
// It compares the update descriptors in --local with a small inventory file of what is
// "installed" on this machine, selects updates per the flags, "installs" the selected ones by
// recording their versions in the inventory, and writes co_result.xml / up_result.xml under
// %SystemDrive%\IBM_Support as the update container (012) reads them.
//
// Inventory: the file named by the environment variable UXSPI_INVENTORY, by default
// %SystemDrive%\IBM_Support\uxspi_inventory.txt; one "key=version" line per installed update
// (the key is the first word of the descriptor's Version value, e.g. "ibm_fw_test"), and an
// optional "MachineType=<type>" line that updates must list to be applicable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Uxspi
{
    static class UpdateMode
    {
        const string Installed = "Successfully Installed";
        const string NotApplicable = "Install did not succeed Update not applicable to this system configuration";
        const string Failed = "Install did not succeed";

        class Package
        {
            public string Id, Name, Key, Version, Payload, Installed, Status;
            public List<string> MachineTypes = new List<string>();
            public bool Selected;
            public int Rcode;
        }

        public static int Run(string[] args)
        {
            string local = null, id = null, select = null;
            bool update = false, xml = false, onlyNew = false;
            for (int i = 1; i < args.Length; i++)
            {
                string a = args[i];
                if (a.StartsWith("--local=")) local = a.Substring(8).Trim('"');
                else if (a.StartsWith("--select=")) select = a.Substring(9);
                else if (a == "-i" && i + 1 < args.Length) id = args[++i];
                else if (a == "-u") update = true;
                else if (a == "--xml") xml = true;
                else if (a == "--new") onlyNew = true;
                else if (a == "-L") { } // local only: the stand-in never reaches a web site
                else
                {
                    Console.WriteLine("Unknown option: " + a);
                    return Program.Failure;
                }
            }
            Console.WriteLine("uxspi up " + string.Join(" ", args.Skip(1)));
            if (local == null || !Directory.Exists(local))
            {
                Console.WriteLine("The local folder does not exist: " + local);
                return Program.Failure;
            }

            List<Package> packages = ReadDescriptors(local)
                .Where(p => id == null || string.Equals(p.Id, id, StringComparison.OrdinalIgnoreCase)).ToList();
            if (id != null && packages.Count == 0)
            {
                Console.WriteLine("Update " + id + " was not found in " + local);
                return Program.Failure;
            }

            string support = Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support";
            string inventoryFile = Environment.GetEnvironmentVariable("UXSPI_INVENTORY");
            if (string.IsNullOrEmpty(inventoryFile))
                inventoryFile = support + "\\uxspi_inventory.txt";
            Dictionary<string, string> inventory = ReadInventory(inventoryFile);
            string machineType;
            inventory.TryGetValue("MachineType", out machineType);

            // Newer than installed is selected; an undetected update only with undetected or all;
            // the same or an older version only with all, and never with --new.
            foreach (Package p in packages)
            {
                inventory.TryGetValue(p.Key, out p.Installed);
                if (p.Installed == null)
                    p.Selected = select == "undetected" || select == "all";
                else
                    p.Selected = CompareVersions(p.Version, p.Installed) > 0 || (select == "all" && !onlyNew);
                Console.WriteLine(p.Id + ": installed " + (p.Installed ?? "(undetected)") + ", new " + p.Version + (p.Selected ? ", selected" : ", not selected"));
            }

            int exitCode = 0;
            List<Package> selected = packages.Where(p => p.Selected).ToList();
            if (update)
            {
                foreach (Package p in selected)
                {
                    if (machineType != null && !p.MachineTypes.Any(t => t == machineType || t.EndsWith("[" + machineType + "]")))
                    {
                        p.Status = NotApplicable;
                        p.Rcode = 171;
                    }
                    else if (p.Payload == null || !File.Exists(Path.Combine(local, p.Payload)))
                    {
                        p.Status = Failed;
                        p.Rcode = Program.Failure;
                    }
                    else
                    {
                        p.Status = Installed;
                        inventory[p.Key] = p.Version;
                    }
                    Console.WriteLine(p.Id + ": " + p.Status);
                    if (p.Rcode != 0)
                        exitCode = exitCode == 0 || exitCode == p.Rcode ? p.Rcode : Program.Failure;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(inventoryFile));
                File.WriteAllLines(inventoryFile, inventory.Select(e => e.Key + "=" + e.Value));
            }

            if (xml)
            {
                Directory.CreateDirectory(support);
                new XElement("COMPARISON", new XElement("CONTENT", packages.Select(p => new XElement("PACKAGE",
                    new XElement("NAME", p.Name), new XElement("UPDATEID", p.Id), new XElement("NEWVERSION", p.Version),
                    new XElement("INSTALLED", p.Installed ?? ""), new XElement("SELECTED", p.Selected ? "1" : "0")))))
                    .Save(support + "\\co_result.xml");
                // The update result lists what was installed: none when nothing was selected.
                if (update && selected.Count > 0)
                    new XElement("UPDATE", new XElement("CONTENT", selected.Select(p => new XElement("PACKAGE",
                        new XElement("UPDATEID", p.Id), new XElement("NAME", p.Name), new XElement("NEWVERSION", p.Version),
                        new XElement("STATUS", p.Status), new XElement("RCODE", p.Rcode)))))
                        .Save(support + "\\up_result.xml");
                else if (File.Exists(support + "\\up_result.xml"))
                    File.Delete(support + "\\up_result.xml");
            }
            return exitCode;
        }

        /// <summary>The individual update descriptors (IBMPSG_SystemUpdateElement) in a folder.</summary>
        static IEnumerable<Package> ReadDescriptors(string folder)
        {
            foreach (string file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                try { doc.Load(file); }
                catch (XmlException) { continue; }
                XmlNode instance = doc.SelectSingleNode("//INSTANCE[@CLASSNAME='IBMPSG_SystemUpdateElement']");
                if (instance == null)
                    continue;
                // The Version value reads "<key> <version> <build>".
                string[] version = (Property(instance, "Version") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Package p = new Package();
                p.Id = Property(instance, "identificationCode") ?? Path.GetFileNameWithoutExtension(file);
                p.Name = Property(instance, "Name") ?? p.Id;
                p.Key = version.Length > 0 ? version[0] : p.Id;
                p.Version = version.Length > 1 ? version[1] : "";
                p.Payload = Property(instance, "payload");
                foreach (XmlNode v in instance.SelectNodes("PROPERTY.ARRAY[@NAME='applicableMachineTypes' or @NAME='orderedMachineTypeList']/VALUE.ARRAY/VALUE"))
                    p.MachineTypes.Add(v.InnerText.Trim());
                yield return p;
            }
        }

        static string Property(XmlNode instance, string name)
        {
            XmlNode value = instance.SelectSingleNode("PROPERTY[@NAME='" + name + "']/VALUE");
            return value == null ? null : value.InnerText.Trim();
        }

        static Dictionary<string, string> ReadInventory(string file)
        {
            Dictionary<string, string> inventory = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                        inventory[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            return inventory;
        }

        /// <summary>Compares versions part by part ('.', '-', '_'), numerically where both parts are numbers.</summary>
        static int CompareVersions(string a, string b)
        {
            char[] separators = { '.', '-', '_' };
            string[] x = a.Split(separators), y = b.Split(separators);
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                if (i >= x.Length) return -1;
                if (i >= y.Length) return 1;
                int m, n, c;
                c = int.TryParse(x[i], out m) && int.TryParse(y[i], out n) ? m.CompareTo(n) : string.Compare(x[i], y[i], StringComparison.OrdinalIgnoreCase);
                if (c != 0) return c;
            }
            return 0;
        }
    }
}
