/*
 * Marks the successful outcome of a parent signal, deriving its name, interface and argument types
 * through SubSignal.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines
{
    namespace StateMachineSignals
    {
        internal class ExecutionSucceededSignal : SubSignal
        {
            internal ExecutionSucceededSignal(string signalName, SignalBase parentSignal)
                : base(signalName, parentSignal)
                
            {
            }
        }
    }
}
