using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CoDIA.Infrastructure.Localization;
using CoDIA.Runtime;
using Microsoft.Win32;
using ZenbeFen.Components.CoDIAbased.PrintControl;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl;

namespace OneClickPrint.Example
{
    /// <summary>The GenericUI host's part for plug-in controls: gives a control its IPlugin on the device model and connects it.</summary>
    public static class PluginHost
    {
        /// <summary>The device type's folder: its Resources folder holds the plug-ins' configuration files, texts and images.</summary>
        public static readonly string DeviceTypeRootPath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The PrintControl's init string: its configuration file in the device type's Resources folder.</summary>
        public const string PrintControlConfiguration = "PrintControl.xml";

        /// <summary>Puts the PrintControl in a panel at the bottom of the window and connects it on the device model;
        /// the handler gets the plug-in's error messages, those raised while it connects too.</summary>
        public static PrintControl AddPrintControl(Form window, ApplicationServer server, EventHandler<string> errorMessageShown, out Plugin plugin)
        {
            var info = new PluginInfo { Label = "Export device data", Helptext = "Saves the device's values as an HTML or PDF file." };
            plugin = new Plugin(info, "en", DeviceTypeRootPath, new ResourceManager(), DeviceModelValues.Open(server));
            plugin.ErrorMessageShown += errorMessageShown;
            var control = new PrintControl();
            var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            panel.Controls.Add(control);
            window.Controls.Add(panel);
            Connect(control, plugin, PrintControlConfiguration);
            window.FormClosing += (sender, e) => control.Disconnect();
            return control;
        }

        /// <summary>Connects the control as the host does and waits until it has connected.</summary>
        public static bool Connect(IPluginConnector control, IPlugin plugin, string initString)
        {
            SetCommonDocumentsFolder();
            using (var connected = new AutoResetEvent(false))
            {
                control.Connect(plugin, initString, connected);
                return connected.WaitOne(TimeSpan.FromSeconds(30));
            }
        }

        /// <summary>Windows keeps the common documents folder in the registry, where plug-ins look it up; Mono's registry
        /// has no such value, so the host sets it to the user's documents folder.</summary>
        private static void SetCommonDocumentsFolder()
        {
            using (RegistryKey folders = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders"))
            {
                if (folders.GetValue("Common Documents") == null)
                    folders.SetValue("Common Documents", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            }
        }
    }
}
