using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine {
    /// <summary>
    /// Manages and converts the printed data in a
    /// Dataset format so that it can be printed with Crystal Report.
    /// </summary>
    public partial class DatasetConverter {

        /// <summary>
        /// Defines the Column names for Labels and Data of the Cover pages.
        /// </summary>
        private struct CoverPage {
            public struct Labels {
                public static string Doctitle = "doctitle";
                public static string Userinfo = "userinfo";
                public static string User = "user";
                public static string Address = "address";
                public static string Phone = "phone";
                public static string Fax = "fax";
                public static string Email = "email";
                public static string Note = "note";
            }

            public struct Data {
                public static string Logopath = "logopath";
                public static string User = "user";
                public static string Company = "company";
                public static string Street = "street";
                public static string Postal = "postal";
                public static string City = "city";
                public static string Country = "country";
                public static string Phone = "phone";
                public static string Fax = "fax";
                public static string Email = "email";
                public static string Note = "note";
            }
        }
    }
}
