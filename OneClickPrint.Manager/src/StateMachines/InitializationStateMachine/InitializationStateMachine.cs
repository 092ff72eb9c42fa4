using System;

using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Services.Infrastructure.ApplicationService;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.InitializationStateMachine
{
    /// <summary>
    /// The initialization state machine of the module. It is used to organize
    /// the module´s module bus context communication with the outside world
    /// (Application Shell). 
    /// </summary>
    internal class InitializationStateMachine : AbstractInitializationStateMachine
    {

        #region Private Variables

        private InitializationStateMachineActionLayer actionLayer;

        /// <summary>
        /// The waiting request id of where a second invocation
        /// of <see cref="IApplicationServer.FinalizeServer(System.AsyncCallback, object)"/>
        /// resumes to the main sequence. In this case the module is freshly launched within the 
        /// closed function and in the complete process a referenced and not referenced child
        /// module is shutted down.
        /// 
        /// Introduced when a referenced child process sends a close request and runs via
        /// a context switch into close module sequence that sends it´s close request
        /// immediately. This leads to a single child module close sequence within the lifetime
        /// management in wait on response. To prevent this we introduced an additional
        /// close request of the ApplicationShell generic module that was returned
        /// after all children were closed.
        /// </summary>
        private int waitForClosingRequestId = CoRoutine.UndefinedRequestIdentifier;      

        #endregion

        #region Public Properties

        /// <summary>
        /// The current state of the state machine.
        /// </summary>
        public string CurrentState { get; private set; }

        /// <summary>
        /// Publishes when the initialization process is started.
        /// </summary>
        public event EventHandler InitializationStarted;

        /// <summary>
        /// Publishes when the initialization is finished.
        /// </summary>
        public event EventHandler InitializationFinished;

        /// <summary>
        /// The waiting request id of where a second invocation
        /// of <see cref="IApplicationServer.FinalizeServer(System.AsyncCallback, object)"/>
        /// resumes to the main sequence. In this case the module is freshly launched within the 
        /// closed function and in the complete process a referenced and not referenced child
        /// module is shutted down.
        /// 
        /// Introduced when a referenced child process sends a close request and runs via
        /// a context switch into close module sequence that sends it´s close request
        /// immediately. This leads to a single child module close sequence within the lifetime
        /// management in wait on response. To prevent this we introduced an additional
        /// close request of the ApplicationShell generic module that was returned
        /// after all children were closed.
        /// </summary>
        public int WaitForClosingRequestId
        {
            get
            {
                return waitForClosingRequestId;
            }
            set
            {
                this.waitForClosingRequestId = value;
                if (this.waitForClosingRequestId == CoRoutine.UndefinedRequestIdentifier)
                {
                    this.actionLayer.ShutDownIsWaiting = false;
                }
                else
                {
                    this.actionLayer.ShutDownIsWaiting = true;
                }
            }
        }

        #endregion

        #region Constructor

        public InitializationStateMachine(ModuleLifetimeManager moduleLifetimeManager, ConfigurationManager configurationManager)
        {
            DbC.RequireParameterNotNull(this, moduleLifetimeManager);

            this.actionLayer = new InitializationStateMachineActionLayer(moduleLifetimeManager, configurationManager);
        }
        
        #endregion

        #region Signal Processing Methods

        /// <summary>
        /// Used to initialize the current Application Server available within lifetimeService.
        /// </summary>
        /// <param name="applicationServer"></param>
        internal void InitializeApplicationServer(IApplicationServer applicationServer)
        {
            DbC.RequireParameterNotNull(applicationServer);

            this.actionLayer.InitializeApplicationServer(applicationServer);
        }

        protected override void ResetStatusResponseWithException(object[] args)
        {
            this.actionLayer.ResetStatusResponseWithException(args);
        }

        protected override void SendApplyConfigurationResponseWithException(object[] args)
        {
            actionLayer.SendApplyConfigurationResponseWithException(args);
        }

        protected override void SendCloseCatalogResponseWithException(object[] args)
        {
            actionLayer.SendCloseCatalogResponseWithException(args);
        }

        protected override void SendOpenCatalogResponseWithException(object[] args)
        {
            actionLayer.SendOpenCatalogResponseWithException(args);
        }

        protected override void ProcessClose(object[] args)
        {
            this.actionLayer.Sequence_ProcessClose(null, args);
        }

        protected override void ProcessPrintCatalogChanged(object[] args)
        {
            this.actionLayer.ProcessPrintCatalogChanged(args);
        }

        protected override void ProcessStatusChanged(object[] args)
        {
            this.actionLayer.ProcessStatusChanged(args);
        }

        protected override void ProcessConfigurationChanged(object[] args)
        {
            this.actionLayer.ProcessConfigurationChanged(args);
        }

        protected override void EnqueueSignal(object[] args)
        {
            actionLayer.EnqueueSignal(args);
            base.EnqueueSignal(args);
        }

        protected override void InitializePrintCatalogChanged(object[] args)
        {
            bool isKnownCatalogId = actionLayer.InitializePrintCatalogChanged(args);
            if (isKnownCatalogId)
            {
                this.EnqueueSignal(args);
            }
        }

        protected override void InitializeStatusChanged(object[] args)
        {
            bool isKnownCatalogId = actionLayer.InitializeStatusChanged(args);
            if (isKnownCatalogId)
            {
                this.EnqueueSignal(args);
            }
        }
    
        #endregion

        #region State Processing Methods

        protected override void EntryNotInitialized()
        {
            this.initializationStarted = false;
            this.initializationFinished = false;
            
            this.CurrentState = @"NotInitialized";

            if (this.WaitForClosingRequestId != CoRoutine.UndefinedRequestIdentifier)
            {
                int waitRequestIdentifier = this.WaitForClosingRequestId;
                this.WaitForClosingRequestId = CoRoutine.UndefinedRequestIdentifier;
                CoRoutine.ContinueSequence(waitRequestIdentifier);
            }
        }

        private bool initializationStarted = false;

        protected override void EntryInitializing()
        {
            this.CurrentState = @"Initializing";
            if (!this.initializationStarted)
            {
                this.initializationStarted = true;
                if (this.InitializationStarted != null)
                    this.InitializationStarted(this, null);
            }
        }

        /// <summary>
        /// indicates whether the initialization has been finished
        /// </summary>
        private bool initializationFinished = false;

        protected override void EntryIdle()
        {
            if (!this.initializationFinished)
            {
                this.initializationFinished = true;

                // executing initilialized event
                if (this.InitializationFinished != null)
                    this.InitializationFinished(this, null);
            }

            this.CurrentState = @"Idle";
            this.actionLayer.ProcessEnqueuedSignal(this.EnqueuedSignals);
        }

        protected override void EntryRunning()
        {
            this.CurrentState = @"Running";
        }

        protected override void EntryInitialization()
        {
            this.CurrentState = @"Initialization";

            this.actionLayer.Sequence_Initialize(null, this.EntryActionParameters);
        }

        protected override void EntryResetStatus()
        {
            this.CurrentState = @"ResetStatus";

            this.actionLayer.Sequence_ResetStatus(null, this.EntryActionParameters);
        }

        protected override void EntryApplyConfiguration()
        {
            this.CurrentState = @"ApplyConfiguration";

            this.actionLayer.Sequence_ApplyConfiguration(null, this.EntryActionParameters);
        }

        #endregion
    }
}
