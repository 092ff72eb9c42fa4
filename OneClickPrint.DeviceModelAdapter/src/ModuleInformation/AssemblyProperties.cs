/*
 * Holds the company, product, title and description texts of this module as internal constants, so
 * they are kept in one place and shared.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.ModuleInformation
{
	class AssemblyProperties
	{
		#region [ Constants ]

		internal const string Company = "ZenbeFen GmbH";
		internal const string Product = "OneClickPrint.DeviceModelAdapter";
		internal const string Title = "OneClickPrint.DeviceModelAdapter";
		internal const string Description = "Contains implementation of the OneClickPrint.DeviceModelAdapter CoDIA module.";

		#endregion Constants
	}
}
