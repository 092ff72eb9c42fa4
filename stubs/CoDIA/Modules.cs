// Stand-in for the CoDIA module model (main ports, dynamic ports, required and provided services, activation) and
// for the host's application server that starts the configured modules, opens ports between them and stops them,
// written from how the OneClickPrint modules call it. Calls between modules go through ServiceProxy onto the one CoDIA thread.
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Reflection;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Localization;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Implementation.Clients.Infrastructure.Base.ServiceProviderClientData;
using CoDIA.Services.Infrastructure.ApplicationService;

namespace CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces
{
    public delegate void OnDisposedHandler(int handle);

    /// <summary>The servers a port requires, by local alias and server type.</summary>
    public class RequiredServices
    {
        private readonly Dictionary<string, IAbstractServer> servers = new Dictionary<string, IAbstractServer>();

        internal void Add(string alias, Type serverType, IAbstractServer server) { servers[alias + "|" + serverType.FullName] = server; }

        public IAbstractServer GetService(string portAliasName, Type serverType) { return GetService(portAliasName, serverType, false); }

        public IAbstractServer GetService(string portAliasName, Type serverType, bool optional)
        {
            IAbstractServer server;
            servers.TryGetValue(portAliasName + "|" + serverType.FullName, out server);
            if (server == null && !optional) throw new CoDIAException("Required service " + serverType.Name + " on " + portAliasName + " is not connected.");
            return server;
        }
    }
}

namespace CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes
{
    [AttributeUsage(AttributeTargets.Class)] public class StaticMainPortAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class PortDefinitionAttribute : Attribute
    {
        public PortDefinitionAttribute(string portType, string portAlias) { PortType = portType; PortAlias = portAlias; }
        public string PortType { get; private set; }
        public string PortAlias { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ProvidedServiceAttribute : Attribute
    {
        public ProvidedServiceAttribute(Type server, Type client) { Server = server; Client = client; }
        public Type Server { get; private set; }
        public Type Client { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequiredServiceAttribute : Attribute
    {
        public RequiredServiceAttribute(string providerModuleType, string providerPortType, string localAlias, Type server)
        {
            ProviderModuleType = providerModuleType; ProviderPortType = providerPortType; LocalAlias = localAlias; Server = server;
        }
        public string ProviderModuleType { get; private set; }
        public string ProviderPortType { get; private set; }
        public string LocalAlias { get; private set; }
        public Type Server { get; private set; }
        public virtual bool Optional { get { return false; } }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class OptionallyRequiredServiceAttribute : RequiredServiceAttribute
    {
        public OptionallyRequiredServiceAttribute(string providerModuleType, string providerPortType, string localAlias, Type server)
            : base(providerModuleType, providerPortType, localAlias, server) { }
        public override bool Optional { get { return true; } }
    }
}

namespace CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules
{
    public delegate void StateChangeRequestDelegate(int requestId);

    public interface IModuleConfigAccess { }

    /// <summary>The module's part in the host's activation: requests come as events, answers as responses.</summary>
    public class StatemachineContribution
    {
        public event StateChangeRequestDelegate ModuleActivateRequest;
        public event StateChangeRequestDelegate ModuleDeactivateRequest;

        public void ModuleActivateResponse(int requestId, CoDIAException result) { CoRoutine.ContinueSequence(requestId, result); }
        public void ModuleDeactivateResponse(int requestId, CoDIAException result) { CoRoutine.ContinueSequence(requestId, result); }

        internal bool Raise(bool activate, int requestId)
        {
            StateChangeRequestDelegate handler = activate ? ModuleActivateRequest : ModuleDeactivateRequest;
            if (handler == null) return false;
            handler(requestId);
            return true;
        }
    }

    public abstract class PortBase
    {
        public int PortId { get; internal set; }
        public event OnDisposedHandler OnDisposed;

        protected abstract void Initialize();
        protected abstract void InitializeServicesRequest(RequiredServices requiredServices);
        protected void InitializeServicesResponse() { ServicesInitialized = true; }
        internal bool ServicesInitialized { get; private set; }

        /// <summary>The client object this port hands to the server it requires under the alias.</summary>
        public virtual IAbstractClient GetServiceClient(string portAliasName, Type requestedService) { return null; }

        public virtual void BeginDispose(int handle) { OnDisposed?.Invoke(handle); }

        internal void CallInitialize() { Initialize(); }
        internal void CallInitializeServices(RequiredServices services) { InitializeServicesRequest(services); }
    }

    public abstract class MainPortBase : PortBase, IModuleConfigAccess
    {
        protected MainPortBase() { StatemachineContribution = new StatemachineContribution(); }

        public Hashtable ModuleConfig { get; internal set; }
        public IResourceManager ResourceManager { get; internal set; }
        public IApplicationServer ApplicationServer { get; internal set; }
        public string ModuleName { get; internal set; }
        public StatemachineContribution StatemachineContribution { get; private set; }
    }

    public abstract class DynamicPortBase : PortBase
    {
        protected DynamicPortBase(bool unused) { }

        public MainPortBase MainPort { get; internal set; }

        /// <summary>Ends the port; the default has nothing to wait for and ends at once.</summary>
        protected virtual void Sequence_DeactivatePort(SequenceContext context)
        {
            context.ContextInformation.SequenceFunction = c => { };
            CoRoutine.ExecuteSequence(context, new object[0]);
        }

        internal void CallDeactivate(SequenceContext context) { Sequence_DeactivatePort(context); }
    }
}

namespace CoDIA.Services.Implementation.Clients.Infrastructure.Base.ServiceProviderClientData
{
    public class OpenPortResponse : AsyncResult
    {
        public OpenPortResponse(int requestId, CoDIAException code, int portId) : base(requestId, code) { PortId = portId; }
        public int PortId { get; private set; }
    }

    public class GetServiceResponse : AsyncResult
    {
        public GetServiceResponse(int requestId, CoDIAException code, IAbstractServer server) : base(requestId, code) { ServiceServer = server; }
        public IAbstractServer ServiceServer { get; private set; }
    }
}

namespace CoDIA.Services.Infrastructure.ApplicationService
{
    public interface IApplicationServer
    {
        void OpenPortRequest(int requestId, string ownModuleName, string portAlias);
        void GetServiceRequest(int requestId, int portId, string ownModuleName, string portAlias, Type serverType, IAbstractClient client);
        void ReleaseServiceRequest(int requestId, int portId, string ownModuleName, string portAlias, Type serverType);
        void ClosePortRequest(int requestId, int portId);
        void DelayRequest(int requestId, string moduleName, TimeSpan delay);
    }
}

namespace CoDIA.Runtime
{
    using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;

    /// <summary>A configured module: its name, component type, main port and port types.</summary>
    public class Module
    {
        internal Module(string name, string componentType, MainPortBase mainPort)
        {
            Name = name; ComponentType = componentType; MainPort = mainPort;
            PortTypes = mainPort.GetType().Assembly.GetTypes()
                .Where(t => !t.IsAbstract && typeof(DynamicPortBase).IsAssignableFrom(t) && t.GetCustomAttributes(typeof(PortDefinitionAttribute), false).Length > 0)
                .ToDictionary(t => ((PortDefinitionAttribute)t.GetCustomAttributes(typeof(PortDefinitionAttribute), false)[0]).PortType);
        }

        public string Name { get; private set; }
        public string ComponentType { get; private set; }
        public MainPortBase MainPort { get; private set; }
        internal Dictionary<string, Type> PortTypes { get; private set; }
    }

    /// <summary>The host: starts the configured modules and serves IApplicationServer to them.</summary>
    public class ApplicationServer : IApplicationServer
    {
        private readonly List<Module> modules = new List<Module>();
        private readonly Dictionary<string, Tuple<string, string>> connections = new Dictionary<string, Tuple<string, string>>();
        private readonly Dictionary<int, PortBase> ports = new Dictionary<int, PortBase>();
        private readonly HashSet<string> heldServices = new HashSet<string>();
        private readonly IResourceManager resourceManager;
        private int lastPortId;

        public ApplicationServer(IResourceManager resourceManager) { this.resourceManager = resourceManager; }

        public IList<Module> Modules { get { return modules; } }

        /// <summary>Adds a module whose [StaticMainPort] class is in the assembly, or a port object made by the host.</summary>
        public Module AddModule(string name, string componentType, Assembly assembly, Hashtable config)
        {
            Type mainPortType = assembly.GetTypes().Single(t => t.GetCustomAttributes(typeof(StaticMainPortAttribute), false).Length > 0);
            return AddModule(name, componentType, (MainPortBase)Activator.CreateInstance(mainPortType), config);
        }

        public Module AddModule(string name, string componentType, MainPortBase mainPort, Hashtable config)
        {
            mainPort.ModuleConfig = config ?? new Hashtable();
            mainPort.ResourceManager = resourceManager;
            mainPort.ApplicationServer = this;
            mainPort.ModuleName = name;
            var module = new Module(name, componentType, mainPort);
            modules.Add(module);
            return module;
        }

        /// <summary>The alias a module opens at run time names a port type of another module.</summary>
        public void Connect(string moduleName, string portAlias, string providerModuleName, string providerPortType)
        {
            connections[moduleName + "|" + portAlias] = Tuple.Create(providerModuleName, providerPortType);
        }

        /// <summary>Initializes every module, connects their required services and activates them.</summary>
        public void Start()
        {
            CoDIAThread.Invoke(() =>
            {
                foreach (Module module in modules) module.MainPort.CallInitialize();
                foreach (Module module in modules) InitializeServices(module, module.MainPort);
            });
            foreach (Module module in modules) ChangeState(module, true);
        }

        /// <summary>Stops every module, last first: deactivates the module's open dynamic ports, waiting for each,
        /// then the module, then disposes its ports.</summary>
        public void Stop()
        {
            foreach (Module module in Enumerable.Reverse(modules))
            {
                DynamicPortBase[] open = null;
                CoDIAThread.Invoke(() => open = ports.Values.Cast<DynamicPortBase>().Where(p => p.MainPort == module.MainPort).ToArray());
                foreach (DynamicPortBase port in open) RunAndWait(c => port.CallDeactivate(c.NewChild()));
                ChangeState(module, false);
                CoDIAThread.Invoke(() =>
                {
                    foreach (PortBase port in open.Concat(new PortBase[] { module.MainPort })) port.BeginDispose(port.PortId);
                });
            }
        }

        private void ChangeState(Module module, bool activate)
        {
            RunAndWait(c => { if (!module.MainPort.StatemachineContribution.Raise(activate, c.RequestIdentifier)) CoRoutine.ContinueSequence(c.RequestIdentifier); });
        }

        /// <summary>Runs a sequence on the CoDIA thread that starts the step and waits until its context is continued.</summary>
        private static void RunAndWait(Action<SequenceContext> step)
        {
            var done = new global::System.Threading.ManualResetEvent(false);
            CoDIAThread.Invoke(() =>
            {
                var context = new SequenceContext();
                context.ContextInformation.SequenceFunction = c => { if (c.ExecutionPosition == 0 && c.WaitForResponse(1)) return; done.Set(); };
                CoRoutine.ExecuteSequence(context, new object[0]);
                step(context);
            });
            done.WaitOne(30000);
        }

        private void InitializeServices(Module module, PortBase port)
        {
            var services = new RequiredServices();
            foreach (RequiredServiceAttribute required in port.GetType().GetCustomAttributes(typeof(RequiredServiceAttribute), true))
            {
                Module provider = modules.FirstOrDefault(m => m.ComponentType == required.ProviderModuleType && m.PortTypes.ContainsKey(required.ProviderPortType));
                if (provider == null)
                {
                    if (required.Optional) continue;
                    throw new CoDIAException("No module " + required.ProviderModuleType + " provides " + required.ProviderPortType);
                }
                PortBase providerPort = CreatePort(provider, required.ProviderPortType);
                IAbstractClient client = port.GetServiceClient(required.LocalAlias, required.Server);
                services.Add(required.LocalAlias, required.Server, GetService(providerPort, required.Server, client));
            }
            port.CallInitializeServices(services);
        }

        private PortBase CreatePort(Module module, string portType)
        {
            var port = (DynamicPortBase)Activator.CreateInstance(module.PortTypes[portType]);
            port.MainPort = module.MainPort;
            port.PortId = ++lastPortId;
            ports[port.PortId] = port;
            port.CallInitialize();
            InitializeServices(module, port);
            return port;
        }

        private static IAbstractServer GetService(PortBase port, Type serverType, IAbstractClient client)
        {
            var provided = port.GetType().GetCustomAttributes(typeof(ProvidedServiceAttribute), true).Cast<ProvidedServiceAttribute>()
                .FirstOrDefault(p => p.Server == serverType);
            if (provided == null) throw new CoDIAException(port.GetType().Name + " does not provide " + serverType.Name);
            MethodInfo method = port.GetType().GetMethod("GetService", new[] { provided.Client });
            object server = method.Invoke(port, new object[] { ServiceProxy.Wrap(client) });
            return (IAbstractServer)ServiceProxy.Wrap(server);
        }

        /// <summary>Opens the port that the module's alias is connected to; returns its id.</summary>
        public int OpenPort(string ownModuleName, string portAlias)
        {
            Tuple<string, string> target;
            if (!connections.TryGetValue(ownModuleName + "|" + portAlias, out target)) throw new CoDIAException("Port alias " + portAlias + " of " + ownModuleName + " is not connected.");
            Module provider = modules.Single(m => m.Name == target.Item1);
            int portId = 0;
            CoDIAThread.Invoke(() => portId = CreatePort(provider, target.Item2).PortId);
            return portId;
        }

        /// <summary>The server of the open port for the given client.</summary>
        public IAbstractServer GetService(int portId, Type serverType, IAbstractClient client)
        {
            IAbstractServer server = null;
            CoDIAThread.Invoke(() => { server = GetService(ports[portId], serverType, client); heldServices.Add(portId + "|" + serverType.FullName); });
            return server;
        }

        public void OpenPortRequest(int requestId, string ownModuleName, string portAlias)
        {
            Answer(requestId, () => new OpenPortResponse(requestId, CoDIAException.Success, OpenPort(ownModuleName, portAlias)),
                   ex => new OpenPortResponse(requestId, ex, 0));
        }

        public void GetServiceRequest(int requestId, int portId, string ownModuleName, string portAlias, Type serverType, IAbstractClient client)
        {
            Answer(requestId, () => new GetServiceResponse(requestId, CoDIAException.Success, GetService(portId, serverType, client)),
                   ex => new GetServiceResponse(requestId, ex, null));
        }

        public void ReleaseServiceRequest(int requestId, int portId, string ownModuleName, string portAlias, Type serverType)
        {
            Answer(requestId, () => new AsyncResult(requestId, heldServices.Remove(portId + "|" + serverType.FullName) || ports.ContainsKey(portId) ? CoDIAException.Success : new CoDIAException("Unknown port " + portId)), null);
        }

        /// <summary>Whether a server of the type was handed out on the port and not released (for the host and its tests).</summary>
        public bool IsServiceHeld(int portId, Type serverType) { return heldServices.Contains(portId + "|" + serverType.FullName); }

        public void ClosePortRequest(int requestId, int portId)
        {
            Answer(requestId, () => new AsyncResult(requestId, ports.Remove(portId) ? CoDIAException.Success : new CoDIAException("Unknown port " + portId)), null);
        }

        public void DelayRequest(int requestId, string moduleName, TimeSpan delay)
        {
            global::System.Threading.Timer timer = null;
            timer = new global::System.Threading.Timer(_ => { timer.Dispose(); CoRoutine.ContinueSequence(requestId); }, null, delay, global::System.Threading.Timeout.InfiniteTimeSpan);
        }

        /// <summary>Whether the port is open (for the host and its tests).</summary>
        public bool IsPortOpen(int portId) { return ports.ContainsKey(portId); }

        private static void Answer(int requestId, Func<AsyncResult> work, Func<CoDIAException, AsyncResult> failure)
        {
            CoDIAThread.Post(() =>
            {
                AsyncResult result;
                try { result = work(); }
                catch (Exception ex) { result = failure != null ? failure(ex as CoDIAException ?? new CoDIAException(ex.Message, ex)) : new AsyncResult(requestId, new CoDIAException(ex.Message, ex)); }
                CoRoutine.ContinueSequence(result);
            });
        }
    }
}
