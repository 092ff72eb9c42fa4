using System.Drawing.Printing;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.StateMachineSignals;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Log;


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.PrintStateMachine
{
    public class DeviceModelPrintHandle : OneClickPrintHandle
    {
        public DeviceModelPrintHandle()
        {
        }
    }
}
