namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager
{
    /// <summary>
    /// Public constants of the module.
    /// 
    /// This class is used to decouple the dependent classes on the main 
    /// module class.
    /// </summary>
    public sealed class ModuleProperties
    {
        /// <summary>
        /// constant module name
        /// </summary>
        internal const string ModuleName = @"OneClickPrint.Manager";

        /// <summary>
        /// Provided functions of the module exposed by it´s <see cref="ProvidedPort"/>.
        /// </summary>
        public sealed class ProvidedFunctions
        {
            internal const string Initialize = @"Initialize";
            internal const string Print = @"Print";
            internal const string SavePDF = @"SavePDF";
            internal const string Close = @"Close";
            internal const string SelectPrinter = @"SelectPrinter";
        }

        /// <summary>
        /// Ports that are not in the DAM belonging to this module
        /// </summary>
        internal sealed class UserInterfacePort
        {
            internal const string PortAlias = @"UserInterfacePort";
            internal const string FunctionExecution = @"OCP_FunctionExecution";
            internal const string PrintCatalog = @"OCP_PrintCatalog";
        }

        /// <summary>
        /// Configuration keys used by this module.
        /// </summary>
        internal sealed class ConfigurationKey
        {
            /// <summary>
            /// Module list key.
            /// </summary>
            internal const string ModuleList = @"OneClickPrint.Manager.ModuleList";
            internal const string PortAliasName = @"OneClickPrint.Manager.{0}.PortAliasName";
        }
    }
}
