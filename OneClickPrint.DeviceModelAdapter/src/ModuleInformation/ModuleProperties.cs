/*
 * Collects the string constants this module uses to name itself, its ports and its configuration
 * attributes. Port alias names are grouped per port in nested sealed classes, so each group is
 * reached through its own qualifier and the names stay apart. The configuration attributes are key
 * names, plus two default unit texts that match the two inch display unit keys by name.
 */
using System;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.ModuleInformation
{
    static class ModuleProperties
    {
        #region [ Constants ]

        /// <summary>
        /// Same text as the product and title in the assembly properties.
        /// </summary>
        internal const String ModuleName = "OneClickPrint.DeviceModelAdapter";

        #region Port References

        // nested classes to simulate scoping for constants to prevent colliation when using intellisense
        internal sealed class MainPortAliasNames
        {
            internal const String DataAccessPort = "DataAccessPort";
            internal const String ParameterBlockDataTransferPort = "ParameterBlockDataTransferPort";
        }

        internal sealed class OneClickPrintPortAliasNames
        {
            internal const String OneClickPrintPort = "OneClickPrintPort";
        }

        #endregion Port References

        #region Configuration attributes

        internal sealed class ConfigurationAttributes
        {
            internal const string OfflinePrintMenu = "OfflinePrint";
            internal const string OnlinePrintMenu = "OnlinePrint";
            internal const string ParametersCount = "ParametersCount";
            internal const string ParametersCountName = "ParametersCountName";
            /// <summary>
            /// The constant's name differs from its value, so configuration must use
            /// UploadWithBlockDataTransfer as the key.
            /// </summary>
            internal const string ParameterBlockDataTransfer = "UploadWithBlockDataTransfer";
            internal const string OverrideIsPrintableForMenu = "OverrideIsPrintableForMenu";
            internal const string OverrideIsPrintableForVariable = "OverrideIsPrintableForVariables";
            internal const string OverrideIsPrintableForMenuItems = "OverrideIsPrintableForMenuItems";
            internal const string Inch8DisplayUnitKey = "UnitForDisplay_ft_in_8";
            internal const string Inch16DisplayUnitKey = "UnitForDisplay_ft_in_16";
            /// <summary>
            /// Default text that matches Inch8DisplayUnitKey by name; the next constant does the
            /// same for the 16 key.
            /// </summary>
            internal const string Inch8DisplayUnitDefault = "ft-in-8";
            internal const string Inch16DisplayUnitDefault = "ft-in-16";

        }
        #endregion Configuration attributes


        #endregion Constants
    }
}
