/*
 * Holds the module's version string as an internal compile-time constant.
 */
#region Using namespaces


#endregion

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui {
	internal class VersionInfo {
		internal const string ModuleVersion =
			"1.4.1.1800";
	}
}
