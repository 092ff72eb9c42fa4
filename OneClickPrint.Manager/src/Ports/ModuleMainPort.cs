/*
 * Holds the module's lifetime and answers the framework's activate and deactivate requests.
 * Initialize builds the ModuleLifetimeManager and the catalog service and wires them to each other
 * through its StateMachineConnector. InitializeServicesRequest then hands over the application
 * server and subscribes to activation requests. Activation succeeds at once. Deactivation runs a
 * CoRoutine sequence that holds back the response while the initialization state machine is
 * outside state 0 or an initialization is running. The InitializationFinished handler resumes that
 * sequence.
 */
using System;
using CoDIA.BasicDataTypes;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Ports
{
  [StaticMainPort]
  public class ModuleMainPort : MainPortBase
  {
    internal ModuleLifetimeManager ModuleLifetimeManager { get; private set; }
    internal OneClickPrintCatalogProvidedService OneClickPrintCatalogProvidedService { get; private set; }

    public ModuleMainPort()
      : base()
    {
    }

    #region Synchronous initialization

    protected override void Initialize()
    {
      // Created first, because the service and the closing sequence reach the state machines
      // through this manager's StateMachineConnector.
      ModuleLifetimeManager = new ModuleLifetimeManager(this.ModuleConfig, this.ResourceManager);

      OneClickPrintCatalogProvidedService = new OneClickPrintCatalogProvidedService(ModuleLifetimeManager.StateMachineConnector);
      // The service gets the connector in its constructor and the connector is given the service
      // here, so signals can travel both ways.
      ModuleLifetimeManager.StateMachineConnector.ConnectOneClickPrintCatalogService(OneClickPrintCatalogProvidedService);
      ModuleLifetimeManager.ProgressManager.Initialize(OneClickPrintCatalogProvidedService);
      // Both handlers unsubscribe themselves, so only the first start and the first finish of
      // initialization are seen.
      ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.InitializationStarted += InitializationStateMachine_InitializationStarted;
      ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.InitializationFinished += InitializationStateMachine_InitializationFinished;
    }

    #endregion

    #region Required services initialization

    protected override void InitializeServicesRequest(RequiredServices services)
    {
      ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.InitializeApplicationServer(this.ApplicationServer);
      this.StatemachineContribution.ModuleActivateRequest += ActivateModule;
      this.StatemachineContribution.ModuleDeactivateRequest += DeactivateModule;
      // Answered synchronously, once the activate and deactivate handlers are subscribed.
      InitializeServicesResponse();
    }

    private void ActivateModule(int requestId)
    {
      StatemachineContribution.ModuleActivateResponse(requestId, CoDIAException.Success);
    }

    /// <summary>
    /// Keeps the framework's deactivate request id so the sequence can answer it after any number
    /// of yields.
    /// </summary>
    private int closingRequestId = CoRoutine.UndefinedRequestIdentifier;

    private void DeactivateModule(int requestId)
    {
      // Set before the sequence starts, because the sequence's first pass requires a defined id.
      closingRequestId = requestId;
      Sequence_WaitUntilModuleIsReadyForClosing(null);
    }

    /// <summary>
    /// True from InitializationStarted until InitializationFinished; false before initialization
    /// has started.
    /// </summary>
    private bool initializing;

    [SynchronousExecutionAllowed]
    private void Sequence_WaitUntilModuleIsReadyForClosing(SequenceContext context)
    {
      // A null context starts a fresh run of the sequence.
      if (context == null)
      {
        context = new SequenceContext();
      }

      if (context.IsDisposed())
      {
        throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
      }

      context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_WaitUntilModuleIsReadyForClosing_Proxy);
      CoRoutine.ExecuteSequence(context, new object[0]);
    }

    [SequenceImplementationFound]
    [SynchronousExecutionAllowed]
    private void Sequence_WaitUntilModuleIsReadyForClosing_Proxy(SequenceContext context)
    {
      Sequence_WaitUntilModuleIsReadyForClosing_Impl(context);
    }

    [SynchronousExecutionAllowed]
    private void Sequence_WaitUntilModuleIsReadyForClosing_Impl(SequenceContext context)
    {
      // Only position 0 (the first entry) and position 1 (re-entry after the yield) are valid.
      if (context.ExecutionPosition < 0)
      {
        throw new ExecutionNotStartedException();
      }
      if (context.ExecutionPosition > 1)
      {
        throw new ExecutionFinishedException();
      }
      context.ExecutionState = SequenceContext.SequenceExecutionState.Running;

      // On re-entry the wait is skipped once, so the loop condition is checked again before any
      // new yield.
      bool responsePending = context.ExecutionPosition == 1;
      if (!responsePending)
      {
        DbC.Require(this, closingRequestId != CoRoutine.UndefinedRequestIdentifier, "No Closing request id");
      }
      // Example: a deactivate arrives during initialization. At position 0 the loop yields and
      // suspends. InitializationFinished continues the sequence at position 1. responsePending
      // lets the loop pass once, then the condition is rechecked. With state 0 and initializing
      // false, the loop exits and the response is sent.
      while (responsePending || ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.CurrentStateID != 0 ||
          initializing)
      {
        if (!responsePending)
        {
          string currentStateName = ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.StateIdToString(ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.CurrentStateID);
          // Publishing this sequence's request id is what lets InitializationFinished find and
          // continue it.
          ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.WaitForClosingRequestId = context.RequestIdentifier;
          context.Yield();
          // A true result means the sequence is suspended, so the method returns; the next call
          // re-enters at position 1.
          if (context.WaitForResponse(1))
          {
            return;
          }
          context.BreakAfterYield = true;
        }
        responsePending = false;
      }
      // The reply goes to the stored deactivate request id, not to the sequence's own request
      // identifier.
      StatemachineContribution.ModuleDeactivateResponse(closingRequestId, CoDIAException.Success);
      context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
    }

    private void InitializationStateMachine_InitializationFinished(object sender, EventArgs args)
    {
      initializing = false;
      ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.InitializationFinished -= InitializationStateMachine_InitializationFinished;
      // A sequence is continued only if one is waiting. The id is cleared first so that the same
      // sequence is not continued twice.
      if (ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.WaitForClosingRequestId != CoRoutine.UndefinedRequestIdentifier)
      {
        int requestId = ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.WaitForClosingRequestId;
        ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.WaitForClosingRequestId = CoRoutine.UndefinedRequestIdentifier;
        CoRoutine.ContinueSequence(requestId);
      }
    }

    private void InitializationStateMachine_InitializationStarted(object sender, EventArgs e)
    {
      initializing = true;
      ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.InitializationStarted -= InitializationStateMachine_InitializationStarted;
    }
    #endregion
  }
}
