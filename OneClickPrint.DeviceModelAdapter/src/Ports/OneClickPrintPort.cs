/*
 * Port that hands the module's one-click print service and print catalog service to clients. The
 * framework first calls InitializeServicesRequest, which takes the module lifetime manager from
 * the main port and then answers with InitializeServicesResponse. Each GetService overload asks
 * that manager to create a server for the given client. GetService therefore depends on
 * initialization having run, since the manager field is null until then.
 */
#region Using Directives

using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.DesignByContract;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Managers;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Services;
using CoDIA.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;


#endregion Using Directives

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Ports
{
    [PortDefinition("PORT_ONECLICKPRINT", "OneClickPrintPort")]
    [ProvidedService(typeof(IOneClickPrintServer), typeof(IOneClickPrintClient))]
    [ProvidedService(typeof(IOneClickPrintCatalogServer), typeof(IOneClickPrintCatalogClient))]
    public class OneClickPrintPort : DynamicPortBase
    {
        #region [ Members ]

        /// <summary>
        /// Used by both GetService overloads and set only in InitializeServicesRequest.
        /// </summary>
        ModuleLifetimeManager moduleLifetimeManager;

        #endregion

        #region [ Constructor ]

        public OneClickPrintPort()
            : base(false) { }

        #endregion IPort Members        

        #region [API ]
        public IOneClickPrintCatalogServer GetService(IOneClickPrintCatalogClient serviceClient)
        {
            // The cast is to the parameter's own type, so the client is passed on as it is.
            IOneClickPrintCatalogServer oneClickPrintCatalogService = moduleLifetimeManager.CreateOneClickPrintCatalogProvidedService(serviceClient as
                IOneClickPrintCatalogClient);
            return oneClickPrintCatalogService;
        }
        public IOneClickPrintServer GetService(IOneClickPrintClient serviceClient)
        {
            IOneClickPrintServer service = moduleLifetimeManager.CreateOneClickPrintProvidedService(serviceClient as IOneClickPrintClient);
            return service;
        }
        #endregion

        #region IInitializeablePort Implementation

        /// <summary>
        /// Left empty because the setup happens when services are requested.
        /// </summary>
        protected override void Initialize()
        {
        }

        protected override void InitializeServicesRequest(RequiredServices requiredServices)
        {
            ModuleMainPort mainPortOfModule = MainPort as ModuleMainPort;
            // Fails the contract when the main port is not a ModuleMainPort, because the lifetime
            // manager can only be read from there.
            DbC.Assert(this, mainPortOfModule != null, "Main port is not set in OneClickPrint port.");

            this.moduleLifetimeManager = mainPortOfModule.ModuleLifetimeManager;

            // Called only after the manager is stored, so the response comes once GetService has a
            // manager to use.
            InitializeServicesResponse();
        }
        #endregion
    }
}
