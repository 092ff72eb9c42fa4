namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.InitializationStateMachine
{
    using Sanford.StateMachineToolkit;
    using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines;

    /// <summary>
    /// Provides an abstract state machine from which state machines can be derived.
    /// </summary>
    internal abstract class AbstractInitializationStateMachine : ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineBase
    {
        /// <summary>
        /// Identifies the states of this state machine.
        /// </summary>
        public enum StateID { NotInitialized, Idle, Running, Initialization, InitialStatus, StatusChanged }

        private     Sanford.StateMachineToolkit.State    stateNotInitialized   , stateIdle          , stateRunning          ,
                                                         stateInitialization   , stateInitialStatus , stateStatusChanged    ; // The states of this state machine/

        private     Sanford.StateMachineToolkit.ActionHandler    actionProcessOpenCatalog           , actionSendInvalidHandleError              ,
                                                                 actionSaveEntryActionParameters    , actionSendStatusAlreadyOpenedError        ,
                                                                 actionProcessCloseCatalog          , actionContinueSequenceExecution           ,
                                                                 actionEnqueue                      , actionSequenceProcessResetStatus          ,
                                                                 actionSequenceProcessApplyConfiguration                                        ,
                                                                 actionProcessStatusChanged;

        /// <summary>
        /// Creates this state machine.
        /// </summary>
        public AbstractInitializationStateMachine()
        {
            Initialize();
        }

        /// <summary>
        /// Declaratino of actions within the state machine to be implemented by the
        /// concrete implementation of the state machine
        /// </summary>
        protected abstract void ProcessOpenCatalog( object[] args );
        protected abstract void SendInvalidHandleError( object[] args );
        protected abstract void SendStatusAlreadyOpenedError( object[] args );
        protected abstract void ProcessCloseCatalog( object[] args );
        protected abstract void ContinueSequenceExecution( object[] args );
        protected abstract void Enqueue( object[] args );
        protected abstract void SequenceProcessResetStatus( object[] args );
        protected abstract void SequenceProcessApplyConfiguration( object[] args );
        protected abstract void ProcessStatusChanged( object[] args );

        /// <summary>
        /// Performs the entry activity of the method.
        /// This method has a default implementation. Override this method in a derived
        /// state machine class to provide a different implementation of this entry method.
        /// </summary>
        protected virtual void EntryNotInitialized()
        {
        }

        /// <summary>
        /// Performs the entry activity of the method.
        /// This method has a default implementation. Override this method in a derived
        /// state machine class to provide a different implementation of this entry method.
        /// </summary>
        protected virtual void EntryIdle()
        {
        }

        /// <summary>
        /// Performs the entry activity of the method.
        /// This method has a default implementation. Override this method in a derived
        /// state machine class to provide a different implementation of this entry method.
        /// </summary>
        protected virtual void EntryRunning()
        {
        }

        /// <summary>
        /// Performs the entry activity of the method.
        /// This method has a default implementation. Override this method in a derived
        /// state machine class to provide a different implementation of this entry method.
        /// </summary>
        protected virtual void EntryInitialization()
        {
        }

        /// <summary>
        /// Performs the entry activity of the method.
        /// This method has a default implementation. Override this method in a derived
        /// state machine class to provide a different implementation of this entry method.
        /// </summary>
        protected virtual void EntryInitialStatus()
        {
        }

        /// <summary>
        /// Performs the entry activity of the method.
        /// This method has a default implementation. Override this method in a derived
        /// state machine class to provide a different implementation of this entry method.
        /// </summary>
        protected virtual void EntryStatusChanged()
        {
        }

        /// <summary>
        /// Performs the exit activity of the method.
        /// This method has a default implementation. Override this method in a derived
        /// state machine class to provide a different implementation of this exit method.
        /// </summary>
        protected virtual void ExitNotInitialized()
        {
        }

        /// <summary>
        /// Performs the exit activity of the method.
        /// This method has a default implementation. Override this method in a derived
        /// state machine class to provide a different implementation of this exit method.
        /// </summary>
        protected virtual void ExitIdle()
        {
        }

        /// <summary>
        /// Performs the exit activity of the method.
        /// This method has a default implementation. Override this method in a derived
        /// state machine class to provide a different implementation of this exit method.
        /// </summary>
        protected virtual void ExitRunning()
        {
        }

        /// <summary>
        /// Performs the exit activity of the method.
        /// This method has a default implementation. Override this method in a derived
        /// state machine class to provide a different implementation of this exit method.
        /// </summary>
        protected virtual void ExitInitialization()
        {
        }

        /// <summary>
        /// Performs the exit activity of the method.
        /// This method has a default implementation. Override this method in a derived
        /// state machine class to provide a different implementation of this exit method.
        /// </summary>
        protected virtual void ExitInitialStatus()
        {
        }

        /// <summary>
        /// Performs the exit activity of the method.
        /// This method has a default implementation. Override this method in a derived
        /// state machine class to provide a different implementation of this exit method.
        /// </summary>
        protected virtual void ExitStatusChanged()
        {
        }

        #region Initialize State Machine

        private void Initialize()
        {
            // Create the states
            InitializeStates();

            // Create the guards
            InitializeGuards();

            // Create the actions
            InitializeActions();

            // Create the transitions.
            InitializeTransitions();

            // Assemble the state machine.
            InitializeRelationships();

            // Initialize the history types of the states.
            InitializeHistoryTypes();

            // Initialize the initial-states of the state machine.
            InitializeInitialStates();

            // Set the initial state.
            Initialize( stateNotInitialized );
        }

        private void InitializeStates()
        {
            // Create the states.
            var entryNotInitialized = new EntryHandler( EntryNotInitialized );
            var exitNotInitialized = new ExitHandler( ExitNotInitialized );
            stateNotInitialized = new State( (int)StateID.NotInitialized, entryNotInitialized, exitNotInitialized );
            var entryIdle = new EntryHandler( EntryIdle );
            var exitIdle = new ExitHandler( ExitIdle );
            stateIdle = new State( (int)StateID.Idle, entryIdle, exitIdle );
            var entryRunning = new EntryHandler( EntryRunning );
            var exitRunning = new ExitHandler( ExitRunning );
            stateRunning = new State( (int)StateID.Running, entryRunning, exitRunning );
            var entryInitialization = new EntryHandler( EntryInitialization );
            var exitInitialization = new ExitHandler( ExitInitialization );
            stateInitialization = new State( (int)StateID.Initialization, entryInitialization, exitInitialization );
            var entryInitialStatus = new EntryHandler( EntryInitialStatus );
            var exitInitialStatus = new ExitHandler( ExitInitialStatus );
            stateInitialStatus = new State( (int)StateID.InitialStatus, entryInitialStatus, exitInitialStatus );
            var entryStatusChanged = new EntryHandler( EntryStatusChanged );
            var exitStatusChanged = new ExitHandler( ExitStatusChanged );
            stateStatusChanged = new State( (int)StateID.StatusChanged, entryStatusChanged, exitStatusChanged );
        }

        private void InitializeGuards()
        {
        }

        private void InitializeActions()
        {
            // Create the actions.
            actionProcessOpenCatalog = new ActionHandler( ProcessOpenCatalog );
            actionSendInvalidHandleError = new ActionHandler( SendInvalidHandleError );
            actionSaveEntryActionParameters = new ActionHandler( SaveEntryActionParameters );
            actionSendStatusAlreadyOpenedError = new ActionHandler( SendStatusAlreadyOpenedError );
            actionProcessCloseCatalog = new ActionHandler( ProcessCloseCatalog );
            actionContinueSequenceExecution = new ActionHandler( ContinueSequenceExecution );
            actionEnqueue = new ActionHandler( Enqueue );
            actionSequenceProcessResetStatus = new ActionHandler( SequenceProcessResetStatus );
            actionSequenceProcessApplyConfiguration = new ActionHandler( SequenceProcessApplyConfiguration );
            actionProcessStatusChanged = new ActionHandler( ProcessStatusChanged );
        }

        private void InitializeTransitions()
        {
            Transition transition = null;

            // Idle -> <Module.Close> -> NotInitialized
            transition = new Transition( null, stateNotInitialized );
            stateIdle.Transitions.Add( (int)StateMachineSignals.Signals.Module.Close, transition );

            // Idle -> <CatalogService.OpenCatalog> -> Idle { ProcessOpenCatalog }
            transition = new Transition( null, null );
            transition.Actions.Add( actionProcessOpenCatalog );
            stateIdle.Transitions.Add( (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.OpenCatalog.Request, transition );

            // Idle -> <CatalogService.ResetStatus> -> Idle { SendInvalidHandleError }
            transition = new Transition( null, null );
            transition.Actions.Add( actionSendInvalidHandleError );
            stateIdle.Transitions.Add( (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ResetStatus.Request, transition );

            // Idle -> <CatalogService.CloseCatalog> -> Idle { SendInvalidHandleError }
            transition = new Transition( null, null );
            transition.Actions.Add( actionSendInvalidHandleError );
            stateIdle.Transitions.Add( (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.CloseCatalog.Request, transition );

            // Idle -> <CatalogService.ApplyConfiguration> -> Idle { SendInvalidHandleError }
            transition = new Transition( null, null );
            transition.Actions.Add( actionSendInvalidHandleError );
            stateIdle.Transitions.Add( (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ApplyConfiguration.Request, transition );

            // Idle -> <CatalogService.OpenCatalog> -> Running { SaveEntryActionParameters }
            transition = new Transition( null, stateRunning );
            transition.Actions.Add( actionSaveEntryActionParameters );
            stateIdle.Transitions.Add( (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.OpenCatalog.Response, transition );

            // Initialization -> <CatalogService.ResetStatus> -> Initialization { Enqueue }
            transition = new Transition( null, null );
            transition.Actions.Add( actionEnqueue );
            stateInitialization.Transitions.Add( (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ResetStatus.Request, transition );

            // Initialization -> <CatalogService.CloseCatalog> -> Initialization { Enqueue }
            transition = new Transition( null, null );
            transition.Actions.Add( actionEnqueue );
            stateInitialization.Transitions.Add( (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.CloseCatalog.Request, transition );

            // Initialization -> <CatalogService.ApplyConfiguration> -> Initialization { Enqueue }
            transition = new Transition( null, null );
            transition.Actions.Add( actionEnqueue );
            stateInitialization.Transitions.Add( (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ApplyConfiguration.Request, transition );

            // Initialization -> <Sequence.StatusInitialization.Succeeded> -> InitialStatus { SaveEntryActionParameters }
            transition = new Transition( null, stateInitialStatus );
            transition.Actions.Add( actionSaveEntryActionParameters );
            stateInitialization.Transitions.Add( (int)StateMachineSignals.Signals.SequenceSignals.StatusInitialization.Succeeded, transition );

            // Initialization -> <Module.ChangeStatus> -> Initialization { Enqueue }
            transition = new Transition( null, null );
            transition.Actions.Add( actionEnqueue );
            stateInitialization.Transitions.Add( (int)StateMachineSignals.Signals.Module.ChangeStatus, transition );

            // InitialStatus -> <CatalogService.ResetStatus> -> InitialStatus { SequenceProcessResetStatus }
            transition = new Transition( null, null );
            transition.Actions.Add( actionSequenceProcessResetStatus );
            stateInitialStatus.Transitions.Add( (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ResetStatus.Request, transition );

            // InitialStatus -> <CatalogService.ApplyConfiguration> -> InitialStatus { SequenceProcessApplyConfiguration }
            transition = new Transition( null, null );
            transition.Actions.Add( actionSequenceProcessApplyConfiguration );
            stateInitialStatus.Transitions.Add( (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ApplyConfiguration.Request, transition );

            // InitialStatus -> <Module.ChangeStatus> -> StatusChanged { SaveEntryActionParameters }
            transition = new Transition( null, stateStatusChanged );
            transition.Actions.Add( actionSaveEntryActionParameters );
            stateInitialStatus.Transitions.Add( (int)StateMachineSignals.Signals.Module.ChangeStatus, transition );

            // NotInitialized -> <Module.Initialize> -> Idle
            transition = new Transition( null, stateIdle );
            stateNotInitialized.Transitions.Add( (int)StateMachineSignals.Signals.Module.Initialize, transition );

            // Running -> <CatalogService.OpenCatalog> -> Running { SendStatusAlreadyOpenedError }
            transition = new Transition( null, null );
            transition.Actions.Add( actionSendStatusAlreadyOpenedError );
            stateRunning.Transitions.Add( (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.OpenCatalog.Request, transition );

            // Running -> <CatalogService.CloseCatalog> -> Running { ProcessCloseCatalog }
            transition = new Transition( null, null );
            transition.Actions.Add( actionProcessCloseCatalog );
            stateRunning.Transitions.Add( (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.CloseCatalog.Request, transition );

            // Running -> <Sequence.CloseCatalog.Succeeded> -> Idle
            transition = new Transition( null, stateIdle );
            stateRunning.Transitions.Add( (int)StateMachineSignals.Signals.SequenceSignals.CloseCatalog.Succeeded, transition );

            // Running -> <Module.ContinueSequenceExecution> -> Running { ContinueSequenceExecution }
            transition = new Transition( null, null );
            transition.Actions.Add( actionContinueSequenceExecution );
            stateRunning.Transitions.Add( (int)StateMachineSignals.Signals.Module.ContinueSequenceExecution, transition );

            // StatusChanged -> <CatalogService.ResetStatus> -> StatusChanged { SequenceProcessResetStatus }
            transition = new Transition( null, null );
            transition.Actions.Add( actionSequenceProcessResetStatus );
            stateStatusChanged.Transitions.Add( (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ResetStatus.Request, transition );

            // StatusChanged -> <CatalogService.ApplyConfiguration> -> StatusChanged { SequenceProcessApplyConfiguration }
            transition = new Transition( null, null );
            transition.Actions.Add( actionSequenceProcessApplyConfiguration );
            stateStatusChanged.Transitions.Add( (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ApplyConfiguration.Request, transition );

            // StatusChanged -> <Module.ChangeStatus> -> StatusChanged { ProcessStatusChanged }
            transition = new Transition( null, null );
            transition.Actions.Add( actionProcessStatusChanged );
            stateStatusChanged.Transitions.Add( (int)StateMachineSignals.Signals.Module.ChangeStatus, transition );

            // StatusChanged -> <Sequence.ResetStatus.Succeeded> -> InitialStatus
            transition = new Transition( null, stateInitialStatus );
            stateStatusChanged.Transitions.Add( (int)StateMachineSignals.Signals.SequenceSignals.ResetStatus.Succeeded, transition );
        }

        private void InitializeRelationships()
        {
            // Running
            {
                stateRunning.Substates.Add( stateInitialization );
                stateRunning.Substates.Add( stateInitialStatus );
                stateRunning.Substates.Add( stateStatusChanged );
            }
        }

        private void InitializeHistoryTypes()
        {
            stateIdle.HistoryType            = HistoryType.None;
            stateInitialization.HistoryType  = HistoryType.None;
            stateInitialStatus.HistoryType   = HistoryType.None;
            stateNotInitialized.HistoryType  = HistoryType.None;
            stateRunning.HistoryType         = HistoryType.None;
            stateStatusChanged.HistoryType   = HistoryType.None;
        }

        private void InitializeInitialStates()
        {
            stateRunning.InitialState = stateInitialization;
        }

        #endregion
    }
}
