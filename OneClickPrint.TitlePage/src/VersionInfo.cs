/*
 * Holds the module version as a const, compiled into each referencing assembly.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage
{
    class VersionInfo
    {
        internal const string ModuleVersion = "1.2.88.15874";
    }
}
