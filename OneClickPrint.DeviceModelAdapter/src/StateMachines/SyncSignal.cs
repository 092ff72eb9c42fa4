#region Using directives

using System;
using CoDIA.Infrastructure.DesignByContract;

#endregion


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines
{
    namespace StateMachineSignals
    {
        /// <summary>
        /// Synchronous signal sent by the state machine to other component.
        /// Current synchronous signal is assosiated with an interface and its method.
        /// </summary>
        internal class SyncSignal : SignalBase
        {
            internal SyncSignal(string signalName, Type signalInterface, Type[] methodArgumentsTypes)
                : base(signalName, signalInterface, methodArgumentsTypes)
            {
            }
        }
    }
}
