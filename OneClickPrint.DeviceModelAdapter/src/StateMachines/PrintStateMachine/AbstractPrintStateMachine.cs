/*
 * Defines the life cycle of one print job as a hierarchical state machine built on the Sanford
 * state machine toolkit, and wires it up once in the constructor. Requests and notifications
 * arrive as integer signal IDs, and each state maps a signal to a transition. A transition either
 * moves to another state, or it has no target and only runs an action, such as sending a busy or
 * not-started error. The normal path runs PrintNotStarted, PrintInitializationStarted,
 * PrintInitializationFinished, then Printing (whose two substates alternate once per page), then
 * PrintFinished and back to PrintNotStarted. Subclasses supply the error and cancel actions and
 * may override the empty entry and exit hooks.
 */
using Sanford.StateMachineToolkit;
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.PrintStateMachine
{
    /// <summary>
    /// This statemachine represents the logic how the PrintFactory object is handled by
    /// the OneClickPrintService.
    /// </summary>
    internal abstract class AbstractPrintStateMachine : StateMachineBase
    {
        /// <summary>
        /// Each member's integer value becomes the ID of the matching State built in
        /// InitializeStates, so the two must stay paired one to one.
        /// </summary>
        public enum StateID
        {
            PrintNotStarted,
            PrintInitializationStarted,
            PrintInitializationFinished,

            /// <summary>
            /// Printing is a superstate: PrintingNextPage and WaitForNextPage are its substates,
            /// linked in InitializeRelationships.
            /// </summary>
            Printing,
            WaitForNextPage,
            PrintingNextPage,

            PrintFinished,
        }

        /// <summary>
        /// One State object per StateID, created in InitializeStates and referenced by the
        /// transition, relationship and history setup that follows.
        /// </summary>
        private State statePrintNotStarted;
        private State statePrintInitializationStarted;
        private State statePrintInitializationFinished;

        private State statePrinting;
        private State stateWaitForNextPage;
        private State statePrintingNextPage;

        private State statePrintFinished;

        /// <summary>
        /// Delegates bound once in InitializeActions so the same handler instance can be attached
        /// to several transitions.
        /// </summary>
        private ActionHandler actionSendPrintNotStartedError;
        private ActionHandler actionSaveEntryActionParameters;
        private ActionHandler actionSendPrintingBusyError;
        private ActionHandler actionProcessCancel;
        private ActionHandler actionProcessCancelPrintInitializationFinished;
        private ActionHandler actionProcessCancelPrinting;

        protected AbstractPrintStateMachine() : base()
        {
            // Runs in the base constructor, so the overrides are bound as delegates here before
            // the derived constructor body has run.
            Initialize();
        }

        /// <summary>
        /// Actions called on transitions that have no target, so the machine's state is unchanged
        /// when they run; args are the values passed with the signal.
        /// </summary>
        protected abstract void SendPrintNotStartedError(object[] args);
        protected abstract void SendPrintingBusyError(object[] args);
        protected abstract void ProcessCancel(object[] args);
        protected abstract void ProcessCancel_PrintInitializationFinished(object[] args);
        protected abstract void ProcessCancel_Printing(object[] args);

        /// <summary>
        /// Empty hooks bound to each state's entry and exit; a subclass overrides only those it
        /// needs.
        /// </summary>
        protected virtual void EntryPrintNotStarted()
        {
        }
        protected virtual void EntryPrintInitializationStarted()
        {
        }
        protected virtual void EntryPrintInitializationFinished()
        {
        }
        protected virtual void EntryPrinting()
        {
        }
        protected virtual void EntryWaitForNextPage()
        {
        }
        protected virtual void EntryPrintingNextPage()
        {
        }
        protected virtual void EntryPrintFinished()
        {
        }

        protected virtual void ExitPrintNotStarted()
        {
        }
        protected virtual void ExitPrintInitializationStarted()
        {
        }
        protected virtual void ExitPrintInitializationFinished()
        {
        }
        protected virtual void ExitPrinting()
        {
        }
        protected virtual void ExitWaitForNextPage()
        {
        }
        protected virtual void ExitPrintingNextPage()
        {
        }
        protected virtual void ExitPrintFinished()
        {
        }

        private void Initialize()
        {
            // States must exist before the transitions, relationships, history types and initial
            // substate that reference them, so this order is required.
            InitializeStates();
            InitializeGuards();
            InitializeActions();
            InitializeTransitions();
            InitializeRelationships();
            InitializeHistoryTypes();
            InitializeInitialStates();

            // Passed last, once the graph is complete, so the machine starts in PrintNotStarted.
            Initialize(statePrintNotStarted);
        }

        private void InitializeStates()
        {
            // Each state gets its StateID as an int plus its entry and exit hooks; the same
            // pattern repeats for all seven states.
            EntryHandler entryPrintNotStarted = new EntryHandler(EntryPrintNotStarted);
            ExitHandler exitPrintNotStarted = new ExitHandler(ExitPrintNotStarted);
            statePrintNotStarted = new State((int)StateID.PrintNotStarted, entryPrintNotStarted, exitPrintNotStarted);

            EntryHandler entryPrintInitializationStarted = new EntryHandler(EntryPrintInitializationStarted);
            ExitHandler exitPrintInitializationStarted = new ExitHandler(ExitPrintInitializationStarted);
            statePrintInitializationStarted = new State(
                (int)StateID.PrintInitializationStarted,
                entryPrintInitializationStarted,
                exitPrintInitializationStarted);

            EntryHandler entryPrintInitializationFinished = new EntryHandler(EntryPrintInitializationFinished);
            ExitHandler exitPrintInitializationFinished = new ExitHandler(ExitPrintInitializationFinished);
            statePrintInitializationFinished = new State(
                (int)StateID.PrintInitializationFinished,
                entryPrintInitializationFinished,
                exitPrintInitializationFinished);

            EntryHandler entryPrinting = new EntryHandler(EntryPrinting);
            ExitHandler exitPrinting = new ExitHandler(ExitPrinting);
            statePrinting = new State(
                (int)StateID.Printing,
                entryPrinting,
                exitPrinting);

            EntryHandler entryWaitForNextPage = new EntryHandler(EntryWaitForNextPage);
            ExitHandler exitWaitForNextPage = new ExitHandler(ExitWaitForNextPage);
            stateWaitForNextPage = new State(
                (int)StateID.WaitForNextPage,
                entryWaitForNextPage,
                exitWaitForNextPage);

            EntryHandler entryPrintingNextPage = new EntryHandler(EntryPrintingNextPage);
            ExitHandler exitPrintingNextPage = new ExitHandler(ExitPrintingNextPage);
            statePrintingNextPage = new State(
                (int)StateID.PrintingNextPage,
                entryPrintingNextPage,
                exitPrintingNextPage);

            EntryHandler entryPrintFinished = new EntryHandler(EntryPrintFinished);
            ExitHandler exitPointFinished = new ExitHandler(ExitPrintFinished);
            statePrintFinished = new State(
                (int)StateID.PrintFinished,
                entryPrintFinished,
                exitPointFinished);
        }

        /// <summary>
        /// No guards are defined, so every transition below passes null as its guard and fires
        /// whenever its signal arrives in that state.
        /// </summary>
        private void InitializeGuards()
        {
        }

        private void InitializeActions()
        {
            actionSendPrintNotStartedError = new ActionHandler(SendPrintNotStartedError);
            // SaveEntryActionParameters is attached to every transition that changes state, except
            // the one from PrintFinished to PrintNotStarted, which has no action.
            actionSaveEntryActionParameters = new ActionHandler(SaveEntryActionParameters);
            actionSendPrintingBusyError = new ActionHandler(SendPrintingBusyError);
            actionProcessCancel = new ActionHandler(ProcessCancel);
            actionProcessCancelPrintInitializationFinished = new ActionHandler(ProcessCancel_PrintInitializationFinished);
            actionProcessCancelPrinting = new ActionHandler(ProcessCancel_Printing);
        }

        private void InitializeTransitions()
        {
            Transition transition;

            // printFinished transitions
            transition = new Transition(null, statePrintNotStarted);
            // In PrintFinished a second PrintFinishedNotification resets the machine to
            // PrintNotStarted, so a new job can start; no action runs on this step.
            statePrintFinished.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification, transition);

            // printing transitions
            transition = new Transition(null, null);
            // Internal transition: a PreparePrint request while printing is rejected with the busy
            // error and the current substate is kept.
            transition.Actions.Add(actionSendPrintingBusyError);
            statePrinting.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PreparePrint.Request, transition);

            // Declared on the superstate, so this also fires while the machine is in
            // PrintingNextPage or WaitForNextPage, which have no transition of their own for this
            // signal.
            transition = new Transition(null, statePrintFinished);
            transition.Actions.Add(actionSaveEntryActionParameters);
            statePrinting.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification, transition);

            // Cancel while printing stays in place and leaves the response to
            // ProcessCancel_Printing; like the busy error, it applies to both page substates.
            transition = new Transition(null, null);
            transition.Actions.Add(actionProcessCancelPrinting);
            statePrinting.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.Cancel.Request, transition);

            // printingNextPage transitions
            transition = new Transition(null, null);
            // A second PrintNextPage request before the current page is reported as printed gets
            // the busy error; this transition overrides the WaitForNextPage path, which would
            // otherwise accept the request.
            transition.Actions.Add(actionSendPrintingBusyError);
            statePrintingNextPage.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request, transition);

            // Page done: move to WaitForNextPage, where the next PrintNextPage request returns to
            // PrintingNextPage. For a three-page job this loop runs PrintingNextPage,
            // WaitForNextPage, PrintingNextPage, WaitForNextPage, PrintingNextPage.
            transition = new Transition(null, stateWaitForNextPage);
            transition.Actions.Add(actionSaveEntryActionParameters);
            statePrintingNextPage.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PagePrintedNotification, transition);

            // printInitializationFinished transitions
            transition = new Transition(null, null);
            // Each phase has its own cancel action: ProcessCancel here,
            // ProcessCancel_PrintInitializationFinished after initialization, and
            // ProcessCancel_Printing in Printing. None of them moves the machine.
            transition.Actions.Add(actionProcessCancelPrintInitializationFinished);
            statePrintInitializationFinished.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.Cancel.Request, transition);

            transition = new Transition(null, null);
            transition.Actions.Add(actionSendPrintingBusyError);
            statePrintInitializationFinished.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PreparePrint.Request, transition);

            // The first PrintNextPage request enters the Printing superstate, which sets its
            // initial substate, PrintingNextPage, as the active state.
            transition = new Transition(null, statePrinting);
            transition.Actions.Add(actionSaveEntryActionParameters);
            statePrintInitializationFinished.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request, transition);

            // A finish notification can arrive before any page was requested, going straight to
            // PrintFinished.
            transition = new Transition(null, statePrintFinished);
            transition.Actions.Add(actionSaveEntryActionParameters);
            statePrintInitializationFinished.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification, transition);

            // printInitializationStarted transitions
            transition = new Transition(null, null);
            transition.Actions.Add(actionSendPrintingBusyError);
            statePrintInitializationStarted.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PreparePrint.Request, transition);

            // PrintNextPage while parameters are still being read is answered as if no print had
            // started.
            transition = new Transition(null, null);
            transition.Actions.Add(actionSendPrintNotStartedError);
            statePrintInitializationStarted.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request, transition);

            transition = new Transition(null, null);
            transition.Actions.Add(actionProcessCancel);
            statePrintInitializationStarted.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.Cancel.Request, transition);

            transition = new Transition(null, statePrintFinished);
            transition.Actions.Add(actionSaveEntryActionParameters);
            statePrintInitializationStarted.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification, transition);

            // The only internally raised signal in the graph: a successful read of the parameters
            // completes initialization.
            transition = new Transition(null, statePrintInitializationFinished);
            transition.Actions.Add(actionSaveEntryActionParameters);
            statePrintInitializationStarted.Transitions.Add(
                (int)StateMachineSignals.Signals.SequenceSignals.ReadParameters.Succeeded, transition);

            // printNotStarted transitions
            transition = new Transition(null, null);
            // In PrintNotStarted, Cancel and PrintNextPage both get the not-started error; a
            // PrintFinishedNotification has no transition here.
            transition.Actions.Add(actionSendPrintNotStartedError);
            statePrintNotStarted.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.Cancel.Request, transition);

            transition = new Transition(null, null);
            transition.Actions.Add(actionSendPrintNotStartedError);
            statePrintNotStarted.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request, transition);

            // PreparePrint is the only signal that leaves PrintNotStarted.
            transition = new Transition(null, statePrintInitializationStarted);
            transition.Actions.Add(actionSaveEntryActionParameters);
            statePrintNotStarted.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PreparePrint.Request, transition);

            // waitForNextPage transitions
            transition = new Transition(null, statePrintingNextPage);
            // WaitForNextPage defines only this signal. Cancel, PreparePrint and
            // PrintFinishedNotification are handled by its Printing superstate.
            transition.Actions.Add(actionSaveEntryActionParameters);
            stateWaitForNextPage.Transitions.Add(
                (int)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request, transition);
        }

        private void InitializeRelationships()
        {
            // Makes Printing the parent, so signals a substate does not handle are tried against
            // the transitions of Printing.
            statePrinting.Substates.Add(statePrintingNextPage);
            statePrinting.Substates.Add(stateWaitForNextPage);
        }

        private void InitializeHistoryTypes()
        {
            // don't remember any history information
            statePrintFinished.HistoryType = HistoryType.None;
            // With no history, every entry into Printing starts again at its initial substate
            // rather than the last active one.
            statePrinting.HistoryType = HistoryType.None;
            statePrintingNextPage.HistoryType = HistoryType.None;
            statePrintInitializationFinished.HistoryType = HistoryType.None;
            statePrintInitializationStarted.HistoryType = HistoryType.None;
            statePrintNotStarted.HistoryType = HistoryType.None;
            stateWaitForNextPage.HistoryType = HistoryType.None;
        }

        private void InitializeInitialStates()
        {
            // Entering Printing, which only happens from PrintInitializationFinished, always
            // begins with a page being printed, not with waiting.
            statePrinting.InitialState = statePrintingNextPage;
        }
    }
}
