using System;
using CoDIA.BasicDataTypes;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.AsynchronousExecution;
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
      ModuleLifetimeManager = new ModuleLifetimeManager(this.ModuleConfig, this.ResourceManager);

      OneClickPrintCatalogProvidedService = new OneClickPrintCatalogProvidedService(ModuleLifetimeManager.StateMachineConnector);
      ModuleLifetimeManager.StateMachineConnector.ConnectOneClickPrintCatalogService(OneClickPrintCatalogProvidedService);
      ModuleLifetimeManager.ProgressManager.Initialize(OneClickPrintCatalogProvidedService);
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
      InitializeServicesResponse();
    }

    private void ActivateModule(int requestId)
    {
      StatemachineContribution.ModuleActivateResponse(requestId, CoDIAException.Success);
    }

    private int closingRequestId = CoRoutine.UndefinedRequestIdentifier;

    private void DeactivateModule(int requestId)
    {
      closingRequestId = requestId;
      Sequence_WaitUntilModuleIsReadyForClosing(null);
    }

    private bool initializing;

    [SynchronousExecutionAllowed]
    private void Sequence_WaitUntilModuleIsReadyForClosing(SequenceContext context)
    {
      Sequence_BeginBody(context);
      DbC.Require(this, closingRequestId != CoRoutine.UndefinedRequestIdentifier, "No Closing request id");
      while (ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.CurrentStateID != 0 ||
          initializing)
      {
        string currentStateName = ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.StateIdToString(ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.CurrentStateID);
        ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.WaitForClosingRequestId = context.RequestIdentifier;
        Sequence_Yield();
        Sequence_WaitForResponse1();
        Sequence_BreakAfterYield();
      }
      StatemachineContribution.ModuleDeactivateResponse(closingRequestId, CoDIAException.Success);
      Sequence_EndBody();
    }

    private void InitializationStateMachine_InitializationFinished(object sender, EventArgs args)
    {
      initializing = false;
      ModuleLifetimeManager.StateMachineConnector.InitializationStateMachine.InitializationFinished -= InitializationStateMachine_InitializationFinished;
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
