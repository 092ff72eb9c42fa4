/*
 * Bundles a transaction management server with its client so code in the same assembly can reach
 * both through one object. Neither value can be replaced after construction: the server property
 * has a private setter that only the constructor uses, and the client sits in a readonly field.
 */
using System.Diagnostics.CodeAnalysis;

using CoDIA.Services.Application.Communication.CommunicationService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Infrastructure.Disposability;
using CoDIA.Infrastructure.RequestIdentifiers;
using CoDIA.Infrastructure.DesignByContract;

using CoDIA.Services.Implementation.Clients.Application.Communication.TransactionManagementService;


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Services {
    public class TransactionManagementRequiredService {

        private readonly TransactionManagementClient transactionManagementClient;

      #region Client side
        /// <summary>
        /// Internal, so only this assembly can build one; a null server or client fails the DbC
        /// checks before either value is stored.
        /// </summary>
        internal TransactionManagementRequiredService(ITransactionManagementServer server, TransactionManagementClient client) {
            DbC.RequireParameterNotNull(this, server);
            DbC.RequireParameterNotNull(this, client);

            TransactionManagementServer = server;
            transactionManagementClient = client;
        }

        internal ITransactionManagementServer TransactionManagementServer { get; private set; }

        internal TransactionManagementClient TransactionManagementClient
        {
            get { return transactionManagementClient; }
        }
        #endregion
    }
}
