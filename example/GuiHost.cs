using System;
using System.Linq;
using System.Windows.Forms;
using CoDIA.Runtime;
using ZenbeFen.Frameworks.GenericUI.Core;
using ZenbeFen.Frameworks.GenericUI.DtmBridge.CoDIA;
using ZenbeFen.Frameworks.GenericUI.DtmBridge.CoDIA.CodiaLayer;
using ZenbeFen.Frameworks.GenericUI.Logic.CoDIABased.Basic;

namespace OneClickPrint.Example
{
    /// <summary>The GenericUI host's part for a DTM's GUI: makes its presentation area by type name and joins it to the GUI module's control port.</summary>
    public static class GuiHost
    {
        /// <summary>The component type of the GUI module in the host's configuration.</summary>
        public const string GuiModuleType = "t_OneClickPrintGui";

        /// <summary>The GUI's presentation area, named in the GUI description as the host finds it.</summary>
        public const string PresentationArea = "ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.MyPresentationArea, OneClickPrintGui";

        /// <summary>
        /// Fills the window with the presentation area. Once the window is shown, the area registers with the GUI's
        /// interaction manager, which hands it the DTM bridge over the GUI module's control port (this activates the port).
        /// </summary>
        public static Control AddPresentationArea(Form window, ApplicationServer server)
        {
            var port = (CodiaControlPort)server.Modules.Single(m => m.ComponentType == GuiModuleType).MainPort;
            var area = (Control)Activator.CreateInstance(Type.GetType(PresentationArea, true), true);
            area.Dock = DockStyle.Fill;
            window.Controls.Add(area);
            area.BringToFront();
            window.Shown += (sender, e) => ((IGuiInteractionClient)area).Initialize(new GuiInteractionManager(new CodiaDtmBridge(port, area)));
            return area;
        }
    }
}
