/*
 * Marks the failed outcome of a parent signal, taking its name suffix, interface and argument
 * types through SubSignal.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines
{
    namespace StateMachineSignals
    {
        internal class ExecutionFailedSignal : SubSignal
        {
            internal ExecutionFailedSignal(string signalName, SignalBase parentSignal)
                : base(signalName, parentSignal)
                
            {
            }
        }
    }
}
