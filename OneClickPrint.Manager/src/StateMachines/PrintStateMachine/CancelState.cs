/*
 * Defines four named cancellation states, No, Canceling, CancelNextItem and Canceled, which take
 * the default values 0 to 3 in declaration order.
 */
using CoDIA.BasicDataTypes;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.ResourceManagementFramework.ContextResourceManagement;
using CoDIA.Frameworks.ResourceManagementFramework.ContextResourceManagement.ConfigurationResource;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Device.PrintService;
using CoDIA.Services.DeviceHardware.InputStreamControlService;
using CoDIA.Services.Management;
using CoDIA.Services.Management.JobManagementService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using Sanford.StateMachineToolkit;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.PrintStateMachine
{
  internal enum CancelState
  {
    /// <summary>
    /// No is the zero value, so a field of this type that is never assigned reads as No.
    /// </summary>
    No,
    Canceling,
    CancelNextItem,
    Canceled
  }
}
