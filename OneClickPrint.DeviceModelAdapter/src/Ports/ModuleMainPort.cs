/*
 * Main port of the module: Initialize creates the lifetime manager and the service clients, and
 * InitializeServicesRequest then wraps the connected data access server and the optional block
 * transfer and transaction servers into required-service objects owned by the lifetime manager.
 * After that it reports success, sends the Initialize signal to the initialization state machine
 * and routes module activate and deactivate requests to the lifetime manager's initialize and
 * shutdown sequences. GetServiceClient hands out the clients for the port aliases. Initialize must
 * run first, since the service setup uses the clients and the lifetime manager it creates.
 */
#region Using Directives

using System;

using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure.DataManagement;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Services.Implementation.Clients.Application.Communication.TransactionManagementService;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService;
using CoDIA.Extension.Services.Application.Communication.ParameterBlockDataTransferService;
using CoDIA.Extension.Services.Implementation.Application.Communication.ParameterBlockDataTransferService;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Infrastructure.DesignByContract;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Managers;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.ModuleInformation;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines;
using StateMachineSignals = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.StateMachineSignals;

#endregion

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Ports
{
    /// <summary>
    /// The data access port is required for both its services; the block transfer port is optional
    /// for both, so either server may be missing.
    /// </summary>
    [StaticMainPort]
    [OptionallyRequiredService("t_DeviceModel", "PORT_EXTENDEDCOMMUNICATION", "ParameterBlockDataTransferPort", typeof(ITransactionManagementServer))]
    [RequiredService("t_DeviceModel", "PORT_ONLINEPRINT", "DataAccessPort", typeof(IDataAccessServer))]
    [RequiredService("t_DeviceModel", "PORT_ONLINEPRINT", "DataAccessPort", typeof(IBaseSubscriptionServer))]
    [OptionallyRequiredService("t_DeviceModel", "PORT_EXTENDEDCOMMUNICATION", "ParameterBlockDataTransferPort", typeof(IParameterBlockDataTransferServer))]
    public class ModuleMainPort : MainPortBase
    {
        #region [ Internals ]

        /// <summary>
        /// Assigned once in Initialize; every later step reaches configuration, services and the
        /// state machine connector through it.
        /// </summary>
        internal ModuleLifetimeManager ModuleLifetimeManager { get; private set; }

        #endregion

        #region [ Members ]

        /// <summary>
        /// Created once in Initialize and returned on each request, so every caller of
        /// GetServiceClient shares these instances.
        /// </summary>
        BaseSubscriptionClient baseSubscriptionClient;
        ParameterBlockDataTransferClient parameterBlockDataTransferClient;
        TransactionManagementClient transactionManagementClient;

        #endregion

        #region IAbstractPort Implementation

        /// <summary>
        /// Returns null for an alias or service type not listed below.
        /// </summary>
        public override IAbstractClient GetServiceClient(string portAliasName,
                                                         Type requestedService)
        {
            IAbstractClient client = null;

            if (portAliasName == ModuleProperties.MainPortAliasNames.DataAccessPort)
            {
                if (requestedService == typeof(IDataAccessServer))
                {
                    // Unlike the other clients, the data access client comes from a new
                    // CreateClient call on each request.
                    client = DataAccessRequiredService.CreateClient();
                }
                if (requestedService == typeof(IBaseSubscriptionServer))
                {
                    client = baseSubscriptionClient;
                }
            }

            // The block transfer port serves two services from one alias, told apart by the
            // requested type.
            if (portAliasName == ModuleProperties.MainPortAliasNames.ParameterBlockDataTransferPort)
            {
                if (requestedService == typeof(IParameterBlockDataTransferServer))
                {
                    client = parameterBlockDataTransferClient;
                }
                else if (requestedService == typeof(ITransactionManagementServer))
                {
                    client = transactionManagementClient;
                }
            }

            return client;
        }

        #endregion IAbstractPort Implementation        

        protected override void Initialize()
        {
            // the main port defines the lifetime of objects owned by the device application module
            ModuleLifetimeManager = new ModuleLifetimeManager(new ConfigurationManager(ModuleConfig, this), ResourceManager);

            // create the service clients needed on the provided ports
            baseSubscriptionClient = new BaseSubscriptionClient();
            parameterBlockDataTransferClient = new ParameterBlockDataTransferClient();
            transactionManagementClient = new TransactionManagementClient();
        }

        protected override void InitializeServicesRequest(RequiredServices requiredServices)
        {
            // Requested without the optional flag, unlike the block transfer services below.
            IAbstractServer requiredDataAccessServer = requiredServices.GetService("DataAccessPort", typeof(IDataAccessServer));
            DbC.Assert(this, requiredDataAccessServer is IDataAccessServer, "Invalid server object type for required DataAccessService is found.");
            IAbstractServer requiredBaseSubscriptionServer = requiredServices.GetService("DataAccessPort", typeof(IBaseSubscriptionServer));
            DbC.Assert(this, requiredBaseSubscriptionServer is IBaseSubscriptionServer, "Got invalid server object type for required BaseSubscriptionService.");

            // The data access wrapper gets the subscription client made in Initialize and the
            // state machine connector, so subscriptions and state signals go through the objects
            // this port owns.
            DataAccessRequiredService dataAccessRequiredService = new ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Services.DataAccessRequiredService(requiredDataAccessServer as IDataAccessServer,
                                                                                                                                                                              requiredBaseSubscriptionServer as IBaseSubscriptionServer,
                                                                                                                                                                              baseSubscriptionClient,
                                                                                                                                                                              ModuleLifetimeManager.StateMachineConnector);
            ModuleLifetimeManager.DataAccessRequiredService = dataAccessRequiredService;


            // retrieve optional service for PBDT
            IAbstractServer optionalParameterBlockDataTransferServer = requiredServices.GetService("ParameterBlockDataTransferPort",
                                                                                                    typeof(IParameterBlockDataTransferServer), true);
            // A null server means the optional port is not connected; that is only reported as a
            // contract failure when the configuration asks for block transfer.
            if (optionalParameterBlockDataTransferServer != null)
            {  
                // Optional service connected, perform service response with optional required service
                DbC.Assert(this, optionalParameterBlockDataTransferServer is IParameterBlockDataTransferServer, "Invalid server for PBDT.");

                ParameterBlockDataTransferRequiredService parameterBlockDataTransferRequiredService = new ParameterBlockDataTransferRequiredService(optionalParameterBlockDataTransferServer as IParameterBlockDataTransferServer,
                                                                                                                                                 parameterBlockDataTransferClient);
                ModuleLifetimeManager.ParameterBlockDataTransferRequiredService = parameterBlockDataTransferRequiredService;
            }
            else
            {  
                if (ModuleLifetimeManager.ConfigurationManager.ParameterBlockDataTransferConfiguration != null)
                {
                    DbC.Fail(this, "The ParameterBlockDataTransferPort of OneClickPrint.DeviceModelAdapter is not connected correctly but UploadWithBlockDataTransfer is activated");
                }
            }

            // Transaction management comes from the same optional port and gets the same check, so
            // block transfer needs both servers connected.
            IAbstractServer optionalTransactionManagementServer = requiredServices.GetService("ParameterBlockDataTransferPort",
                                                                                              typeof(ITransactionManagementServer), true);
            if (optionalTransactionManagementServer != null)
            {
                DbC.Assert(this, optionalTransactionManagementServer is ITransactionManagementServer, "Invalid server for transactionmanagement.");

                TransactionManagementRequiredService transactionManagementRequiredService = new TransactionManagementRequiredService(optionalTransactionManagementServer as ITransactionManagementServer,
                                                                                                                                       transactionManagementClient);
                ModuleLifetimeManager.TransactionManagementRequiredService = transactionManagementRequiredService;
            }
            else
            {
                if (ModuleLifetimeManager.ConfigurationManager.ParameterBlockDataTransferConfiguration != null)
                {
                    DbC.Fail(this, "The ParameterBlockDataTransferPort of OneClickPrint.DeviceModelAdapter is not connected correctly but UploadWithBlockDataTransfer is activated");
                }
            }

            // All ports are connected, set the avaiable services to the ModuleLifetimeManager
            ModuleLifetimeManager.SetApplicationServer(ApplicationServer, ModuleName);

            // now all services are connected and the MainPortBase can report a successful result.
            InitializeServicesResponse();

            // Sent only after InitializeServicesResponse, when every wrapper is in place.
            ModuleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, 0, this, StateMachineSignals.Signals.Module.Initialize, new object[] { });

            // Subscribed last, so activate and deactivate requests are only handled once the
            // services are set up.
            StatemachineContribution.ModuleActivateRequest += new StateChangeRequestDelegate(ActivateModule);
            StatemachineContribution.ModuleDeactivateRequest += new StateChangeRequestDelegate(DeactivateModule);
        }

        void ActivateModule(int requestId)
        {
            ModuleLifetimeManager.Sequence_Initialize(null, requestId);
        }

        void DeactivateModule(int requestId)
        {
            ModuleLifetimeManager.Sequence_Shutdown(null, requestId);
        }
    }
}
