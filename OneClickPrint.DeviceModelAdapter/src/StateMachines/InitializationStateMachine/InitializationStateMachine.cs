/*
 * Binds the initialization state machine's abstract transition and entry actions to an
 * InitializationStateMachineActionLayer built from the module lifetime manager. Each transition
 * action turns its raw args into a signal container with the inherited GetSignalContainer and
 * forwards it. Entry actions use the inherited EntryActionParameters instead. Signals handed to
 * Enqueue are stored through EnqueueSignal and drained by ProcessEnqueuedSignals, which both the
 * InitialStatus and StatusChanged entries call. The transition logic lives in the base class; this
 * class does only the delegation and the state naming.
 */
#region Using directives

using System;
using CoDIA.Infrastructure.DesignByContract;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Managers;

#endregion


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.InitializationStateMachine
{
    /// <summary>
    /// Represents the initialization state machine.
    /// </summary>
    internal class InitializationStateMachine : AbstractInitializationStateMachine
    {

        #region Member functions

        public InitializationStateMachine(ModuleLifetimeManager moduleLifetimeManager)
        {
            // The manager is checked before the action layer is built from it, so a null one fails
            // the contract here rather than later inside the layer.
            DbC.RequireParameterNotNull(this, moduleLifetimeManager);

            actionLayer = new InitializationStateMachineActionLayer(moduleLifetimeManager);
        }

        public DeviceModelPrintCatalogHandle DeviceModelPrintCatalogHandle
        {
            // No copy is kept in this class; each read goes to the action layer.
            get { return actionLayer.DeviceModelPrintCatalogHandle; }
        }

        #endregion

        #region Overrided functions

        /// <summary>
        /// Gets the string representation of the current state.
        /// </summary>
        /// <returns>Return a string representation of the current state.</returns>
        internal override string GetCurrentState()
        {
            // Casting the numeric state id to the StateID enum gives the member's name, or the
            // plain number if no member matches.
            return ((StateID)CurrentStateID).ToString();
        }

        /// <summary>
        /// Processes transition action OpenCatalog.
        /// </summary>
        /// <param name="args">Action arguments.</param>
        protected override void ProcessOpenCatalog(object[] args)
        {
            actionLayer.ProcessOpenCatalog(GetSignalContainer(args));
        }

        protected override void SendInvalidHandleError(object[] args)
        {
            actionLayer.SendInvalidHandleError(GetSignalContainer(args));
        }

        protected override void SendStatusAlreadyOpenedError(object[] args)
        {
            actionLayer.SendStatusAlreadyOpenedError(GetSignalContainer(args));
        }

        /// <summary>
        /// Processes transition action CloseCatalog
        /// </summary>
        /// <param name="args">Action arguments.</param>
        protected override void ProcessCloseCatalog(object[] args)
        {
            actionLayer.Sequence_CloseCatalog(null, GetSignalContainer(args));
        }

        protected override void Enqueue(object[] args)
        {
            // Stores the signal instead of acting on it now; the InitialStatus and StatusChanged
            // entry actions later call ProcessEnqueuedSignals.
            EnqueueSignal(args);
        }

        protected override void SequenceProcessResetStatus(object[] args)
        {
            actionLayer.Sequence_ProcessResetStatus(null, GetSignalContainer(args));
        }

        protected override void SequenceProcessApplyConfiguration(object[] args)
        {
            actionLayer.Sequence_ProcessApplyConfiguration(null, GetSignalContainer(args));
        }

        protected override void ProcessStatusChanged(object[] args)
        {
            actionLayer.ProcessStatusChanged(GetSignalContainer(args));
        }


        #region Apply Parameters section

        /// <summary>
        /// EntryInitialization
        /// </summary>
        protected override void EntryInitialization()
        {
            // Entering Initialization starts the initialize sequence, and unlike the other
            // Sequence_ calls it passes no signal container.
            actionLayer.Sequence_Initialize(null);
        }

        protected override void EntryInitialStatus()
        {
            ProcessEnqueuedSignals();
        }

        protected override void EntryStatusChanged()
        {
            // The action layer handles the status change before any deferred signal is drained, so
            // the order of these two calls matters.
            actionLayer.ProcessStatusChanged(GetSignalContainer(EntryActionParameters));
            ProcessEnqueuedSignals();
        }

        protected override void EntryIdle()
        {
            //Do Nothing
        }        
        #endregion
        protected override void EntryNotInitialized()
        {
            //Do Nothing
        }

        protected override void EntryRunning()
        {
            //Do Nothing
        }


        protected override void ContinueSequenceExecution(object[] args)
        {
            actionLayer.ContinueSequenceExecution(GetSignalContainer(args));
        }


        #endregion

        #region Attributes

        private readonly InitializationStateMachineActionLayer actionLayer;

        #endregion
    }
}
