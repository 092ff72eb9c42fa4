using System;
using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineSignals
{
    internal class SequenceSignal : SignalBase
    {
        /// <summary>
        /// SequenceSignal constructor.
        /// </summary>
        /// <param name="signalName">Sequence signal name.</param>
        internal SequenceSignal(string signalName, Type signalInterface, Type[] methodArgumentsTypes) : base(signalName, signalInterface, methodArgumentsTypes)
        {
            this.Failed = new ExecutionFailedSignal("Failed", this);
            this.Succeeded = new ExecutionSucceededSignal("Succeeded", this);
        }

        /// <summary>
        /// Succeeded sequence execution signal.
        /// </summary>
        public ExecutionSucceededSignal Succeeded { get; private set; }

        /// <summary>
        /// Failed sequence execution signal.
        /// </summary>
        public ExecutionFailedSignal Failed { get; private set; }
    }
}
