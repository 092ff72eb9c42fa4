/*
 * Pairs a request id with a module id in a read-only holder, so the two values can be carried
 * together and read back unchanged.
 */
using CoDIA.BasicDataTypes;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Tracing;
using CoDIA.Services.Application.Applications.ApplicationService;
using CoDIA.Services.Application.Configuration.ModuleConfigurationService;
using CoDIA.Services.Application.Device.ResourceManagementService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.PrintEngine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using Sanford.StateMachineToolkit;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.InitializationStateMachine
{
  class WaitNotification
  {
    /// <summary>
    /// Both ids are fixed at construction, and neither range nor uniqueness is checked.
    /// </summary>
    private readonly int requestId;
    private readonly int moduleId;

    public WaitNotification(int requestId, int moduleId)
    {
      this.requestId = requestId;
      this.moduleId = moduleId;
    }

    public int RequestId
    {
      get { return requestId; }
    }

    public int ModuleId
    {
      get { return moduleId; }
    }
  }
}
