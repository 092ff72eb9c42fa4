/*
 * Stands in for the Manager towards a single module. Connect starts a runtime, opens a port under
 * the Manager's component name for the given alias, and fetches the port's catalog and print
 * servers with itself as the callback client. Every print and catalog callback is recorded through
 * the base class, so tests read the answers with Last after Send has waited for the runtime to go
 * idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Runtime;
using Xunit;
using OneClickPrint.Example;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;

namespace OneClickPrint.Tests
{
    /// <summary>Acts as the Manager towards one module: opens its port through the runtime and records what it answers.</summary>
    public class ModuleClient : RecordingClient, IOneClickPrintClient
    {
        /// <summary>
        /// Set by Connect; a client created any other way has these fields null.
        /// </summary>
        public IOneClickPrintCatalogServer Catalog;
        public IOneClickPrintServer Print;
        public ApplicationServer Server;

        public static ModuleClient Connect(string alias, string configurationFile = "ApplicationServerConf.xml")
        {
            // Each Connect starts a runtime of its own from the configuration file, so two clients
            // in one test talk to separate runtimes.
            var client = new ModuleClient { Server = Host.Start(configurationFile) };
            // The alias chooses which module sits behind the port.
            int port = client.Server.OpenPort("OneClickPrint.Manager", alias);
            // Passing the client itself routes the module's responses and notifications into the
            // recorded calls.
            client.Catalog = (IOneClickPrintCatalogServer)client.Server.GetService(port, typeof(IOneClickPrintCatalogServer), client);
            client.Print = (IOneClickPrintServer)client.Server.GetService(port, typeof(IOneClickPrintServer), client);
            return client;
        }

        public OneClickPrintCatalogHandle OpenCatalog()
        {
            Send(id => Catalog.OpenCatalogRequest(id));
            // The handle is element 2 of the newest OpenCatalogResponse; Last throws if no such
            // response was recorded.
            return (OneClickPrintCatalogHandle)Last("OpenCatalogResponse")[2];
        }

        /// <summary>
        /// Arguments are stored in parameter order, so element 1 is the result in responses and
        /// element 2 is the print handle or the sequence information.
        /// </summary>
        public void PreparePrintResponse(int requestId, CoDIAException result, OneClickPrintHandle handle) { Record("PreparePrintResponse", requestId, result, handle); }
        public void PrintNextPageResponse(int requestId, CoDIAException result) { Record("PrintNextPageResponse", requestId, result); }
        public void CancelResponse(int requestId, CoDIAException result) { Record("CancelResponse", requestId, result); }
        public void PrintPreparingFinishedNotification(OneClickPrintHandle handle, CoDIAException result) { Record("PrintPreparingFinishedNotification", handle, result); }
        public void PagePrintedNotification(OneClickPrintHandle handle, CoDIAException result, OneClickPrintSequenceInformation info) { Record("PagePrintedNotification", handle, result, info); }
        public void PrintFinishedNotification(OneClickPrintHandle handle, CoDIAException result) { Record("PrintFinishedNotification", handle, result); }
    }
}
