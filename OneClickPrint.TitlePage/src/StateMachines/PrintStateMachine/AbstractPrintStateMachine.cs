/*
 * Builds a hierarchical print-job state machine on the Sanford StateMachineToolkit, wiring seven
 * states, four action delegates and the signal table that drives them. A job moves from
 * PrintNotStarted through parameter reading and page-by-page printing to PrintFinished, and the
 * next finish notification returns it to PrintNotStarted. Printing is a superstate holding
 * PrintingNextPage and WaitForNextPage, so one page cycle alternates between those two. Derived
 * classes supply the error and cancel actions and may override the empty entry/exit hooks. Signals
 * that arrive at the wrong time are answered by error or cancel actions on self-transitions rather
 * than by a state change.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.PrintStateMachine
{

 internal abstract class AbstractPrintStateMachine : StateMachineBase
 {

  /// <summary>
  /// Each value is cast to int and passed as the toolkit state ID in InitializeStates, so values
  /// must stay unique; the numbers follow the forward order of a job.
  /// </summary>
  public enum StateID
  {
   PrintNotStarted = 0,
   PrintInitializationStarted = 1,
   PrintInitializationFinished = 2,
   Printing = 3,
   WaitForNextPage = 4,
   PrintingNextPage = 5,
   PrintFinished = 6,
  }

  #region Protected StateMachine Methods

  /// <summary>
  /// Runs for Cancel.Request and PrintNextPage.Request in PrintNotStarted, and for
  /// PrintNextPage.Request in PrintInitializationStarted, where the job has not yet reached
  /// PrintInitializationFinished.
  /// </summary>
  protected abstract void SendPrintNotStartedError(object[] args);

  #endregion //Protected StateMachine Methods

  #region Protected ActionHandler Methods

  /// <summary>
  /// Runs for PreparePrint.Request while a job is under way (PrintInitializationStarted,
  /// PrintInitializationFinished, Printing), and for PrintNextPage.Request while a page is still
  /// printing in PrintingNextPage.
  /// </summary>
  protected abstract void SendPrintingBusyError(object[] args);
  /// <summary>
  /// Bound to Cancel.Request in PrintInitializationStarted, PrintInitializationFinished and
  /// Printing through transitions with no target, so cancelling does not itself change the state.
  /// </summary>
  protected abstract void ProcessCancel(object[] args);

  #endregion //Protected ActionHandler Methods

  #region Constructors

  /// <summary>
  /// Builds the whole state graph on construction, so a new instance is ready to accept signals
  /// starting in PrintNotStarted.
  /// </summary>
  public AbstractPrintStateMachine()
  {
   Initialize();
  }

  #endregion //Constructors

  #region Entry Handlers

  /// <summary>
  /// Entry and exit hooks are empty by default; each is wrapped in a toolkit handler delegate in
  /// InitializeStates, so an override takes effect without changing the wiring.
  /// </summary>
  protected virtual void EntryPrintFinished()
  {
  }

  protected virtual void EntryPrintInitializationFinished()
  {
  }

  protected virtual void EntryPrintInitializationStarted()
  {
  }

  protected virtual void EntryPrintNotStarted()
  {
  }

  protected virtual void EntryPrintingNextPage()
  {
  }

  protected virtual void EntryPrinting()
  {
  }

  protected virtual void EntryWaitForNextPage()
  {
  }

  #endregion //Entry Handlers

  #region Exit Handlers

  protected virtual void ExitPrintFinished()
  {
  }

  protected virtual void ExitPrintInitializationFinished()
  {
  }

  protected virtual void ExitPrintInitializationStarted()
  {
  }

  protected virtual void ExitPrintNotStarted()
  {
  }

  protected virtual void ExitPrintingNextPage()
  {
  }

  protected virtual void ExitPrinting()
  {
  }

  protected virtual void ExitWaitForNextPage()
  {
  }

  #endregion //Exit Handlers

  #region Initialize Methods

  /// <summary>
  /// The order matters: states must exist before transitions and relationships refer to them, and
  /// action delegates must be created before InitializeTransitions adds them, otherwise null fields
  /// would be stored in the transitions.
  /// </summary>
  private void Initialize()
  {
   InitializeStates();
   InitializeGuards();
   InitializeActions();
   InitializeTransitions();
   InitializeRelationships();
   InitializeHistoryTypes();
   InitializeInitialStates();
   // Called last so the starting state is fixed only after every state, transition and substate
   // link is in place.
   Initialize(statePrintNotStarted);
  }

  #region State Methods

  /// <summary>
  /// Each state gets its enum ID plus entry and exit delegates bound to the virtual hooks above, so
  /// these fields are null until this method runs.
  /// </summary>
  private void InitializeStates()
  {
   Sanford.StateMachineToolkit.EntryHandler entryhandlerPrintNotStarted = new Sanford.StateMachineToolkit.EntryHandler(EntryPrintNotStarted);
   Sanford.StateMachineToolkit.ExitHandler exithandlerPrintNotStarted = new Sanford.StateMachineToolkit.ExitHandler(ExitPrintNotStarted);
   statePrintNotStarted = new Sanford.StateMachineToolkit.State((int)StateID.PrintNotStarted, entryhandlerPrintNotStarted, exithandlerPrintNotStarted);
   Sanford.StateMachineToolkit.EntryHandler entryhandlerPrintInitializationStarted = new Sanford.StateMachineToolkit.EntryHandler(EntryPrintInitializationStarted);
   Sanford.StateMachineToolkit.ExitHandler exithandlerPrintInitializationStarted = new Sanford.StateMachineToolkit.ExitHandler(ExitPrintInitializationStarted);
   statePrintInitializationStarted = new Sanford.StateMachineToolkit.State((int)StateID.PrintInitializationStarted, entryhandlerPrintInitializationStarted, exithandlerPrintInitializationStarted);
   Sanford.StateMachineToolkit.EntryHandler entryhandlerPrintInitializationFinished = new Sanford.StateMachineToolkit.EntryHandler(EntryPrintInitializationFinished);
   Sanford.StateMachineToolkit.ExitHandler exithandlerPrintInitializationFinished = new Sanford.StateMachineToolkit.ExitHandler(ExitPrintInitializationFinished);
   statePrintInitializationFinished = new Sanford.StateMachineToolkit.State((int)StateID.PrintInitializationFinished, entryhandlerPrintInitializationFinished, exithandlerPrintInitializationFinished);
   Sanford.StateMachineToolkit.EntryHandler entryhandlerPrinting = new Sanford.StateMachineToolkit.EntryHandler(EntryPrinting);
   Sanford.StateMachineToolkit.ExitHandler exithandlerPrinting = new Sanford.StateMachineToolkit.ExitHandler(ExitPrinting);
   statePrinting = new Sanford.StateMachineToolkit.State((int)StateID.Printing, entryhandlerPrinting, exithandlerPrinting);
   Sanford.StateMachineToolkit.EntryHandler entryhandlerWaitForNextPage = new Sanford.StateMachineToolkit.EntryHandler(EntryWaitForNextPage);
   Sanford.StateMachineToolkit.ExitHandler exithandlerWaitForNextPage = new Sanford.StateMachineToolkit.ExitHandler(ExitWaitForNextPage);
   stateWaitForNextPage = new Sanford.StateMachineToolkit.State((int)StateID.WaitForNextPage, entryhandlerWaitForNextPage, exithandlerWaitForNextPage);
   Sanford.StateMachineToolkit.EntryHandler entryhandlerPrintingNextPage = new Sanford.StateMachineToolkit.EntryHandler(EntryPrintingNextPage);
   Sanford.StateMachineToolkit.ExitHandler exithandlerPrintingNextPage = new Sanford.StateMachineToolkit.ExitHandler(ExitPrintingNextPage);
   statePrintingNextPage = new Sanford.StateMachineToolkit.State((int)StateID.PrintingNextPage, entryhandlerPrintingNextPage, exithandlerPrintingNextPage);
   Sanford.StateMachineToolkit.EntryHandler entryhandlerPrintFinished = new Sanford.StateMachineToolkit.EntryHandler(EntryPrintFinished);
   Sanford.StateMachineToolkit.ExitHandler exithandlerPrintFinished = new Sanford.StateMachineToolkit.ExitHandler(ExitPrintFinished);
   statePrintFinished = new Sanford.StateMachineToolkit.State((int)StateID.PrintFinished, entryhandlerPrintFinished, exithandlerPrintFinished);
  }

  #endregion //State Methods

  /// <summary>
  /// No guards are defined; every transition below passes null as its guard.
  /// </summary>
  private void InitializeGuards()
  {
  }

  /// <summary>
  /// These delegates are shared: the same instance is added to several transitions in
  /// InitializeTransitions.
  /// </summary>
  private void InitializeActions()
  {
   actionSendPrintNotStartedError = new Sanford.StateMachineToolkit.ActionHandler(SendPrintNotStartedError);
   actionSaveEntryActionParameters = new Sanford.StateMachineToolkit.ActionHandler(SaveEntryActionParameters);
   actionSendPrintingBusyError = new Sanford.StateMachineToolkit.ActionHandler(SendPrintingBusyError);
   actionProcessCancel = new Sanford.StateMachineToolkit.ActionHandler(ProcessCancel);
  }

  private void InitializeTransitions()
  {
   Sanford.StateMachineToolkit.Transition transition;
   // PrintFinished registers only PrintFinishedNotification, which returns the machine to
   // PrintNotStarted with no action; this is the only way shown back to the start.
   transition = new Sanford.StateMachineToolkit.Transition(null, statePrintNotStarted);
   statePrintFinished.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification, transition);
   // A null target makes this a transition that runs its action without a state change.
   transition = new Sanford.StateMachineToolkit.Transition(null, null);
   transition.Actions.Add(actionSendPrintingBusyError);
   statePrinting.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PreparePrint.Request, transition);
   // A finish notification from Printing leaves the page cycle from either substate and goes to
   // PrintFinished, saving the signal arguments through SaveEntryActionParameters.
   transition = new Sanford.StateMachineToolkit.Transition(null, statePrintFinished);
   transition.Actions.Add(actionSaveEntryActionParameters);
   statePrinting.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification, transition);
   transition = new Sanford.StateMachineToolkit.Transition(null, null);
   transition.Actions.Add(actionProcessCancel);
   // Cancel is registered on the Printing superstate only, not on PrintingNextPage or
   // WaitForNextPage.
   statePrinting.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.Cancel.Request, transition);
   transition = new Sanford.StateMachineToolkit.Transition(null, null);
   transition.Actions.Add(actionSendPrintingBusyError);
   statePrintingNextPage.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request, transition);
   // Finishing a page moves from PrintingNextPage to WaitForNextPage; a second
   // PrintNextPage.Request before this notification gets the busy error instead.
   transition = new Sanford.StateMachineToolkit.Transition(null, stateWaitForNextPage);
   transition.Actions.Add(actionSaveEntryActionParameters);
   statePrintingNextPage.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PagePrintedNotification, transition);
   transition = new Sanford.StateMachineToolkit.Transition(null, null);
   transition.Actions.Add(actionProcessCancel);
   statePrintInitializationFinished.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.Cancel.Request, transition);
   transition = new Sanford.StateMachineToolkit.Transition(null, null);
   transition.Actions.Add(actionSendPrintingBusyError);
   statePrintInitializationFinished.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PreparePrint.Request, transition);
   // Targeting the Printing superstate enters its InitialState, PrintingNextPage, so the first
   // page starts printing straight away.
   transition = new Sanford.StateMachineToolkit.Transition(null, statePrinting);
   transition.Actions.Add(actionSaveEntryActionParameters);
   statePrintInitializationFinished.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request, transition);
   // PrintFinishedNotification is accepted from both initialization states as well, so a job can
   // reach PrintFinished without ever entering Printing.
   transition = new Sanford.StateMachineToolkit.Transition(null, statePrintFinished);
   transition.Actions.Add(actionSaveEntryActionParameters);
   statePrintInitializationFinished.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification, transition);
   transition = new Sanford.StateMachineToolkit.Transition(null, null);
   transition.Actions.Add(actionSendPrintingBusyError);
   statePrintInitializationStarted.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PreparePrint.Request, transition);
   // In PrintInitializationStarted the parameters are not read yet, so PrintNextPage.Request is
   // refused with the not-started error rather than the busy error.
   transition = new Sanford.StateMachineToolkit.Transition(null, null);
   transition.Actions.Add(actionSendPrintNotStartedError);
   statePrintInitializationStarted.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request, transition);
   transition = new Sanford.StateMachineToolkit.Transition(null, null);
   transition.Actions.Add(actionProcessCancel);
   statePrintInitializationStarted.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.Cancel.Request, transition);
   transition = new Sanford.StateMachineToolkit.Transition(null, statePrintFinished);
   transition.Actions.Add(actionSaveEntryActionParameters);
   statePrintInitializationStarted.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification, transition);
   // ReadParameters.Succeeded is the only signal shown that advances initialization; it is a
   // sequence signal, not a port request.
   transition = new Sanford.StateMachineToolkit.Transition(null, statePrintInitializationFinished);
   transition.Actions.Add(actionSaveEntryActionParameters);
   statePrintInitializationStarted.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.SequenceSignals.ReadParameters.Succeeded, transition);
   // With no job running, Cancel.Request and PrintNextPage.Request both produce the not-started
   // error and the machine stays in PrintNotStarted.
   transition = new Sanford.StateMachineToolkit.Transition(null, null);
   transition.Actions.Add(actionSendPrintNotStartedError);
   statePrintNotStarted.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.Cancel.Request, transition);
   transition = new Sanford.StateMachineToolkit.Transition(null, null);
   transition.Actions.Add(actionSendPrintNotStartedError);
   statePrintNotStarted.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request, transition);
   // PreparePrint.Request is the only signal registered here that leaves PrintNotStarted; its
   // arguments are saved before entering PrintInitializationStarted.
   transition = new Sanford.StateMachineToolkit.Transition(null, statePrintInitializationStarted);
   transition.Actions.Add(actionSaveEntryActionParameters);
   statePrintNotStarted.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PreparePrint.Request, transition);
   // Trace of a two-page job: PreparePrint.Request, ReadParameters.Succeeded,
   // PrintNextPage.Request (PrintingNextPage), PagePrintedNotification (WaitForNextPage),
   // PrintNextPage.Request (this transition, back to PrintingNextPage), PagePrintedNotification,
   // then PrintFinishedNotification twice to reach PrintFinished and then PrintNotStarted.
   transition = new Sanford.StateMachineToolkit.Transition(null, statePrintingNextPage);
   transition.Actions.Add(actionSaveEntryActionParameters);
   stateWaitForNextPage.Transitions.Add((int)(StateMachineSignals.SignalBase)StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request, transition);
  }

  /// <summary>
  /// Makes PrintingNextPage and WaitForNextPage children of Printing, which ties them to the
  /// Printing transitions registered above for PreparePrint, Cancel and PrintFinishedNotification.
  /// </summary>
  private void InitializeRelationships()
  {
   statePrinting.Substates.Add(statePrintingNextPage);
   statePrinting.Substates.Add(stateWaitForNextPage);
  }

  /// <summary>
  /// No state remembers history, so re-entering Printing always starts at PrintingNextPage rather
  /// than at the substate last active.
  /// </summary>
  private void InitializeHistoryTypes()
  {
   statePrintFinished.HistoryType = Sanford.StateMachineToolkit.HistoryType.None;
   statePrinting.HistoryType = Sanford.StateMachineToolkit.HistoryType.None;
   statePrintingNextPage.HistoryType = Sanford.StateMachineToolkit.HistoryType.None;
   statePrintInitializationFinished.HistoryType = Sanford.StateMachineToolkit.HistoryType.None;
   statePrintInitializationStarted.HistoryType = Sanford.StateMachineToolkit.HistoryType.None;
   statePrintNotStarted.HistoryType = Sanford.StateMachineToolkit.HistoryType.None;
   stateWaitForNextPage.HistoryType = Sanford.StateMachineToolkit.HistoryType.None;
  }

  /// <summary>
  /// Printing is the only composite state, so it is the only one that needs an initial substate.
  /// </summary>
  private void InitializeInitialStates()
  {
   statePrinting.InitialState = statePrintingNextPage;
  }

  #endregion //Initialize Methods

  #region States

  /// <summary>
  /// Assigned once in InitializeStates and then referenced by transitions, substate links and the
  /// starting state.
  /// </summary>
  Sanford.StateMachineToolkit.State statePrintFinished;
  Sanford.StateMachineToolkit.State statePrintInitializationFinished;
  Sanford.StateMachineToolkit.State statePrintInitializationStarted;
  Sanford.StateMachineToolkit.State statePrintNotStarted;
  Sanford.StateMachineToolkit.State statePrintingNextPage;
  Sanford.StateMachineToolkit.State statePrinting;
  Sanford.StateMachineToolkit.State stateWaitForNextPage;
  #endregion //States

  #region Actions

  /// <summary>
  /// Created in InitializeActions; actionSaveEntryActionParameters is the one attached to every
  /// transition that changes state, except PrintFinished back to PrintNotStarted.
  /// </summary>
  Sanford.StateMachineToolkit.ActionHandler actionSendPrintNotStartedError;
  Sanford.StateMachineToolkit.ActionHandler actionSaveEntryActionParameters;
  Sanford.StateMachineToolkit.ActionHandler actionSendPrintingBusyError;
  Sanford.StateMachineToolkit.ActionHandler actionProcessCancel;
  #endregion //Actions

 }
}
