using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.DesignByContract;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.StateMachineSignals;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers;
using SanfordStateMachine;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.MainStateMachine
{
    /// <summary>
    /// The main state machines is used to organize the communication 
    /// of the module to the outside world. It is the main state
    /// machine of the module.
    /// </summary>
    internal class MainStateMachine : AbstractMainStateMachine
    {
        /// <summary>
        /// The action layer of the main state machine.
        /// </summary>
        private MainStateMachineActionLayer actionLayer;

        /// <summary>
        /// constructor
        /// </summary>
        public MainStateMachine(ModuleLifetimeManager moduleLifetimeManager)
        {
            DbC.RequireParameterNotNull(this, moduleLifetimeManager);
            
            this.actionLayer = new MainStateMachineActionLayer(moduleLifetimeManager);
        }

        #region Signal Processing Methods

        protected override void ProcessCancel(object[] args)
        {
            this.actionLayer.ProcessCancel(args);
        }

        protected override void ContinueSequenceExecution(object[] args)
        {
            CoRoutine.ContinueSequence((args[0] as SignalContainer).SignalIdentifier);
        }

        // Nothing sends the following signals: ApplyChanges, ResetStatus and SelectPrinter are served by the catalog
        // service and the FunctionExecutionProvidedService, progress by the ProgressManager.
        protected override void ProcessApplyChanges(object[] args)
        {
            // nothing to do, the signal is not sent
        }

        protected override void ProcessResetStatus(object[] args)
        {
            // nothing to do, the signal is not sent
        }

        protected override void ProcessSelectPrinter(object[] args)
        {
            // nothing to do, the signal is not sent
        }

        protected override void ProcessTotalProgress(object[] args)
        {
            // nothing to do, the signal is not sent
        }

        protected override void ProcessProgress(object[] args)
        {
            // nothing to do, the signal is not sent
        }

        #endregion

        #region State Processing Methods

        protected override void EntryCatalogClosed()
        {
            this.actionLayer.Close(this.EntryActionParameters);
        }

        protected override void EntryCloseStarted()
        {
            this.actionLayer.CloseRequest(this.EntryActionParameters);
        }

        protected override void EntryClosing()
        {
            // nothing to do, just notifies the outside world
        }

        protected override void EntryIdle()
        {
            this.actionLayer.Initialize(this.EntryActionParameters);
        }

        protected override void EntryInitialized()
        {
            // nothing to do, just notifies the outside world
        }

        protected override void EntryInitializing()
        {
            // nothing to do, just notifies the outside world
        }

        protected override void EntryNotInitialized()
        {
            // nothing to do, just notifies the outside world
        }

        protected override void EntryPrepareCatalog()
        {
            this.actionLayer.Sequence_PrepareCatalog(null, this.EntryActionParameters);
        }


        protected override void EntryPrinting()
        {
            this.actionLayer.Sequence_Print(null, this.EntryActionParameters);
        }

        protected override void EntrySavePDF()
        {
            this.actionLayer.Sequence_SavePDF(null, this.EntryActionParameters);
        }

        protected override void EntryInitializationFailed()
        {
            this.actionLayer.InitializationFailed();
        }

        protected override void EntryInitializationSucceeded()
        {
            this.actionLayer.InitializationSucceeded();
        }

        #endregion
    }
}
