using CoDIA.Extension.Services.Application.Communication.ParameterBlockDataTransferService;
using CoDIA.Extension.Services.Implementation.Application.Communication.ParameterBlockDataTransferService;
using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Services
{
  /// <summary>
  /// This service is used to manage parameter block data transfer between client and server devices.
  /// </summary>
  internal class ParameterBlockDataTransferRequiredService
  {
    #region Private attributes
    /// <summary>
    /// The parameter block data transfer server.
    /// </summary>
    private readonly IParameterBlockDataTransferServer parameterBlockDataTransferServer;
    /// <summary>
    /// The parameter block data transfer client.
    /// </summary>
    private readonly ParameterBlockDataTransferClient parameterBlockDataTransferClient;
    #endregion

    /// <summary>
    /// Constructor of the ParameterBlockDataTransferRequiredService class.
    /// </summary>
    /// <param name="pbdtServer">The parameter block data transfer server.</param>
    /// <param name="pbdtClient">The parameter block data transfer client.</param>
    internal ParameterBlockDataTransferRequiredService(IParameterBlockDataTransferServer pbdtServer, ParameterBlockDataTransferClient pbdtClient)
    {
      DbC.RequireParameterNotNull(this, pbdtServer);
      DbC.RequireParameterNotNull(this, pbdtClient);

      parameterBlockDataTransferServer = pbdtServer;
      parameterBlockDataTransferClient = pbdtClient;
    }

    #region Internal properties
    /// <summary>
    /// The parameter block data transfer server.
    /// </summary>
    internal IParameterBlockDataTransferServer ParameterBlockDataTransferServer
    {
      get { return parameterBlockDataTransferServer; }
    }

    /// <summary>
    /// The parameter block data transfer client.
    /// </summary>
    internal ParameterBlockDataTransferClient ParameterBlockDataTransferClient
    {
      get { return parameterBlockDataTransferClient; }
    }
    #endregion
  }
}
