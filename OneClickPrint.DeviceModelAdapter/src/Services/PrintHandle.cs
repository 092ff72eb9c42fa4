/*
 * Exposes OneClickPrintService.OneClickPrintHandle under the adapter's services namespace, adding
 * no members of its own.
 */
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using OneClickPrintService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Services
{
	public class PrintHandle : OneClickPrintService.OneClickPrintHandle
	{
	}
}
