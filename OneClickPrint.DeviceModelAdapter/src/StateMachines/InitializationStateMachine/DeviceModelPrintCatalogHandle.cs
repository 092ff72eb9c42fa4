/*
 * Derives a catalog handle that adds no members to OneClickPrintCatalogHandle; its parameterless
 * constructor only calls the base one.
 */
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.Localization;
using CoDIA.Infrastructure.DesignByContract;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.InitializationStateMachine {
    public class DeviceModelPrintCatalogHandle : OneClickPrintCatalogHandle {
        public DeviceModelPrintCatalogHandle() : base() {

        }
    }
}
