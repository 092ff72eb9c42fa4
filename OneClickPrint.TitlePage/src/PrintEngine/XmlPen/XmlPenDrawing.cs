using System;
using System.Data;
using System.Drawing;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen
{
    /// <summary>
    /// Contains main XmlPen features.
    /// </summary>
    internal partial class XmlPenDrawing : IDisposable
    {
        /// <summary>
        /// Indicates if another page of content is available for rendering.
        /// True - another page is available, False - no more pages.
        /// </summary>
        public bool IsNextPageAvailable
        {
            get
            {
                bool isNextPageAvailable = false;

                if (xmlPen != null)
                {
                    isNextPageAvailable = xmlPen.IsNextPageAvailable;
                }

                return isNextPageAvailable;
            }
        }

        /// <summary>
        /// Frees resources used by XmlPen.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Starts drawing.
        /// </summary>
        /// <param name="dataset">Dataset to be printed.</param>
        /// <param name="isLandscape">Set to True if Landscape, or False if Portrait orientation.</param>
        /// <param name="layoutTemplatePath">Path to the layout file.</param>
        /// <returns>True in case of success or False on failure.</returns>
        public bool StartDrawing(DataSet dataset, bool isLandscape, string layoutTemplatePath)
        {
            // Create a new instance of XmlPen job.
            xmlPen = new XmlPen();

            dataSet = dataset;
            landscape = isLandscape;
            bool returnResult = xmlPen.StartDrawing(dataSet, layoutTemplatePath, XmlPenLayoutSchemaResourcePath);

            return returnResult;
        }

        /// <summary>
        /// Draws a page with dataset contents on the provided graphics with respect to paper orientation and calculated scalingFactor.
        /// </summary>
        /// <param name="gr">Graphics provided by a print handler.</param>
        /// <param name="pageSize">Contains paper dimensions coordinates.</param>
        public void DrawPage(Graphics gr, RectangleF pageSize)
        {
            if (xmlPen != null)
            {
                xmlPen.ScalingFactor = scalingFactor;
                xmlPen.Landscape = landscape;
                xmlPen.DrawPage(gr, pageSize);
            }
        }

        /// <summary>
        ///  Return the calculated scaling factor to use when preview the page.
        /// </summary>
        public float GetCalculatedScalingFactor()
        {
            return scalingFactor;
        }
    }
}
