/*
 * Builds a three-state machine (Idle, SaveAsPDF, Print) on the Sanford toolkit and maps command
 * signals to state changes and cancel handlers. The constructor runs a fixed setup sequence: it
 * creates the states with their entry and exit hooks, creates the action delegates, registers the
 * transitions, sets the history types and then starts in Idle. A PDF or print command from Idle
 * moves to the matching busy state, and that state's Succeeded or Failed signal returns to Idle.
 * Cancel is handled in place by an abstract cancel hook, which derived classes must supply; they
 * may also override the empty entry and exit hooks.
 */
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.StateMachineSignals;
using Sanford.StateMachineToolkit;
using SanfordStateMachine;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.PrintStateMachine
{
    abstract class AbstractPrintStateMachine : StateMachineBase
    {
        private State stateIdle;
        private State stateSaveAsPDF;
        private State statePrint;

        /// <summary>
        /// These run as the actions of the Cancel transition while in SaveAsPDF or Print, and
        /// receive the args array of the ActionHandler call.
        /// </summary>
        protected abstract void SaveAsPDFProcessCancel(object[] args);
        protected abstract void PrintProcessCancel(object[] args);

        private ActionHandler actionSaveEntryActionParameters;
        private ActionHandler actionSaveAsPDFProcessCancel;
        private ActionHandler actionPrintProcessCancel;

        /// <summary>
        /// Setup runs inside the base constructor, so the entry, exit and cancel delegates are
        /// bound to derived overrides before the derived constructor body has run. Overrides must
        /// not rely on fields that the derived constructor sets.
        /// </summary>
        public AbstractPrintStateMachine()
        {
            Initialize();
        }

        /// <summary>
        /// These numeric values are the IDs given to each State and decoded again by StateToString.
        /// </summary>
        public enum StateID
        {
            Idle = 0,
            SaveAsPDF,
            Print,
        }

        /// <summary>
        /// State (StateID.Idle)'s action method when entering.
        /// </summary>
        protected virtual void EntryIdle()
        {
        }

        /// <summary>
        /// State (StateID.SaveAsPDF)'s action method when entering.
        /// </summary>
        protected virtual void EntrySaveAsPDF()
        {
        }

        /// <summary>
        /// State (StateID.Print)'s action method when entering.
        /// </summary>
        protected virtual void EntryPrint()
        {
        }

        /// <summary>
        /// State (StateID.Idle)'s action method when exiting.
        /// </summary>
        protected virtual void ExitIdle()
        {
        }

        /// <summary>
        /// State (StateID.SaveAsPDF)'s action method when exiting.
        /// </summary>
        protected virtual void ExitSaveAsPDF()
        {
        }

        /// <summary>
        /// State (StateID.Print)'s action method when exiting.
        /// </summary>
        protected virtual void ExitPrint()
        {
        }

        protected override string StateToString(int numericalStateId)
        {
            // An ID outside the enum still casts without error: 1 gives "(1).SaveAsPDF", while 7
            // gives "(7).7".
            StateID stateId = (StateID)numericalStateId;
            return string.Format("({0}).{1}", numericalStateId, stateId);
        }

        private void Initialize()
        {
            // Order matters here. Transitions reference the State objects and the action
            // delegates, so states and actions must be created first, or null targets and handlers
            // would be registered.
            this.InitializeStates();
            this.InitializeGuards();
            this.InitializeActions();
            this.InitializeTransitions();
            this.InitializeRelationships();
            this.InitializeHistoryTypes();
            this.InitializeInitialStates();

            // Idle is the starting state, and every busy state returns here on Succeeded or
            // Failed.
            this.Initialize(stateIdle);
        }

        private void InitializeStates()
        {
            EntryHandler entryIdle = new EntryHandler(EntryIdle);
            ExitHandler exitIdle = new ExitHandler(ExitIdle);
            this.stateIdle = new State((int)StateID.Idle, entryIdle, exitIdle);

            EntryHandler entrySaveAsPDF = new EntryHandler(EntrySaveAsPDF);
            ExitHandler exitSaveAsPDF = new ExitHandler(ExitSaveAsPDF);
            this.stateSaveAsPDF = new State((int)StateID.SaveAsPDF, entrySaveAsPDF, exitSaveAsPDF);

            EntryHandler entryPrint = new EntryHandler(EntryPrint);
            ExitHandler exitPrint = new ExitHandler(ExitPrint);
            this.statePrint = new State((int)StateID.Print, entryPrint, exitPrint);
        }

        private void InitializeGuards()
        {
        }

        private void InitializeActions()
        {
            actionSaveEntryActionParameters = new ActionHandler(SaveEntryActionParameters);
            actionSaveAsPDFProcessCancel = new ActionHandler(SaveAsPDFProcessCancel);
            actionPrintProcessCancel = new ActionHandler(PrintProcessCancel);
        }

        private void InitializeTransitions()
        {
            Transition transition;

            // Both start commands also run SaveEntryActionParameters with the command's arguments.
            transition = new Transition(null, this.stateSaveAsPDF);
            transition.Actions.Add(this.actionSaveEntryActionParameters);
            this.stateIdle.Transitions.Add((int)EventID.Signals.Commands.SavePDF, transition);

            transition = new Transition(null, this.statePrint);
            transition.Actions.Add(this.actionSaveEntryActionParameters);
            this.stateIdle.Transitions.Add((int)EventID.Signals.Commands.Print, transition);

            // A null target keeps the machine in Idle, so a Cancel with nothing running is
            // accepted and runs no action.
            transition = new Transition(null, null);
            this.stateIdle.Transitions.Add((int)EventID.Signals.Commands.Cancel, transition);

            // Success and failure take the same route back to Idle with the same action, so no
            // separate state records the outcome.
            transition = new Transition(null, this.stateIdle);
            transition.Actions.Add(this.actionSaveEntryActionParameters);
            this.statePrint.Transitions.Add((int)EventID.Signals.Commands.Print.Succeeded, transition);
            transition = new Transition(null, this.stateIdle);
            transition.Actions.Add(this.actionSaveEntryActionParameters);
            this.statePrint.Transitions.Add((int)EventID.Signals.Commands.Print.Failed, transition);

            // Cancel during printing keeps the machine in Print and only runs PrintProcessCancel.
            // Leaving Print still needs a later Succeeded or Failed signal.
            transition = new Transition(null, null);
            transition.Actions.Add(actionPrintProcessCancel);
            this.statePrint.Transitions.Add((int)EventID.Signals.Commands.Cancel, transition);

            transition = new Transition(null, this.stateIdle);
            transition.Actions.Add(this.actionSaveEntryActionParameters);
            this.stateSaveAsPDF.Transitions.Add((int)EventID.Signals.Commands.SavePDF.Succeeded, transition);
            transition = new Transition(null, this.stateIdle);
            transition.Actions.Add(this.actionSaveEntryActionParameters);
            this.stateSaveAsPDF.Transitions.Add((int)EventID.Signals.Commands.SavePDF.Failed, transition);

            // PDF saving uses the same in-place cancel pattern. Neither busy state registers a
            // transition for a new SavePDF or Print command.
            transition = new Transition(null, null);
            transition.Actions.Add(actionSaveAsPDFProcessCancel);
            this.stateSaveAsPDF.Transitions.Add((int)EventID.Signals.Commands.Cancel, transition);
        }

        private void InitializeRelationships()
        {
        }

        private void InitializeHistoryTypes()
        {
            // Every state uses None because none of them has substates, so nothing earlier is
            // restored on re-entry.
            this.stateIdle.HistoryType = HistoryType.None;
            this.statePrint.HistoryType = HistoryType.None;
            this.stateSaveAsPDF.HistoryType = HistoryType.None;
        }

        private void InitializeInitialStates()
        {
        }
    }
}
