// Stand-in for the SanfordStateMachine wrapper (state machine base, signals and signal container over the Sanford
// toolkit) that the OneClickPrint Manager imports, written from how the Manager calls it (called members only); it
// works like the product copies the DeviceModelAdapter and the TitlePage carry of the same three classes, which are internal to those modules.
// Also holds markers for namespaces the Manager imports without using anything from them.
using System;
using System.Collections;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.RequestIdentifiers;
using Sanford.StateMachineToolkit;

namespace SanfordStateMachine
{
    /// <summary>A signal: a unique event id with a name; sub signals get ids of their own.</summary>
    public abstract class SignalBase
    {
        private static readonly RequestIdentifierFactory IdentifierFactory = new RequestIdentifierFactory();
        private readonly int signalId;
        private readonly Type signalInterface;
        private readonly Type[] methodArgumentsTypes;

        protected SignalBase(string signalName, Type signalInterface, Type[] methodArgumentsTypes)
        {
            DbC.RequireParameterNotNull(this, signalName, signalInterface);
            signalId = IdentifierFactory.Create();
            Name = signalName;
            this.signalInterface = signalInterface;
            this.methodArgumentsTypes = methodArgumentsTypes;
        }

        public string Name { get; private set; }
        public Type GetInterfaceType() { return signalInterface; }
        public Type[] GetMethodArgumentsTypes() { return methodArgumentsTypes; }
        public override string ToString() { return signalInterface.Name + "." + Name; }

        public static implicit operator int(SignalBase signal)
        {
            DbC.RequireParameterNotNull(typeof(SignalBase), signal);
            return signal.signalId;
        }
    }

    /// <summary>A signal with the id of the request it answers, its sender and its arguments.</summary>
    public class SignalContainer
    {
        public SignalContainer(int signalIdentifier, object sender, SignalBase signal, params object[] args)
        {
            DbC.RequireParameterNotNull(this, signal, sender);
            SignalIdentifier = signalIdentifier;
            Sender = sender;
            StateMachineSignal = signal;
            Arguments = args;
        }

        public int SignalIdentifier { get; private set; }
        public object Sender { get; private set; }
        public SignalBase StateMachineSignal { get; private set; }
        public object[] Arguments { get; private set; }
    }

    /// <summary>Base of the module's state machines: sends a signal and runs it; a signal no state takes is a contract failure.</summary>
    public abstract class StateMachineBase : PassiveStateMachine
    {
        private bool isExecutionActive;

        protected StateMachineBase() { EnqueuedSignals = new Queue(); }

        protected object[] EntryActionParameters { get; private set; }

        /// <summary>Signal argument arrays kept for later.</summary>
        protected Queue EnqueuedSignals { get; private set; }

        public void SendAndExecuteSignal(SignalContainer signalContainer)
        {
            Send(signalContainer.StateMachineSignal, new object[] { signalContainer });
            if (isExecutionActive) return;   // the running Execute dispatches it
            isExecutionActive = true;
            try
            {
                if (!Execute())
                {
                    DbC.Fail(this, "Signal " + signalContainer.StateMachineSignal + " is not supported by " + GetType().Name + " in state " + StateIdToString(CurrentStateID));
                }
            }
            finally
            {
                isExecutionActive = false;
            }
        }

        protected void SaveEntryActionParameters(object[] args) { EntryActionParameters = args; }

        protected virtual void EnqueueSignal(object[] args)
        {
            DbC.Require(this, args != null && args.Length == 1 && args[0] is SignalContainer, "A signal container expected.");
            EnqueuedSignals.Enqueue(args);
        }

        protected virtual string StateToString(int stateId) { return stateId.ToString(); }

        public string StateIdToString(int stateId) { return StateToString(stateId); }
    }
}

namespace SanfordStateMachine.Interfaces { internal static class NamespaceMarker { } }
namespace Sanford.Threading { internal static class NamespaceMarker { } }
namespace PrintDocumentProvider { internal static class NamespaceMarker { } }
