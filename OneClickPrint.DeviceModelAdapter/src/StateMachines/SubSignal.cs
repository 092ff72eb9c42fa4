/*
 * Derives a child signal from a parent. The name is the parent's name followed by the given
 * suffix, and the interface and argument types are taken from the parent. For example,
 * "CloseCatalog" with "Request" becomes "OneClickPrintPort.CloseCatalogRequest" in string form.
 */
#region Using directives

using CoDIA.Infrastructure.DesignByContract;

#endregion

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines
{
    namespace StateMachineSignals
    {
        internal abstract class SubSignal : SignalBase
        {
            protected SubSignal(string signalName, SignalBase parentSignal)
                : base(parentSignal.Name + signalName, parentSignal.GetInterfaceType(), parentSignal.GetMethodArgumentsTypes())
            {
                DbC.RequireParameterNotNull(this, parentSignal);

                this.parentSignal = parentSignal;
            }

            public SignalBase Parent
            {
                get { return parentSignal; }
            }

            private readonly SignalBase parentSignal;
        }
    }
}
