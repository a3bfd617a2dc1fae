/*
 * Tests for the setup wizard and the Preferences dialog, each run in a new application domain that
 * is unloaded afterwards. Drive shows a dialog modally on its own STA thread and runs one step per
 * timer tick. It records and closes any other form that opens, such as a message box. Proxy
 * answers HTTP on a loopback port and records the requests it gets. Each test deletes
 * Preference.xml first; a run writes it when its domain is unloaded, and the next Run reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    /// <summary>
    /// 008's Setup Wizard and Preferences, driven by their controls on a UI thread against the WSUS
    /// stand-in and a proxy on a local listener. Each program run is an application domain of its
    /// own (as in UITests); unloading it writes Preference.xml, which the next run reads.
    /// </summary>
    public class UISetupTests
    {
        /// <summary>
        /// Deleted at the start of each test, so every test starts without saved preferences.
        /// </summary>
        static readonly string PreferenceFile = Path.Combine(TestEnv.Bin, "Preference.xml");

        static string Text(string id)
        {
            // Loads the expected messages from the UI assembly's resource set 1033, so the
            // assertions compare against the exact texts the dialogs show.
            return new ResourceManager("IBM.SysMgmt.SC.SysUpdates.UI.Languages.1033", typeof(FrmSetupWizard).Assembly).GetString(id);
        }

        [Fact]
        public void SetupWizardWalksEveryPageAndANewStartShowsTheSettings()
        {
            File.Delete(PreferenceFile);
            string repository = TestEnv.NewFolder("repository");
            List<string> requests = new List<string>();
            // Port 0 lets the system pick a free port. That port is passed to the job as argument
            // 0, and the repository folder as argument 1.
            TcpListener proxy = Proxy(requests);
            string proxyPort = ((IPEndPoint)proxy.LocalEndpoint).Port.ToString();
            string[] shown;
            try
            {
                // The expected messages are as follows. An empty host gives SCCM1007E and the port
                // 85x0 gives SCCM1004E. The two connection tests give Msg_00385 and then a text
                // starting with Msg_00386. The missing pfx file gives SCCM1005E, and the proxy
                // test gives Msg_00385.
                shown = Run(() => Drive(() => new FrmSetupWizard(),
                    f => Click(f, "btnNext"),
                    f => { Find<RadioButton>(f, "rbRemote").Checked = true; Set(f, "tbHost", ""); Set(f, "tbPort", "8530"); Click(f, "btnNext"); },
                    f => { Set(f, "tbHost", "127.0.0.1"); Set(f, "tbPort", "85x0"); Click(f, "btnNext"); },
                    f => { Set(f, "tbPort", "8530"); Click(f, "btnTestConnection"); },
                    f => { Set(f, "tbHost", "otherhost"); Click(f, "btnTestConnection"); },
                    f => { Set(f, "tbHost", "127.0.0.1"); Click(f, "btnNext"); },
                    f => { Find<RadioButton>(f, "rbThirdParty").Checked = true; Set(f, "tbFile", Arg(1) + "/none.pfx"); Click(f, "btnNext"); },
                    f => { Find<RadioButton>(f, "rbSelfSigned").Checked = true; Click(f, "btnNext"); },
                    f => { Find<RadioButton>(f, "rbProxy").Checked = true; Set(f, "tbHost", "127.0.0.1"); Set(f, "tbPort", Arg(0)); Click(f, "btnTestConnection"); },
                    f => Click(f, "btnNext"),
                    f => { Set(f, "tbCurrentPosition", Arg(1)); Click(f, "btnNext"); },
                    f => Click(f, "btnNext"),
                    f => Click(f, "btnFinish")), proxyPort, repository);
            }
            finally
            {
                // Stopping the listener makes AcceptTcpClient throw, which ends the answering
                // thread.
                proxy.Stop();
            }
            // The Msg_00386 text varies after its placeholder, so any message starting with its
            // fixed part is compared as "failed".
            Assert.Equal(new[] { Text("SCCM1007E"), Text("SCCM1004E"), Text("Msg_00385"), "failed", Text("SCCM1005E"), Text("Msg_00385") },
                Array.ConvertAll(shown, s => s.StartsWith(Text("Msg_00386").Replace("{0}", "")) ? "failed" : s));
            // An absolute URL in the GET line shows that the request went through the proxy.
            Assert.Contains(requests, r => r.StartsWith("GET http://www.vendor.example/"));

            // Written when the first run's domain was unloaded.
            string saved = File.ReadAllText(PreferenceFile);
            Assert.Contains("bLocalUpdateServer=\"false\" bUseSSL=\"false\" Name=\"127.0.0.1\" Port=\"8530\"", saved);
            Assert.Contains("InternetStatus=\"3\" HostName=\"127.0.0.1\" Port=\"" + proxyPort + "\"", saved);

            // The new start: Preferences shows the settings (the remote server's editable), they are
            // in the configuration, and the server has the certificate.
            string[] values = Run(() => Drive(() => new FrmPreferences(),
                f => Result(Find<TextBox>(f, "tbHost").Text + " " + Find<TextBox>(f, "tbHost").Enabled),
                f => { Tab(f, 2); Result(Find<TextBox>(f, "tbPort").Text); },
                f => { Tab(f, 3); Result(Find<TextBox>(f, "tbCurrentPosition").Text); },
                f => Result(ConfigurationManagement.GetWsusServerHostAddr() + ":" + ConfigurationManagement.GetWsusServerPort() + " "
                    + ConfigurationManagement.GetnetConnectivityChoose() + " " + ConfigurationManagement.GetUpdateRepositoryPath()),
                f => { string issuer, date; Result("certificate " + UpdateManagement.GetWsusServerCertificateInfo("127.0.0.1", 8530, false, out issuer, out date)); },
                f => Click(f, "btnCancel")));
            Assert.Equal(new[] { "127.0.0.1 True", proxyPort, repository, "127.0.0.1:8530 3 " + repository, "certificate True" }, values);
        }

        [Fact]
        public void PreferencesStopOnABadProxyPortThenSaveAChangedRepository()
        {
            File.Delete(PreferenceFile);
            string repository = TestEnv.NewFolder("preferences");
            // Port 70000 is above 65535, so OK shows SCCM1004E and returns to tab 2. Choosing
            // direct connection there lets the last step save the new repository.
            string[] shown = Run(() => Drive(() => new FrmPreferences(),
                f => { Tab(f, 2); Find<RadioButton>(f, "rbProxy").Checked = true; Set(f, "tbHost", "127.0.0.1"); Set(f, "tbPort", "70000"); Tab(f, 3); Click(f, "btnOK"); },
                f => { Result("tab " + Find<TabControl>(f, "tabControlPreferences").SelectedIndex); Find<RadioButton>(f, "rbDirect").Checked = true; },
                f => { Tab(f, 3); Set(f, "tbCurrentPosition", Arg(0)); Click(f, "btnOK"); }), repository);
            Assert.Equal(new[] { Text("SCCM1004E"), "tab 2" }, shown);
            Assert.Contains("<LocalRepository>" + repository + "</LocalRepository>", File.ReadAllText(PreferenceFile));
            // Status 2 after choosing direct connection, where the proxy choice in the first test
            // saved 3.
            Assert.Contains("InternetStatus=\"2\"", File.ReadAllText(PreferenceFile));
        }

        #region Driving the dialogs

        /// <summary>Runs a job in a new application domain with the given arguments, unloads it and returns its results.</summary>
        static string[] Run(CrossAppDomainDelegate job, params string[] args)
        {
            AppDomain domain = AppDomain.CreateDomain("ui", null, AppDomain.CurrentDomain.SetupInformation);
            domain.SetData("args", args);
            domain.SetData("results", new List<string>());
            // The job runs in the domain's own thread; Drive starts its UI thread from there.
            domain.DoCallBack(job);
            // Copied out before the Unload on the next line.
            string[] results = ((List<string>)domain.GetData("results")).ToArray();
            AppDomain.Unload(domain);
            return results;
        }

        static string Arg(int index)
        {
            return ((string[])AppDomain.CurrentDomain.GetData("args"))[index];
        }

        static void Result(string text)
        {
            ((List<string>)AppDomain.CurrentDomain.GetData("results")).Add(text);
        }

        /// <summary>
        /// Shows a dialog on a UI thread and runs one step each timer tick once the last step is
        /// done; a message box that opens is recorded as a result and closed.
        /// </summary>
        static void Drive(Func<Form> open, params Action<Form>[] steps)
        {
            // Set by the UI thread and read by the calling thread after Join.
            Exception error = null;
            Thread ui = new Thread(() =>
            {
                try
                {
                    Form form = open();
                    int next = 0;
                    // Blocks new steps until the posted step has finished. A message box that a
                    // step opens runs a nested loop in which ticks keep firing, and only the
                    // branch that closes the box may act then.
                    bool done = true;
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
                    timer.Tick += (s, e) =>
                    {
                        foreach (Form other in Application.OpenForms)
                        {
                            if (other != form)
                            {
                                // A form with a private msgbox_text field gives that text; any
                                // other form gives its caption.
                                FieldInfo text = other.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                                Result(text != null ? (string)text.GetValue(other) : other.Text);
                                other.Close();
                                // Only one foreign form is closed per tick, and no step starts in
                                // that tick.
                                return;
                            }
                        }
                        // No step closes the dialog on its own, so the last step must press a
                        // button that does.
                        if (done && next < steps.Length)
                        {
                            done = false;
                            Action<Form> step = steps[next++];
                            // Posted rather than called, so the step runs after this tick returns.
                            form.BeginInvoke(new Action(() =>
                            {
                                try { step(form); }
                                catch (Exception ex) { error = ex; form.Dispose(); }
                                done = true;
                            }));
                        }
                    };
                    timer.Start();
                    form.ShowDialog();
                    timer.Dispose();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            // Windows Forms dialogs need a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // Two minutes are allowed before the test fails.
            if (!ui.Join(120000))
                throw new Exception("the dialog did not close");
            if (error != null)
                throw new Exception("the dialog failed: " + error);
        }

        /// <summary>The control of that name on the page shown.</summary>
        static T Find<T>(Form form, string name) where T : Control
        {
            // Returns the first visible match. A control found only on hidden pages gives the "is
            // not shown" error.
            foreach (Control c in form.Controls.Find(name, true))
                if (c.Visible)
                    return (T)c;
            throw new Exception(name + " is not shown");
        }

        static void Set(Form form, string name, string text)
        {
            Find<TextBox>(form, name).Text = text;
        }

        static void Click(Form form, string name)
        {
            Find<Button>(form, name).PerformClick();
        }

        static void Tab(Form form, int index)
        {
            Find<TabControl>(form, "tabControlPreferences").SelectedIndex = index;
        }

        /// <summary>An HTTP proxy that answers every request with 200 and records it.</summary>
        static TcpListener Proxy(List<string> requests)
        {
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            Thread answer = new Thread(() =>
            {
                try
                {
                    // Accepts clients one at a time until Stop makes AcceptTcpClient throw.
                    while (true)
                        using (TcpClient client = proxy.AcceptTcpClient())
                        {
                            NetworkStream stream = client.GetStream();
                            stream.ReadTimeout = 10000;
                            byte[] buffer = new byte[4096];
                            string request = "";
                            // Reads until the blank line that ends the request headers. The body
                            // is not read.
                            while (!request.Contains("\r\n\r\n"))
                                request += Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                            // Locked because the test thread reads the list after the run.
                            lock (requests)
                                requests.Add(request);
                            // Every request gets status 200 with the two-byte body "ok", and the
                            // connection is closed afterwards.
                            byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
                            stream.Write(reply, 0, reply.Length);
                        }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            });
            // A background thread, so it cannot keep the test process alive.
            answer.IsBackground = true;
            answer.Start();
            return proxy;
        }

        #endregion
    }
}
