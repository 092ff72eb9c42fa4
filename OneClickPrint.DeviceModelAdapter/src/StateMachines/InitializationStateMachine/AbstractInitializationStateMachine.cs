using Sanford.StateMachineToolkit;

using StateMachineSignals = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.StateMachineSignals;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.InitializationStateMachine
{
  /// <summary>
  /// Defines a partial implementation for the initialization state machine.
  /// </summary>
  internal abstract class AbstractInitializationStateMachine: StateMachineBase
  {
    #region Type definitions
    /// <summary>
    /// an enumeration for all state IDs.
    /// </summary>
    public enum StateID
    {
      NotInitialized,

      Idle,

      Running,

      Initialization,

      InitialStatus,

      StatusChanged, 
    }
    #endregion

    #region Attributes
    /// <summary>
    /// state[NotInitialized]
    /// NOTE: This is a generated class. Changes made to this generated code will be
    /// overwritten. Please refer to this component's Developer's Manual.
    /// </summary>
    private State stateNotInitialized;

    /// <summary>
    /// state[Idle]
    /// NOTE: This is a generated class. Changes made to this generated code will be
    /// overwritten. Please refer to this component's Developer's Manual.
    /// </summary>
    private State stateIdle;

    /// <summary>
    /// state[Running]
    /// NOTE: This is a generated class. Changes made to this generated code will be
    /// overwritten. Please refer to this component's Developer's Manual.
    /// </summary>
    private State stateRunning;

    /// <summary>
    /// state[Initialization]
    /// NOTE: This is a generated class. Changes made to this generated code will be
    /// overwritten. Please refer to this component's Developer's Manual.
    /// </summary>
    private State stateInitialization;

    /// <summary>
    /// state[InitialStatus]
    /// NOTE: This is a generated class. Changes made to this generated code will be
    /// overwritten. Please refer to this component's Developer's Manual.
    /// </summary>
    private State stateInitialStatus;

    /// <summary>
    /// state[StatusChanged]
    /// NOTE: This is a generated class. Changes made to this generated code will be
    /// overwritten. Please refer to this component's Developer's Manual.
    /// </summary>
    private State stateStatusChanged;

    /// <summary>
    /// action[ProcessOpenCatalog()]
    /// </summary>
    private ActionHandler actionProcessOpenCatalog;

    /// <summary>
    /// action[SendInvalidHandleError()]
    /// </summary>
    private ActionHandler actionSendInvalidHandleError;

    /// <summary>
    /// action[SaveEntryActionParameters()[Idle OpenCatalog::Response]]
    /// </summary>
    private ActionHandler actionSaveEntryActionParameters;

    /// <summary>
    /// action[SendStatusAlreadyOpenedError()[Running OpenCatalog::Response]]
    /// </summary>
    private ActionHandler actionSendStatusAlreadyOpenedError;

    /// <summary>
    /// action[ProcessCloseCatalog()]
    /// </summary>
    private ActionHandler actionProcessCloseCatalog;

    /// <summary>
    /// action[ContinueSequenceExecution()]
    /// </summary>
    private ActionHandler actionContinueSequenceExecution;

    /// <summary>
    /// action[Enqueue()]
    /// </summary>
    private ActionHandler actionEnqueue;

    /// <summary>
    /// action[SequenceProcessResetStatus()]
    /// </summary>
    private ActionHandler actionSequenceProcessResetStatus;

    /// <summary>
    /// action[SequenceProcessApplyConfiguration()]
    /// </summary>
    private ActionHandler actionSequenceProcessApplyConfiguration;

    /// <summary>
    /// action[ProcessStatusChanged()]
    /// </summary>
    private ActionHandler actionProcessStatusChanged;
    #endregion

    #region Action declarations
    /// <summary>
    /// action[ProcessOpenCatalog()]
    /// </summary>
    /// <param name="args">The arguments of the action.</param>
    protected abstract void ProcessOpenCatalog(object[] args);

    /// <summary>
    /// action[SendInvalidHandleError()]
    /// </summary>
    /// <param name="args">The arguments of the action.</param>
    protected abstract void SendInvalidHandleError(object[] args);

    /// <summary>
    /// action[SendStatusAlreadyOpenedError()[Running OpenCatalog::Response]]
    /// </summary>
    /// <param name="args">The arguments of the action.</param>
    protected abstract void SendStatusAlreadyOpenedError(object[] args);

    /// <summary>
    /// action[ProcessCloseCatalog()]
    /// </summary>
    /// <param name="args">The arguments of the action.</param>
    protected abstract void ProcessCloseCatalog(object[] args);

    /// <summary>
    /// action[ContinueSequenceExecution()]
    /// </summary>
    /// <param name="args">The arguments of the action.</param>
    protected abstract void ContinueSequenceExecution(object[] args);

    /// <summary>
    /// action[Enqueue()]
    /// </summary>
    /// <param name="args">The arguments of the action.</param>
    protected abstract void Enqueue(object[] args);

    /// <summary>
    /// action[SequenceProcessResetStatus()]
    /// </summary>
    /// <param name="args">The arguments of the action.</param>
    protected abstract void SequenceProcessResetStatus(object[] args);

    /// <summary>
    /// action[SequenceProcessApplyConfiguration()]
    /// </summary>
    /// <param name="args">The arguments of the action.</param>
    protected abstract void SequenceProcessApplyConfiguration(object[] args);

    /// <summary>
    /// action[ProcessStatusChanged()]
    /// </summary>
    /// <param name="args">The arguments of the action.</param>
    protected abstract void ProcessStatusChanged(object[] args);
    #endregion

    /// <summary>
    /// AbstractInitializationStateMachine ctor.
    /// </summary>
    protected AbstractInitializationStateMachine()
    {
      Initialize();
    }

    #region Entry declarations
    /// <summary>
    /// entry[NotInitialized]
    /// </summary>
    protected virtual void EntryNotInitialized()
    {}

    /// <summary>
    /// entry[Idle]
    /// </summary>
    protected virtual void EntryIdle()
    {}

    /// <summary>
    /// entry[Running]
    /// </summary>
    protected virtual void EntryRunning()
    {}

    /// <summary>
    /// entry[Initialization]
    /// </summary>
    protected virtual void EntryInitialization()
    {}

    /// <summary>
    /// entry[InitialStatus]
    /// </summary>
    protected virtual void EntryInitialStatus()
    {}

    /// <summary>
    /// entry[StatusChanged]
    /// </summary>
    protected virtual void EntryStatusChanged()
    {}
    #endregion

    #region Exit declarations
    /// <summary>
    /// exit[NotInitialized]
    /// </summary>
    protected virtual void ExitNotInitialized()
    {}

    /// <summary>
    /// exit[Idle]
    /// </summary>
    protected virtual void ExitIdle()
    {}

    /// <summary>
    /// exit[Running]
    /// </summary>
    protected virtual void ExitRunning()
    {}

    /// <summary>
    /// exit[Initialization]
    /// </summary>
    protected virtual void ExitInitialization()
    {}

    /// <summary>
    /// exit[InitialStatus]
    /// </summary>
    protected virtual void ExitInitialStatus()
    {}

    /// <summary>
    /// exit[StatusChanged]
    /// </summary>
    protected virtual void ExitStatusChanged()
    {}
    #endregion

    /// <summary>
    /// Initialization method.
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

      Initialize(stateNotInitialized);
    }

    #region States initializer
    /// <summary>
    /// States initializer
    /// </summary>
    private void InitializeStates()
    {
      EntryHandler entryNotInitialized = new EntryHandler(EntryNotInitialized);
      ExitHandler exitNotInitialized = new ExitHandler(ExitNotInitialized);

      stateNotInitialized = new State((int) StateID.NotInitialized, entryNotInitialized, exitNotInitialized);

      EntryHandler entryIdle = new EntryHandler(EntryIdle);
      ExitHandler exitIdle = new ExitHandler(ExitIdle);

      stateIdle = new State((int) StateID.Idle, entryIdle, exitIdle);

      EntryHandler entryRunning = new EntryHandler(EntryRunning);
      ExitHandler exitRunning = new ExitHandler(ExitRunning);

      stateRunning = new State((int) StateID.Running, entryRunning, exitRunning);

      EntryHandler entryInitialization = new EntryHandler(EntryInitialization);
      ExitHandler exitInitialization = new ExitHandler(ExitInitialization);

      stateInitialization = new State((int) StateID.Initialization, entryInitialization, exitInitialization);

      EntryHandler entryInitialStatus = new EntryHandler(EntryInitialStatus);
      ExitHandler exitInitialStatus = new ExitHandler(ExitInitialStatus);

      stateInitialStatus = new State((int) StateID.InitialStatus, entryInitialStatus, exitInitialStatus);

      EntryHandler entryStatusChanged = new EntryHandler(EntryStatusChanged);
      ExitHandler exitStatusChanged = new ExitHandler(ExitStatusChanged);

      stateStatusChanged = new State((int) StateID.StatusChanged, entryStatusChanged, exitStatusChanged);
    }
    #endregion

    #region Guard initializer
    /// <summary>
    /// Guard initializer
    /// </summary>
    private void InitializeGuards()
    {}
    #endregion

    #region Action initializer
    /// <summary>
    /// Action initializer
    /// </summary>
    private void InitializeActions()
    {
      actionProcessOpenCatalog = new ActionHandler(ProcessOpenCatalog);
      actionSendInvalidHandleError = new ActionHandler(SendInvalidHandleError);
      actionSaveEntryActionParameters = new ActionHandler(SaveEntryActionParameters);
      actionSendStatusAlreadyOpenedError = new ActionHandler(SendStatusAlreadyOpenedError);
      actionProcessCloseCatalog = new ActionHandler(ProcessCloseCatalog);
      actionContinueSequenceExecution = new ActionHandler(ContinueSequenceExecution);
      actionEnqueue = new ActionHandler(Enqueue);
      actionSequenceProcessResetStatus = new ActionHandler(SequenceProcessResetStatus);
      actionSequenceProcessApplyConfiguration = new ActionHandler(SequenceProcessApplyConfiguration);

      actionProcessStatusChanged = new ActionHandler(ProcessStatusChanged);
    }
    #endregion

    #region Transitions initializer
    /// <summary>
    /// Transition initializer
    /// </summary>
    private void InitializeTransitions()
    {
      Transition transition1 = new Transition(null, stateNotInitialized);

      stateIdle.Transitions.Add((int) StateMachineSignals.Signals.Module.Close, transition1);

      Transition transition2 = new Transition(null, null);

      transition2.Actions.Add(actionProcessOpenCatalog);

      stateIdle.Transitions.Add((int) StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.OpenCatalog.Request, transition2);

      Transition transition3 = new Transition(null, null);

      transition3.Actions.Add(actionSendInvalidHandleError);

      stateIdle.Transitions.Add((int) StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ResetStatus.Request, transition3);

      Transition transition4 = new Transition(null, null);

      transition4.Actions.Add(actionSendInvalidHandleError);

      stateIdle.Transitions.Add((int) StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.CloseCatalog.Request, transition4);

      Transition transition6 = new Transition(null, null);

      transition6.Actions.Add(actionSendInvalidHandleError);

      stateIdle.Transitions.Add((int) StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ApplyConfiguration.Request, transition6);
      
      Transition transition5 = new Transition(null, stateRunning);

      transition5.Actions.Add(actionSaveEntryActionParameters);

      stateIdle.Transitions.Add((int) StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.OpenCatalog.Response, transition5);

      Transition transition15 = new Transition(null, null);

      transition15.Actions.Add(actionEnqueue);

      stateInitialization.Transitions.Add((int) StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ResetStatus.Request, transition15);

      Transition transition16 = new Transition(null, null);

      transition16.Actions.Add(actionEnqueue);

      stateInitialization.Transitions.Add((int) StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.CloseCatalog.Request, transition16);

      Transition transition17 = new Transition(null, null);

      transition17.Actions.Add(actionEnqueue);

      stateInitialization.Transitions.Add((int) StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ApplyConfiguration.Request, transition17);

      Transition transition18 = new Transition(null, stateInitialStatus);

      transition18.Actions.Add(actionSaveEntryActionParameters);

      stateInitialization.Transitions.Add((int) StateMachineSignals.Signals.SequenceSignals.StatusInitialization.Succeeded, transition18);

      Transition transition19 = new Transition(null, null);

      transition19.Actions.Add(actionEnqueue);

      stateInitialization.Transitions.Add((int) StateMachineSignals.Signals.Module.ChangeStatus, transition19);

      Transition transition22 = new Transition(null, null);

      transition22.Actions.Add(actionSequenceProcessResetStatus);

      stateInitialStatus.Transitions.Add((int) StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ResetStatus.Request, transition22);

      Transition transition23 = new Transition(null, null);

      transition23.Actions.Add(actionSequenceProcessApplyConfiguration);

      stateInitialStatus.Transitions.Add((int) StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ApplyConfiguration.Request, transition23);

      Transition transition24 = new Transition(null, stateStatusChanged);

      transition24.Actions.Add(actionSaveEntryActionParameters);

      stateInitialStatus.Transitions.Add((int) StateMachineSignals.Signals.Module.ChangeStatus, transition24);

      Transition transition25 = new Transition(null, stateIdle);

      stateNotInitialized.Transitions.Add((int) StateMachineSignals.Signals.Module.Initialize, transition25);

      Transition transition26 = new Transition(null, null);

      transition26.Actions.Add(actionSendStatusAlreadyOpenedError);

      stateRunning.Transitions.Add((int) StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.OpenCatalog.Request, transition26);

      Transition transition27 = new Transition(null, null);

      transition27.Actions.Add(actionProcessCloseCatalog);

      stateRunning.Transitions.Add((int) StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.CloseCatalog.Request, transition27);

      Transition transition28 = new Transition(null, stateIdle);

      stateRunning.Transitions.Add((int) StateMachineSignals.Signals.SequenceSignals.CloseCatalog.Succeeded, transition28);

      Transition transition30 = new Transition(null, null);

      transition30.Actions.Add(actionContinueSequenceExecution);

      stateRunning.Transitions.Add((int) StateMachineSignals.Signals.Module.ContinueSequenceExecution, transition30);

      Transition transition32 = new Transition(null, null);

      transition32.Actions.Add(actionSequenceProcessResetStatus);

      stateStatusChanged.Transitions.Add((int) StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ResetStatus.Request, transition32);

      Transition transition33 = new Transition(null, null);

      transition33.Actions.Add(actionSequenceProcessApplyConfiguration);

      stateStatusChanged.Transitions.Add((int) StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintCatalogService.ApplyConfiguration.Request, transition33);

      Transition transition34 = new Transition(null, null);

      transition34.Actions.Add(actionProcessStatusChanged);

      stateStatusChanged.Transitions.Add((int) StateMachineSignals.Signals.Module.ChangeStatus, transition34);

      Transition transition37 = new Transition(null, stateInitialStatus);

      stateStatusChanged.Transitions.Add((int) StateMachineSignals.Signals.SequenceSignals.ResetStatus.Succeeded, transition37);
    }
    #endregion

    #region Relationships initializer
    /// <summary>
    /// Relationship initializer
    /// </summary>
    private void InitializeRelationships()
    {
      stateRunning.Substates.Add(stateInitialization);
      stateRunning.Substates.Add(stateInitialStatus);
      stateRunning.Substates.Add(stateStatusChanged);
    }
    #endregion

    #region History types initializer
    /// <summary>
    /// History type initializer
    /// </summary>
    private void InitializeHistoryTypes()
    {
      stateIdle.HistoryType = Sanford.StateMachineToolkit.HistoryType.None;
      stateInitialization.HistoryType = Sanford.StateMachineToolkit.HistoryType.None;
      stateInitialStatus.HistoryType = Sanford.StateMachineToolkit.HistoryType.None;
      stateNotInitialized.HistoryType = Sanford.StateMachineToolkit.HistoryType.None;
      stateRunning.HistoryType = Sanford.StateMachineToolkit.HistoryType.None;
      stateStatusChanged.HistoryType = Sanford.StateMachineToolkit.HistoryType.None;
    }
    #endregion

    #region Initial states initializer
    /// <summary>
    /// Initial states initializer
    /// </summary>
    private void InitializeInitialStates()
    {
      stateRunning.InitialState = stateInitialization;
    }
    #endregion
  }
}
