// Shared OneClickPrint contracts: the ready-made catalog client for a GUI. Responses resume the sequence
// that waits on the request id; notifications are raised as events (on the CoDIA thread).
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Implementation;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using CatalogService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.Implementation.Clients.OneClickPrintCatalogService
{
    /// <summary>Typed responses of <see cref="OneClickPrintCatalogClient"/>.</summary>
    public static class OneClickPrintCatalogClientData
    {
        /// <summary>The answer to OpenCatalogRequest, with the handle of the opened catalog.</summary>
        public class OpenCatalogResponse : AsyncResult
        {
            /// <summary>
            /// Hands the handle to the base AsyncResult as well as keeping it here, so the sequence
            /// resumed by OpenCatalogResponse can read it from the typed Handle property.
            /// </summary>
            public OpenCatalogResponse(int requestId, CoDIAException result, CatalogService.OneClickPrintCatalogHandle handle)
                : base(requestId, result, handle)
            {
                Handle = handle;
            }

            /// <summary>
            /// Set only by the constructor. It holds whatever handle the server sent, including
            /// null.
            /// </summary>
            public CatalogService.OneClickPrintCatalogHandle Handle { get; private set; }
        }
    }

    /// <summary>Client of a catalog server, for a GUI.</summary>
    public class OneClickPrintCatalogClient : ServiceBase, CatalogService.IOneClickPrintCatalogClient
    {
        /// <summary>
        /// Each handler gets the handle as its first argument, so a GUI can tell which opened
        /// catalog a notification belongs to.
        /// </summary>
        public delegate void PrintCatalogChangedEventHandler(CatalogService.OneClickPrintCatalogHandle handle,
                                                             CatalogService.OneClickPrintCatalog catalog);

        public delegate void StatusChangedEventHandler(CatalogService.OneClickPrintCatalogHandle handle,
                                                       CatalogService.OneClickPrintStatus status);

        public delegate void ProgressEventHandler(CatalogService.OneClickPrintCatalogHandle handle,
                                                  OneClickPrintProgressInformation progressInformation);

        public delegate void ConfigurationChangedEventHandler(CatalogService.OneClickPrintCatalogHandle handle,
                                                              PrintItemIdentifier printItemId,
                                                              OneClickPrintConfiguration configuration);

        /// <summary>
        /// Raised only by PrintCatalogChangedNotification. With no subscriber, the catalog sent by
        /// the server is dropped.
        /// </summary>
        public event PrintCatalogChangedEventHandler PrintCatalogChanged;

        public event StatusChangedEventHandler StatusChanged;

        public event ProgressEventHandler Progress;

        public event ConfigurationChangedEventHandler ConfigurationChanged;

        #region IOneClickPrintCatalogClient Members

        /// <summary>
        /// Only this response carries a payload, so it is wrapped in the typed result. The waiting
        /// sequence receives the handle together with the request id and the error.
        /// </summary>
        public void OpenCatalogResponse(int requestId, CoDIAException result, CatalogService.OneClickPrintCatalogHandle handle)
        {
            CoRoutine.ContinueSequence(new OneClickPrintCatalogClientData.OpenCatalogResponse(requestId, result, handle));
        }

        /// <summary>
        /// This response has nothing beyond the error, so the request id and result are passed
        /// straight to the waiting sequence. Reset and apply responses work the same way.
        /// </summary>
        public void CloseCatalogResponse(int requestId, CoDIAException result)
        {
            CoRoutine.ContinueSequence(requestId, result);
        }

        public void ResetStatusResponse(int requestId, CoDIAException result)
        {
            CoRoutine.ContinueSequence(requestId, result);
        }

        public void ApplyConfigurationResponse(int requestId, CoDIAException result)
        {
            CoRoutine.ContinueSequence(requestId, result);
        }

        public void PrintCatalogChangedNotification(CatalogService.OneClickPrintCatalogHandle handle, CatalogService.OneClickPrintCatalog catalog)
        {
            // Copying the event into a local first means that a handler removed between the null
            // test and the call cannot leave a null delegate to be invoked. Each notification
            // below follows this pattern.
            PrintCatalogChangedEventHandler handler = PrintCatalogChanged;
            if (handler != null)
                handler(handle, catalog);
        }

        public void StatusChangedNotification(CatalogService.OneClickPrintCatalogHandle handle, CatalogService.OneClickPrintStatus status)
        {
            StatusChangedEventHandler handler = StatusChanged;
            if (handler != null)
                handler(handle, status);
        }

        /// <summary>
        /// The arguments arrive as handle, item id, configuration. The GUI control delegate
        /// ConfigurationChangedHandler takes them in another order, configuration first and then
        /// item id, so keep them apart when wiring one to the other.
        /// </summary>
        public void ConfigurationChangedNotification(CatalogService.OneClickPrintCatalogHandle handle, PrintItemIdentifier printItemId,
                                                     OneClickPrintConfiguration configuration)
        {
            ConfigurationChangedEventHandler handler = ConfigurationChanged;
            if (handler != null)
                handler(handle, printItemId, configuration);
        }

        /// <summary>
        /// Progress is passed through unchanged and not stored. A subscriber that attaches later
        /// sees only later progress notifications.
        /// </summary>
        public void ProgressNotification(CatalogService.OneClickPrintCatalogHandle handle, OneClickPrintProgressInformation progressInformation)
        {
            ProgressEventHandler handler = Progress;
            if (handler != null)
                handler(handle, progressInformation);
        }

        #endregion
    }
}
