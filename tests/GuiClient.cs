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
    public class GuiClient : RecordingClient, IFunctionExecutionClient
    {
        public ApplicationServer Server;
        public IFunctionExecutionServer Functions;
        public IOneClickPrintCatalogServer Catalog;
        public OneClickPrintCatalogHandle Handle;
        /// <summary>Runs on the CoDIA thread when a function's invocation is answered.</summary>
        public Action<FunctionInstanceHandle> OnInvoked;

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

        /// <summary>
        /// Invokes a function; returns the result it finished with, or null if it has not finished once all it set off
        /// has run and the caller does not wait until it has finished.
        /// </summary>
        public CoDIAException Invoke(string function, FunctionParameters parameters = null, bool untilFinished = true)
        {
            int finished = All("FunctionFinishedNotification").Count();
            Send(id => Functions.InvokeFunctionRequest(id, new FunctionIdentifier(function, 0, null, null), parameters));
            Assert.True(Result(Last("InvokeFunctionResponse")).IsSuccess(), function + " was not accepted");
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
            return StatusOf(item.PrintItemId);
        }

        /// <summary>The last configuration notified for the item.</summary>
        public OneClickPrintConfiguration ConfigurationOf(OneClickPrintItem item)
        {
            return (OneClickPrintConfiguration)All("ConfigurationChangedNotification").Last(a => (PrintItemIdentifier)a[1] == item.PrintItemId)[2];
        }

        public CoDIAException Apply(OneClickPrintItem item, OneClickPrintConfiguration configuration)
        {
            Send(id => Catalog.ApplyConfigurationRequest(id, Handle, item.PrintItemId, configuration));
            return Result(Last("ApplyConfigurationResponse"));
        }

        public void InvokeFunctionResponse(int requestId, CoDIAException result, FunctionInstanceHandle handle)
        {
            Record("InvokeFunctionResponse", requestId, result, handle);
            OnInvoked?.Invoke(handle);
        }
        public void FunctionFinishedNotification(CoDIAException error, FunctionInstanceHandle handle, FunctionResult result) { Record("FunctionFinishedNotification", error, handle, result); }
        public void CancelResponse(int requestId, CoDIAException result, FunctionInstanceHandle handle) { Record("CancelResponse", requestId, result, handle); }
        public void ProgressNotification(FunctionInstanceHandle handle, LocalizedStringValue text, uint percent) { Record("FunctionProgressNotification", handle, text, percent); }
    }
}
