using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineSignals
{
    internal class ExecutionFailedSignal : SubSignal
    {
        /// <summary>
        /// ExecutionFailedSignal constructor.
        /// </summary>
        /// <param name="signalName">Signal name.</param>
        /// <param name="parentSignal">Parent signal instance.</param>
        internal ExecutionFailedSignal(string signalName, SignalBase parentSignal)
            : base(signalName, parentSignal)
        {
        }
    }
}
