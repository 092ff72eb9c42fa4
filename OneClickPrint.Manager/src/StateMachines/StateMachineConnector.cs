using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.AsynchronousExecution;
using Sanford.Threading;
using SanfordStateMachine;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.MainStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.InitializationStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.PrintStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.StateMachineSignals;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines
{
    /// <summary>
    /// This class encapsulates all the state machines used by the module.
    /// Its goal is to spread commands from one state machine to all other
    /// state machines and to handle the provided and expected services of
    /// the contexts in which the state machines are configured.
    /// </summary>
    internal class StateMachineConnector
    {
        /// <summary>
        /// see <see cref="MainStateMachine"/>
        /// </summary>
        private readonly MainStateMachine.MainStateMachine mainStateMachine;

        /// <summary>
        /// see <see cref="InitializationStateMachine"/>
        /// </summary>
        private readonly InitializationStateMachine.InitializationStateMachine initializationStateMachine;

        /// <summary>
        /// see <see cref="PrintStateMachine"/>
        /// </summary>
        private readonly PrintStateMachine.PrintStateMachine printStateMachine;

        #region Connector Constructors

        internal StateMachineConnector(MainStateMachine.MainStateMachine mainStateMachine, InitializationStateMachine.InitializationStateMachine initStateMachine, PrintStateMachine.PrintStateMachine printStateMachine)
        {
            DbC.RequireParameterNotNull(this, mainStateMachine);
            DbC.RequireParameterNotNull(this, initStateMachine);
            DbC.RequireParameterNotNull(this, printStateMachine);

            this.mainStateMachine = mainStateMachine;
            this.initializationStateMachine = initStateMachine;
            this.printStateMachine = printStateMachine;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read only access to the main state machine.
        /// </summary>
        public MainStateMachine.MainStateMachine MainStateMachine
        {
            get { return mainStateMachine; }
        }

        /// <summary>
        /// Read only access to the initialization state machine.
        /// </summary>
        public InitializationStateMachine.InitializationStateMachine InitializationStateMachine
        {
            get { return initializationStateMachine; }
        }

        /// <summary>
        /// Read only access to the print state machine.
        /// </summary>
        public PrintStateMachine.PrintStateMachine PrintStateMachine
        {
            get { return printStateMachine; }
        }

        /// <summary>
        /// Provided service for function execution.
        /// </summary>
        public FunctionExecutionProvidedService FunctionExecutionService { get; private set; }

        /// <summary>
        /// Provided service for one click print catalog.
        /// </summary>
        public OneClickPrintCatalogProvidedService OCPCatalogService { get; private set; }


        #endregion

        #region Services

        internal void ConnectFunctionExecutionService(FunctionExecutionProvidedService fEService)
        {
            DbC.RequireParameterNotNull(this, fEService);
            DbC.Require(this, FunctionExecutionService == null, @"Function Execution Service is already connected!");

            this.FunctionExecutionService = fEService;
        }

        internal void DisconnectFunctionExecutionService()
        {
            DbC.Require(this, FunctionExecutionService != null, @"Function Execution Service was not initialized. Cannot be disconnected.");

            FunctionExecutionService = null;
        }

        internal void ConnectOneClickPrintCatalogService(OneClickPrintCatalogProvidedService oCPCatalogService)
        {
            DbC.RequireParameterNotNull(this, oCPCatalogService);
            DbC.Require(this, OCPCatalogService == null, @"OneClickPrint Catalog Service is already connected!");

            this.OCPCatalogService = oCPCatalogService;
        }

        #endregion

        #region Interface Methods


        internal void SendSignalToStateMachine(StateMachineType stateMachine, int signalIdentifier, object sender, SignalBase signal, params object[] args)
        {
            DbC.RequireParameterNotNull(this, sender);
            DbC.RequireParameterNotNull(this, signal);

            SignalContainer signalContainer = new SignalContainer(signalIdentifier, sender, signal, args);

            switch (stateMachine)
            {
                case StateMachineType.MainStateMachine:
                    this.MainStateMachine.SendAndExecuteSignal(signalContainer);
                    break;
                case StateMachineType.InitializationStateMachine:
                    this.InitializationStateMachine.SendAndExecuteSignal(signalContainer);
                    break;
                case StateMachineType.PrintStateMachine:
                    this.PrintStateMachine.SendAndExecuteSignal(signalContainer);
                    break;
                default:
                    DbC.Fail(this, "Unknown state machine type found.");
                    break;
            }
        }

        #endregion
    }
}
