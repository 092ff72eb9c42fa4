/*
 * Routes signals to one of two state machines, the initialization machine and the print machine
 * given at construction. Each send wraps the identifier, sender, signal and extra arguments in a
 * new SignalContainer. It then calls SendAndExecuteSignal on whichever machine the
 * StateMachineType value selects. Because a container is built per call, no container is shared
 * between sends.
 */
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.InitializationStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.PrintStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineSignals;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Reporting;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines
{
    internal class StateMachineConnector
    {
        #region Constructor
        /// <summary>
        /// StateMachineConnector constructor.
        /// </summary>
        /// <param name="initStateMachine">Initialization state machine instance.</param>
        /// <param name="printStateMachine">Print state machine instance.</param>
        internal StateMachineConnector(InitializationStateMachine.InitializationStateMachine initStateMachine, PrintStateMachine.PrintStateMachine printStateMachine)
        {
            // Only the initialization machine is checked for null here. The print machine is
            // stored without a check.
            DbC.RequireParameterNotNull(this, initStateMachine);

            this.initializationStateMachine = initStateMachine;
            this.printStateMachine = printStateMachine;
        }
        #endregion
        #region Private Variables
        /// <summary>
        /// Module state machine.
        /// </summary>
        private InitializationStateMachine.InitializationStateMachine initializationStateMachine;

        /// <summary>
        /// Print state machine.
        /// </summary>
        private PrintStateMachine.PrintStateMachine printStateMachine;
        #endregion
        internal void SendSignalToStateMachine(
            StateMachineType stateMachine,
            int signalIdentifier,
            object sender,
            SignalBase signal,
            params object[] args)
        {
            // These checks make the connector raise the contract failure itself, before any
            // container is built, even though the SignalContainer constructor checks the same two
            // values.
            DbC.RequireParameterNotNull(this, sender);
            DbC.RequireParameterNotNull(this, signal);

            // args may be empty. The params array reaches the container unchanged as Arguments.
            SignalContainer signalContainer = new SignalContainer(signalIdentifier, sender, signal, args);

            switch (stateMachine)
            {
                case StateMachineType.InitializationStateMachine:
                    this.initializationStateMachine.SendAndExecuteSignal(signalContainer);
                    break;

                case StateMachineType.PrintStateMachine:
                    this.printStateMachine.SendAndExecuteSignal(signalContainer);
                    break;

                // Any other StateMachineType value, for example an integer cast to the enum, fails
                // the contract with this message and is delivered to neither machine.
                default:
                    DbC.Fail(this, "Unknown state machine type found.");
                    break;
            }
        }
    }
}
