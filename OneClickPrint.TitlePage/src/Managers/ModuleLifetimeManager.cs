/*
 * Builds and holds the pieces that the OneClickPrint component works through. The constructor
 * creates a print catalog manager, an initialization state machine and a print state machine,
 * giving each machine this manager, and links the two machines with a StateMachineConnector. The
 * print and catalog provided services are then created on request with that connector and the
 * caller's client, so client calls reach the state machines through it. DataAccessRequiredService
 * is assigned from outside after construction.
 */
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.InitializationStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.PrintStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.Localization;
using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Managers
{
	/// <summary>
	/// [Coordinates everything done by <see cref="OneClickPrintComponent"/>.]
	/// </summary>
	internal class ModuleLifetimeManager
	{
		private StateMachineConnector stateMachineConnector;
		private DataAccessRequiredService dataAccessRequiredService;
		private OneClickPrintProvidedService oneClickPrintProvidedService;
		private OneClickPrintCatalogProvidedService oneClickPrintCatalogProvidedService;
		private InitializationStateMachine initializationStateMachine;
		private StateMachines.PrintStateMachine.PrintStateMachine printStateMachine;
		private PrintCatalogManager printCatalogManager;

		internal ModuleLifetimeManager(IResourceManager resourceManager)
		{
			printCatalogManager = new PrintCatalogManager(new TitlePageDataManager());
			initializationStateMachine = new InitializationStateMachine(this);
			printStateMachine = new StateMachines.PrintStateMachine.PrintStateMachine(this, resourceManager);
			// The connector takes both machines, so it can only be built once they exist.
			stateMachineConnector = new StateMachineConnector(initializationStateMachine, printStateMachine);
		}

		public DataAccessRequiredService DataAccessRequiredService
		{
			get { return dataAccessRequiredService; }
			// A value is checked by DbC.RequireParameterNotNull before it is stored.
			set { DbC.RequireParameterNotNull(this, value);
							dataAccessRequiredService = value; }
		}

		public PrintCatalogManager PrintCatalogManager
		{
			get { return printCatalogManager; }
		}

		internal StateMachineConnector StateMachineConnector
		{
			get { return stateMachineConnector; }
		}

		public IOneClickPrintServer CreateOneClickPrintProvidedService(IOneClickPrintClient client)
		{
			IOneClickPrintServer returnValue = null;
			// Only the first call creates the service and returns it; a second call returns null,
			// and the first client stays attached to the stored service.
			if (oneClickPrintProvidedService == null) {
				oneClickPrintProvidedService = new OneClickPrintProvidedService(stateMachineConnector, client);
				returnValue = oneClickPrintProvidedService;
			}
			return returnValue;
		}

		public IOneClickPrintCatalogServer CreateOneClickPrintCatalogProvidedService(IOneClickPrintCatalogClient client)
		{
			IOneClickPrintCatalogServer returnValue = null;
			// Same single-creation rule as the print service: the first call returns the new
			// server, and any later call returns null.
			if (oneClickPrintCatalogProvidedService == null) {
				oneClickPrintCatalogProvidedService = new OneClickPrintCatalogProvidedService(stateMachineConnector, client);
				returnValue = oneClickPrintCatalogProvidedService;
			}
			return returnValue;
		}
	}
}
