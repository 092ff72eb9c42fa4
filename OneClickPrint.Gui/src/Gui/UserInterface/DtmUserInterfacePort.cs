/*
 * Serves as the GUI's control port: its attributes declare the services it needs from several
 * targets, each under an alias that the port's methods look up. Initialize creates one catalog
 * client and one function execution client. InitializeServicesRequest then resolves the matching
 * catalog and function execution servers under the "OneClickPrintPort" alias, and GetServiceClient
 * returns those same two clients for that alias. Deactivation is passed straight to a registered
 * handler, or, if none is set, its request identifier is kept for later.
 */
using System;
using ZenbeFen.Frameworks.GenericUI.DtmBridge.CoDIA.CodiaLayer;
using ZenbeFen.Frameworks.GenericUI.EddDataTypes;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.UserInteraction.MessagingService;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;
using CoDIA.Services.Implementation.Clients.Application.UserInteraction.FunctionExecutionService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.Implementation.Clients.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.UserInterface
{
    /// <summary>
    /// Each attribute ties a service type to a target, a port and an alias; the methods below match
    /// on the alias, so "OneClickPrintPort" must stay declared with both interface types it
    /// resolves.
    /// </summary>
    [RequiredService("t_DeviceModel", "PORT_DIRECTOFFLINEDATA", "GuiDataPort", typeof(CoDIA.Services.Application.DataAccess.DataAccessService.IDataAccessServer))]
    [RequiredService("t_DeviceModel", "PORT_DIRECTOFFLINEDATA", "GuiDataPort", typeof(CoDIA.Services.Application.DataAccess.BaseSubscriptionService.IBaseSubscriptionServer))]
    [RequiredService("t_FunctionManager", "PORT_FUNCTIONMANAGEMENT", "FunctionExecutionPort", typeof(CoDIA.Services.Application.UserInteraction.FunctionExecutionService.IFunctionExecutionServer))]
    [RequiredService("t_FunctionManager", "PORT_FUNCTIONMANAGEMENT", "FunctionExecutionPort", typeof(CoDIA.Services.Application.DataAccess.BaseSubscriptionService.IBaseSubscriptionServer))]
    [RequiredService("t_OneClickPrintManager", "PORT_FUNCTIONEXECUTION", "OneClickPrintPort", typeof(CoDIA.Services.Application.UserInteraction.FunctionExecutionService.IFunctionExecutionServer))]
    [ControlPort]
    [RequiredService("t_DtmBusinessObject", "PORT_MESSAGING", "MessagingPort", typeof(CoDIA.Services.Application.UserInteraction.MessagingService.IMessagingServer))]
    [RequiredService("t_OneClickPrintManager", "PORT_FUNCTIONEXECUTION", "OneClickPrintPort", typeof(IOneClickPrintCatalogServer))]
    public sealed class DtmUserInterfacePort : CodiaControlPort
    {
        /// <summary>
        /// OnPortDeactivate calls this with a null context and passes only the deactivation request
        /// identifier.
        /// </summary>
        public delegate void PortDeactivationCoRoutineHandler(SequenceContext context, int contextId);

        public OneClickPrintCatalogClient CatalogClient;

        public FunctionExecutionClient FunctionExecutionClient;

        public IOneClickPrintCatalogServer CatalogServer;

        public IFunctionExecutionServer FunctionExecutionServer;
        public PortDeactivationCoRoutineHandler PortDeactivation;

        /// <summary>
        /// Stays CoRoutine.UndefinedRequestIdentifier until a deactivation arrives while
        /// PortDeactivation is null; it then holds that request's identifier.
        /// </summary>
        public int WaitPortDeactivateRequestId = CoRoutine.UndefinedRequestIdentifier;

        /// <summary>
        /// Each alias name passed to the mapping also appears in the RequiredService attributes
        /// above.
        /// </summary>
        public DtmUserInterfacePort() : base(new CodiaDefaultServicesMapping("GuiDataPort", "MessagingPort", "FunctionExecutionPort", "FunctionExecutionPort"))
        {
        }

        /// <summary>
        /// Declares read and write access to the device data.
        /// </summary>
        protected override EddAccessType DtmDataAccessType => EddAccessType.Read_Write;

        protected override void Initialize()
        {
            // Until the two clients below are created, GetServiceClient returns null for
            // "OneClickPrintPort" because both fields are still unset.
            base.Initialize();
            CatalogClient = new OneClickPrintCatalogClient();
            FunctionExecutionClient = new FunctionExecutionClient();
        }

        protected override void InitializeServicesRequest(RequiredServices requiredServices)
        {
            // Both servers share one alias and are told apart only by the requested type; a result
            // that does not implement the interface leaves its field null rather than throwing.
            var abstractServer = requiredServices.GetService("OneClickPrintPort",
                typeof(IOneClickPrintCatalogServer));
            CatalogServer = abstractServer as IOneClickPrintCatalogServer;
            abstractServer = requiredServices.GetService("OneClickPrintPort",
                typeof(IFunctionExecutionServer));
            FunctionExecutionServer = abstractServer as IFunctionExecutionServer;

            // The base call runs after the local servers are resolved, so the other aliases are
            // still handled by the base class.
            base.InitializeServicesRequest(requiredServices);
        }

        public override IAbstractClient GetServiceClient(string portAliasName, Type requestedService)
        {
            IAbstractClient abstractClient = null;

            switch (portAliasName)
            {
                case "OneClickPrintPort":
                    // For "OneClickPrintPort" with any other type, the result stays null and the
                    // base class is not asked.
                    if (requestedService == typeof(IOneClickPrintCatalogServer))
                        abstractClient = CatalogClient;
                    else if (requestedService == typeof(IFunctionExecutionServer))
                        abstractClient = FunctionExecutionClient;
                    break;
                default:
                    abstractClient = base.GetServiceClient(portAliasName, requestedService);
                    break;
            }

            return abstractClient;
        }

        protected override void OnPortActivate(SequenceContext activationSequenceContext)
        {
            base.OnPortActivate(activationSequenceContext);
        }

        protected override void OnPortDeactivate(SequenceContext deactivationSequenceContext)
        {
            // The context is checked here because its RequestIdentifier is read below.
            DbC.RequireParameterNotNull(this, deactivationSequenceContext);

            // For example, a deactivation with request identifier 7 and no handler set stores 7 in
            // WaitPortDeactivateRequestId.
            if (PortDeactivation != null)
                PortDeactivation(null, deactivationSequenceContext.RequestIdentifier);
            else
                WaitPortDeactivateRequestId = deactivationSequenceContext.RequestIdentifier;
        }
    }
}
