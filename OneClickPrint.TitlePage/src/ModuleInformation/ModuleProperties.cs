namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.ModuleInformation
{
    /// <summary>Summary description for ModuleProperties.
    /// </summary>
    internal sealed class ModuleProperties
    {
        /// <summary>The name of the module.
        /// </summary>
        internal const string ModuleName = "OneClickPrint.TitlePage";

        private ModuleProperties()
        {
        }

        internal sealed class OneClickPrintPortAliasNames
        {
            internal const string OneClickPrintPort = "OneClickPrintPort";
        }
    }
}
