/*
 * Serves as the module's main port. During framework initialization it creates the
 * ModuleLifetimeManager from the port's resource manager. When services are requested, it first
 * answers the framework and then sends Module.Initialize to the initialization state machine.
 * Other ports of the module fetch the manager it exposes, so Initialize has to run before they
 * read it.
 */
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Ports
{
    [StaticMainPort]
    public class ModuleMainPort : MainPortBase 
    { 
        #region Properties and Indexers
        //****************************************************************

        internal Managers.ModuleLifetimeManager ModuleLifetimeManager
        {
            // Assigned only in Initialize; other ports read it through their main port.
            get;
            private set;
        }

        #endregion // Properties and Indexers

        #region Methods
        //****************************************************************

        public override void BeginDispose(int handle)
        {
            base.BeginDispose(handle);
        }

        #endregion // Methods

        #region Abstract Methods: Realization
        //****************************************************************

        protected override void Initialize()
        {
            this.ModuleLifetimeManager = new Managers.ModuleLifetimeManager(this.ResourceManager);
        }

        protected override void InitializeServicesRequest(RequiredServices requiredServices)
        {
            // The service response is sent before the state machine is signalled, so module
            // initialization runs as a separate step triggered afterwards.
            base.InitializeServicesResponse();

            this.ModuleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
                                    StateMachines.StateMachineType.InitializationStateMachine,
                                    0,
                                    this,
                                    StateMachines.StateMachineSignals.Signals.Module.Initialize);
        }
       
        #endregion // Abstract Methods: Realization
    }
}
