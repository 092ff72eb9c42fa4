using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineSignals
{
    internal class ExecutionSucceededSignal : SubSignal
    {
        /// <summary>
        /// ExecutionSucceededSignal constructor.
        /// </summary>
        /// <param name="signalName">Signal name.</param>
        /// <param name="parentSignal">Parent signal instance.</param>
        internal ExecutionSucceededSignal(string signalName, SignalBase parentSignal)
            : base(signalName, parentSignal)
        {
        }
    }
}
