/*
 * Bundles one delivery of a signal: a caller-chosen identifier, the sender, the signal definition
 * and its arguments. All four are fixed at construction and read through internal getters.
 */
#region Using directives

using CoDIA.Infrastructure.DesignByContract;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.StateMachineSignals;

#endregion



namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines
{
    /// <summary>
    /// State machines messages/signals/packets container.
    /// </summary>
    internal class SignalContainer
    {
        /// <summary>
        /// Constructor of SignalContainer.
        /// </summary>
        /// <param name="signalIdentifier"></param>
        /// <param name="sender"></param>
        /// <param name="signal"></param>
        /// <param name="args"></param>
        internal SignalContainer(int signalIdentifier, object sender, SignalBase signal, params object[] args)
        {
            DbC.RequireParameterNotNull(this, signal);
            // Signal and sender must be non-null. Args is not checked: it is empty when no extra
            // arguments are passed, and null only if null is passed explicitly.
            DbC.RequireParameterNotNull(this, sender);

            stateMachineSignal = signal;
            this.sender = sender;
            arguments = args;
            // The identifier is stored as given and is never compared with the signal's own
            // SignalId.
            this.signalIdentifier = signalIdentifier;
        }

        #region Member functions 

        internal int SignalIdentifier
        {
            get { return signalIdentifier; }
        }

        internal SignalBase StateMachineSignal
        {
            get { return stateMachineSignal; }
        }

        internal object[] Arguments
        {
            // Returns the array held by the container, not a copy.
            get { return arguments; }
        }

        internal object Sender
        {
            get { return sender; }
        }

        #endregion

        #region Data members

        private readonly SignalBase stateMachineSignal;
        private readonly object[] arguments;
        private readonly int signalIdentifier;
        private readonly object sender;
        #endregion
    }
}
