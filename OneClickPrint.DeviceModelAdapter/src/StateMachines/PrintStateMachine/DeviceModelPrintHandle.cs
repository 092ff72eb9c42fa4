/*
 * An empty subclass of OneClickPrintHandle that adds no state; the print action layer creates one
 * per job and passes it to the client as that job's identity.
 */
using System.Drawing.Printing;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.StateMachineSignals;


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.PrintStateMachine
{
    public class DeviceModelPrintHandle : OneClickPrintHandle
    {
        public DeviceModelPrintHandle()
        {
        }
    }
}
