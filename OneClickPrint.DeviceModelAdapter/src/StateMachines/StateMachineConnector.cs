#region Using directives

using CoDIA.Infrastructure.DesignByContract;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.InitializationStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.PrintStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.StateMachineSignals;


#endregion

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines
{
    /// <summary>
    /// Represents a collection of all state machines in the module.
    /// </summary>
    internal class StateMachineConnector
    {
        #region Member functions

        /// <summary>
        /// Constructs a state machine connector object.
        /// </summary>
        /// <param name="initStateMachine"></param>
        /// <param name="printStateMachine"></param>
        internal StateMachineConnector(
            InitializationStateMachine.InitializationStateMachine initStateMachine,
            PrintStateMachine.PrintStateMachine printStateMachine)
        {   
            DbC.RequireParameterNotNull(this, initStateMachine);

            initializationStateMachine = initStateMachine;
            this.printStateMachine = printStateMachine;
        }

        /// <summary>
        /// Sends a signal to the requested state machine.
        /// </summary>
        /// <param name="stateMachine">State machine identifier to which a signal is going to be send</param>
        /// <param name="signalIdentifier">Identification number of the signal</param>
        /// <param name="sender">Sender object</param>
        /// <param name="signal">Specific signal object to tell the state machine what to process.</param>
        /// <param name="args">Parameters for signal</param>
        internal void SendSignalToStateMachine(StateMachineType stateMachine, int signalIdentifier, object sender, SignalBase signal, params object[] args)
        {
            DbC.RequireParameterNotNull(this, sender);
            DbC.RequireParameterNotNull(this, signal);

            SignalContainer signalContainer = new SignalContainer(signalIdentifier, sender, signal, args);
            
            switch (stateMachine)
            {
                case StateMachineType.InitializationStateMachine:
                    initializationStateMachine.SendAndExecuteSignal(signalContainer);
                    break;
                case StateMachineType.PrintStateMachine:
                    printStateMachine.SendAndExecuteSignal(signalContainer);
                    break;
                default:
                    DbC.Fail(this, "Unknown state machine type found.");
                    break;
            }
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Module initialization state machine.
        /// </summary>
        private readonly InitializationStateMachine.InitializationStateMachine initializationStateMachine;

        /// <summary>
        /// Module print state machine.
        /// </summary>
        private readonly PrintStateMachine.PrintStateMachine printStateMachine;

        #endregion
    }
}
