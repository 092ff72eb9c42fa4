using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Remoting;
using CoDIA.Infrastructure.Configuration;
using System.Xml.Serialization;
using CoDIA.Infrastructure.Reporting;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines
{
    internal class SignalContainer
    {
        /// <summary>
        /// SignalContainer constructor.
        /// </summary>
        /// <param name="signalIdentifier">Signal identifier.</param>
        /// <param name="signal">Signal entry instance.</param>
        /// <param name="args">Additional arguments</param>
        internal SignalContainer(int signalIdentifier, object sender, StateMachineSignals.SignalBase signal, params object[] args)
        {
            DbC.RequireParameterNotNull(this, signal);
            DbC.RequireParameterNotNull(this, sender);

            this.StateMachineSignal = signal;
            this.Sender = sender;
            this.Arguments = args;
            this.SignalIdentifier = signalIdentifier;
        }

        /// <summary>
        /// Signal Identifier.
        /// </summary>
        internal int SignalIdentifier { get; private set; }

        /// <summary>
        /// State machine signal instance.
        /// </summary>
        internal StateMachineSignals.SignalBase StateMachineSignal { get; private set; }

        /// <summary>
        /// Variable length arguments array.
        /// </summary>
        internal object[] Arguments { get; private set; }

        /// <summary>
        /// Sender of the signal.
        /// </summary>
        internal object Sender { get; private set; }
    }
}
