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
    public class ModuleClient : IOneClickPrintCatalogClient, IOneClickPrintClient
    {
        public readonly List<Tuple<string, object[]>> Calls = new List<Tuple<string, object[]>>();
        public IOneClickPrintCatalogServer Catalog;
        public IOneClickPrintServer Print;
        public ApplicationServer Server;
        private int lastRequest;

        public static ModuleClient Connect(string alias, string configurationFile = "ApplicationServerConf.xml")
        {
            var client = new ModuleClient { Server = Host.Start(configurationFile) };
            int port = client.Server.OpenPort("OneClickPrint.Manager", alias);
            client.Catalog = (IOneClickPrintCatalogServer)client.Server.GetService(port, typeof(IOneClickPrintCatalogServer), client);
            client.Print = (IOneClickPrintServer)client.Server.GetService(port, typeof(IOneClickPrintServer), client);
            return client;
        }

        /// <summary>Sends a request with a new id and waits until all it set off has run; returns the id.</summary>
        public int Send(Action<int> request)
        {
            int id = ++lastRequest;
            request(id);
            Assert.True(CoDIAThread.WaitIdle());
            return id;
        }

        public object[] Last(string name) { return Calls.Last(c => c.Item1 == name).Item2; }
        public IEnumerable<object[]> All(string name) { return Calls.Where(c => c.Item1 == name).Select(c => c.Item2); }

        public OneClickPrintCatalogHandle OpenCatalog()
        {
            Send(id => Catalog.OpenCatalogRequest(id));
            return (OneClickPrintCatalogHandle)Last("OpenCatalogResponse")[2];
        }

        public OneClickPrintCatalog CurrentCatalog { get { return (OneClickPrintCatalog)Last("PrintCatalogChangedNotification")[1]; } }

        /// <summary>The last status notified for the item.</summary>
        public PrintStatus StatusOf(PrintItemIdentifier id)
        {
            return All("StatusChangedNotification").Select(a => (OneClickPrintStatus)a[1]).Last(s => s.PrintItemIdentifier == id).Status;
        }

        private void Record(string name, params object[] args) { lock (Calls) Calls.Add(Tuple.Create(name, args)); }

        public void OpenCatalogResponse(int requestId, CoDIAException result, OneClickPrintCatalogHandle handle) { Record("OpenCatalogResponse", requestId, result, handle); }
        public void CloseCatalogResponse(int requestId, CoDIAException result) { Record("CloseCatalogResponse", requestId, result); }
        public void ResetStatusResponse(int requestId, CoDIAException result) { Record("ResetStatusResponse", requestId, result); }
        public void ApplyConfigurationResponse(int requestId, CoDIAException result) { Record("ApplyConfigurationResponse", requestId, result); }
        public void PrintCatalogChangedNotification(OneClickPrintCatalogHandle handle, OneClickPrintCatalog catalog) { Record("PrintCatalogChangedNotification", handle, catalog); }
        public void StatusChangedNotification(OneClickPrintCatalogHandle handle, OneClickPrintStatus status) { Record("StatusChangedNotification", handle, status); }
        public void ConfigurationChangedNotification(OneClickPrintCatalogHandle handle, PrintItemIdentifier id, OneClickPrintConfiguration configuration) { Record("ConfigurationChangedNotification", handle, id, configuration); }
        public void ProgressNotification(OneClickPrintCatalogHandle handle, OneClickPrintProgressInformation progress) { Record("ProgressNotification", handle, progress); }
        public void PreparePrintResponse(int requestId, CoDIAException result, OneClickPrintHandle handle) { Record("PreparePrintResponse", requestId, result, handle); }
        public void PrintNextPageResponse(int requestId, CoDIAException result) { Record("PrintNextPageResponse", requestId, result); }
        public void CancelResponse(int requestId, CoDIAException result) { Record("CancelResponse", requestId, result); }
        public void PrintPreparingFinishedNotification(OneClickPrintHandle handle, CoDIAException result) { Record("PrintPreparingFinishedNotification", handle, result); }
        public void PagePrintedNotification(OneClickPrintHandle handle, CoDIAException result, OneClickPrintSequenceInformation info) { Record("PagePrintedNotification", handle, result, info); }
        public void PrintFinishedNotification(OneClickPrintHandle handle, CoDIAException result) { Record("PrintFinishedNotification", handle, result); }
    }
}
