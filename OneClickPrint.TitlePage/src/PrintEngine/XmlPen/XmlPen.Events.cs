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
        /// Display error message.
        /// </summary>
        internal event DelError OnError;
    }
}
