/*
 * Represents a signal with no sub-signals. It adds nothing to SignalBase beyond a name, interface
 * type, argument types and a factory-drawn identifier.
 */
using System;
using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineSignals
{
    internal class SyncSignal : SignalBase
    {
        /// <summary>
        /// SyncSignal constructor.
        /// </summary>
        /// <param name="signalName">Signal name.</param>
        internal SyncSignal(string signalName, Type signalInterface, Type[] methodArgumentsTypes) : base(signalName, signalInterface, methodArgumentsTypes)
        {
        }
    }
}
