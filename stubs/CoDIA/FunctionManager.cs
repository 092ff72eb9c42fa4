// Stand-in for the host's function manager (component t_FunctionManager), written from how the OneClickPrint GUI
// uses it: through its port PORT_FUNCTIONMANAGEMENT a GUI invokes and cancels functions. The manager hands each request
// on to the function service of the module that provides the functions (the port its alias FunctionProviderPort is
// connected to in the host's configuration) and the provider's answers, progress and finish back to the client that
// asked. Its base subscription service has no data objects.
using global::System.Collections.Generic;
using CoDIA.BasicDataTypes;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Application.DataAccess;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;

namespace CoDIA.FunctionManagement
{
    /// <summary>The function manager module: it is the client of the provider's function service.</summary>
    public class FunctionManagerMainPort : MainPortBase, IFunctionExecutionClient
    {
        public const string ProviderAlias = "FunctionProviderPort";

        private readonly Dictionary<int, IFunctionExecutionClient> requests = new Dictionary<int, IFunctionExecutionClient>();
        private readonly Dictionary<FunctionInstanceHandle, IFunctionExecutionClient> running = new Dictionary<FunctionInstanceHandle, IFunctionExecutionClient>();
        private IFunctionExecutionServer provider;

        protected override void Initialize() { StatemachineContribution.ModuleActivateRequest += Activate; }

        protected override void InitializeServicesRequest(RequiredServices requiredServices) { InitializeServicesResponse(); }

        /// <summary>Opens the provider's port and gets its function service.</summary>
        private void Activate(int requestId)
        {
            CoDIAException result = CoDIAException.Success;
            try
            {
                var server = (CoDIA.Runtime.ApplicationServer)ApplicationServer;
                provider = (IFunctionExecutionServer)server.GetService(server.OpenPort(ModuleName, ProviderAlias), typeof(IFunctionExecutionServer), this);
            }
            catch (CoDIAException ex) { result = ex; }
            StatemachineContribution.ModuleActivateResponse(requestId, result);
        }

        internal void Invoke(IFunctionExecutionClient client, int requestId, FunctionIdentifier function, FunctionParameters parameters)
        {
            if (provider == null)
            {
                client.InvokeFunctionResponse(requestId, new CannotExecuteFunctionException("No module provides " + function.FunctionName), null);
                return;
            }
            requests[requestId] = client;
            provider.InvokeFunctionRequest(requestId, function, parameters);
        }

        internal void Cancel(IFunctionExecutionClient client, int requestId, FunctionInstanceHandle functionHandle)
        {
            if (provider == null)
            {
                client.CancelResponse(requestId, new InvalidFunctionHandleException("No function is running."), functionHandle);
                return;
            }
            requests[requestId] = client;
            provider.CancelRequest(requestId, functionHandle);
        }

        private IFunctionExecutionClient Take(int requestId)
        {
            IFunctionExecutionClient client = requests[requestId];
            requests.Remove(requestId);
            return client;
        }

        #region IFunctionExecutionClient: the provider's answers

        public void InvokeFunctionResponse(int requestId, CoDIAException result, FunctionInstanceHandle functionHandle)
        {
            IFunctionExecutionClient client = Take(requestId);
            if (functionHandle != null) running[functionHandle] = client;
            client.InvokeFunctionResponse(requestId, result, functionHandle);
        }

        public void CancelResponse(int requestId, CoDIAException result, FunctionInstanceHandle functionHandle)
        {
            Take(requestId).CancelResponse(requestId, result, functionHandle);
        }

        public void FunctionFinishedNotification(CoDIAException error, FunctionInstanceHandle functionHandle, FunctionResult functionResult)
        {
            IFunctionExecutionClient client;
            if (!running.TryGetValue(functionHandle, out client)) return;
            running.Remove(functionHandle);
            client.FunctionFinishedNotification(error, functionHandle, functionResult);
        }

        public void ProgressNotification(FunctionInstanceHandle functionHandle, LocalizedStringValue text, uint percent)
        {
            IFunctionExecutionClient client;
            if (running.TryGetValue(functionHandle, out client)) client.ProgressNotification(functionHandle, text, percent);
        }

        #endregion
    }

    [PortDefinition("PORT_FUNCTIONMANAGEMENT", "FunctionExecutionPort")]
    [ProvidedService(typeof(IFunctionExecutionServer), typeof(IFunctionExecutionClient))]
    [ProvidedService(typeof(IBaseSubscriptionServer), typeof(IBaseSubscriptionClient))]
    public class FunctionManagementPort : DynamicPortBase
    {
        public FunctionManagementPort() : base(false) { }
        protected override void Initialize() { }
        protected override void InitializeServicesRequest(RequiredServices requiredServices) { InitializeServicesResponse(); }
        public IFunctionExecutionServer GetService(IFunctionExecutionClient client) { return new FunctionManagementServer((FunctionManagerMainPort)MainPort, client); }
        public IBaseSubscriptionServer GetService(IBaseSubscriptionClient client) { return new FunctionSubscriptionServer(client); }
    }

    /// <summary>One client's function service.</summary>
    internal class FunctionManagementServer : CoDIA.Services.Implementation.ServiceBase, IFunctionExecutionServer
    {
        private readonly FunctionManagerMainPort manager;
        private readonly IFunctionExecutionClient client;

        public FunctionManagementServer(FunctionManagerMainPort manager, IFunctionExecutionClient client) { this.manager = manager; this.client = client; }

        public void InvokeFunctionRequest(int requestId, FunctionIdentifier functionIdentifier) { manager.Invoke(client, requestId, functionIdentifier, null); }
        public void InvokeFunctionRequest(int requestId, FunctionIdentifier functionIdentifier, FunctionParameters parameters) { manager.Invoke(client, requestId, functionIdentifier, parameters); }
        public void CancelRequest(int requestId, FunctionInstanceHandle functionHandle) { manager.Cancel(client, requestId, functionHandle); }
    }

    /// <summary>The function manager holds no data objects, so nothing can be subscribed.</summary>
    internal class FunctionSubscriptionServer : CoDIA.Services.Implementation.ServiceBase, IBaseSubscriptionServer
    {
        private readonly IBaseSubscriptionClient client;

        public FunctionSubscriptionServer(IBaseSubscriptionClient client) { this.client = client; }

        public void SubscribeRequest(int requestId, DataReference[] dataReferences) { client.SubscribeResponse(requestId, new CoDIAException("The function manager has no data objects."), -1); }
        public void UnsubscribeRequest(int requestId, int subscriptionId) { client.UnsubscribeResponse(requestId, new CoDIAException("Unknown subscription " + subscriptionId)); }
    }
}
