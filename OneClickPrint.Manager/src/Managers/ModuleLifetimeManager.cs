/*
 * Builds the module's parts from one configuration table and resource manager, then holds them for
 * other components, which reach them through internal read-only properties. The constructor's
 * order matters. The configuration manager comes first, because the initialization state machine
 * and both service arrays are built from it. The three state machines must exist before the
 * connector that links them. The connector must exist before the per-entry catalog services, which
 * each receive it. Every catalog service reports progress to the one shared progress manager.
 */
using System.Collections;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services;
using CoDIA.Infrastructure.DesignByContract;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.MainStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.InitializationStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.PrintStateMachine;
using CoDIA.Infrastructure.Localization;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.PrintEngine;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers
{
	public class ModuleLifetimeManager
	{
		private readonly StateMachineConnector stateMachineConnector;
		private readonly PrintCatalogManager printCatalogManager;
		private readonly ConfigurationManager configurationManager;
		/// <summary>
		/// Indexed by configuration entry; always the same length as the
		/// oneClickPrintRequiredService array.
		/// </summary>
		private readonly OneClickPrintCatalogRequiredService[] oneClickPrintCatalogRequiredService;
		private readonly OneClickPrintRequiredService[] oneClickPrintRequiredService;
		private readonly ProgressManager progressManager;
		private readonly PrintEngine.PrintEngine printEngine;

		/// <summary>
		/// Assigned once in the constructor and handed to the connector together with the other two
		/// machines.
		/// </summary>
		private MainStateMachine mainStateMachine;
		private InitializationStateMachine initializationStateMachine;
		private PrintStateMachine printStateMachine;		

		/// <summary>
		/// Initializes a new instance of the <see cref="ModuleLifetimeManager"/> class.
		/// </summary>
		/// <param name="configuration">The configuration.</param>
		public ModuleLifetimeManager(Hashtable configuration, IResourceManager resourceManager)
		{
			// The configuration must be non-null before it is wrapped; everything else here
			// depends on the resulting configuration manager.
			DbC.RequireParameterNotNull(this, configuration);
			configurationManager = new ConfigurationManager(configuration);
			printCatalogManager = new PrintCatalogManager(this);
			progressManager = new ProgressManager();
			printEngine = new PrintEngine.PrintEngine(resourceManager);

			#region Create state machines

			mainStateMachine = new MainStateMachine(this);
			// Reads the configuration manager through its property, so the field must already be
			// assigned above.
			initializationStateMachine = new InitializationStateMachine(this, this.ConfigurationManager);
			printStateMachine = new PrintStateMachine(this);
			
			
			#region Create state machine connector
			// connect the state machines
			
			stateMachineConnector = new StateMachineConnector(
				// main state machine
				mainStateMachine,

				// system initialize state machine
				initializationStateMachine,

				//PrintState machine
				printStateMachine);

			#endregion

		#endregion

			#region Create the service requirements for the device application module builder
			// create the requirement for the OneClickPrint required service
			DbC.Require(this, this.OneClickPrintRequiredService == null, "ConfigurationManager: OneClickPrintService is already initialized");
			// Together with the preceding check, requires both service arrays to be unassigned,
			// because they are created just below; the properties return the fields directly.
			DbC.Require(this, this.OneClickPrintCatalogRequiredService == null, "ConfigurationManager: OneClickPrintCatalogService is already initialized");

			// Both arrays get one slot per configuration entry, so slot i belongs to entry i; for
			// example, three entries give indices 0 to 2, and zero entries give empty arrays with
			// no services.
			oneClickPrintRequiredService = new OneClickPrintRequiredService[this.ConfigurationManager.EntriesCount];
			oneClickPrintCatalogRequiredService  = new OneClickPrintCatalogRequiredService[this.ConfigurationManager.EntriesCount];
			for (int i=0; i < this.ConfigurationManager.EntriesCount; i++)
			{
				oneClickPrintRequiredService[i] = new OneClickPrintRequiredService();
				// Each catalog service receives its entry index and the shared connector, which
				// the StateMachineConnector property returns from the field set above.
				oneClickPrintCatalogRequiredService[i] = new OneClickPrintCatalogRequiredService(i, StateMachineConnector);
				// Every catalog service raises progress into the same ProgressManager handler, so
				// progress from all entries meets in one place.
				oneClickPrintCatalogRequiredService[i].OneClickPrintProgressNotification += new OneClickPrintCatalogRequiredService.ProgressNotificationHandler(this.ProgressManager.OneClickPrintProgressNotification);
			}
			#endregion
		}





		#region Properties
		/// <summary>
		/// Gets the state machine connector.
		/// </summary>
		internal StateMachineConnector StateMachineConnector
		{
			get { return stateMachineConnector; }
		}

		/// <summary>
		/// Gets the print catalog manager.
		/// </summary>
		internal PrintCatalogManager PrintCatalogManager
		{
			get { return printCatalogManager; }
		}

		/// <summary>
		/// Gets the configuration.
		/// </summary>
		internal ConfigurationManager ConfigurationManager
		{
			get { return configurationManager; }
		}

		/// <summary>
		/// Gets the OneClickPrint catalog required service.
		/// </summary>
		internal OneClickPrintCatalogRequiredService[] OneClickPrintCatalogRequiredService
		{
			// Returns the array itself, so callers index it by configuration entry number.
			get { return oneClickPrintCatalogRequiredService; }
		}

		/// <summary>
		/// Gets the OneClickPrint required service.
		/// </summary>
		internal OneClickPrintRequiredService[] OneClickPrintRequiredService
		{
			get { return oneClickPrintRequiredService; }
		}

		/// <summary>
		/// Gets the progress manager.
		/// </summary>
		internal ProgressManager ProgressManager
		{
			get { return progressManager; }
		}

		/// <summary>
		/// Gets the print engine.
		/// </summary>
		internal PrintEngine.PrintEngine PrintEngine
		{
			get { return printEngine; }
		}
		#endregion
	}
}
