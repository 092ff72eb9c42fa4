/*
 * Acts as the client side of the OneClickPrint catalog service for one module, receiving the
 * server's responses and notifications. Each response resumes the waiting coroutine sequence by
 * request id, and the open and close responses also record or clear the catalog handle. Status,
 * catalog and configuration notifications are forwarded as signals to the initialization state
 * machine, while progress notifications are raised as an event. The server reference and port id
 * are each assigned once after construction and reset by Close, which allows them to be assigned
 * again.
 */
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Implementation;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines;
using StateMachineSignals = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.StateMachineSignals;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services
{
  public class OneClickPrintCatalogRequiredService : ServiceBase, IOneClickPrintCatalogClient
  {
    #region private members

    /// <summary>
    /// Used only to route notifications to the initialization state machine of the module
    /// identified by moduleId.
    /// </summary>
    private readonly StateMachineConnector stateMachineConnector;
    private readonly int moduleId;

    #endregion

    #region Constructors

    internal OneClickPrintCatalogRequiredService(int id, StateMachineConnector connector)
    {
      DbC.RequireParameterNotNull(this, connector);
      moduleId = id;
      stateMachineConnector = connector;
      Server = null;
      // A value of -1 marks the port id as unassigned; SetPortId requires this value and Close
      // restores it.
      PortId = -1;
    }

    #endregion

    #region IOneClickPrintCatalogService.IOneClickPrintCatalogClient Members

    public void OpenCatalogResponse(int requestId, CoDIAException result, OneClickPrintCatalogHandle handle)
    {
      // The handle is stored before the sequence resumes, so the code continuing after the open
      // already sees it. ProgressNotification checks incoming handles against this value.
      OneClickPrintCatalogHandle = handle;
      CoRoutine.ContinueSequence(requestId, result, handle);
    }

    public void ResetStatusResponse(int requestId, CoDIAException result)
    {
      CoRoutine.ContinueSequence(requestId, result);
    }

    public void CloseCatalogResponse(int requestId, CoDIAException result)
    {
      // After closing, any progress notification that carries a non-null handle fails the handle
      // check.
      OneClickPrintCatalogHandle = null;
      CoRoutine.ContinueSequence(requestId, result);
    }

    public void ApplyConfigurationResponse(int requestId, CoDIAException result)
    {
      CoRoutine.ContinueSequence(requestId, result);
    }

    public void StatusChangedNotification(OneClickPrintCatalogHandle handle,
                                          OneClickPrintStatus status)
    {
      // The notification is not handled here; the handle and payload are passed through unchanged
      // as signal arguments.
      stateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, moduleId, this, StateMachineSignals.EventID.Signals.OneClickPrintCatalog.StatusChangedNotification, handle, status);
    }

    public void PrintCatalogChangedNotification(OneClickPrintCatalogHandle handle, OneClickPrintCatalog catalog)
    {
      stateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, moduleId, this, StateMachineSignals.EventID.Signals.OneClickPrintCatalog.PrintCatalogChangedNotification, handle, catalog);
    }

    public void ConfigurationChangedNotification(OneClickPrintCatalogHandle handle, PrintItemIdentifier printItemId, OneClickPrintConfiguration configuration)
    {
      stateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, moduleId, this, StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ConfigurationChangedNotification, handle, printItemId, configuration);
    }

    public delegate void ProgressNotificationHandler(OneClickPrintProgressInformation progressInformation);

    public void ProgressNotification(OneClickPrintCatalogHandle handle, OneClickPrintProgressInformation progressInformation)
    {
      // Progress for any handle other than the one recorded by the last open response violates
      // this precondition.
      DbC.Require(this, handle == OneClickPrintCatalogHandle, "The OneClickPrintCatalogHandle is not correct!");
  
      // If there are no subscribers, the progress information is dropped silently.
      if (this.OneClickPrintProgressNotification != null)
      {
        OneClickPrintProgressNotification(progressInformation);
      }
    }

    public event ProgressNotificationHandler OneClickPrintProgressNotification;

    #endregion

    #region Required services as interfaces

    public IOneClickPrintCatalogServer Server { get; private set; }

    #endregion

    #region Required services as data

    public OneClickPrintCatalogHandle OneClickPrintCatalogHandle { get; private set; }

    #endregion
    
    #region Port specific data

    public int PortId { get; private set; }

    /// <summary>
    /// Name of the module this service belongs to.
    /// </summary>
    public string LocalModuleName { get { return ModuleProperties.ModuleName; } }
    
    #endregion

    #region Initialization of data

    internal void InitializeOneClickPrintCatalogServer(IOneClickPrintCatalogServer server)
    {
      // The server may be assigned only once; a second call fails until Close resets it to null.
      DbC.Require(this, Server == null, "OneClickPrintCatalogServer already assigned.");
      Server = server;
    }
    
    internal void SetPortId(int portId)
    {
      DbC.Require(this, PortId == -1, "Port id is already initialized");
      PortId = portId;
    }

    #endregion

    #region Close specific data

    /// <summary>
    /// Resets only the server and the port id; the catalog handle and the progress subscribers are
    /// left as they are.
    /// </summary>
    internal void Close()
    {
      Server = null;
      PortId = -1;
    }
    
    #endregion
  }
}
