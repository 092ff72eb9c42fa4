/*
 * Provides the OneClickPrint service and the OneClickPrint catalog service as a dynamic port. Each
 * GetService overload passes the client to the module's lifetime manager, which creates the server
 * object returned to the caller. The port owns no manager of its own: InitializeServicesRequest
 * takes it from the module main port, so GetService relies on that request having run first;
 * otherwise the manager field is still null.
 */
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using CoDIA.Infrastructure.DesignByContract;


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Ports
{ 
    /// <summary>The dynamic port provides a dynamic and default provided services.
    /// </summary>
    [PortDefinitionAttribute("PORT_ONECLICKPRINT", ModuleInformation.ModuleProperties.OneClickPrintPortAliasNames.OneClickPrintPort)]
    [ProvidedService(typeof(IOneClickPrintServer), typeof(IOneClickPrintClient))]
    [ProvidedService(typeof(IOneClickPrintCatalogServer), typeof(IOneClickPrintCatalogClient))]
    public class OneClickPrintPort : DynamicPortBase
    {
        /// <summary>
        /// Shared with ModuleMainPort and assigned in InitializeServicesRequest, not in the
        /// constructor.
        /// </summary>
        private Managers.ModuleLifetimeManager moduleLifetimeManager;

        #region Constructor
        //****************************************************************

        public OneClickPrintPort() : base(false)
        { 
        }

        #endregion //Constructor

        #region Framework Methods
        //****************************************************************

        /// <summary>Provides access for dynamic services.
        /// </summary>
        public IOneClickPrintCatalogServer GetService(IOneClickPrintCatalogClient serviceClient)
        {
            // Creation is left to the lifetime manager, and this port keeps no reference to the
            // server it returns.
            IOneClickPrintCatalogServer retVal = this.moduleLifetimeManager.CreateOneClickPrintCatalogProvidedService(serviceClient);

            return retVal;
        }

        /// <summary>Provides access for dynamic services.
        /// </summary>
        public IOneClickPrintServer GetService(IOneClickPrintClient serviceClient)
        {
            IOneClickPrintServer retVal = this.moduleLifetimeManager.CreateOneClickPrintProvidedService(serviceClient);

            return retVal;
        }

        #endregion // Framework Methods

        #region Abstract Methods: Realization
        //****************************************************************

        protected override void Initialize()
        {
        }

        protected override void InitializeServicesRequest(RequiredServices requiredServices)
        {
            // The main port is cast with 'as', so a main port of another type yields null, which
            // the assertion below reports.
            ModuleMainPort moduleMainPort = this.MainPort as ModuleMainPort;
            DbC.Assert(this, moduleMainPort != null, "Main port is not set in OneClickPrint port.");
            this.moduleLifetimeManager = moduleMainPort.ModuleLifetimeManager;

            // The response comes after the manager reference is stored, so the field is set by the
            // time this port reports its initialization as done.
            base.InitializeServicesResponse();
        }
      
        #endregion // Abstract Methods: Realization        
    }
}
