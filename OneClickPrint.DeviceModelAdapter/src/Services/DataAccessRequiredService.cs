/*
 * Bundles a data access server, a base subscription server and client, and a state machine
 * connector supplied by the caller. The constructor checks all four for null and stores them.
 * Read-only properties hand back the three service objects. A static helper creates data access
 * clients without using any instance.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Services
{
    using CoDIA.Infrastructure.DesignByContract;
    using CoDIA.Services.Application.DataAccess.DataAccessService;
    using CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService;
    using CoDIA.Services.Implementation.Clients.Application.DataAccess.BaseSubscriptionService;
    using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
    using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines;

    internal class DataAccessRequiredService
    {
        private readonly IDataAccessServer dataAccessServer;
        private readonly IBaseSubscriptionServer baseSubscriptionServer;
        private readonly BaseSubscriptionClient baseSubscriptionClient;

        private StateMachineConnector stateMachineConnector;

        internal DataAccessRequiredService(
            IDataAccessServer daServer,
            IBaseSubscriptionServer bsServer,
            BaseSubscriptionClient bsClient,
            StateMachineConnector connector)
        {
            // All four references are checked before any field is assigned, and the two
            // subscription objects are checked together in one call.
            DbC.RequireParameterNotNull(this, daServer);
            DbC.RequireParameterNotNull(this, connector);
            DbC.RequireParameterNotNull(this, bsServer, bsClient);
            this.dataAccessServer = daServer;
            this.baseSubscriptionServer = bsServer;
            this.baseSubscriptionClient = bsClient;
            this.stateMachineConnector = connector;
        }

        internal IDataAccessServer DataAccessServer { get { return this.dataAccessServer; } }

        internal IBaseSubscriptionServer BaseSubscriptionServer { get { return this.baseSubscriptionServer; } }
        
        internal BaseSubscriptionClient BaseSubscriptionClient { get { return this.baseSubscriptionClient; } }

        /// <summary>
        /// This does not use the stored servers. Every call constructs a new DataAccessClient, so
        /// two calls never return the same client.
        /// </summary>
        internal static IDataAccessClient CreateClient()
        {
            return new DataAccessClient();
        }
    }
}
