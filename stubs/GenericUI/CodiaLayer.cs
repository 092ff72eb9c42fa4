// Stand-in for ZenbeFen GenericUI's CoDIA layer of the DTM bridge, written from how the OneClickPrint GUI calls
// it: the control port a GUI module's main port derives from (the runtime makes a [ControlPort] class as the module's
// main port and connects the services it requires), the aliases of the services every control port requires, and the
// bridge that hands the port, the host's resource manager, the function manager's function service and the UI thread
// to the GUI's controls. Opening the bridge activates the port; deactivating the module then deactivates the port.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Localization;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;
using CoDIA.Services.Implementation.Clients.Application.UserInteraction.FunctionExecutionService;
using ZenbeFen.Frameworks.GenericUI.DtmBridge.CoDIA.CodiaLayer;
using ZenbeFen.Frameworks.GenericUI.EddDataTypes;
using ZenbeFen.Frameworks.GenericUI.Presentation.CoDIA;

namespace ZenbeFen.Frameworks.GenericUI.EddDataTypes
{
    /// <summary>How a GUI accesses the device's data.</summary>
    public enum EddAccessType { Read, Read_Write }
}

namespace ZenbeFen.Frameworks.GenericUI.DtmBridge.CoDIA.CodiaLayer
{
    /// <summary>Marks a GUI module's control port; the runtime makes it as the module's main port.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ControlPortAttribute : StaticMainPortAttribute { }

    /// <summary>The aliases under which a control port requires the device data, messaging and the function manager.</summary>
    public class CodiaDefaultServicesMapping
    {
        public CodiaDefaultServicesMapping(string dataAccessAlias, string messagingAlias, string functionExecutionAlias, string functionSubscriptionAlias)
        {
            FunctionExecutionAlias = functionExecutionAlias;
        }

        public string FunctionExecutionAlias { get; private set; }
    }

    /// <summary>
    /// The main port of a GUI module. It requires the function manager's function service under the mapping's alias
    /// and hands the manager its own function client. The port is active while a bridge is open on it.
    /// </summary>
    public abstract class CodiaControlPort : MainPortBase
    {
        private readonly CodiaDefaultServicesMapping mapping;
        private bool active;

        protected CodiaControlPort(CodiaDefaultServicesMapping mapping) { this.mapping = mapping; }

        protected virtual EddAccessType DtmDataAccessType { get { return EddAccessType.Read; } }

        internal FunctionExecutionClient FunctionManagerClient { get; private set; }
        internal IFunctionExecutionServer FunctionManagerServer { get; private set; }

        protected override void Initialize()
        {
            FunctionManagerClient = new FunctionExecutionClient();
            StatemachineContribution.ModuleActivateRequest += id => StatemachineContribution.ModuleActivateResponse(id, CoDIAException.Success);
            StatemachineContribution.ModuleDeactivateRequest += Deactivate;
        }

        protected override void InitializeServicesRequest(RequiredServices requiredServices)
        {
            FunctionManagerServer = (IFunctionExecutionServer)requiredServices.GetService(mapping.FunctionExecutionAlias, typeof(IFunctionExecutionServer));
            InitializeServicesResponse();
        }

        public override IAbstractClient GetServiceClient(string portAliasName, Type requestedService)
        {
            return portAliasName == mapping.FunctionExecutionAlias && requestedService == typeof(IFunctionExecutionServer) ? FunctionManagerClient : null;
        }

        /// <summary>The port becomes active; the activation ends when the context is continued (here at once).</summary>
        protected virtual void OnPortActivate(SequenceContext activationSequenceContext)
        {
            CoRoutine.ContinueSequence(activationSequenceContext.RequestIdentifier);
        }

        /// <summary>The port is deactivated; the module's deactivation ends when the context is continued.</summary>
        protected virtual void OnPortDeactivate(SequenceContext deactivationSequenceContext)
        {
            CoRoutine.ContinueSequence(deactivationSequenceContext.RequestIdentifier);
        }

        /// <summary>Ends the given child on the CoDIA thread, so that its parent goes on there.</summary>
        public void Sequence_SwitchToCoDIAThread(SequenceContext context)
        {
            CoDIAThread.Post(() => CoRoutine.ContinueSequence(context.Parent.RequestIdentifier));
        }

        internal void Activate()
        {
            active = true;
            Run(OnPortActivate, null);
        }

        private void Deactivate(int requestId)
        {
            Action<CoDIAException> answer = result => StatemachineContribution.ModuleDeactivateResponse(requestId, result);
            if (!active)
            {
                answer(CoDIAException.Success);
                return;
            }
            active = false;
            Run(OnPortDeactivate, answer);
        }

        /// <summary>Runs the step as a sequence that waits until the step's context is continued.</summary>
        private void Run(Action<SequenceContext> step, Action<CoDIAException> done)
        {
            var context = new SequenceContext();
            context.ContextInformation.SequenceFunction = c =>
            {
                if (c.ExecutionPosition == 0)
                {
                    step(c);
                    c.Yield();
                    if (c.WaitForResponse(1)) return;
                    c.BreakAfterYield = true;
                }
                done?.Invoke(c.ExecutionResult.Result.ResponseCode);
            };
            CoRoutine.ExecuteSequence(context, new object[0]);
        }
    }
}

namespace ZenbeFen.Frameworks.GenericUI.Presentation.CoDIA
{
    /// <summary>The DTM's user interface: its thread, on which the controls are changed.</summary>
    public class CodiaDtmUserInterface
    {
        public CodiaDtmUserInterface(ISynchronizeInvoke userInterfaceThread) { SynchronizeInvoke = new OrderedInvoke(userInterfaceThread); }
        public ISynchronizeInvoke SynchronizeInvoke { get; private set; }
    }

    /// <summary>
    /// Runs the calls on the user interface thread one after another in the order they were made, also when a call lets
    /// the window handle its messages meanwhile (Mono's WinForms does, e.g. while it destroys a window): the calls made
    /// later then wait until that call has ended.
    /// </summary>
    internal class OrderedInvoke : ISynchronizeInvoke
    {
        private readonly ISynchronizeInvoke thread;
        private readonly Queue<Action> calls = new Queue<Action>();
        private bool running;

        public OrderedInvoke(ISynchronizeInvoke thread) { this.thread = thread; }

        public bool InvokeRequired { get { return thread.InvokeRequired; } }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            lock (calls) calls.Enqueue(() => method.DynamicInvoke(args));
            return thread.BeginInvoke((Action)RunCalls, null);
        }

        public object EndInvoke(IAsyncResult result) { return thread.EndInvoke(result); }

        public object Invoke(Delegate method, object[] args) { return thread.Invoke(method, args); }

        private void RunCalls()
        {
            if (running) return;
            running = true;
            try
            {
                while (true)
                {
                    Action call;
                    lock (calls)
                    {
                        if (calls.Count == 0) return;
                        call = calls.Dequeue();
                    }
                    call();
                }
            }
            finally { running = false; }
        }
    }
}

namespace ZenbeFen.Frameworks.GenericUI.DtmBridge.CoDIA
{
    /// <summary>A function service: the client that gets its answers and the server it asks.</summary>
    public class CodiaFunctionExecutionService
    {
        public CodiaFunctionExecutionService(FunctionExecutionClient client, IFunctionExecutionServer server) { Client = client; Server = server; }
        public FunctionExecutionClient Client { get; private set; }
        public IFunctionExecutionServer Server { get; private set; }
    }

    /// <summary>The services the bridge offers its controls.</summary>
    public class CodiaServiceManager
    {
        public CodiaServiceManager(CodiaFunctionExecutionService functionExecutionService) { FunctionExecutionService = functionExecutionService; }
        public CodiaFunctionExecutionService FunctionExecutionService { get; private set; }
    }

    /// <summary>The bridge between a GUI's controls and its CoDIA module: made by the host once the controls exist, it activates the port.</summary>
    public class CodiaDtmBridge
    {
        public CodiaDtmBridge(CodiaControlPort controlPort, ISynchronizeInvoke userInterfaceThread)
        {
            ControlPort = controlPort;
            ResourceManager = controlPort.ResourceManager;
            ServiceManager = new CodiaServiceManager(new CodiaFunctionExecutionService(controlPort.FunctionManagerClient, controlPort.FunctionManagerServer));
            DtmUserInterface = new CodiaDtmUserInterface(userInterfaceThread);
            controlPort.Activate();
        }

        public CodiaControlPort ControlPort { get; private set; }
        public IResourceManager ResourceManager { get; private set; }
        public CodiaServiceManager ServiceManager { get; private set; }
        public CodiaDtmUserInterface DtmUserInterface { get; private set; }
    }
}
