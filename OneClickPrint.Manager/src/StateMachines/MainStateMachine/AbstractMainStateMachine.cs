/*
 * Defines a hierarchical state machine for the main workflow: initializing, preparing a catalog,
 * printing, saving to PDF and closing. It runs on the Sanford state machine toolkit. The
 * constructor builds twelve State objects and wires event ids from StateMachineSignals to
 * transitions, nesting Idle, PrepareCatalog and the two initialization result states under
 * Initializing, and CloseStarted and CatalogClosed under Closing. Transitions that change state
 * run the SaveEntryActionParameters action. Transitions with no target state call one of the
 * abstract Process or Continue handlers that a derived class supplies. Derived classes can also
 * override the empty Entry and Exit hooks to react when a state is entered or left.
 */
using System;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.StateMachineSignals;
using Sanford.StateMachineToolkit;
using SanfordStateMachine;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.MainStateMachine
{
    /// <summary>
    /// Derived classes supply the seven abstract action handlers and may override any Entry or Exit
    /// hook. All wiring happens once, in the constructor, so the graph is fixed for the object's
    /// lifetime.
    /// </summary>
    internal abstract class AbstractMainStateMachine : StateMachineBase
    {
        #region Fields

        /// <summary>
        /// One State object per StateID value. Each is created in InitializeStates and then shared
        /// by the transition, substate, history and initial-state setup, so all of them must exist
        /// before those steps run.
        /// </summary>
        private State stateNotInitialized;
        private State stateInitializing;
        private State stateIdle;
        private State statePrepareCatalog;
        private State stateInitializationSucceeded;
        private State stateInitializationFailed;
        private State stateInitialized;
        private State statePrinting;
        private State stateSavePDF;
        private State stateClosing;
        private State stateCloseStarted;
        private State stateCatalogClosed;
        /// <summary>
        /// Action delegates created once in InitializeActions and reused across transitions. For
        /// example, actionProcessCancel is attached to Initialized, Printing and SavePDF.
        /// </summary>
        private ActionHandler actionSaveEntryActionParameters;
        private ActionHandler actionContinueSequenceExecution;
        private ActionHandler actionProcessApplyChanges;
        private ActionHandler actionProcessResetStatus;
        private ActionHandler actionProcessSelectPrinter;
        private ActionHandler actionProcessCancel;
        private ActionHandler actionProcessTotalProgress;
        private ActionHandler actionProcessProgress;
        #endregion
        #region Types

        /// <summary>
        /// The numeric value of each member is the state id passed to State and decoded again in
        /// StateToString. Reordering members changes those ids, for example Printing is 7.
        /// </summary>
        public enum StateID
        {
            NotInitialized,
            Initializing,
            Idle,
            PrepareCatalog,
            InitializationSucceeded,
            InitializationFailed,
            Initialized,
            Printing,
            SavePDF,
            Closing,
            CloseStarted,
            CatalogClosed,
        }

        #endregion
        #region Abstracts

        /// <summary>
        /// Each handler receives the event's argument array from the toolkit. It runs on a
        /// transition without a target, so calling it never changes the current state.
        /// </summary>
        abstract protected void ContinueSequenceExecution(object[] args);

        abstract protected void ProcessApplyChanges(object[] args);

        abstract protected void ProcessResetStatus(object[] args);

        abstract protected void ProcessSelectPrinter(object[] args);

        abstract protected void ProcessCancel(object[] args);

        abstract protected void ProcessTotalProgress(object[] args);

        abstract protected void ProcessProgress(object[] args);

        #endregion
        #region Constructors

        /// <summary>
        /// Setting up the whole state graph here means the machine is usable as soon as
        /// construction ends.
        /// </summary>
        public
        AbstractMainStateMachine()
        {
            // Virtual Entry hooks can run during this call, before a derived constructor's body
            // has executed. Overrides should therefore not rely on derived fields being set yet.
            Initialize();
        }
        #endregion
        #region Virtual Methods

        /// <summary>
        /// Entry hooks are empty by default and are bound to their states in InitializeStates. A
        /// derived class overrides only the ones it needs.
        /// </summary>
        protected virtual void EntryNotInitialized() {}

        protected virtual void EntryInitializing() {}

        protected virtual void EntryIdle() {}

        protected virtual void EntryPrepareCatalog() {}

        protected virtual void EntryInitializationSucceeded() {}

        protected virtual void EntryInitializationFailed() {}

        protected virtual void EntryInitialized() {}

        protected virtual void EntryPrinting() {}

        protected virtual void EntrySavePDF() {}

        protected virtual void EntryClosing() {}

        protected virtual void EntryCloseStarted() {}

        protected virtual void EntryCatalogClosed() {}

        /// <summary>
        /// Exit hooks mirror the Entry hooks and run when the machine leaves the matching state.
        /// </summary>
        protected virtual void ExitNotInitialized() {}

        protected virtual void ExitInitializing() {}

        protected virtual void ExitIdle() {}

        protected virtual void ExitPrepareCatalog() {}

        protected virtual void ExitInitializationSucceeded() {}

        protected virtual void ExitInitializationFailed() {}

        protected virtual void ExitInitialized() {}

        protected virtual void ExitPrinting() {}

        protected virtual void ExitSavePDF() {}

        protected virtual void ExitClosing() {}

        protected virtual void ExitCloseStarted() {}

        protected virtual void ExitCatalogClosed() {}
        #endregion

        #region Overriden Methods

        /// <summary>
        /// Formats an id for diagnostics, for example 7 gives "(7).Printing". An id outside the
        /// enum, such as 20, prints as "(20).20" because the enum has no name for it.
        /// </summary>
        protected override string StateToString(int numericalStateId)
        {
            StateID stateId = (StateID)numericalStateId;
            return String.Format("({0}).{1}", numericalStateId, stateId);
        }
        #endregion
        #region Methods

        private void Initialize()
        {
            // The order matters. States must exist before actions and transitions refer to them,
            // and substates and initial states must be set before the machine is started on the
            // last line.
            InitializeStates();
            InitializeGuards();
            InitializeActions();
            InitializeTransitions();
            InitializeRelationships();
            InitializeHistoryTypes();
            InitializeInitialStates();

            // Starts the machine in NotInitialized. From there only the Initialize command is
            // accepted.
            Initialize(stateNotInitialized);
        }

        /// <summary>
        /// Each state gets its numeric id plus delegates to its Entry and Exit hooks. This is how
        /// the virtual hooks become reachable from the toolkit.
        /// </summary>
        private void InitializeStates()
        {
            EntryHandler entryNotInitializedHandler = new EntryHandler(EntryNotInitialized);
            ExitHandler exitNotInitializedHandler = new ExitHandler(ExitNotInitialized);
            stateNotInitialized = new State((int)StateID.NotInitialized, entryNotInitializedHandler, exitNotInitializedHandler);

            EntryHandler entryInitializingHandler = new EntryHandler(EntryInitializing);
            ExitHandler exitInitializingHandler = new ExitHandler(ExitInitializing);
            stateInitializing = new State((int)StateID.Initializing, entryInitializingHandler, exitInitializingHandler);

            EntryHandler entryIdleHandler = new EntryHandler(EntryIdle);
            ExitHandler exitIdleHandler = new ExitHandler(ExitIdle);
            stateIdle = new State((int)StateID.Idle, entryIdleHandler, exitIdleHandler);

            EntryHandler entryPrepareCatalogHandler = new EntryHandler(EntryPrepareCatalog);
            ExitHandler exitPrepareCatalogHandler = new ExitHandler(ExitPrepareCatalog);
            statePrepareCatalog = new State((int)StateID.PrepareCatalog, entryPrepareCatalogHandler, exitPrepareCatalogHandler);

            EntryHandler entryInitializationSucceededHandler = new EntryHandler(EntryInitializationSucceeded);
            ExitHandler exitInitializationSucceededHandler = new ExitHandler(ExitInitializationSucceeded);
            stateInitializationSucceeded = new State((int)StateID.InitializationSucceeded, entryInitializationSucceededHandler, exitInitializationSucceededHandler);

            EntryHandler entryInitializationFailedHandler = new EntryHandler(EntryInitializationFailed);
            ExitHandler exitInitializationFailedHandler = new ExitHandler(ExitInitializationFailed);
            stateInitializationFailed = new State((int)StateID.InitializationFailed, entryInitializationFailedHandler, exitInitializationFailedHandler);

            EntryHandler entryInitializedHandler = new EntryHandler(EntryInitialized);
            ExitHandler exitInitializedHandler = new ExitHandler(ExitInitialized);
            stateInitialized = new State((int)StateID.Initialized, entryInitializedHandler, exitInitializedHandler);

            EntryHandler entryPrintingHandler = new EntryHandler(EntryPrinting);
            ExitHandler exitPrintingHandler = new ExitHandler(ExitPrinting);
            statePrinting = new State((int)StateID.Printing, entryPrintingHandler, exitPrintingHandler);

            EntryHandler entrySavePDFHandler = new EntryHandler(EntrySavePDF);
            ExitHandler exitSavePDFHandler = new ExitHandler(ExitSavePDF);
            stateSavePDF = new State((int)StateID.SavePDF, entrySavePDFHandler, exitSavePDFHandler);

            EntryHandler entryClosingHandler = new EntryHandler(EntryClosing);
            ExitHandler exitClosingHandler = new ExitHandler(ExitClosing);
            stateClosing = new State((int)StateID.Closing, entryClosingHandler, exitClosingHandler);

            EntryHandler entryCloseStartedHandler = new EntryHandler(EntryCloseStarted);
            ExitHandler exitCloseStartedHandler = new ExitHandler(ExitCloseStarted);
            stateCloseStarted = new State((int)StateID.CloseStarted, entryCloseStartedHandler, exitCloseStartedHandler);

            EntryHandler entryCatalogClosedHandler = new EntryHandler(EntryCatalogClosed);
            ExitHandler exitCatalogClosedHandler = new ExitHandler(ExitCatalogClosed);
            stateCatalogClosed = new State((int)StateID.CatalogClosed, entryCatalogClosedHandler, exitCatalogClosedHandler);
        }

        /// <summary>
        /// No guard handlers are defined. Every transition below has a null guard and fires
        /// whenever its event reaches its source state.
        /// </summary>
        private void InitializeGuards()
        {
        }

        /// <summary>
        /// Binds SaveEntryActionParameters and the abstract handlers to delegates once, so
        /// InitializeTransitions can attach the same instances repeatedly.
        /// </summary>
        private void InitializeActions()
        {
            this.actionSaveEntryActionParameters = new ActionHandler(SaveEntryActionParameters);
            this.actionContinueSequenceExecution = new ActionHandler(ContinueSequenceExecution);
            this.actionProcessApplyChanges = new ActionHandler(ProcessApplyChanges);
            this.actionProcessResetStatus = new ActionHandler(ProcessResetStatus);
            this.actionProcessSelectPrinter = new ActionHandler(ProcessSelectPrinter);
            this.actionProcessCancel = new ActionHandler(ProcessCancel);
            this.actionProcessTotalProgress = new ActionHandler(ProcessTotalProgress);
            this.actionProcessProgress = new ActionHandler(ProcessProgress);
        }

        /// <summary>
        /// Transitions are keyed by event id on their source state. Events not handled by a
        /// substate can be handled by its parent state, which is how Closing and Initializing
        /// handle results for all their children.
        /// </summary>
        private void InitializeTransitions()
        {
            // Inside Closing, the CloseCatalog command moves from CloseStarted to CatalogClosed.
            Transition transition = new Transition(null, stateCatalogClosed);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.stateCloseStarted.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.CloseCatalog, transition);

            // Close.Succeeded is registered on the parent Closing. It applies in either substate
            // and leaves the closing area entirely, back to NotInitialized.
            transition = new Transition(null, stateNotInitialized);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.stateClosing.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.Close.Succeeded, transition);

            // A failed close returns to Initialized, so the catalog stays usable.
            transition = new Transition(null, stateInitialized);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.stateClosing.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.Close.Failed, transition);

            // Idle and PrepareCatalog are both substates of Initializing. Opening a catalog is
            // therefore a step inside initialization.
            transition = new Transition(null, statePrepareCatalog);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.stateIdle.Transitions.Add((int)StateMachineSignals.EventID.Signals.OneClickPrintCatalog.OpenCatalog.Request, transition);

            // Print, SavePDF and Close requests are only accepted in Initialized. In any other
            // state these events find no transition.
            transition = new Transition(null, statePrinting);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.stateInitialized.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.Print.Request, transition);

            transition = new Transition(null, stateSavePDF);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.stateInitialized.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.SavePDF.Request, transition);

            transition = new Transition(null, stateClosing);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.stateInitialized.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.Close.Request, transition);

            // These transitions have no target state. The matching Process handler runs and the
            // machine stays in Initialized, without exit or entry hooks.
            transition = new Transition(null, null);
            transition.Actions.Add(actionProcessApplyChanges);
            this.stateInitialized.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.ApplyChanges, transition);

            transition = new Transition(null, null);
            transition.Actions.Add(actionProcessResetStatus);
            this.stateInitialized.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.ResetStatus, transition);

            transition = new Transition(null, null);
            transition.Actions.Add(actionProcessSelectPrinter);
            this.stateInitialized.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.SelectPrinter, transition);

            transition = new Transition(null, null);
            transition.Actions.Add(actionProcessCancel);
            this.stateInitialized.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.Cancel, transition);

            // Registered on Initializing, so this result moves to Initialized from whichever
            // substate is active, including InitializationSucceeded and InitializationFailed.
            transition = new Transition(null, stateInitialized);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.stateInitializing.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.Initialize.Succeeded, transition);

            // A failed initialization drops back to NotInitialized, where a new Initialize command
            // can start over.
            transition = new Transition(null, stateNotInitialized);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.stateInitializing.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.Initialize.Failed, transition);

            // Entering Initializing enters its initial substate Idle, which then waits for the
            // OpenCatalog request.
            transition = new Transition(null, stateInitializing);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.stateNotInitialized.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.Initialize, transition);

            // The catalog response is handled in place by ContinueSequenceExecution, without
            // leaving PrepareCatalog.
            transition = new Transition(null, null);
            transition.Actions.Add(actionContinueSequenceExecution);
            this.statePrepareCatalog.Transitions.Add((int)StateMachineSignals.EventID.Signals.OneClickPrintCatalog.OpenCatalog.Response, transition);

            // The open-catalog outcome moves to a result substate. Initializing still has to
            // receive Initialize.Succeeded or Initialize.Failed to leave the initialization area.
            transition = new Transition(null, stateInitializationSucceeded);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.statePrepareCatalog.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.OpenCatalog.Succeeded, transition);

            transition = new Transition(null, stateInitializationFailed);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.statePrepareCatalog.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.OpenCatalog.Failed, transition);

            // Both outcomes of printing return to Initialized, so another command can follow a
            // failed print.
            transition = new Transition(null, stateInitialized);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.statePrinting.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.Print.Succeeded, transition);

            transition = new Transition(null, stateInitialized);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.statePrinting.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.Print.Failed, transition);

            // Progress reports are handled in place while printing and do not change the state.
            transition = new Transition(null, null);
            transition.Actions.Add(actionProcessTotalProgress);
            this.statePrinting.Transitions.Add((int)StateMachineSignals.EventID.Signals.Module.TotalProgress, transition);

            transition = new Transition(null, null);
            transition.Actions.Add(actionProcessProgress);
            this.statePrinting.Transitions.Add((int)StateMachineSignals.EventID.Signals.Module.Progress, transition);

            // Cancel is accepted while printing without leaving Printing. The later Succeeded or
            // Failed event moves the machine back.
            transition = new Transition(null, null);
            transition.Actions.Add(actionProcessCancel);
            this.statePrinting.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.Cancel, transition);

            // SavePDF follows the same pattern as Printing: both outcomes return to Initialized,
            // and progress and cancel events are handled in place.
            transition = new Transition(null, stateInitialized);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.stateSavePDF.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.SavePDF.Succeeded, transition);

            transition = new Transition(null, stateInitialized);
            transition.Actions.Add(actionSaveEntryActionParameters);
            this.stateSavePDF.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.SavePDF.Failed, transition);

            transition = new Transition(null, null);
            transition.Actions.Add(actionProcessTotalProgress);
            this.stateSavePDF.Transitions.Add((int)StateMachineSignals.EventID.Signals.Module.TotalProgress, transition);

            transition = new Transition(null, null);
            transition.Actions.Add(actionProcessProgress);
            this.stateSavePDF.Transitions.Add((int)StateMachineSignals.EventID.Signals.Module.Progress, transition);

            transition = new Transition(null, null);
            transition.Actions.Add(actionProcessCancel);
            this.stateSavePDF.Transitions.Add((int)StateMachineSignals.EventID.Signals.Commands.Cancel, transition);
        }

        /// <summary>
        /// Builds the hierarchy. Closing contains CloseStarted and CatalogClosed, and Initializing
        /// contains the four catalog and initialization substates.
        /// </summary>
        private void InitializeRelationships()
        {
            this.stateClosing.Substates.Add(stateCatalogClosed);
            this.stateClosing.Substates.Add(stateCloseStarted);
            this.stateInitializing.Substates.Add(stateIdle);
            this.stateInitializing.Substates.Add(stateInitializationFailed);
            this.stateInitializing.Substates.Add(stateInitializationSucceeded);
            this.stateInitializing.Substates.Add(statePrepareCatalog);
        }

        /// <summary>
        /// With no history, entering Initializing or Closing always starts at its initial substate,
        /// not at the substate that was active when it was last left.
        /// </summary>
        private void InitializeHistoryTypes()
        {
            stateCatalogClosed.HistoryType = HistoryType.None;
            stateCloseStarted.HistoryType = HistoryType.None;
            stateClosing.HistoryType = HistoryType.None;
            stateIdle.HistoryType = HistoryType.None;
            stateInitializationFailed.HistoryType = HistoryType.None;
            stateInitializationSucceeded.HistoryType = HistoryType.None;
            stateInitialized.HistoryType = HistoryType.None;
            stateInitializing.HistoryType = HistoryType.None;
            stateNotInitialized.HistoryType = HistoryType.None;
            statePrepareCatalog.HistoryType = HistoryType.None;
            statePrinting.HistoryType = HistoryType.None;
            stateSavePDF.HistoryType = HistoryType.None;
        }

        /// <summary>
        /// These are the only two composite states. Closing starts in CloseStarted, where
        /// CloseCatalog is accepted, and Initializing starts in Idle, where OpenCatalog.Request is
        /// accepted.
        /// </summary>
        private void InitializeInitialStates()
        {
            this.stateClosing.InitialState = stateCloseStarted;
            this.stateInitializing.InitialState = stateIdle;
        }
        #endregion
    }
}
