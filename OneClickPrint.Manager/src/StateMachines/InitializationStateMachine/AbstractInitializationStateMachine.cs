/*
 * Defines the hierarchical state machine that controls the OneClickPrint catalog's lifecycle. It
 * builds seven Sanford toolkit states, binds each incoming signal ID to a transition, and leaves
 * the actual work to abstract and virtual methods that a subclass supplies. The constructor runs
 * the whole build in a fixed order and ends by placing the machine in NotInitialized.
 * Module.Initialize leads to Initializing, and an OpenCatalog request then enters the composite
 * Running state. Running's substates Initialization, Idle, ResetStatus and ApplyConfiguration
 * decide whether a request or notification is handled at once, answered with an exception
 * response, or queued through EnqueueSignal. A CloseCatalog response returns to Initializing, and
 * a failed initialize drops back to NotInitialized.
 */
using Sanford.StateMachineToolkit;
using SanfordStateMachine;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.InitializationStateMachine
{
    ///<summary>
    ///  The abstract layer of the InitializationStateMachine.
    ///</summary>
    internal abstract class AbstractInitializationStateMachine : StateMachineBase
        {
            /// <summary>
            /// One State object per StateID. InitializeStates fills them and every later build step
            /// reads them, so they are null until that step has run. Running is the only composite
            /// state; ApplyConfiguration, Idle, Initialization and ResetStatus are its substates.
            /// </summary>
            private State stateNotInitialized;
            private State stateInitializing;
            private State stateRunning;
            private State stateInitialization;
            private State stateIdle;
            private State stateResetStatus;
            private State stateApplyConfiguration;

            /// <summary>
            /// Delegates created once in InitializeActions and shared by every transition that
            /// names them. For example, actionEnqueueSignal is attached to fifteen different
            /// transitions, and actionSaveEntryActionParameters to all ten that change state.
            /// </summary>
            private ActionHandler actionSaveEntryActionParameters;
            private ActionHandler actionResetStatusResponseWithException;
            private ActionHandler actionSendApplyConfigurationResponseWithException;
            private ActionHandler actionSendCloseCatalogResponseWithException;
            private ActionHandler actionSendOpenCatalogResponseWithException;
            private ActionHandler actionProcessClose;
            private ActionHandler actionEnqueueSignal;
            private ActionHandler actionInitializePrintCatalogChanged;
            private ActionHandler actionInitializeStatusChanged;
            private ActionHandler actionProcessPrintCatalogChanged;
            private ActionHandler actionProcessStatusChanged;
            private ActionHandler actionProcessConfigurationChanged;

            ///<summary>
            ///  IDs of the states.
            ///</summary>
            public enum StateID
            {
                /// <summary>
                /// These numbers are the IDs handed to the State constructors and the ones
                /// StateToString casts back. Renumbering a member therefore changes both the ID its
                /// state carries and the text produced for it.
                /// </summary>
                NotInitialized = 0,
                Initializing = 1,
                Running = 2,
                Initialization = 3,
                Idle = 4,
                ResetStatus = 5,
                ApplyConfiguration = 6
            }

            ///<summary>
            ///  Sends a ResetStatus response to the signal receiver with an exception object set.
            ///</summary>
            ///<param name="args">
            ///  A array of objects holding the signal arguments.
            ///</param>
            protected abstract void ResetStatusResponseWithException(object[] args);
            ///<summary>
            ///  Sends an ApplyConfiguration response to the signal receiver with an exception object set.
            ///</summary>
            ///<param name="args">
            ///  A array of objects holding the signal arguments.
            ///</param>
            protected abstract void SendApplyConfigurationResponseWithException(object[] args);
            ///<summary>
            ///  Sends a CloseCatalog response to the signal receiver with an exception object set.
            ///</summary>
            ///<param name="args">
            ///  A array of objects holding the signal arguments.
            ///</param>
            protected abstract void SendCloseCatalogResponseWithException(object[] args);
            ///<summary>
            ///  Sends an OpenCatalog response to the signal receiver with an exception object set.
            ///</summary>
            ///<param name="args">
            ///  A array of objects holding the signal arguments.
            ///</param>
            protected abstract void SendOpenCatalogResponseWithException(object[] args);
            ///<summary>
            ///  Handles a request to close the catalog.
            ///</summary>
            ///<param name="args">
            ///  A array of objects holding the signal arguments.
            ///</param>
            protected abstract void ProcessClose(object[] args);
            ///<summary>
            ///  Processes a print catalog changed notification before the module is initialized.
            ///</summary>
            ///<param name="args">
            ///  A array of objects holding the signal arguments.
            ///</param>
            protected abstract void InitializePrintCatalogChanged(object[] args);
            ///<summary>
            ///  Processes a status changed notification before the module is initialized.
            ///</summary>
            ///<param name="args">
            ///  A array of objects holding the signal arguments.
            ///</param>
            protected abstract void InitializeStatusChanged(object[] args);
            /// <summary>
            /// Handles a print catalog changed notification while the Idle substate is active.
            /// While in Initialization, the same signal goes to InitializePrintCatalogChanged
            /// instead, and ResetStatus and ApplyConfiguration only queue it.
            /// </summary>
            protected abstract void ProcessPrintCatalogChanged(object[] args);
            /// <summary>
            /// Handles a status changed notification while in Idle. Initialization routes this
            /// signal to InitializeStatusChanged, and the ResetStatus and ApplyConfiguration
            /// substates queue it.
            /// </summary>
            protected abstract void ProcessStatusChanged(object[] args);
            /// <summary>
            /// Handles a configuration changed notification while in Idle. Only Idle, ResetStatus
            /// and ApplyConfiguration define a transition for this signal; Initialization and its
            /// parent Running have none.
            /// </summary>
            protected abstract void ProcessConfigurationChanged(object[] args);

            ///<summary>
            ///  Initializes this state machine.
            ///</summary>
            public AbstractInitializationStateMachine()
            {
                // The whole machine is built inside the constructor. The delegates bind to the
                // derived class's overrides, but any override invoked during this call runs before
                // the derived constructor body, so it must not rely on fields the subclass sets
                // there.
                Initialize();
            }

            ///<summary>
            ///  Converts the ID of a state to a string.
            ///</summary>
            public string StateIdToString(int numericalStateId)
            {
                // Public entry to the protected StateToString override, so callers outside the
                // class hierarchy can format an ID; 4 becomes "(4).Idle".
                return StateToString(numericalStateId);
            }
            
            ///<summary>
            ///  Called when the NotInitialized state is entered.
            ///</summary>
            protected virtual void EntryNotInitialized()
            {
            }
            
            ///<summary>
            ///  Called when the Initializing state is entered.
            ///</summary>
            protected virtual void EntryInitializing()
            {
            }
            
            ///<summary>
            ///  Called when the Running state is entered.
            ///</summary>
            protected virtual void EntryRunning()
            {
            }
            
            ///<summary>
            ///  Called when the Initialization state is entered.
            ///</summary>
            protected virtual void EntryInitialization()
            {
            }
            
            ///<summary>
            ///  Called when the Idle state is entered.
            ///</summary>
            protected virtual void EntryIdle()
            {
            }
            
            ///<summary>
            ///  Called when the ResetStatus state is entered.
            ///</summary>
            protected virtual void EntryResetStatus()
            {
            }
            
            ///<summary>
            ///  Called when the ApplyConfiguration state is entered.
            ///</summary>
            protected virtual void EntryApplyConfiguration()
            {
            }
            
            ///<summary>
            ///  Called when the NotInitialized state is exited.
            ///</summary>
            protected virtual void ExitNotInitialized()
            {
            }
            
            ///<summary>
            ///  Called when the Initializing state is exited.
            ///</summary>
            protected virtual void ExitInitializing()
            {
            }
            
            ///<summary>
            ///  Called when the Running state is exited.
            ///</summary>
            protected virtual void ExitRunning()
            {
            }
            
            ///<summary>
            ///  Called when the Initialization state is exited.
            ///</summary>
            protected virtual void ExitInitialization()
            {
            }
            
            ///<summary>
            ///  Called when the Idle state is exited.
            ///</summary>
            protected virtual void ExitIdle()
            {
            }
            
            ///<summary>
            ///  Called when the ResetStatus state is exited.
            ///</summary>
            protected virtual void ExitResetStatus()
            {
            }
            
            ///<summary>
            ///  Called when the ApplyConfiguration state is exited.
            ///</summary>
            protected virtual void ExitApplyConfiguration()
            {
            }
            
            ///<summary>
            ///  Converts the ID of a state to a string.
            ///</summary>
            protected override string StateToString(int numericalStateId)
            {
                // A value outside the enum still casts without error, and formatting then prints
                // the bare number. For example, 9 yields "(9).9" rather than a name.
                StateID typedId = (StateID)numericalStateId;
                // Example: 5 gives "(5).ResetStatus", with the numeric ID in parentheses followed
                // by the enum name.
                string strResult = string.Format("({0}).{1}", numericalStateId, typedId);

                return strResult;
            }

            /// <summary>
            /// The build steps run in dependency order. States must exist before transitions target
            /// them and before substates, history types and the initial substate are set. Actions
            /// must exist before transitions add them. Calling InitializeTransitions earlier would
            /// dereference null state fields or add null actions.
            /// </summary>
            private void Initialize()
            {
                // build all states, pseudostates, histories
                InitializeStates();
                // add all guards
                InitializeGuards();
                // build action wrappers around local methods
                InitializeActions();
                // add event handling and transitions
                InitializeTransitions();
                // nest states
                InitializeRelationships();
                // set history types
                InitializeHistoryTypes();
                // add initialization transitions and actions
                InitializeInitialStates();
                // before any transition can occur the base must be initialized to some state configuration
                Initialize(stateNotInitialized);
            }

            /// <summary>
            /// Pairs each state with its StateID value and its entry and exit hooks. The hooks are
            /// the empty virtual methods, so a subclass changes state behaviour by overriding them
            /// rather than by editing this method.
            /// </summary>
            private void InitializeStates()
            {
                // Create all of the state objects
                EntryHandler notInitializedEntryHandler = new EntryHandler(EntryNotInitialized);
                ExitHandler notInitializedExitHandler = new ExitHandler(ExitNotInitialized);
                stateNotInitialized = new State((int) StateID.NotInitialized, notInitializedEntryHandler,
                                                notInitializedExitHandler);
                // Create all of the state objects
                EntryHandler initializingEntryHandler = new EntryHandler(EntryInitializing);
                ExitHandler initializingExitHandler = new ExitHandler(ExitInitializing);
                stateInitializing = new State((int) StateID.Initializing, initializingEntryHandler,
                                              initializingExitHandler);
                // Create all of the state objects
                EntryHandler runningEntryHandler = new EntryHandler(EntryRunning);
                ExitHandler runningExitHandler = new ExitHandler(ExitRunning);
                // Running's hooks fire on every move into or out of Running. That includes the
                // OpenCatalog entry, the CloseCatalog response, and the failed-initialize exit
                // from its Initialization substate.
                stateRunning = new State((int) StateID.Running, runningEntryHandler, runningExitHandler);
                // Create all of the state objects
                EntryHandler initializationEntryHandler = new EntryHandler(EntryInitialization);
                ExitHandler initializationExitHandler = new ExitHandler(ExitInitialization);
                stateInitialization = new State((int) StateID.Initialization, initializationEntryHandler,
                                                initializationExitHandler);
                // Create all of the state objects
                EntryHandler idleEntryHandler = new EntryHandler(EntryIdle);
                ExitHandler idleExitHandler = new ExitHandler(ExitIdle);
                stateIdle = new State((int) StateID.Idle, idleEntryHandler, idleExitHandler);
                // Create all of the state objects
                EntryHandler resetStatusEntryHandler = new EntryHandler(EntryResetStatus);
                ExitHandler resetStatusExitHandler = new ExitHandler(ExitResetStatus);
                stateResetStatus = new State((int) StateID.ResetStatus, resetStatusEntryHandler, resetStatusExitHandler);
                // Create all of the state objects
                EntryHandler applyConfigurationEntryHandler = new EntryHandler(EntryApplyConfiguration);
                ExitHandler applyConfigurationExitHandler = new ExitHandler(ExitApplyConfiguration);
                stateApplyConfiguration = new State((int) StateID.ApplyConfiguration, applyConfigurationEntryHandler,
                                                    applyConfigurationExitHandler);
            }

            /// <summary>
            /// No guards are defined. Every Transition below gets null as its guard argument, so a
            /// transition fires whenever its signal arrives in its source state.
            /// </summary>
            private void InitializeGuards()
            {
            }

            /// <summary>
            /// Wraps the inherited SaveEntryActionParameters and EnqueueSignal, and this class's
            /// abstract methods, in ActionHandler delegates, one per field. Each delegate receives
            /// the signal's object[] arguments.
            /// </summary>
            private void InitializeActions()
            {
                actionSaveEntryActionParameters = new ActionHandler(SaveEntryActionParameters);
                actionResetStatusResponseWithException = new ActionHandler(ResetStatusResponseWithException);
                actionSendApplyConfigurationResponseWithException =
                    new ActionHandler(SendApplyConfigurationResponseWithException);
                actionSendCloseCatalogResponseWithException = new ActionHandler(SendCloseCatalogResponseWithException);
                actionSendOpenCatalogResponseWithException = new ActionHandler(SendOpenCatalogResponseWithException);
                actionProcessClose = new ActionHandler(ProcessClose);
                actionEnqueueSignal = new ActionHandler(EnqueueSignal);
                actionInitializePrintCatalogChanged = new ActionHandler(InitializePrintCatalogChanged);
                actionInitializeStatusChanged = new ActionHandler(InitializeStatusChanged);
                actionProcessPrintCatalogChanged = new ActionHandler(ProcessPrintCatalogChanged);
                actionProcessStatusChanged = new ActionHandler(ProcessStatusChanged);
                actionProcessConfigurationChanged = new ActionHandler(ProcessConfigurationChanged);
            }

            private void InitializeTransitions()
            {
                // ApplyConfiguration substate: the ApplyConfiguration response ends the operation
                // and returns to Idle. Every other request or notification that arrives meanwhile
                // is only queued through EnqueueSignal.
                Transition applyConfigurationApplyConfiguration = new Transition(null, stateIdle);
                // SaveEntryActionParameters is the only action on this and on every other
                // transition that changes state.
                applyConfigurationApplyConfiguration.Actions.Add(actionSaveEntryActionParameters);
                // The response is registered only on ApplyConfiguration; neither Idle nor Running
                // has a transition for it.
                stateApplyConfiguration.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ApplyConfiguration.Response,
                    applyConfigurationApplyConfiguration);
                // Start Event PrintCatalogChangedNotification Handling
                Transition applyConfigurationPrintCatalogChangedNotification = new Transition(null, null);
                // A Transition with a null target runs its actions without changing state. Here
                // and in the five that follow, ApplyConfiguration stays active and its exit and
                // entry hooks are not called.
                applyConfigurationPrintCatalogChangedNotification.Actions.Add(actionEnqueueSignal);
                stateApplyConfiguration.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.PrintCatalogChangedNotification,
                    applyConfigurationPrintCatalogChangedNotification);
                // Start Event StatusChangedNotification Handling
                Transition applyConfigurationStatusChangedNotification = new Transition(null, null);
                applyConfigurationStatusChangedNotification.Actions.Add(actionEnqueueSignal);
                stateApplyConfiguration.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.StatusChangedNotification,
                    applyConfigurationStatusChangedNotification);
                // Start Event ConfigurationChangedNotification Handling
                Transition applyConfigurationConfigurationChangedNotification = new Transition(null, null);
                applyConfigurationConfigurationChangedNotification.Actions.Add(actionEnqueueSignal);
                stateApplyConfiguration.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ConfigurationChangedNotification,
                    applyConfigurationConfigurationChangedNotification);
                // Start Event ResetStatusRequest Handling
                Transition applyConfigurationResetStatusRequest = new Transition(null, null);
                applyConfigurationResetStatusRequest.Actions.Add(actionEnqueueSignal);
                stateApplyConfiguration.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ResetStatus.Request,
                    applyConfigurationResetStatusRequest);
                // Start Event CloseCatalogRequest Handling
                Transition applyConfigurationCloseCatalogRequest = new Transition(null, null);
                // Because the substate defines its own CloseCatalog request transition, the
                // request is queued here and does not reach Running's ProcessClose handler.
                applyConfigurationCloseCatalogRequest.Actions.Add(actionEnqueueSignal);
                stateApplyConfiguration.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.CloseCatalog.Request,
                    applyConfigurationCloseCatalogRequest);
                // Start Event ApplyConfigurationRequest Handling
                Transition applyConfigurationApplyConfigurationRequest = new Transition(null, null);
                applyConfigurationApplyConfigurationRequest.Actions.Add(actionEnqueueSignal);
                stateApplyConfiguration.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ApplyConfiguration.Request,
                    applyConfigurationApplyConfigurationRequest);
                // Idle substate: a ResetStatus or ApplyConfiguration request moves into the
                // matching busy substate, where further requests are queued until that substate's
                // response arrives.
                Transition idleResetStatus = new Transition(null, stateResetStatus);
                idleResetStatus.Actions.Add(actionSaveEntryActionParameters);
                stateIdle.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ResetStatus.Request,
                    idleResetStatus);
                Transition idleApplyConfiguration = new Transition(null, stateApplyConfiguration);
                idleApplyConfiguration.Actions.Add(actionSaveEntryActionParameters);
                stateIdle.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ApplyConfiguration.Request,
                    idleApplyConfiguration);
                // Start Event PrintCatalogChangedNotification Handling
                Transition idlePrintCatalogChangedNotification = new Transition(null, null);
                // Idle processes notifications immediately, using the Process handlers rather than
                // the Initialize ones used while in Initialization.
                idlePrintCatalogChangedNotification.Actions.Add(actionProcessPrintCatalogChanged);
                stateIdle.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.PrintCatalogChangedNotification,
                    idlePrintCatalogChangedNotification);
                // Start Event StatusChangedNotification Handling
                Transition idleStatusChangedNotification = new Transition(null, null);
                idleStatusChangedNotification.Actions.Add(actionProcessStatusChanged);
                stateIdle.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.StatusChangedNotification,
                    idleStatusChangedNotification);
                // Start Event ConfigurationChangedNotification Handling
                Transition idleConfigurationChangedNotification = new Transition(null, null);
                // Idle defines no CloseCatalog or OpenCatalog request transition. Those signals
                // are handled by the enclosing Running state, through ProcessClose and
                // SendOpenCatalogResponseWithException respectively.
                idleConfigurationChangedNotification.Actions.Add(actionProcessConfigurationChanged);
                stateIdle.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ConfigurationChangedNotification,
                    idleConfigurationChangedNotification);
                // Initialization is the substate Running enters first. A succeeded initialize
                // command moves it to Idle.
                Transition initializationIdle = new Transition(null, stateIdle);
                initializationIdle.Actions.Add(actionSaveEntryActionParameters);
                stateInitialization.Transitions.Add(
                    StateMachineSignals.EventID.Signals.Commands.Initialize.Succeeded,
                    initializationIdle);
                // A failed initialize leaves Running entirely for NotInitialized, exiting
                // Initialization and then Running. From there only a new Module.Initialize moves
                // the machine on.
                Transition initializationNotInitialized = new Transition(null, stateNotInitialized);
                initializationNotInitialized.Actions.Add(actionSaveEntryActionParameters);
                stateInitialization.Transitions.Add(
                    StateMachineSignals.EventID.Signals.Commands.Initialize.Failed,
                    initializationNotInitialized);
                // Start Event ResetStatusRequest Handling
                Transition initializationResetStatusRequest = new Transition(null, null);
                // Requests that arrive before initialization finishes are queued rather than
                // refused, unlike in Initializing, where they get exception responses.
                initializationResetStatusRequest.Actions.Add(actionEnqueueSignal);
                stateInitialization.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ResetStatus.Request,
                    initializationResetStatusRequest);
                // Start Event ApplyConfigurationRequest Handling
                Transition initializationApplyConfigurationRequest = new Transition(null, null);
                initializationApplyConfigurationRequest.Actions.Add(actionEnqueueSignal);
                stateInitialization.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ApplyConfiguration.Request,
                    initializationApplyConfigurationRequest);
                // Start Event CloseCatalogRequest Handling
                Transition initializationCloseCatalogRequest = new Transition(null, null);
                initializationCloseCatalogRequest.Actions.Add(actionEnqueueSignal);
                stateInitialization.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.CloseCatalog.Request,
                    initializationCloseCatalogRequest);
                // Start Event PrintCatalogChangedNotification Handling
                Transition initializationPrintCatalogChangedNotification = new Transition(null, null);
                // Notifications are handled here by the Initialize handlers.
                // ConfigurationChangedNotification has no transition in this substate.
                initializationPrintCatalogChangedNotification.Actions.Add(actionInitializePrintCatalogChanged);
                stateInitialization.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.PrintCatalogChangedNotification,
                    initializationPrintCatalogChangedNotification);
                // Start Event StatusChangedNotification Handling
                Transition initializationStatusChangedNotification = new Transition(null, null);
                initializationStatusChangedNotification.Actions.Add(actionInitializeStatusChanged);
                stateInitialization.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.StatusChangedNotification,
                    initializationStatusChangedNotification);
                // Initializing is reached from NotInitialized or after a catalog close.
                // Module.Close returns to NotInitialized, and an OpenCatalog request enters
                // Running, which starts in Initialization as set by InitializeInitialStates.
                Transition initializingNotInitialized = new Transition(null, stateNotInitialized);
                initializingNotInitialized.Actions.Add(actionSaveEntryActionParameters);
                stateInitializing.Transitions.Add(
                    StateMachineSignals.EventID.Signals.Module.Close,
                    initializingNotInitialized);
                Transition initializingRunning = new Transition(null, stateRunning);
                initializingRunning.Actions.Add(actionSaveEntryActionParameters);
                stateInitializing.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.OpenCatalog.Request,
                    initializingRunning);
                // Start Event ResetStatusRequest Handling
                Transition initializingResetStatusRequest = new Transition(null, null);
                // With no catalog open, ResetStatus, ApplyConfiguration and CloseCatalog requests
                // are answered at once through the WithException handlers, and the state does not
                // change.
                initializingResetStatusRequest.Actions.Add(actionResetStatusResponseWithException);
                stateInitializing.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ResetStatus.Request,
                    initializingResetStatusRequest);
                // Start Event ApplyConfigurationRequest Handling
                Transition initializingApplyConfigurationRequest = new Transition(null, null);
                initializingApplyConfigurationRequest.Actions.Add(actionSendApplyConfigurationResponseWithException);
                stateInitializing.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ApplyConfiguration.Request,
                    initializingApplyConfigurationRequest);
                // Start Event CloseCatalogRequest Handling
                Transition initializingCloseCatalogRequest = new Transition(null, null);
                initializingCloseCatalogRequest.Actions.Add(actionSendCloseCatalogResponseWithException);
                stateInitializing.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.CloseCatalog.Request,
                    initializingCloseCatalogRequest);
                // NotInitialized reacts only to Module.Initialize; no other signal has a
                // transition here.
                Transition notInitializedInitializing = new Transition(null, stateInitializing);
                notInitializedInitializing.Actions.Add(actionSaveEntryActionParameters);
                stateNotInitialized.Transitions.Add(
                    StateMachineSignals.EventID.Signals.Module.Initialize,
                    notInitializedInitializing);
                // The ResetStatus substate mirrors ApplyConfiguration. Its response returns to
                // Idle, and the other requests and notifications are queued in the meantime.
                Transition resetStatusIdle = new Transition(null, stateIdle);
                resetStatusIdle.Actions.Add(actionSaveEntryActionParameters);
                stateResetStatus.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ResetStatus.Response,
                    resetStatusIdle);
                // Start Event PrintCatalogChangedNotification Handling
                Transition resetStatusPrintCatalogChangedNotification = new Transition(null, null);
                resetStatusPrintCatalogChangedNotification.Actions.Add(actionEnqueueSignal);
                stateResetStatus.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.PrintCatalogChangedNotification,
                    resetStatusPrintCatalogChangedNotification);
                // Start Event StatusChangedNotification Handling
                Transition resetStatusStatusChangedNotification = new Transition(null, null);
                resetStatusStatusChangedNotification.Actions.Add(actionEnqueueSignal);
                stateResetStatus.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.StatusChangedNotification,
                    resetStatusStatusChangedNotification);
                // Start Event ConfigurationChangedNotification Handling
                Transition resetStatusConfigurationChangedNotification = new Transition(null, null);
                resetStatusConfigurationChangedNotification.Actions.Add(actionEnqueueSignal);
                stateResetStatus.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ConfigurationChangedNotification,
                    resetStatusConfigurationChangedNotification);
                // Start Event ResetStatusRequest Handling
                Transition resetStatusResetStatusRequest = new Transition(null, null);
                resetStatusResetStatusRequest.Actions.Add(actionEnqueueSignal);
                stateResetStatus.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ResetStatus.Request,
                    resetStatusResetStatusRequest);
                // Start Event CloseCatalogRequest Handling
                Transition resetStatusCloseCatalogRequest = new Transition(null, null);
                resetStatusCloseCatalogRequest.Actions.Add(actionEnqueueSignal);
                stateResetStatus.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.CloseCatalog.Request,
                    resetStatusCloseCatalogRequest);
                // Start Event ApplyConfigurationRequest Handling
                Transition resetStatusApplyConfigurationRequest = new Transition(null, null);
                resetStatusApplyConfigurationRequest.Actions.Add(actionEnqueueSignal);
                stateResetStatus.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ApplyConfiguration.Request,
                    resetStatusApplyConfigurationRequest);
                // Running-level transitions apply whichever substate is active, unless that
                // substate handles the same signal itself. A CloseCatalog response leaves Running
                // from any substate and returns to Initializing.
                Transition runningInitializing = new Transition(null, stateInitializing);
                runningInitializing.Actions.Add(actionSaveEntryActionParameters);
                stateRunning.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.CloseCatalog.Response,
                    runningInitializing);
                // Start Event OpenCatalogRequest Handling
                Transition runningOpenCatalogRequest = new Transition(null, null);
                // A second OpenCatalog request while already Running is answered with an exception
                // response and changes no state.
                runningOpenCatalogRequest.Actions.Add(actionSendOpenCatalogResponseWithException);
                stateRunning.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.OpenCatalog.Request,
                    runningOpenCatalogRequest);
                // Start Event CloseCatalogRequest Handling
                Transition runningCloseCatalogRequest = new Transition(null, null);
                // A CloseCatalog request reaches ProcessClose only from Idle; Initialization,
                // ResetStatus and ApplyConfiguration queue it instead. The machine stays in
                // Running until the CloseCatalog response arrives.
                runningCloseCatalogRequest.Actions.Add(actionProcessClose);
                stateRunning.Transitions.Add(
                    StateMachineSignals.EventID.Signals.OneClickPrintCatalog.CloseCatalog.Request,
                    runningCloseCatalogRequest);
            }

            private void InitializeRelationships()
            {
                // Nesting makes these four the substates of Running. Leaving Running also exits
                // whichever of them is active, and Running-level transitions cover all four.
                stateRunning.Substates.Add(stateApplyConfiguration);
                stateRunning.Substates.Add(stateIdle);
                stateRunning.Substates.Add(stateInitialization);
                stateRunning.Substates.Add(stateResetStatus);
            }

            private void InitializeHistoryTypes()
            {
                // No state keeps history, so every entry into Running starts again in
                // Initialization. Example: from Idle, a CloseCatalog response and then a new
                // OpenCatalog request leave the machine in Initialization, not Idle.
                stateApplyConfiguration.HistoryType = HistoryType.None;
                stateIdle.HistoryType = HistoryType.None;
                stateInitialization.HistoryType = HistoryType.None;
                stateInitializing.HistoryType = HistoryType.None;
                stateNotInitialized.HistoryType = HistoryType.None;
                stateResetStatus.HistoryType = HistoryType.None;
                stateRunning.HistoryType = HistoryType.None;
            }

            private void InitializeInitialStates()
            {
                // Entering Running through its OpenCatalog transition lands in Initialization.
                // This is set after InitializeRelationships, so the initial state is already one
                // of Running's substates.
                stateRunning.InitialState = stateInitialization;
            }
    }
}
