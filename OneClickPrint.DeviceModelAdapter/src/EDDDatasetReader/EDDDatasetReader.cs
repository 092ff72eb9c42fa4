/*
 * Specializes the dataset reader for EDD objects. Its overridden item-information hook wraps each
 * read data value in a matching item: menus become EDDMenuDataItem, and variables become
 * EDDVariableDataItem. The resource manager is passed to both kinds of item, and the two ft/in
 * display unit strings go to the variable items. Reading a whole dataset is delegated to the
 * inherited internal read sequence, which runs in the caller's sequence context.
 */
using System;
using CoDIA.Infrastructure.Logging;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.RequestIdentifiers;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.BasicDataTypes;
using CoDIA.Extension.DataTypes;
using CoDIA.Extension.EDDDataTypes;
using CoDIA.Extension.EDDDataTypes.List;
using CoDIA.Extension.EDDDataTypes.ListItem;
using CoDIA.Services.Application.DataAccess;
using DataAccessService = CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Extension.Services.Application.Communication.ParameterBlockDataTransferService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Managers;
using CoDIA.Infrastructure.Localization;
using CoDIA.Services.Application.Communication.TransactionManagementService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader
{
  class EDDDatasetReader : DatasetReader
  {
    #region Private fields
    private readonly IResourceManager resourceManager;
    private readonly String unitInch8;
    private readonly String unitInch16;
    #endregion Private fields

    #region Constructors
    /// <summary>
    /// The unit strings are stored unchanged and handed to every variable item this reader creates,
    /// together with the inherited UseParameterBlockDataTransfer setting.
    /// </summary>
    internal EDDDatasetReader(IResourceManager resourceManager, DataAccessService.IDataAccessServer daServer,
                              ITransactionManagementServer tmServer, StateMachines.PrintStateMachine.UserActionsManager userActionsManager,
                              ProgressHelper progressHelper, string unitInch8, string unitInch16) :
      base(daServer, tmServer, userActionsManager, progressHelper)
    {
      this.resourceManager = resourceManager;
      this.unitInch8 = unitInch8;
      this.unitInch16 = unitInch16;
    }
    #endregion Constructors

    [SequenceImplementation]
    protected override void Sequence_GetItemInformation(SequenceContext context, RequestIdentifierFactory clientReferencesFactory, CoDIAValue dataValue, IBasicDataObjectFlagsValue dataFlags)
    {
      // The two type tests are independent rather than else-if. If a value were both an EDDMenu
      // and an EDDVariable, the variable item would replace the menu item.
      DataItemInformation result = null;
      if (dataValue is EDDMenu)
      {
        result = new EDDMenuDataItem(resourceManager, clientReferencesFactory, dataValue as EDDMenu, dataFlags);
      }
      if (dataValue is EDDVariable)
      {
        result = new EDDVariableDataItem(resourceManager, clientReferencesFactory, dataValue as EDDVariable, this.UseParameterBlockDataTransfer, unitInch8, unitInch16);
      }

      // Any other value type leaves result null, so the sequence ends with a failure exception and
      // no item.
      if (result != null)
      {
        context.SetSequenceResult(CoDIAException.Success, result);
      }
      else
      {
        context.SetSequenceResult(new CoDIAException("Unknown EDD object found."));
      }
    }

    /// <summary>
    /// Runs the inherited internal read for the tree under root in the same sequence context, then
    /// yields once.
    /// </summary>
    [SequenceImplementation]
    public void Sequence_ReadDataset(SequenceContext context, DataObjectReferenceValue root)
    {
      Sequence_InternalReadDataset(context, root);
      context.Yield();
    }

  }
}
