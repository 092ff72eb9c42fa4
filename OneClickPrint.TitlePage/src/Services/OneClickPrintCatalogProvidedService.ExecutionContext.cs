/*
 * Receives catalog requests and forwards each one as a signal to the initialization state machine
 * instead of handling it here. Every request method passes its requestId, this service as the
 * sender and a request signal, with the remaining arguments packed in parameter order into an
 * object array. The client given to the constructor is only stored and exposed through Client.
 */
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Implementation;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineSignals;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Services {

  public class OneClickPrintCatalogProvidedService : ServiceBase, IOneClickPrintCatalogServer, IAbstractServer {

    private StateMachineConnector stateMachineConnector;

    /// <summary>
    /// Both arguments are checked for null up front, since every request method dereferences the
    /// connector.
    /// </summary>
    internal OneClickPrintCatalogProvidedService(StateMachineConnector connector, IOneClickPrintCatalogClient client) {
      DbC.RequireParameterNotNull(this, connector);
      DbC.RequireParameterNotNull(this, client);

      this.stateMachineConnector = connector;
      this.Client = client;
    }

    internal IOneClickPrintCatalogClient Client { get; }

    public void OpenCatalogRequest(int requestId) {
      // OpenCatalog has no arguments besides requestId, so it sends an empty array.
      stateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, requestId, this, Signals.OneClickPrintPort.OneClickPrintCatalogService.OpenCatalog.Request, new object[0]);
    }

    public void CloseCatalogRequest(int requestId, OneClickPrintCatalogHandle handle) {
      stateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, requestId, this, Signals.OneClickPrintPort.OneClickPrintCatalogService.CloseCatalog.Request, new object[] { handle });
    }

    public void ResetStatusRequest(int requestId, OneClickPrintCatalogHandle handle, PrintItemIdentifier printItemId) {
      stateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, requestId, this, Signals.OneClickPrintPort.OneClickPrintCatalogService.ResetStatus.Request, new object[] { handle, printItemId });
    }

    public void ApplyConfigurationRequest(int requestId, OneClickPrintCatalogHandle handle, PrintItemIdentifier printItemId, OneClickPrintConfiguration configuration) {
      // Like the other requests, this one keeps the payload array in the same order as the
      // method's parameters: handle, printItemId, configuration.
      stateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, requestId, this, Signals.OneClickPrintPort.OneClickPrintCatalogService.ApplyConfiguration.Request, new object[] { handle, printItemId, configuration });
    }

  }

}
