using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Services
{
	public class PrintHandle : OneClickPrintService.OneClickPrintHandle
	{
	}
}
