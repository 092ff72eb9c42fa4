/*
 * Describes a sequence whose outcome is reported by one of two sub-signals, Failed and Succeeded.
 * Both are created together with it and share its interface and argument types.
 */
#region Using directives

using System;
using CoDIA.Infrastructure.DesignByContract;

#endregion

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines
{
    namespace StateMachineSignals
    {
        internal class SequenceSignal : SignalBase
        {
            internal SequenceSignal(string signalName, Type signalInterface, Type[] methodArgumentsTypes)
                : base(signalName, signalInterface, methodArgumentsTypes)
            {
                // Failed is built first, then Succeeded, each after the parent's own base
                // construction; names become, for example, "ResetStatusFailed" and
                // "ResetStatusSucceeded".
                executionFailedSignal = new ExecutionFailedSignal("Failed", this);
                executionSucceededSignal = new ExecutionSucceededSignal("Succeeded", this);
            }

            #region Members


            public ExecutionSucceededSignal Succeeded
            {
                get { return executionSucceededSignal; }
            }


            public ExecutionFailedSignal Failed
            {
                get { return executionFailedSignal; }
            }

            #endregion

            #region Attributes

            private readonly ExecutionSucceededSignal executionSucceededSignal;
            private readonly ExecutionFailedSignal executionFailedSignal;

            #endregion
        }
    }
}
