/*
 * Represents the response half of an AsyncSignal. The constructor requires an AsyncSignal parent,
 * and Parent returns it with that type.
 */
#region Using directives

using CoDIA.Infrastructure.DesignByContract;

#endregion


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines
{
    namespace StateMachineSignals
    {
        internal class ResponseSignal : SubSignal
        {
            internal ResponseSignal(string signalName, SignalBase parentSignal)
                : base(signalName, parentSignal)
            {
                DbC.Require(this, parentSignal is AsyncSignal, "Parent signal should be derived from AsyncSignal.");
            }

            public new AsyncSignal Parent
            {
                // Replaces the SignalBase-typed Parent with an AsyncSignal view; a parent of
                // another type would come back as null, not as an exception.
                get { return base.Parent as AsyncSignal; }
            }
        }
    }
}
