using System;

namespace IBM.SystemUpdate.SUAP.Container
{
    class PrerequisiteChecker
    {
        /// <summary>
        /// Blocks without a timeout until every process whose name starts with "uxspi" has exited;
        /// always returns 0.
        /// </summary>
        public static int UXSPiInstanceCheck()
        {
            System.Diagnostics.Process[] p = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process pro in p)
            {
                string pName;
                // Under Mono the name is read only now, and a process that has exited meanwhile
                // throws; it is no running instance either.
                try { pName = pro.ProcessName; }
                catch (InvalidOperationException) { continue; }
                if (pName.StartsWith("uxspi"))
                {
                    pro.WaitForExit();
                }
            }
            return 0;
        }
    }
}
