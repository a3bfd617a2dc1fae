/*
 * Sets up the log module on a fresh file and lowers the product logger to Info. It then checks
 * that a warning is written in the <![LOG[...]LOG]!> line format with its component name, while a
 * debug line is dropped.
 */
using System.IO;
using System.Threading;
using IBM.SysMgmt.Common.Log;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    public class LogTests
    {
        [Fact]
        public void LoggerWritesSmsLinesAtTheConfiguredLevel()
        {
            string file = Path.Combine(TestEnv.NewFolder("log"), "test.log");
            LogGlobalConfig.InitLogModule(file);
            ILog log = LogManager.GetLogObject("LogTests");
            LogManager.SetLogLevel("IBM Systems Management Integrations", LogLevel.Info);
            log.Debug("debug line filtered");
            log.Warn("warning line kept");
            string text = "";
            // Lines reach the file some time after the call, so the file is polled every 100 ms
            // for up to 30 seconds until the warning shows up.
            for (int i = 0; i < 300 && !text.Contains("warning line kept"); i++)
            {
                Thread.Sleep(100);
                if (File.Exists(file))
                    text = File.ReadAllText(file);
            }
            Assert.Contains("<![LOG[Warn: warning line kept]LOG]!>", text);
            Assert.Contains("component=\"LogTests\"", text);
            Assert.DoesNotContain("debug line filtered", text);
        }
    }
}
