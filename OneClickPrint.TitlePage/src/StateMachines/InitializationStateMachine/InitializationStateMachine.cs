/*
 * Implements the initialization state machine by turning each transition action and entry hook of
 * its abstract base into a call on an InitializationStateMachineActionLayer. That action layer is
 * built from the module lifetime manager and holds the data. Actions receive a raw object[] and
 * wrap it with GetSignalContainer before forwarding it. Entry hooks wrap EntryActionParameters
 * instead. The Sequence_ calls pass null as their first argument. Entering InitialStatus or
 * StatusChanged runs ProcessEnqueuedSignals, which picks up signals that Enqueue set aside.
 */
using System;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.InitializationStateMachine
{
    class InitializationStateMachine : AbstractInitializationStateMachine
    {
        #region Private Variables
        /// <summary>
        /// Action layer of the module state machine, which
        /// implements state machine actions and contains data.
        /// </summary>
        InitializationStateMachineActionLayer actionLayer;
        #endregion

        #region Constructors
        /// <summary>
        /// Module state machine constructor.
        /// </summary>
        public InitializationStateMachine(TitlePage.Managers.ModuleLifetimeManager moduleLifetimeManager)
        {
            // The action layer is built from the lifetime manager, so a null manager fails this
            // contract before anything is constructed.
            DbC.RequireParameterNotNull(this, moduleLifetimeManager);

            this.actionLayer = new InitializationStateMachineActionLayer(
                moduleLifetimeManager);
        }
        #endregion

        internal override string GetCurrentState()
        {
            // CurrentStateID is cast to the StateID enum so that the state is reported by its
            // member name rather than by a number.
            return ((StateID)CurrentStateID).ToString();
        }

        #region Actions

        protected override void ProcessOpenCatalog(object[] args)
        {
            this.actionLayer.ProcessOpenCatalog(GetSignalContainer(args));
        }

        protected override void SendInvalidHandleError(object[] args)
        {
            this.actionLayer.SendInvalidHandleError(GetSignalContainer(args));
        }

        protected override void SendStatusAlreadyOpenedError(object[] args)
        {
            this.actionLayer.SendStatusAlreadyOpenedError(GetSignalContainer(args));
        }

        protected override void ProcessCloseCatalog(object[] args)
        {
            this.actionLayer.Sequence_CloseCatalog(null, GetSignalContainer(args));
        }

        /// <summary>
        /// This action is the only one that makes no action-layer call. It hands the unwrapped args
        /// to EnqueueSignal, and the InitialStatus and StatusChanged entry hooks later call
        /// ProcessEnqueuedSignals.
        /// </summary>
        protected override void Enqueue(object[] args)
        {
            this.EnqueueSignal(args);
        }

        protected override void SequenceProcessResetStatus(object[] args)
        {
            this.actionLayer.Sequence_ProcessResetStatus(null, GetSignalContainer(args));
        }

        protected override void SequenceProcessApplyConfiguration(object[] args)
        {
            this.actionLayer.Sequence_ProcessApplyConfiguration(null, GetSignalContainer(args));
        }
        protected override void ProcessStatusChanged(object[] args)
        {
            this.actionLayer.ProcessStatusChanged(GetSignalContainer(args));
        }

        protected override void EntryInitialization()
        {
            // Entering Initialization starts the initialize sequence. Unlike the other Sequence_
            // calls, it passes no signal container.
            this.actionLayer.Sequence_Initialize(null);
        }
        protected override void EntryInitialStatus()
        {
            this.ProcessEnqueuedSignals();
        }

        protected override void EntryStatusChanged()
        {
            // The order matters here. The status change from the entry parameters is processed
            // first, and only then are the queued signals processed.
            this.actionLayer.ProcessStatusChanged(GetSignalContainer(this.EntryActionParameters));
            this.ProcessEnqueuedSignals();
        }
        /// <summary>
        /// Entering Idle, NotInitialized or Running performs no work.
        /// </summary>
        protected override void EntryIdle()
        {
        }
        protected override void EntryNotInitialized()
        {

        }
        protected override void EntryRunning()
        {

        }

        #endregion
        protected override void ContinueSequenceExecution(object[] args)
        {
            this.actionLayer.ContinueSequenceExecution(GetSignalContainer(args));
        }
    }
}
