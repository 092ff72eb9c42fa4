/*
 * Receives print-service requests and passes each one on as a signal to the print state machine,
 * together with the request id and this service as sender. Cancel requests are not passed on; they
 * are answered at once through the client with an exception.
 */
using System;

using CoDIA.Services;
using CoDIA.Services.Implementation;
using CoDIA.Services.MessageQueues;
using CoDIA.Infrastructure.Configuration;
using CoDIA.Parts;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineSignals;
using CoDIA.Infrastructure.DesignByContract;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines;
using CoDIA.Infrastructure.Exceptions;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Services
{
  /// <summary>
  /// Do not lose time to read this class.
  /// All issues are handled in its owner state machine.
  /// </summary>
  public class OneClickPrintProvidedService : ServiceBase, IOneClickPrintServer
  {
    /// <summary>
    /// Set only in the constructor and used by both request methods to reach the print state
    /// machine.
    /// </summary>
    StateMachineConnector stateMachineConnector;

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="connector"></param>
    /// <param name="client"></param>
    internal OneClickPrintProvidedService(StateMachineConnector connector, IOneClickPrintClient client)
    {
      // Both arguments are checked before anything is stored, because the request methods use the
      // connector and the cancel method uses the client without further checks.
      DbC.RequireParameterNotNull(this, connector);
      DbC.RequireParameterNotNull(this, client);
      stateMachineConnector = connector;
      // Client has only a getter, so it can be assigned only here.
      Client = client;
    }
    #endregion
    #region Internal properties

    /// <summary>
    /// Client for send callback methods
    /// </summary>
    internal IOneClickPrintClient Client { get; }
    #endregion
    #region IOneClickPrintServer methods

    public void PreparePrintRequest(System.Int32 requestId, PrintItemIdentifier printItemId)
    {
      // The request id and this service go along with the signal, so the state machine can tell
      // which request and which service the item identifier belongs to.
      stateMachineConnector.SendSignalToStateMachine(
        StateMachineType.PrintStateMachine,
        requestId,
        this,
        Signals.OneClickPrintPort.OneClickPrintService.PreparePrint.Request,
        printItemId);
    }

    public void PrintNextPageRequest(System.Int32 requestId, OneClickPrintHandle handle, OneClickPrintPage nextPage)
    {
      // The handle and the next page are forwarded as the signal payload, in that order.
      stateMachineConnector.SendSignalToStateMachine(
        StateMachineType.PrintStateMachine,
        requestId,
        this,
        Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request,
        handle, nextPage);
    }

    /// <summary>
    /// Answered directly, without involving the state machine.
    /// </summary>
    public void CancelRequest(int requestId, OneClickPrintHandle handle)
    {
      // title page printing cannot be canceled
      Client.CancelResponse(requestId, new CoDIAException("Title page printing cannot be canceled!"));
    }
    #endregion
  }
}
