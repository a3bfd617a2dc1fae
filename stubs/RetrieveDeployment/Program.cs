// Stand-in for the deployment-journal tool that the console starts from "Remotely View Journal of
// Update Deployments". It is not the vendor's tool: it reaches no other machine and retrieves the
// journal of this one, the result files and logs the update container leaves under
// %SystemDrive%\IBM_Support\SUAP\<update>, into DeploymentResults\<machine> beside itself, and
// lists what it retrieved.
using System;
using System.IO;

namespace RetrieveDeployment
{
    class Program
    {
        static int Main(string[] args)
        {
            string drive = Environment.GetEnvironmentVariable("SystemDrive") ?? "C:";
            string journal = Path.Combine(drive + Path.DirectorySeparatorChar, "IBM_Support", "SUAP");
            string target = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeploymentResults", Environment.MachineName);
            if (!Directory.Exists(journal))
            {
                Console.WriteLine("No deployment journal in " + journal);
                return 1;
            }
            foreach (string file in Directory.GetFiles(journal, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(target, file.Substring(journal.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy, true);
                Console.WriteLine(copy);
            }
            return 0;
        }
    }
}
