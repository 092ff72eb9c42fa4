/*
 * Owns the module's long-lived parts and hands them to the code that needs them. The constructor
 * builds the print catalog manager, the initialization and print state machines, the connector
 * that routes signals to both machines, and the connection state observer. The host then injects
 * the required data access, parameter block transfer and transaction services through the setters.
 * It also asks for the provided OneClickPrint and catalog services, each of which can be created
 * only once and uses the same connector. Sequence_Initialize and Sequence_Shutdown run as CoDIA
 * sequences: the public method registers its proxy, the proxy unpacks the request id, and the
 * implementation starts or stops connection observation as a child sequence before continuing the
 * caller's sequence.
 */
using System;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Localization;
using CoDIA.Services.Infrastructure.ApplicationService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.InitializationStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.PrintStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Managers
{
    /// <summary>
    /// The module lifetime manager.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "'this' call not needed?")]
    internal class ModuleLifetimeManager
    {
        /// <summary>
        /// The state machine connector used by all service interfaces.
        /// </summary>
        private readonly StateMachineConnector stateMachineConnector;

        /// <summary>
        /// The initialization state machine.
        /// </summary>
        private readonly InitializationStateMachine initializationStateMachine;

        /// <summary>
        /// The print state machine.
        /// </summary>
        private readonly PrintStateMachine printStateMachine;

        /// <summary>
        /// The resource manager.
        /// </summary>
        private readonly IResourceManager resourceManager;

        /// <summary>
        /// The one click print catalog manager
        /// </summary>
        private readonly PrintCatalogManager printCatalogManager;

        /// <summary>
        /// The configuration manager.
        /// </summary>
        private readonly ConfigurationManager configurationManager;

        /// <summary>
        /// The connection state observer to observe the EDD dataset viewer.
        /// </summary>
        private readonly ConnectionStateObserver connectionStateObserver;

        /// <summary>
        /// The required data access service.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "'this' call not needed?")]
        private DataAccessRequiredService dataAccessRequiredService;

        /// <summary>
        /// The required parameter block data transfer service.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "'this' call not needed?")]
        private ParameterBlockDataTransferRequiredService parameterBlockDataTransferRequiredService;

        /// <summary>
        /// The required transaction management service.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "'this' call not needed?")]
        private TransactionManagementRequiredService transactionManagementRequiredService;

        /// <summary>
        /// The provided OneClickPrint service.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "'this' call not needed?")]
        private OneClickPrintProvidedService oneClickPrintProvidedService;

        /// <summary>
        /// The provided OneClickPrintCatalog service.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "'this' call not needed?")]
        private OneClickPrintCatalogProvidedService oneClickPrintCatalogProvidedService;
      
        /// <summary>
        /// Initializes a new instance of the ModuleLifetimeManager class.
        /// </summary>
        /// <param name="configurationManager">the configurationManager</param>
        /// <param name="resourceManager">The resource manager.</param>
        internal ModuleLifetimeManager(ConfigurationManager configurationManager, IResourceManager resourceManager)
        {
            // Both dependencies are checked through DbC before anything is stored or built.
            DbC.RequireParameterNotNull(this, configurationManager);
            DbC.RequireParameterNotNull(this, resourceManager);

            this.configurationManager = configurationManager;
            this.resourceManager = resourceManager;

            // Created once here and never replaced; the PrintCatalogManager property always
            // returns this same instance.
            this.printCatalogManager = new PrintCatalogManager();

            // Both state machines receive this manager itself, so they can reach the services,
            // resource manager and observer through its properties. The required services are
            // still null at this point and are only set later through the setters.
            this.initializationStateMachine = new InitializationStateMachine(this);
            this.printStateMachine = new PrintStateMachine(this);

            // The connector is built only after both machines exist because it takes them as
            // arguments. Every provided service this class later creates routes its requests
            // through this single connector.
            this.stateMachineConnector = new StateMachineConnector(this.initializationStateMachine, this.printStateMachine);

            // The observer is only constructed here; it gets its subscription server and client,
            // and starts observing, in Sequence_Initialize.
            this.connectionStateObserver = new ConnectionStateObserver();
        }

        /// <summary>
        /// Gets or sets the required data access service.
        /// </summary>
        /// <value>The required data access service.</value>
        public DataAccessRequiredService DataAccessRequiredService
        {
            get
            {
                return this.dataAccessRequiredService;
            }

            set
            {
                // Null is rejected, so once set the field cannot be put back to null through this
                // property. Sequence_Initialize relies on this service and on its two subscription
                // endpoints.
                DbC.RequireParameterNotNull(this, value);
                this.dataAccessRequiredService = value;
            }
        }

        /// <summary>
        /// Gets or sets the required parameter block data transfer service.
        /// </summary>
        /// <value>The required parameter block data transfer service.</value>
        public ParameterBlockDataTransferRequiredService ParameterBlockDataTransferRequiredService
        {
            get
            {
                return this.parameterBlockDataTransferRequiredService;
            }

            set
            {
                // Null is rejected as in the other setters; this class only stores the service for
                // readers of the property.
                DbC.RequireParameterNotNull(this, value);
                this.parameterBlockDataTransferRequiredService = value;
            }
        }

        /// <summary>
        /// Gets or sets the required transaction management service.
        /// </summary>
        /// <value>The required transaction management service.</value>
        public TransactionManagementRequiredService TransactionManagementRequiredService
        {
            get
            {
                return this.transactionManagementRequiredService;
            }

            set
            {
                DbC.RequireParameterNotNull(this, value);
                this.transactionManagementRequiredService = value;
            }
        }

        /// <summary>
        /// Gets the OneClickPrint catalog manager.
        /// </summary>
        /// <value>The OneClickPrint catalog manager.</value>
        public PrintCatalogManager PrintCatalogManager
        {
            get { return this.printCatalogManager; }
        }

        /// <summary>
        /// Gets the configuration manager.
        /// </summary>
        /// <value>The configuration manager.</value>
        public ConfigurationManager ConfigurationManager
        {
            get { return this.configurationManager; }
        }

        /// <summary>
        /// Gets the portal application's OneClickPrint catalog service client interface.
        /// </summary>
        /// <value>The OneClickPrint catalog client interface.</value>
        public IOneClickPrintCatalogClient OneClickPrintCatalogClient
        {
            get
            {
                // Requires that CreateOneClickPrintCatalogProvidedService has already run, since
                // before that there is no catalog service and so no client to return.
                DbC.RequireParameterNotNull(this, this.oneClickPrintCatalogProvidedService);
                return this.oneClickPrintCatalogProvidedService.Client;
            }
        }

        /// <summary>
        /// Gets the device model print catalog handle.
        /// </summary>
        /// <value>The device model print catalog handle.</value>
        public DeviceModelPrintCatalogHandle DeviceModelPrintCatalogHandle
        {
            get
            {
                // Not stored here; each read asks the initialization state machine, so the value
                // follows that machine's current state.
                return this.initializationStateMachine.DeviceModelPrintCatalogHandle;
            }
        }

        /// <summary>
        /// Gets the connection state observer object.
        /// </summary>
        /// <value>The connection state observer object.</value>
        public ConnectionStateObserver ConnectionStateObserver
        {
            get
            {
                return this.connectionStateObserver;
            }
        }

        /// <summary>
        /// Gets the resource manager.
        /// </summary>
        /// <value>The resource manager.</value>
        public IResourceManager ResourceManager
        {
            get
            {
                return this.resourceManager;
            }
        }

        /// <summary>
        /// Gets the state machine connector.
        /// </summary>
        /// <value>The state machine connector.</value>
        internal StateMachineConnector StateMachineConnector
        {
            get
            {
                return this.stateMachineConnector;
            }
        }

        /// <summary>
        /// Set the Application server object.
        /// </summary>
        /// <param name="applicationServer">The application server.</param>
        /// <param name="moduleName">The module name.</param>
        public void SetApplicationServer(IApplicationServer applicationServer, string moduleName)
        {
            // Only the print state machine receives the application server and module name; the
            // initialization state machine is not given them.
            this.printStateMachine.SetApplicationServer(applicationServer, moduleName);
        }

        /// <summary>
        /// Creates the OneClickPrint provided service.
        /// </summary>
        /// <param name="client">The OneClickPrint client.</param>
        /// <returns>The OneClickPrint server.</returns>
        public IOneClickPrintServer CreateOneClickPrintProvidedService(IOneClickPrintClient client)
        {
            IOneClickPrintServer result = null;
            // Only the first call builds the service around the given client and returns it. Every
            // later call returns null and leaves the first client bound; for example, a second
            // request for the server gets null.
            if (this.oneClickPrintProvidedService == null)
            {
                this.oneClickPrintProvidedService = new OneClickPrintProvidedService(this.stateMachineConnector, client);
                result = this.oneClickPrintProvidedService;
            }

            return result;
        }

        /// <summary>
        /// Creates the OneClickPrintCatalog provided service.
        /// </summary>
        /// <param name="client">The OneClickPrintCatalog client.</param>
        /// <returns>The OneClickPrintCatalog server.</returns>
        public IOneClickPrintCatalogServer CreateOneClickPrintCatalogProvidedService(IOneClickPrintCatalogClient client)
        {
            if (this.oneClickPrintCatalogProvidedService != null)
            {
                // This service may have only one client
                return null;
            }

            // Stored so that the OneClickPrintCatalogClient property can later hand out this
            // service's client.
            this.oneClickPrintCatalogProvidedService = new OneClickPrintCatalogProvidedService(this.stateMachineConnector, client);
            return this.oneClickPrintCatalogProvidedService;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        ///
        /// <param name="context">
        /// Context information for this <see cref="CoDIA.Infrastructure.AsynchronousExecution.SequenceContext"/> object.
        /// </param>
        /// <param name="requestId">Parameter of type int for this operation.</param>
        public void Sequence_Initialize(SequenceContext context, int requestId)
        {
            // The proxy, not the implementation, is registered as the sequence function because
            // the sequence runtime calls it with only the context. The request id travels in the
            // parameter array passed below.
            SequenceFunction sequenceMethod = new SequenceFunction(this.Sequence_Initialize_Proxy);
            // A null context starts a fresh sequence; an existing context may be reused as long as
            // it has not been disposed.
            if (context == null)
            {
                context = new SequenceContext();
            }

            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }

            // The request id is boxed into element 0 of the parameter array.
            // Sequence_Initialize_Proxy reads that same element back and casts it to int, so the
            // two must stay in step.
            context.ContextInformation.SequenceFunction = sequenceMethod;
            CoRoutine.ExecuteSequence(context, new object[] { requestId });
        }

        /// <summary>
        /// The actual implementation of the method.
        /// </summary>
        ///
        /// <exception cref="ExecutionNotStartedException">
        /// This exception is thrown if code tries to re-enter the method before it was executed as a sequence.
        /// </exception>
        ///
        /// <param name="context">The sequence context.</param>
        /// <param name="requestId">Parameter of type int for this operation.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "StyleCop.CSharp.OrderingRules",
            "SA1204:StaticElementsMustAppearBeforeInstanceElements",
            Justification = "Implementation must follow publich function to maintain sanity.")]
        private void Sequence_Initialize_Impl(SequenceContext context, int requestId)
        {
            // A negative execution position means the sequence was never started through
            // Sequence_Initialize, so a direct call is rejected.
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }

            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;

            // At position 1 the setup below is skipped and only the continuation runs, as on a
            // resumed entry. Any position above 1 is rejected as an already finished sequence.
            if (context.ExecutionPosition != 1)
            {
                if (context.ExecutionPosition > 1)
                {
                    throw new ExecutionFinishedException();
                }

                // DataAccessRequiredService and both of its subscription endpoints must have been
                // set before this sequence starts, because the observer is wired to them next.
                DbC.RequireParameterNotNull(this, this.connectionStateObserver);
                DbC.RequireParameterNotNull(this, this.DataAccessRequiredService);
                DbC.RequireParameterNotNull(this, this.DataAccessRequiredService.BaseSubscriptionServer);
                DbC.RequireParameterNotNull(this, this.DataAccessRequiredService.BaseSubscriptionClient);

                // Initialize must come before the start call so the observer has its subscription
                // server and client before observation begins.
                this.connectionStateObserver.Initialize(this.DataAccessRequiredService.BaseSubscriptionServer, this.DataAccessRequiredService.BaseSubscriptionClient);
                // Observation runs as a child sequence of this context, and Yield hands control
                // over so the child can run.
                this.connectionStateObserver.Sequence_StartObserveConnectionState(context.NewChild());
                context.Yield();

                // While a response is outstanding the method returns early. The request id written
                // back here is what the proxy reads on the next entry.
                if (context.WaitForResponse(1))
                {
                    // Keep the parameters in the context to resume later
                    context.SequenceParameters[0] = requestId;
                    return;
                }

                // Reached when WaitForResponse reports nothing to wait for, so the method goes
                // straight on to the continuation in this same call.
                context.BreakAfterYield = true;
            }

            // The caller's sequence is continued with the request id only after observation has
            // been started, and the context is marked finished after that.
            CoRoutine.ContinueSequence(requestId);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// Provides access to the actual implementation of the method.
        /// </summary>
        ///
        /// <param name="context">The sequence context.</param>
        [SequenceImplementationFound]
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "StyleCop.CSharp.OrderingRules",
            "SA1204:StaticElementsMustAppearBeforeInstanceElements",
            Justification = "Implementation must support allow function.")]
        private void Sequence_Initialize_Proxy(SequenceContext context)
        {
            object[] parameters;

            // Set the parameters back from the context
            parameters = context.SequenceParameters;
            // parameters[0] must hold the boxed int placed by Sequence_Initialize or saved during
            // a wait; any other type makes the cast throw InvalidCastException.
            this.Sequence_Initialize_Impl(context, (int)parameters[0]);
        }

        /// <summary>
        /// Shuts down this instance.
        /// </summary>
        ///
        /// <param name="context">
        /// Context information for this <see cref="CoDIA.Infrastructure.AsynchronousExecution.SequenceContext"/> object.
        /// </param>
        /// <param name="requestId">Parameter of type int for this operation.</param>
        public void Sequence_Shutdown(SequenceContext context, int requestId)
        {
            // Same start-up steps as Sequence_Initialize, but the registered proxy leads to the
            // shutdown implementation.
            SequenceFunction sequenceMethod = new SequenceFunction(this.Sequence_Shutdown_Proxy);
            if (context == null)
            {
                context = new SequenceContext();
            }

            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }

            context.ContextInformation.SequenceFunction = sequenceMethod;
            CoRoutine.ExecuteSequence(context, new object[] { requestId });
        }

        /// <summary>
        /// The actual implementation of the method.
        /// </summary>
        ///
        /// <exception cref="ExecutionNotStartedException">
        /// This exception is thrown if code tries to re-enter the method before it was executed as a sequence.
        /// </exception>
        ///
        /// <param name="context">The sequence context.</param>
        /// <param name="requestId">Parameter of type int for this operation.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "StyleCop.CSharp.OrderingRules",
            "SA1204:StaticElementsMustAppearBeforeInstanceElements",
            Justification = "Implementation must follow publich function to maintain sanity.")]
        private void Sequence_Shutdown_Impl(SequenceContext context, int requestId)
        {
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }

            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;

            if (context.ExecutionPosition != 1)
            {
                if (context.ExecutionPosition > 1)
                {
                    throw new ExecutionFinishedException();
                }

                // Unlike initialization, no service checks are made here. Stopping observation
                // runs as a child sequence, and control is yielded to it.
                this.connectionStateObserver.Sequence_StopObserveConnectionState(context.NewChild());
                context.Yield();

                if (context.WaitForResponse(1))
                {
                    // Keep the parameters in the context to resume later
                    context.SequenceParameters[0] = requestId;
                    return;
                }

                context.BreakAfterYield = true;
            }

            // As in initialization, the caller is continued only after stopping has been started
            // and, where needed, answered.
            CoRoutine.ContinueSequence(requestId);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// Provides access to the actual implementation of the method.
        /// </summary>
        ///
        /// <param name="context">The sequence context.</param>
        [SequenceImplementationFound]
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "StyleCop.CSharp.OrderingRules",
            "SA1204:StaticElementsMustAppearBeforeInstanceElements",
            Justification = "Implementation must support allow function.")]
        private void Sequence_Shutdown_Proxy(SequenceContext context)
        {
            object[] parameters;

            // Set the parameters back from the context
            parameters = context.SequenceParameters;
            // Reads back the request id stored by Sequence_Shutdown or during a wait, with the
            // same int cast rule as the initialization proxy.
            this.Sequence_Shutdown_Impl(context, (int)parameters[0]);
        }
    }
}
