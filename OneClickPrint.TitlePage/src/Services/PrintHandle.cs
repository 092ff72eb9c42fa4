/*
 * Declares PrintHandle, a subclass of OneClickPrintHandle with no members of its own, so it
 * behaves exactly as its base while living in the TitlePage services namespace.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Services {
  using CoDIA.Infrastructure.Logging;
  using CoDIA.Infrastructure.DesignByContract;
  using CoDIA.Services.Application.DataAccess;
  using OneClickPrintCatalogService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
  using OneClickPrintService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;

  public class PrintHandle : global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService.OneClickPrintHandle {
  }

}
