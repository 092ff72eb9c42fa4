/*
 * Serves as the base for signals that derive from a parent signal. The name is the parent's name
 * followed by the suffix, and the interface and argument types are copied from the parent. A
 * parent "Cancel" with suffix "Request" gives "CancelRequest".
 */
using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineSignals
{
    internal abstract class SubSignal : SignalBase
    {
        /// <summary>
        /// SubSignal constructor.
        /// </summary>
        /// <param name="signalName">Signal name.</param>
        /// <param name="parentSignal">Parent signal instance.</param>
        protected SubSignal(string signalName, SignalBase parentSignal)
            : base(parentSignal.Name + signalName, parentSignal.GetInterfaceType(), parentSignal.GetMethodArgumentsTypes())
        {
            DbC.RequireParameterNotNull(this, parentSignal);

            // The parent is stored here so that RequestSignal and ResponseSignal can expose it
            // typed as AsyncSignal.
            this.Parent = parentSignal;
        }

        /// <summary>
        /// Parent signal.
        /// </summary>
        public SignalBase Parent { get; private set; }
    }
}
