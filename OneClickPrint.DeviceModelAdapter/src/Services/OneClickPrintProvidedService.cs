/*
 * Receives the host's OneClickPrint requests and forwards each one as a signal to the print state
 * machine through the shared connector. Each request method packs its arguments into an object
 * array and tags the signal with the request id and with this service as sender. It then returns
 * without a result of its own. The client given at construction is kept for other parts of the
 * module through the Client property.
 */
using System;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Services.Implementation;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Services
{
    /// <summary>
    /// Server implementation of the OneClickPrint service.
    /// </summary>
    public class OneClickPrintProvidedService : ServiceBase, IOneClickPrintServer
    {
        /// <summary>
        /// The client interface to the OneClickPrint service.
        /// </summary>
        private readonly IOneClickPrintClient client;

        /// <summary>
        /// Reference to the state machine connector.
        /// </summary>
        private readonly StateMachineConnector stateMachineConnector;

        /// <summary>
        /// Initializes a new instance of the OneClickPrintProvidedService class.
        /// </summary>
        /// <param name="connector">The state machine connector to use for routing messages.</param>
        /// <param name="client">The client interface to the OneClickPrint service.</param>
        internal OneClickPrintProvidedService(StateMachineConnector connector, IOneClickPrintClient client)
        {
            // Both arguments are checked through DbC before being stored, so the request methods
            // can use the connector without a null check.
            DbC.RequireParameterNotNull(this, connector);
            DbC.RequireParameterNotNull(this, client);

            this.stateMachineConnector = connector;
            this.client = client;
        }

        /// <summary>
        /// Gets the client interface to the OneClickPrint service.
        /// </summary>
        /// <value>The client OneClickPrint interface.</value>
        internal IOneClickPrintClient Client
        {
            get { return this.client; }
        }

        /// <summary>
        /// Prepare print request.
        /// </summary>
        /// <param name="requestId">
        /// The request id.
        /// </param>
        /// <param name="printItemId">
        /// The print item id.
        /// </param>
        public void PreparePrintRequest(System.Int32 requestId, ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.PrintItemIdentifier printItemId)
        {
            // The print item identifier travels as the only element of the argument array, while
            // the request id is passed as its own argument rather than inside the array.
            this.stateMachineConnector.SendSignalToStateMachine(
                StateMachineType.PrintStateMachine,
                requestId,
                this,
                StateMachines.StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PreparePrint.Request,
                new object[] { printItemId });
        }

        /// <summary>
        ///  Print requested pages.
        /// </summary>
        /// <param name="requestId">
        /// The request id.
        /// </param>
        /// <param name="handle">
        /// The print item data handle.
        /// </param>
        /// <param name="nextPage">
        /// Requested page range.
        /// </param>
        public void PrintNextPageRequest(System.Int32 requestId, ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService.OneClickPrintHandle handle, ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService.OneClickPrintPage nextPage)
        {
            // The handle comes first and the page second in the array. The receiving state machine
            // reads them by position, so their order is part of the signal's meaning.
            this.stateMachineConnector.SendSignalToStateMachine(
                StateMachineType.PrintStateMachine,
                requestId,
                this,
                StateMachines.StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request,
                new object[] { handle, nextPage });
        }

        /// <summary>
        /// Cancel requested print request.
        /// </summary>
        /// <param name="requestId">
        /// The request id.
        /// </param>
        /// <param name="handle">
        /// The print item data handle.
        /// </param>
        public void CancelRequest(System.Int32 requestId, ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService.OneClickPrintHandle handle)
        {
            // Cancel sends only the handle, in element 0, to the same print state machine that
            // receives the prepare and next-page requests.
            this.stateMachineConnector.SendSignalToStateMachine(
                StateMachineType.PrintStateMachine,
                requestId,
                this,
                StateMachines.StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.Cancel.Request,
                new object[] { handle });
        }
    }
}
