using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine {
    /// <summary>
    /// Manages and converts the printed data in a
    /// Dataset format so that it can be printed with Crystal Report.
    /// </summary>
    public partial class DatasetConverter {

        /// <summary>
        /// Defines the Column names for Labels and Data of the Signature page.
        /// </summary>
        private struct SignaturePage {
            public struct Labels {
                public static string Deviceparam = "deviceparam";
                public static string Signature = "signature";
                public static string Devicechecked = "devicechecked";
                public static string Devicereleased = "devicereleased";
            }
        }
    }
}
