// Shared OneClickPrint contracts: the title page's configuration, shared by the TitlePage module and the GUI.
using System;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.TitlePage
{
    /// <summary>
    /// Configuration of the cover page: the common settings plus the data printed on it.
    /// </summary>
    [Serializable]
    public class CoverPageConfiguration : OneClickPrintConfiguration
    {
        /// <summary>The GUI control that edits the cover page data.</summary>
        private static readonly PrintItemConfigurationControlInfo controlInfo =
            new PrintItemConfigurationControlInfo("ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Gui.TitlePageConfigControl");

        /// <summary>See <see cref="OneClickPrintConfiguration"/> for the parameters.</summary>
        public CoverPageConfiguration(bool isSelected, bool isPrintable, bool isEnabled, bool hasColors,
                                      PrintPageOrientation printPageOrientation)
            : base(isSelected, isPrintable, isEnabled, hasColors, printPageOrientation)
        {
        }

        public override PrintItemConfigurationControlInfo PrintItemConfigurationControlInfo
        {
            get { return controlInfo; }
        }

        /// <summary>Path of the logo picture.</summary>
        public string Logopath { get; set; }
        public string User { get; set; }
        public string Company { get; set; }
        public string Street { get; set; }
        public string Postal { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Note { get; set; }
    }

    /// <summary>Enumerations of the title page catalog.</summary>
    public static class Enumerations
    {
        /// <summary>Position of each page among the children of the "Title page" item.</summary>
        public enum ChildIndex
        {
            CoverPageItem = 0,
            SignaturePageItem = 1
        }
    }
}
