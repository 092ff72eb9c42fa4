namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager
{
    /// <summary>
    /// A class that can be used to get information about the version of this class,
    /// indended, for easy log analysis, to be used for debugging.
    /// </summary>
    internal class VersionInfo
    {
        internal const string ModuleVersion = "1.2.88.15874";
    }
}
