using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Runtime;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;
using OneClickPrint.Example;
using Xunit;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;

namespace OneClickPrint.Tests
{
    /// <summary>Acts as the GUI towards the Manager: opens its UserInterfacePort through the runtime and records what it answers.</summary>
    public class GuiClient : IFunctionExecutionClient, IOneClickPrintCatalogClient
    {
        public readonly List<Tuple<string, object[]>> Calls = new List<Tuple<string, object[]>>();
        public ApplicationServer Server;
        public IFunctionExecutionServer Functions;
        public IOneClickPrintCatalogServer Catalog;
        public OneClickPrintCatalogHandle Handle;
        /// <summary>Runs on the CoDIA thread when a function's invocation is answered.</summary>
        public Action<FunctionInstanceHandle> OnInvoked;
        private int lastRequest;

        public static GuiClient Connect(string configuration)
        {
            var client = new GuiClient { Server = Host.Start(configuration) };
            client.Server.Connect("OneClickPrint.Gui", "OneClickPrintPort", "OneClickPrint.Manager", "PORT_FUNCTIONEXECUTION");
            int port = client.Server.OpenPort("OneClickPrint.Gui", "OneClickPrintPort");
            client.Functions = (IFunctionExecutionServer)client.Server.GetService(port, typeof(IFunctionExecutionServer), client);
            client.Catalog = (IOneClickPrintCatalogServer)client.Server.GetService(port, typeof(IOneClickPrintCatalogServer), client);
            return client;
        }

        /// <summary>Connects, initializes the Manager and opens its catalog, as the GUI does at start.</summary>
        public static GuiClient Open(string configuration)
        {
            GuiClient gui = Connect(configuration);
            gui.Invoke("Initialize", null, false);
            gui.Send(id => gui.Catalog.OpenCatalogRequest(id));
            gui.Handle = (OneClickPrintCatalogHandle)gui.Last("OpenCatalogResponse")[2];
            Assert.True(gui.WaitFinished(1).IsSuccess());
            return gui;
        }

        /// <summary>Sends a request with a new id and waits until all it set off has run.</summary>
        public int Send(Action<int> request)
        {
            int id = ++lastRequest;
            request(id);
            Assert.True(CoDIAThread.WaitIdle(60000));
            return id;
        }

        /// <summary>
        /// Invokes a function; returns the result it finished with, or null if it has not finished once all it set off
        /// has run and the caller does not wait until it has finished.
        /// </summary>
        public CoDIAException Invoke(string function, FunctionParameters parameters = null, bool untilFinished = true)
        {
            int finished = All("FunctionFinishedNotification").Count();
            Send(id => Functions.InvokeFunctionRequest(id, new FunctionIdentifier(function, 0, null, null), parameters));
            Assert.True(((CoDIAException)Last("InvokeFunctionResponse")[1]).IsSuccess(), function + " was not accepted");
            return untilFinished ? WaitFinished(finished + 1) : All("FunctionFinishedNotification").Skip(finished).Select(a => (CoDIAException)a[0]).FirstOrDefault();
        }

        /// <summary>Waits until the given number of functions has finished (modules may wait on timers); returns the last result.</summary>
        public CoDIAException WaitFinished(int count)
        {
            for (int i = 0; i < 600 && All("FunctionFinishedNotification").Count() < count; i++)
            {
                Thread.Sleep(100);
                CoDIAThread.WaitIdle();
            }
            return (CoDIAException)Last("FunctionFinishedNotification")[0];
        }

        public object[] Last(string name) { lock (Calls) return Calls.Last(c => c.Item1 == name).Item2; }
        public IEnumerable<object[]> All(string name) { lock (Calls) return Calls.Where(c => c.Item1 == name).Select(c => c.Item2).ToList(); }

        public OneClickPrintCatalog CurrentCatalog { get { return (OneClickPrintCatalog)Last("PrintCatalogChangedNotification")[1]; } }
        public OneClickPrintItem Root { get { return CurrentCatalog.RootPrintItem.Single(); } }

        /// <summary>The item of the current catalog with the name, at any depth.</summary>
        public OneClickPrintItem Item(string name)
        {
            var items = new List<OneClickPrintItem>();
            Action<OneClickPrintItem> add = null;
            add = i => { items.Add(i); foreach (OneClickPrintItem c in i.Children) add(c); };
            add(Root);
            return items.Single(i => i.Name.DefaultText == name);
        }

        /// <summary>The last status notified for the item.</summary>
        public PrintStatus StatusOf(OneClickPrintItem item)
        {
            return All("StatusChangedNotification").Select(a => (OneClickPrintStatus)a[1]).Last(s => s.PrintItemIdentifier == item.PrintItemId).Status;
        }

        /// <summary>The last configuration notified for the item.</summary>
        public OneClickPrintConfiguration ConfigurationOf(OneClickPrintItem item)
        {
            return (OneClickPrintConfiguration)All("ConfigurationChangedNotification").Last(a => (PrintItemIdentifier)a[1] == item.PrintItemId)[2];
        }

        public CoDIAException Apply(OneClickPrintItem item, OneClickPrintConfiguration configuration)
        {
            Send(id => Catalog.ApplyConfigurationRequest(id, Handle, item.PrintItemId, configuration));
            return (CoDIAException)Last("ApplyConfigurationResponse")[1];
        }

        private void Record(string name, params object[] args) { lock (Calls) Calls.Add(Tuple.Create(name, args)); }

        public void InvokeFunctionResponse(int requestId, CoDIAException result, FunctionInstanceHandle handle)
        {
            Record("InvokeFunctionResponse", requestId, result, handle);
            OnInvoked?.Invoke(handle);
        }
        public void FunctionFinishedNotification(CoDIAException error, FunctionInstanceHandle handle, FunctionResult result) { Record("FunctionFinishedNotification", error, handle, result); }
        public void CancelResponse(int requestId, CoDIAException result, FunctionInstanceHandle handle) { Record("CancelResponse", requestId, result, handle); }
        public void ProgressNotification(FunctionInstanceHandle handle, LocalizedStringValue text, uint percent) { Record("FunctionProgressNotification", handle, text, percent); }
        public void OpenCatalogResponse(int requestId, CoDIAException result, OneClickPrintCatalogHandle handle) { Record("OpenCatalogResponse", requestId, result, handle); }
        public void CloseCatalogResponse(int requestId, CoDIAException result) { Record("CloseCatalogResponse", requestId, result); }
        public void ResetStatusResponse(int requestId, CoDIAException result) { Record("ResetStatusResponse", requestId, result); }
        public void ApplyConfigurationResponse(int requestId, CoDIAException result) { Record("ApplyConfigurationResponse", requestId, result); }
        public void PrintCatalogChangedNotification(OneClickPrintCatalogHandle handle, OneClickPrintCatalog catalog) { Record("PrintCatalogChangedNotification", handle, catalog); }
        public void StatusChangedNotification(OneClickPrintCatalogHandle handle, OneClickPrintStatus status) { Record("StatusChangedNotification", handle, status); }
        public void ConfigurationChangedNotification(OneClickPrintCatalogHandle handle, PrintItemIdentifier id, OneClickPrintConfiguration configuration) { Record("ConfigurationChangedNotification", handle, id, configuration); }
        public void ProgressNotification(OneClickPrintCatalogHandle handle, OneClickPrintProgressInformation progress) { Record("ProgressNotification", handle, progress); }
    }
}
