/*
 * Declares an internal string constant, visible only inside this assembly.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter
{
    internal class VersionInfo
    {
        /// <summary>
        /// Being const, this value is inlined into each caller at compile time.
        /// </summary>
        internal const string ModuleVersion = "1.4.1.1800";
    }
}
