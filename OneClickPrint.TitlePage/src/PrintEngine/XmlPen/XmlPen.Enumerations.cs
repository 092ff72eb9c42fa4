using CoDIA.Infrastructure.Logging;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen.Blocks;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen
{
    /// <summary>
    /// Engine for print primitives to pages converter.
    /// </summary>
    internal partial class XmlPen
    {
        /// <summary>
        /// Delegates display to UI error message.
        /// </summary>
        /// <param name="error">Error description.</param>
        internal delegate void DelError(string error);
    }
}
