/*
 * Turns each catalog request from a client into a signal for the initialization state machine and
 * returns without replying. The service passes itself as the signal sender, and the request id
 * becomes the signal identifier. The state machine's action layer casts the sender back to this
 * type and answers the client through the Client property, using that same identifier. Which
 * answer the client gets depends on the machine's state: while idle, close, reset and apply
 * requests get an invalid-handle error.
 */
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.StateMachineSignals;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Services.Implementation;
using OneClickPrintCatalogService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Services
{
	public class OneClickPrintCatalogProvidedService : ServiceBase, OneClickPrintCatalogService.IOneClickPrintCatalogServer, global::CoDIA.Services.AbstractService.IAbstractServer
	{
		/// <summary>
		/// Callback target for every response and notification sent to this client.
		/// </summary>
		private readonly OneClickPrintCatalogService.IOneClickPrintCatalogClient client;

		private readonly StateMachineConnector stateMachineConnector;

		internal OneClickPrintCatalogService.IOneClickPrintCatalogClient Client
		{
			get
			{
				return client;
			}
		}

		/// <summary>
		/// Both arguments must be non-null, or the design-by-contract check fails.
		/// </summary>
		internal OneClickPrintCatalogProvidedService(StateMachineConnector connector, OneClickPrintCatalogService.IOneClickPrintCatalogClient client)
		{
			DbC.RequireParameterNotNull(this, connector);
			DbC.RequireParameterNotNull(this, client);
			stateMachineConnector = connector;
			this.client = client;
		}

		/// <summary>
		/// The open response comes later through Client, not from this call.
		/// </summary>
		public void OpenCatalogRequest(int requestId)
		{
			stateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, requestId, this, Signals.OneClickPrintPort.OneClickPrintCatalogService.OpenCatalog.Request);
		}

		public void CloseCatalogRequest(int requestId, OneClickPrintCatalogService.OneClickPrintCatalogHandle handle)
		{
			stateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, requestId, this, Signals.OneClickPrintPort.OneClickPrintCatalogService.CloseCatalog.Request, handle);
		}

		public void ResetStatusRequest(int requestId, OneClickPrintCatalogService.OneClickPrintCatalogHandle handle, PrintItemIdentifier printItemId)
		{
			stateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, requestId, this, Signals.OneClickPrintPort.OneClickPrintCatalogService.ResetStatus.Request, handle, printItemId);
		}

		public void ApplyConfigurationRequest(int requestId, OneClickPrintCatalogService.OneClickPrintCatalogHandle handle, PrintItemIdentifier printItemId, OneClickPrintConfiguration configuration)
		{
			// Argument order matters: the apply-configuration sequence requires exactly three
			// arguments, checked by type as handle, item id, then configuration.
			stateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, requestId, this, Signals.OneClickPrintPort.OneClickPrintCatalogService.ApplyConfiguration.Request, handle, printItemId, configuration);
		}
	}
}
