using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace OneClickPrint.Example
{
    /// <summary>Starts the configured modules and shows the main window.</summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string configuration = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ApplicationServerConf.xml");
            var server = Host.Start(configuration);
            Application.EnableVisualStyles();
            var window = new Form { Text = "OneClickPrint", Width = 800, Height = 600 };
            window.Controls.Add(new Label { Dock = DockStyle.Top, Height = 60, Text = "Modules running: " + string.Join(", ", server.Modules.Select(m => m.Name)) });
            PluginHost.AddPrintControl(window, server, (sender, message) => ShowMessage(window, message), out _);
            GuiHost.AddPresentationArea(window, server);
            window.FormClosed += (sender, e) => server.Stop();
            Application.Run(window);
        }

        /// <summary>Shows a message over the window; one that comes before the window has its handle is shown once it is shown.</summary>
        private static void ShowMessage(Form window, string message)
        {
            Action show = () => MessageBox.Show(window, message, window.Text);
            if (window.IsHandleCreated)
            {
                window.BeginInvoke(show);
            }
            else
            {
                window.Shown += (sender, e) => show();
            }
        }
    }
}
