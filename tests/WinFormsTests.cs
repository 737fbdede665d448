/*
 * Tests admin-screen WinForms controls and helpers. OnUiThread runs each body inside a message
 * loop on a new STA thread. Bodies record their results into locals, and those are asserted only
 * after that thread has ended. The tests cover SerialNumberRangeCtrl writing typed values into a
 * line's CustomConfig, PermissionSubscriber applying role rows to controls, and StringBuffer
 * telling scanner input from keyboard input in a separate AppDomain. They also cover
 * ArcBackGroundWorker asking for and reporting partial results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using EVTAVAN.ARC.Engine.Configuration.DeviceControls;
using EVTAVAN.ARC.Engine.Utilities;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    /// <summary>
    /// Controls and helpers of the admin screens, each run in a message loop on its own STA thread
    /// (the test command runs under Xvfb).
    /// </summary>
    public class WinFormsTests
    {
        [Fact]
        public void SerialNumberRangeCtrlWritesTypedValuesToTheLineAndFlagsAMissingMandatoryField()
        {
            // UseSerialisation and a pack type 2 format of 12 are stored before the control reads
            // the line.
            DummyProductionLine line = new DummyProductionLine();
            line.CustomConfig.Write("UseSerialisation", "True");
            line.CustomConfig.Write("Format2", "12");
            bool validWithoutSerialRandom = true, validAfterFix = false;
            string error = null, formatShownForCase = null;

            OnUiThread(form =>
            {
                ErrorProvider errors = new ErrorProvider();
                // Only the ErrorProvider is given to the context; validation messages are read
                // back from it.
                SerialNumberRangeCtrl ctrl = new SerialNumberRangeCtrl(line, new ConfigurationContext(null, errors, null, null));
                form.Controls.Add(ctrl);
                // Pack type 1 (SHRINK) is shown first.
                Find<ComboBox>(ctrl, "cbPrefix1").Text = "Fixed";
                Find<TextBox>(ctrl, "txtPrefix").Text = "FR";
                Find<TextBox>(ctrl, "txtFormat").Text = "10";
                Find<ComboBox>(ctrl, "cbSNType").Text = "EPC-AII";
                // Pack type 2 (CASE): its stored format is shown; its serial random is cleared.
                Find<ComboBox>(ctrl, "cmbPackType").SelectedIndex = 2;
                formatShownForCase = Find<TextBox>(ctrl, "txtFormat").Text;
                Find<TextBox>(ctrl, "txtSerialRandom").Text = "";
                // Fails while serial random is empty and puts its message on that text box; after
                // "3" is typed, validation passes.
                validWithoutSerialRandom = ctrl.ValidateData("");
                error = errors.GetError(Find<TextBox>(ctrl, "txtSerialRandom"));
                Find<TextBox>(ctrl, "txtSerialRandom").Text = "3";
                validAfterFix = ctrl.ValidateData("");
                // Writes the values of both pack types, including the pack 1 values typed before
                // switching to pack 2.
                ctrl.ApplyChange();
            });

            Assert.Equal("12", formatShownForCase);
            Assert.False(validWithoutSerialRandom);
            Assert.Equal("Serial Random is Mandatory.", error);
            Assert.True(validAfterFix);
            // Key names join the field to the pack type: the pack 1 prefix combo becomes Prefix11,
            // its prefix text Prefix1, and the pack 2 serial random SerialRandom2.
            Assert.Equal("Fixed", line.CustomConfig.Read("Prefix11"));
            Assert.Equal("FR", line.CustomConfig.Read("Prefix1"));
            Assert.Equal("10", line.CustomConfig.Read("Format1"));
            Assert.Equal("EPC-AII", line.CustomConfig.Read("Sntype1"));
            Assert.Equal("12", line.CustomConfig.Read("Format2"));
            Assert.Equal("3", line.CustomConfig.Read("SerialRandom2"));
            // A key the control was not changed for keeps its stored value.
            Assert.Equal("True", line.CustomConfig.Read("UseSerialisation"));
        }

        [Fact]
        public void PermissionSubscriberHidesAndDisablesTheControlsItsRowsDenyAndKeepsThemSo()
        {
            SqlQueryResult roles = new SqlQueryResult();
            DataTable table = new DataTable();
            foreach (string column in new[] { "FORM", "IDTRAN", "VA", "EA" })
                table.Columns.Add(column);
            // Per the asserts: VA "0" hides a control and EA "0" disables it, "1" keeps each on,
            // and the "9" row leaves btnPrint visible and enabled.
            table.Rows.Add("FrmOrders", "btnDelete", "1", "0");
            table.Rows.Add("FrmOrders", "txtComment", "0", "1");
            table.Rows.Add("FrmOrders", "btnPrint", "9", "9");
            roles.Table = table;
            bool[] states = null;

            OnUiThread(form =>
            {
                // The form name matches the FORM column, and each control name matches an IDTRAN
                // value.
                form.Name = "FrmOrders";
                Button delete = new Button { Name = "btnDelete" };
                TextBox comment = new TextBox { Name = "txtComment" };
                Button print = new Button { Name = "btnPrint" };
                form.Controls.AddRange(new Control[] { delete, comment, print });
                object[] controls = { delete, comment, print };

                PermissionSubscriber.SubscribeControls(form, controls, UserRoleEnum.Administrators, roles);
                // The screen's own code tries to turn them back on.
                delete.Enabled = true;
                comment.Visible = true;
                bool deleteEnabled = delete.Enabled, commentVisible = comment.Visible;
                // After unsubscribing, the Enabled = true set just below stays in effect.
                PermissionSubscriber.UnsubscribeControls(controls);
                delete.Enabled = true;
                // The order is: delete enabled and visible after the retry, comment visible after
                // the retry, comment enabled, print visible and enabled, then delete enabled after
                // unsubscribing.
                states = new[] { deleteEnabled, delete.Visible, commentVisible, comment.Enabled, print.Visible, print.Enabled, delete.Enabled };
            });

            Assert.Equal(new[] { false, true, false, true, true, true, true }, states);
        }

        [Fact]
        public void StringBufferTellsScannerInputFromKeyboardInputByTheBarCodeReaderConfig()
        {
            // StringBuffer reads BarCodeReader.Config from the working folder once per domain, when
            // first used; the plug-in scan builds one too, so the keys are typed in a fresh domain.
            string folder = Path.Combine(Path.GetTempPath(), "arc-scan-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "BarCodeReader.Config"),
                "<BarCodeReader><!-- scanners --><Scanner name=\"Hash\" active=\"true\" multiple=\"true\">35 35</Scanner></BarCodeReader>");
            // The new domain reuses this domain's setup so it loads the same assemblies. Values
            // cross into it with SetData and back with GetData.
            AppDomain domain = AppDomain.CreateDomain("arc-scan", null, AppDomain.CurrentDomain.SetupInformation);
            string[] seen;
            try
            {
                domain.SetData("folder", folder);
                // Runs TypeKeysInConfigFolder inside the new domain; the string array it stores is
                // copied back by value.
                domain.DoCallBack(TypeKeysInConfigFolder);
                seen = (string[])domain.GetData("seen");
            }
            finally
            {
                // Unloading drops the StringBuffer static state that was built from the temporary
                // config.
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }

            // Scanned "012##AB" + Enter (the scanner separates fields with "##", key code 35),
            // pasted Ctrl+V, typed "A.B".
            Assert.Equal(new[] { "scanner", "012]AB", "keyboard", "keyboard", "A" + (char)Keys.OemPeriod + "B" }, seen);
        }

        private static void TypeKeysInConfigFolder()
        {
            string previous = Environment.CurrentDirectory;
            try
            {
                // The current directory is process-wide, so it is only changed around the static
                // constructor and restored in the finally.
                Environment.CurrentDirectory = (string)AppDomain.CurrentDomain.GetData("folder");
                // Forces StringBuffer's static constructor to run now, while the config folder is
                // current; it runs at most once per domain.
                RuntimeHelpers.RunClassConstructor(typeof(StringBuffer).TypeHandle);
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }
            // Digits, two key-35 presses, AB and Return, as the configured scanner would send
            // them.
            StringBuffer scanned = Type(Keys.D0, Keys.D1, Keys.D2, (Keys)35, (Keys)35, Keys.A, Keys.B, Keys.Return);
            StringBuffer pasted = Type(Keys.ControlKey, Keys.V);
            StringBuffer typed = Type(Keys.A, Keys.OemPeriod, Keys.B);
            // (string)typed uses StringBuffer's conversion to string; the assert expects OemPeriod
            // to stay as its key code cast to char.
            AppDomain.CurrentDomain.SetData("seen", new[] { Source(scanned), scanned.ToString(), Source(pasted), Source(typed), (string)typed });
        }

        private static string Source(StringBuffer buffer)
        {
            return buffer.IsFromHardwareScanner ? "scanner" : "keyboard";
        }

        [Fact]
        public void ArcBackGroundWorkerAsksForAndReportsPartialResultsWhileItWorks()
        {
            IList<string> partial = null;
            bool wantedBeforeReport = false, wantedAfterReport = true, completed = false;
            List<string> rows = new List<string> { "row 1", "row 2" };

            OnUiThread(form =>
            {
                ArcBackGroundWorker worker = new ArcBackGroundWorker();
                // After 50 ms the worker is expected to want a partial result; DoWork polls for
                // that.
                worker.PartialResultInterval = 50;
                worker.PartialResultChanged += (s, e) => partial = e.PartialResults;
                worker.DoWork += (s, e) =>
                {
                    DateTime deadline = DateTime.Now.AddSeconds(5);
                    // Polls every 10 ms and gives up after 5 s, so the test cannot hang here.
                    while (!worker.PartialResultIsWanted && DateTime.Now < deadline)
                        Thread.Sleep(10);
                    wantedBeforeReport = worker.PartialResultIsWanted;
                    worker.ReportPartialResult(new PartialResultEventArgs(rows));
                    // The test expects reporting to clear the request.
                    wantedAfterReport = worker.PartialResultIsWanted;
                };
                // Runs on the UI thread. Because closeAfterBody is false, this handler is what
                // closes the form and ends OnUiThread.
                worker.RunWorkerCompleted += (s, e) =>
                {
                    completed = e.Error == null;
                    ((IDisposable)worker).Dispose();
                    form.Close();
                };
                // Returns at once, so the body ends while the worker keeps running inside the open
                // form's message loop.
                worker.RunWorkerAsync();
            }, false);

            Assert.True(completed);
            Assert.True(wantedBeforeReport);
            // The handler must receive the very list instance that was reported, not a copy.
            Assert.Same(rows, partial);
            Assert.False(wantedAfterReport);
        }

        private static StringBuffer Type(params Keys[] keys)
        {
            // Feeds the keys to a new buffer one at a time, in order.
            StringBuffer buffer = new StringBuffer();
            foreach (Keys key in keys)
                buffer.AddKey(key);
            return buffer;
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all nested controls and casts the first match; a missing name throws
            // IndexOutOfRangeException and a wrong type throws InvalidCastException.
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Runs body once the form is shown, in the message loop of a new STA thread. The form
        /// closes when body returns, or, with closeAfterBody false, when body's handlers close it.
        /// </summary>
        internal static void OnUiThread(Action<Form> body, bool closeAfterBody = true)
        {
            // Written on the UI thread and read only after Join, which makes the write visible to
            // this thread.
            Exception error = null;
            // Created here so the timeout path can reach it; its window handle is created on the
            // new thread when Application.Run shows it.
            Form form = new Form { ShowInTaskbar = false };
            Thread thread = new Thread(() =>
            {
                form.Shown += (s, e) =>
                {
                    try
                    {
                        body(form);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        // A failing body always closes the form, so the thread ends and the
                        // exception is passed on.
                        closeAfterBody = true;
                    }
                    if (closeAfterBody)
                        form.Close();
                };
                try
                {
                    // Catches exceptions that escape the message loop itself, as well as those
                    // from the body.
                    Application.Run(form);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            // WinForms needs an STA thread, and this must be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread will not keep the test process alive if its loop never ends.
            thread.IsBackground = true;
            thread.Start();
            if (!thread.Join(15000))
            {
                // BeginInvoke posts Close to the form's own thread; the test then waits up to 5 s
                // more before reporting the timeout.
                form.BeginInvoke((Action)form.Close);
                thread.Join(5000);
                throw new TimeoutException("the form did not close");
            }
            // Rethrows on the test thread and keeps the original stack trace.
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }
    }
}
