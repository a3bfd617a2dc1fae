/*
 * Runs one trial-time update from three command-line arguments: flag key path, flag name source,
 * product key path.
 */
using System.Security;
using System.Security.Permissions;


namespace IBM.SysMgmt.Trial
{
    class Program
    {
        static void Main(string[] args)
        {
            InitTrialInformation itif = new InitTrialInformation();
            itif.UpdateInstallTime(args[0], args[1], args[2]);
        }
    }
}
