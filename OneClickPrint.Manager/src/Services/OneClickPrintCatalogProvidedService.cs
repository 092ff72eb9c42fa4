using CoDIA.Infrastructure;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.BasicDataTypes;
using CoDIA.Services.Implementation;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using OneClickPrintCatalogService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.StateMachineSignals;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services
{
    /// <summary>
    /// server part of OneClickPrintCatalogService
    /// </summary>
    public class OneClickPrintCatalogProvidedService : ServiceBase, OneClickPrintCatalogService.IOneClickPrintCatalogServer
    {
        /// <summary>
        /// connector to the state machines
        /// </summary>
        private readonly StateMachineConnector stateMachineConnector;

        /// <summary>
        /// constructs the provided service
        /// </summary>
        internal OneClickPrintCatalogProvidedService(StateMachineConnector connector)
        {
            DbC.RequireParameterNotNull(this, connector);
            this.stateMachineConnector = connector;
            this.Client = null;
        }

        /// <summary>
        /// called by the client to open a catalog
        /// </summary>
        public void OpenCatalogRequest(int requestId)
        {
            if (this.CatalogHandle == null)
            {
                this.CatalogHandle = new OCPCatalogHandle();
            }

            this.stateMachineConnector.SendSignalToStateMachine(
                StateMachineType.MainStateMachine,
                requestId,
                this,
                EventID.Signals.OneClickPrintCatalog.OpenCatalog.Request);
        }

        /// <summary>
        /// called by the client to close a catalog
        /// </summary>
        public void CloseCatalogRequest(int requestId, OneClickPrintCatalogService.OneClickPrintCatalogHandle handle)
        {
            this.CatalogHandle = null;

            this.stateMachineConnector.SendSignalToStateMachine(
                StateMachineType.InitializationStateMachine,
                requestId,
                this,
                EventID.Signals.OneClickPrintCatalog.CloseCatalog.Request,
                handle);
        }

        /// <summary>
        /// called by the client to reset a catalog or a PrintItem
        /// </summary>
        public void ResetStatusRequest(int requestId, OneClickPrintCatalogService.OneClickPrintCatalogHandle handle, PrintItemIdentifier printItemId)
        {
            this.stateMachineConnector.SendSignalToStateMachine(
                StateMachineType.InitializationStateMachine,
                requestId,
                this,
                EventID.Signals.OneClickPrintCatalog.ResetStatus.Request,
                handle,
                printItemId);
        }

        /// <summary>
        /// called by the client to apply a new configuration for the given catalog.
        /// </summary>
        public void ApplyConfigurationRequest(
            int requestId,
            OneClickPrintCatalogService.OneClickPrintCatalogHandle handle,
            PrintItemIdentifier printItemId,
            OneClickPrintConfiguration configuration)
        {
            this.stateMachineConnector.SendSignalToStateMachine(
                StateMachineType.InitializationStateMachine,
                requestId,
                this,
                EventID.Signals.OneClickPrintCatalog.ApplyConfiguration.Request,
                handle, 
                printItemId, 
                configuration);
        }

        /// <summary>
        /// gets the current handle of the catalog.
        /// Can be null in the case no catalog is open at the moment.
        /// </summary>
        public OCPCatalogHandle CatalogHandle
        {
            get;
            private set;
        }

        /// <summary>
        /// gets the client part of this service
        /// </summary>
        public OneClickPrintCatalogService.IOneClickPrintCatalogClient Client
        {
            get;
            private set;
        }

        /// <summary>
        /// initializes the client
        /// </summary>
        internal void InitializeOneClickPrintCatalogClient(OneClickPrintCatalogService.IOneClickPrintCatalogClient client)
        {
            DbC.Require(this, this.Client == null, "OneClickPrintCatalogClient already assigned.");
            this.Client = client;
        }
    }
}
