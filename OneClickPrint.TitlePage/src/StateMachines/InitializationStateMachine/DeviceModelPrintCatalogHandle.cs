/*
 * Defines a subclass of OneClickPrintCatalogHandle that adds no members of its own.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.InitializationStateMachine
{
    using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;

    public class         DeviceModelPrintCatalogHandle :
         OneClickPrintCatalogHandle
    {
        /// <summary>
        /// Runs only the base parameterless constructor.
        /// </summary>
        public DeviceModelPrintCatalogHandle()
        {
        }
    }
}
