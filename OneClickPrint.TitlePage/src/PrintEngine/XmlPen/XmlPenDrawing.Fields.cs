using System.Data;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen
{
    /// <summary>
    /// Manages all communication with the layout print templates. 
    /// </summary>
    internal partial class XmlPenDrawing
    {
        /// <summary>
        /// Layout xml schema resource path.
        /// </summary>
        private const string XmlPenLayoutSchemaResourcePath = "ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen.XmlPenSchema.xsd";
        
        /// <summary>
        /// Minimal page height.
        /// </summary>
        private const float MinimalPageHeight = 300F;
        /// <summary>
        /// Minimal page width.
        /// </summary>
        private const float MinimalPageWidth = 200F;
        /// <summary>
        /// True if resources has been already released.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// XmlPen engine used for drawing.
        /// </summary>
        private XmlPen xmlPen = null;
        /// <summary>
        /// Dataset for printing.
        /// </summary>
        private DataSet dataSet = null;
        /// <summary>
        /// True if printing in landscape orientation.
        /// </summary>
        private bool landscape = false;
        /// <summary>
        /// Calculated scalingFactor.
        /// </summary>
        private float scalingFactor = 1f;
    }
}
