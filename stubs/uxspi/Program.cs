// Stand-in for the UXSPi command-line tool (update acquisition and installation), which the
// update container (012) and the acquisition library (005) launch. It is not the vendor's tool:
// it does the work those callers read back from its output files and exit codes.
using System;

namespace Uxspi
{
    static class Program
    {
        /// <summary>The tool's generic failure exit code.</summary>
        public const int Failure = 60;

        static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "";
            if (mode == "up")
                return UpdateMode.Run(args);
            if (mode == "acquire")
                return AcquireMode.Run(args);
            if (mode == "--extract")
                return AcquireMode.Extract(args);

            Console.WriteLine("uxspi (stand-in) usage:");
            Console.WriteLine("  uxspi up --local=<folder> [-u] [--xml] [-i <update id>] [-L] [--select=undetected|all] [--new]");
            Console.WriteLine("  uxspi acquire [--report] [--latest] [--meta-only] (-m <machine type> | -i <id,...> | --check-update) [-l <folder>]");
            return Failure;
        }
    }
}
