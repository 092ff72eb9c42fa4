/*
 * Gives the manager its own serializable catalog handle type, deriving from the catalog service's
 * handle without adding members.
 */
using System;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services
{
    [Serializable]
    public class OCPCatalogHandle : OneClickPrintCatalogHandle
    {
    }
}
