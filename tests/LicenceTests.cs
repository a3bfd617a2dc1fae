/*
 * Drives the static LicenseEntitlement through trial states and checks product usability, licence
 * type, the fee feature and the texts its dialogs show. Each test first points the entitlement at
 * its own registry keys with UseTrialKeys. It then fills them either by running the trial program
 * or through WriteTrial, which reaches the trial class's private encoders by reflection, and calls
 * InitTrialLicense before checking anything. The dialogs are modal, so ShowAndRead runs them on an
 * STA thread where a Forms timer reads the open form and closes it. The same file also checks an
 * empty licence store and the trace log targets.
 */
using System;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using IBM.Lib.xMgmtIntegrations.CommonHelpers;
using IBM.Lib.xMgmtIntegrations.LicMgmt;
using IBM.SysMgmt.Common.License.EntitlementManager;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    /// <summary>
    /// 002: the entitlement check and the licence dialogs in the states the product reaches: no
    /// trial, a trial started by 011, an expired trial and a trial whose clock was set back. No
    /// licence key exists in the test registry, and none is made.
    /// </summary>
    public class LicenceTests
    {
        /// <summary>
        /// Flag name shared by UseTrialKeys, the trial program's command line and WriteTrial, which
        /// names the last-run value after it with an E appended.
        /// </summary>
        const string Seed = "seed";

        /// <summary>
        /// Runs once before any test of the class: TestEnv.Root is touched so the test registry
        /// exists, then Check_Remote_Updates is registered so the premium-feature checks below can
        /// be asked about it.
        /// </summary>
        static LicenceTests()
        {
            Assert.NotNull(TestEnv.Root);
            LicenseEntitlement.InitFeeFeature("Check_Remote_Updates", 1.0);
        }

        /// <summary>Points the entitlement at fresh trial keys, as InitToolLicenseModule does.</summary>
        static string UseTrialKeys(bool create)
        {
            // A random six-hex-digit suffix gives each call keys that no earlier call wrote, so
            // trial values never carry over between tests.
            string product = @"IBM\LicTest" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // With create false neither key exists, which is the no-trial state.
            if (create)
            {
                TestEnv.SetRegistryValue(@"SOFTWARE\" + product, "Installed", "1");
                TestEnv.SetRegistryValue(@"SOFTWARE\" + product + @"\Flag", "Installed", "1");
            }
            // InitTrialLicense reads the trial from these settings, so they must be set before it
            // is called.
            LicenseEntitlement.SetRegPathProduct(product);
            LicenseEntitlement.SetRegPathFlag(product + @"\Flag");
            LicenseEntitlement.SetFlagName(Seed);
            return product;
        }

        /// <summary>
        /// Writes an install time and a last-run time through the trial code's own encoding
        /// methods (002's TrialLicense), as the product would have stored them.
        /// </summary>
        static void WriteTrial(string product, DateTime install, DateTime lastRun)
        {
            // TrialLicense is not public, so it is found by name and built through its non-public
            // constructor.
            Type type = typeof(LicenseEntitlement).Assembly.GetType("IBM.SysMgmt.Common.License.EntitlementManager.TrialLicense");
            object trial = Activator.CreateInstance(type, true);
            // Invokes a private instance method that takes one string and returns its result as a
            // string.
            Func<string, string, string> call = (name, arg) => type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(trial, new object[] { arg }).ToString();
            // The install time is stored as ticks, encoded and then converted to base64, in
            // TrialActivationKey under the product key.
            TestEnv.SetRegistryValue(@"SOFTWARE\" + product, "TrialActivationKey", call("ConverStrToBase64", call("EncodeString", install.Ticks.ToString())));
            // The last-run time goes under the flag key, in a value whose name is itself the
            // base64 of the seed followed by E.
            TestEnv.SetRegistryValue(@"SOFTWARE\" + product + @"\Flag", call("ConverStrToBase64", Seed + "E"), call("ConverStrToBase64", call("EncodeString", lastRun.Ticks.ToString())));
        }

        static string Text(string id)
        {
            // Expected texts come from the entitlement library's own language instance, so the
            // assertions hold in whatever language it loaded.
            return IBM.SysMgmt.Common.License.EntitlementManager.Language.LanguageInit.GetLangInstance().GetMessage(id);
        }

        /// <summary>
        /// Runs a job that opens a modal dialog on a UI thread, reads every text the dialog shows
        /// and closes it.
        /// </summary>
        static string ShowAndRead(Action job)
        {
            // Filled on the UI thread and read only after Join has returned.
            StringBuilder texts = new StringBuilder();
            Exception error = null;
            Thread ui = new Thread(() =>
            {
                // A Forms timer ticks on the thread whose message loop the modal dialog runs, so
                // it can reach the form; the 500 ms interval lets the dialog appear first.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 500 };
                timer.Tick += (s, e) =>
                {
                    // Only the first open form is handled: the timer stops, the texts are
                    // collected and the form closes, which lets the modal call inside job return.
                    foreach (Form form in Application.OpenForms)
                    {
                        timer.Stop();
                        Read(form, texts);
                        form.Close();
                        return;
                    }
                };
                timer.Start();
                // The job's exception is kept so it can be rethrown on the test thread instead of
                // escaping this thread.
                try { job(); }
                catch (Exception ex) { error = ex; }
                timer.Dispose();
            });
            // Windows Forms dialogs need a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // A dialog that never closes would block the thread forever, so the wait is bounded at
            // 60 seconds.
            Assert.True(ui.Join(60000), "the dialog did not close");
            if (error != null)
                throw new Exception("the dialog failed", error);
            return texts.ToString();
        }

        /// <summary>
        /// Depth first: a control's text, then each child's, one per line.
        /// </summary>
        static void Read(Control control, StringBuilder texts)
        {
            texts.AppendLine(control.Text);
            foreach (Control child in control.Controls)
                Read(child, texts);
        }

        [Fact]
        public void NoTrialGivesNoLicenseAndTheDialogSaysSo()
        {
            UseTrialKeys(false);
            LicenseEntitlement.InitTrialLicense();
            Assert.False(LicenseEntitlement.CheckProductUseable());
            Assert.Equal(LicenseEntitlement.LicenseType.NoLicense, LicenseEntitlement.GetLicenseType());
            Assert.False(LicenseEntitlement.ChechEnablePremiumFeature("Check_Remote_Updates"));

            string shown = ShowAndRead(LicenseEntitlement.ShowLicenseInfoDialogue);
            Assert.Contains("Tool - " + Text("PurchaseOrderInfo_License_Entitlement"), shown);
            Assert.Contains(Text("PurchaseOrderInfo_lbValidationResult"), shown);
            // The validation result joins the failure text and the feature-disabled text with
            // CRLF.
            Assert.Contains(Text("TrialLicenseInitFail") + "\r\n" + Text("DisableFeeFeature"), shown);
        }

        [Fact]
        public void TrialStartedBy011EnablesTheProductFor90Days()
        {
            string product = UseTrialKeys(true);
            string output;
            // The trial program gets the flag key, the seed and the product key and must exit 0;
            // its output becomes the message of the next assertion.
            Assert.Equal(0, TestEnv.Run("IBM.SysMgmt.Trial.exe", product + @"\Flag " + Seed + " " + product, TestEnv.Root, out output));
            LicenseEntitlement.InitTrialLicense();
            Assert.True(LicenseEntitlement.CheckProductUseable(), output);
            Assert.Equal(LicenseEntitlement.LicenseType.TrialLicense, LicenseEntitlement.GetLicenseType());
            Assert.True(LicenseEntitlement.ChechEnablePremiumFeature("Check_Remote_Updates"));
            Assert.False(LicenseEntitlement.EnablePremiumFeature("Check_Remote_Updates"));

            string shown = ShowAndRead(LicenseEntitlement.ShowLicenseInfoDialogue);
            Assert.Contains(Text("PurchaseOrderInfo_Trial_License"), shown);
            // A trial that has just started reports 90 days left.
            Assert.Contains(string.Format(Text("TrialLicenseDaysLeft"), 90), shown);
        }

        [Fact]
        public void ExpiredAndClockSetBackTrialsDisableTheProduct()
        {
            string product = UseTrialKeys(true);
            // Installed 100 days ago and last run yesterday, the trial is past its 90 days and
            // counts as expired.
            WriteTrial(product, DateTime.UtcNow.AddDays(-100), DateTime.UtcNow.AddDays(-1));
            LicenseEntitlement.InitTrialLicense();
            Assert.False(LicenseEntitlement.CheckProductUseable());
            Assert.Equal(LicenseEntitlement.LicenseType.NoLicense, LicenseEntitlement.GetLicenseType());
            Assert.False(LicenseEntitlement.ChechEnablePremiumFeature("Check_Remote_Updates"));
            Assert.StartsWith(Text("TrialLicenseExpired"), LicenseEntitlement.GetTrialLicenseInfomation(false));

            product = UseTrialKeys(true);
            // A last run five days in the future, later than now, is reported as a time conflict
            // and also disables the product.
            WriteTrial(product, DateTime.UtcNow.AddDays(-10), DateTime.UtcNow.AddDays(5));
            LicenseEntitlement.InitTrialLicense();
            Assert.False(LicenseEntitlement.CheckProductUseable());
            Assert.Equal(Text("TrialLicenseTimeConflict") + "\r\n" + Text("DisableFeeFeature"), LicenseEntitlement.GetTrialLicenseInfomation(false));
        }

        [Fact]
        public void ExpiryReminderShowsTheDaysLeftOfAnEndingTrial()
        {
            string product = UseTrialKeys(true);
            // Installed 86 days and an hour ago, the trial has a little under four days left, and
            // the reminder is expected to show 4.
            WriteTrial(product, DateTime.UtcNow.AddDays(-86).AddHours(-1), DateTime.UtcNow.AddDays(-1));
            LicenseEntitlement.InitTrialLicense();
            Assert.True(LicenseEntitlement.CheckProductUseable());

            string shown = ShowAndRead(LicenseEntitlement.LaunchExpireNotificationTimer);
            Assert.Contains(Text("TrialExpireNotification"), shown);
            Assert.Contains(Text("FrmNoLicenseDialog_lbDesc_3") + string.Format(Text("TrialLicenseTimeOut"), 4), shown);
        }
    }

    /// <summary>015: the licence store.</summary>
    public class LicTokenMgmtTests
    {
        [Fact]
        public void EmptyStoreValidatesNoLevel()
        {
            Assert.NotNull(TestEnv.Root);
            LicTokenMgmt store = new LicTokenMgmt();
            LicFileDefs.FeatureLevelConstraintInformation_s best;
            // With no licence in the store, both overloads, with and without a 1.0 level
            // constraint, return -10.
            Assert.Equal(-10, store.LicenseValidate(out best));
            Assert.Equal(-10, store.LicenseValidate(new LicFileDefs.FeatureLevelConstraintInformation_s { Major = 1, Minor = 0 }, out best));
        }
    }

    /// <summary>001: trace log targets.</summary>
    public class CommonHelpersTests
    {
        [Fact]
        public void TraceLogTargetPrefixSelectsTheLoggerAndIsStripped()
        {
            string file = System.IO.Path.Combine(TestEnv.NewFolder("trace"), "trace.log");
            // The FILE: prefix selects the file logger and is stripped, so LogFileName holds the
            // bare path; EVENTLOG: likewise leaves only the source name.
            Assert.Equal(file, new TraceLog(LOG_LEVEL_e.Trace, "FILE:" + file).LogFileName);
            Assert.Equal("TestSource", new TraceLog(LOG_LEVEL_e.Trace, "EVENTLOG:TestSource").LogFileName);
            // A TraceLog whose event log could not be set up can still switch to a file.
            TraceLog failed = new TraceLog(LOG_LEVEL_e.Trace, "", "", null, -1);
            failed.ChangeLogger("FILE:" + file);
            Assert.Equal(file, failed.LogFileName);
            // The global log returns null from LogMsg even at Fatal.
            Assert.Null(TraceLog.Global.LogMsg(LOG_LEVEL_e.Fatal, "the global log is silent"));
        }
    }
}
