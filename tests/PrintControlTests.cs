/*
 * Tests the print control plug-in hosted in a real Windows Forms window running on its own STA
 * thread, against a runtime started from the default server configuration. Every read or change of
 * the control goes through Ui, which runs on the window's thread. Until first waits for the
 * runtime thread to go idle, then checks a condition, and gives up after 30 seconds. The tests
 * cover the button's text, tooltip, enabled and visible state, configuration files that are
 * refused or carry another encoding, export to HTML and PDF through a simulated click, reported
 * failures and disconnect.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Runtime;
using OneClickPrint.Example;
using Xunit;
using ZenbeFen.Components.CoDIAbased.PrintControl;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl;
using static OneClickPrint.Tests.PageText;

namespace OneClickPrint.Tests
{
    /// <summary>The PrintControl plug-in in a window of its own, connected on the device model as the start connects it.</summary>
    public class PrintControlTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a fresh server, which
        /// Dispose stops.
        /// </summary>
        private readonly ApplicationServer server = Host.Start("ApplicationServerConf.xml");
        private readonly Form window;
        private readonly PrintControl control;
        private readonly Plugin plugin;

        public PrintControlTests()
        {
            // The form is created and run on an STA thread with its own message loop. The
            // constructor blocks until Shown, so window is used only once its handle exists, as
            // Control.Invoke requires.
            var shown = new ManualResetEvent(false);
            Form form = null;
            var thread = new Thread(() =>
            {
                form = new Form();
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            shown.WaitOne();
            window = form;
            Plugin connected = null;
            // AddPrintControl runs on the window's thread; its plug-in comes back through the
            // captured local and is stored once Ui returns.
            control = Ui(() => PluginHost.AddPrintControl(window, server, null, out connected));
            plugin = connected;
        }

        public void Dispose()
        {
            // Closing the form on its own thread ends Application.Run so that thread can exit;
            // only then is the server stopped.
            Ui(() => { window.Close(); return 0; });
            server.Stop();
        }

        /// <summary>Values of the device data file that the example's data template reads.</summary>
        private static readonly string[] DeviceValues = { "Device tag", "FT-4711-A", "K1234567890", "Process temperature", "23.456", "°C", "Line pressure", "1.0132", "mbar" };

        /// <summary>
        /// Writes a boolean into the device model module found by component type; Single throws
        /// unless exactly one such module is running.
        /// </summary>
        private void SetDeviceValue(string reference, bool value)
        {
            ((CoDIA.DeviceModel.DeviceModelMainPort)server.Modules.Single(m => m.ComponentType == "t_DeviceModel").MainPort).SetValue(reference, new CoDIA.BasicDataTypes.BooleanValue(value));
        }

        /// <summary>
        /// Control.Invoke runs the delegate on the window's thread and returns its result as
        /// object, which is cast back to T.
        /// </summary>
        private T Ui<T>(Func<T> read) { return (T)window.Invoke(read); }

        /// <summary>Waits until the CoDIA thread and the window have done what was set off and the condition holds.</summary>
        private void Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                // Waiting for idle first lets pending notifications reach the control before the
                // condition is read.
                CoDIAThread.WaitIdle();
                if (Ui(condition)) return;
                // The assert fails the test once 30 seconds have passed without the condition
                // holding.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
                Thread.Sleep(50);
            }
        }

        private string Export(string file)
        {
            // The click carries the dialog result OK and the target file name.
            control.ClickButton(new TestClick(DialogResult.OK, file));
            // Export is complete when the button is enabled again and either the file exists or an
            // error was reported, so a failed export also ends the wait.
            Until(() => control.Enabled && (File.Exists(file) || plugin.ErrorMessages.Length > 0));
            return file;
        }

        [Fact]
        public void ConnectShowsTheConfiguredButton()
        {
            // The image is set once connecting has finished, so the texts and state are checked
            // only after that.
            Until(() => control.Image != null);
            Assert.Equal("Export device data", Ui(() => control.Text));
            Assert.Equal("Saves the device's values as an HTML or PDF file.", Ui(() => control.ToolTip));
            Assert.True(Ui(() => control.Visible && control.Enabled));
            Assert.Empty(plugin.ErrorMessages);

            // While ModalDialogsAllowed is false the button is disabled, and it is enabled again
            // when the value returns to true.
            SetDeviceValue("EnvironmentInformation.ModalDialogsAllowed", false);
            Until(() => !control.Enabled);
            SetDeviceValue("EnvironmentInformation.ModalDialogsAllowed", true);
            Until(() => control.Enabled);

            // Hiding the plug-in through its info must hide the control.
            Ui(() => plugin.PluginInfo.Visible = false);
            Until(() => !control.Visible);
        }

        [Fact]
        public void ConfigurationWithAnUnknownElementIsRefused()
        {
            string configuration = TempFile(".xml");
            // The unknown element makes the file invalid. Connect still returns true, but it
            // records the errors and leaves the button disabled.
            File.WriteAllText(configuration, "<PrintControlConfiguration><XmlDataTemplateFile>x.xml</XmlDataTemplateFile><Unknown /></PrintControlConfiguration>");
            // A second plug-in, so that its error messages are collected apart from the fixture's.
            var other = new Plugin(new PluginInfo { Label = "Other" }, "en", PluginHost.DeviceTypeRootPath, new CoDIA.Infrastructure.Localization.ResourceManager(), DeviceModelValues.Open(server));
            PrintControl refused = Ui(() => { var c = new PrintControl(); window.Controls.Add(c); return c; });

            Assert.True(PluginHost.Connect(refused, other, configuration));
            Assert.Contains(other.ErrorMessages, m => m.StartsWith("Configuration of PrintControl has errors") && m.Contains("Unknown Node"));
            // The load failure is the last message, after the errors found in the configuration.
            Assert.Equal("Cannot load configuration: " + configuration, other.ErrorMessages.Last());
            Assert.False(Ui(() => refused.Enabled));
        }

        [Fact]
        public void ConfigurationIsReadInTheEncodingItDeclares()
        {
            string configuration = TempFile(".xml");
            // The file is written in ISO-8859-1 with a matching declaration, so the umlaut
            // survives only if the reader honors the declared encoding.
            File.WriteAllText(configuration, "<?xml version=\"1.0\" encoding=\"iso-8859-1\"?><PrintControlConfiguration><ButtonText>" +
                "<Idle ResourceNamespace=\"PrintControl\" ResourceId=\"Export\" DefaultText=\"Gerätedaten exportieren\" /></ButtonText></PrintControlConfiguration>",
                System.Text.Encoding.GetEncoding("iso-8859-1"));
            var other = new Plugin(new PluginInfo { Label = "Other" }, "en", PluginHost.DeviceTypeRootPath, new CoDIA.Infrastructure.Localization.ResourceManager(), DeviceModelValues.Open(server));
            PrintControl german = Ui(() => { var c = new PrintControl(); window.Controls.Add(c); return c; });

            Assert.True(PluginHost.Connect(german, other, configuration));
            Assert.Equal("Gerätedaten exportieren", Ui(() => german.Text));
        }

        [Fact]
        public void ExportToHtmlWritesTheDeviceValues()
        {
            string html = File.ReadAllText(Export(TempFile(".html")));
            Assert.Contains("<table", html);
            // Every value from the device data must appear in the exported HTML table.
            foreach (string value in DeviceValues) Assert.Contains(value, html);
            Assert.Empty(plugin.ErrorMessages);
            // The export also creates an export folder under the user's documents folder.
            Assert.True(Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Landezo+Dradalio", "DTM", "Export")));
        }

        [Fact]
        public void ExportToPdfWritesTheDeviceValues()
        {
            string pdf = Export(TempFile(".pdf"));
            Assert.Empty(plugin.ErrorMessages);
            // A PDF file begins with %PDF; this is checked before its text is extracted.
            Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            string content = Run("pdftotext", "\"" + pdf + "\" -");
            foreach (string value in DeviceValues) Assert.Contains(value, content);
        }

        [Fact]
        public void FailedExportIsReported()
        {
            // The random temp name is never created as a folder, so saving fails and exactly one
            // error message is expected.
            Export(Path.Combine(TempFile(""), "missing folder", "export.html"));
            Assert.Equal(new[] { "Export device data: Saving failed." }, plugin.ErrorMessages);
        }

        [Fact]
        public void DisconnectStopsObservingAndDisablesTheButton()
        {
            Until(() => control.Image != null);
            int disconnected = 0;
            // Interlocked, because the event may be raised on another thread; Until waits for the
            // first call, and Equal then checks there was only one.
            control.OnDisconnected += (s, e) => Interlocked.Increment(ref disconnected);
            control.Disconnect();
            Until(() => disconnected > 0);
            Assert.Equal(1, disconnected);
            Assert.False(Ui(() => control.Enabled));
        }
    }
}
