using System.Collections;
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
        /// Constructor.
        /// </summary>
        internal XmlPen()
        {
            blocks = new Hashtable();
            Landscape = false;
            ScalingFactor = 1;
            Landscape = false;
        }
    }
}
