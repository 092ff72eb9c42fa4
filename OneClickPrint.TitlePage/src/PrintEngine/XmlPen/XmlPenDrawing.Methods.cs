using System;
using System.Drawing;
using CoDIA.Infrastructure.Logging;


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen
{
    /// <summary>
    /// Contains main XmlPen features.
    /// </summary>
    internal partial class XmlPenDrawing
    {
        /// <summary>
        /// Determines the scalingFactor according to the paper dimensions.
        /// </summary>
        /// <param name="gr">Graphics provided by a print handler.</param>
        /// <param name="rect">Contains paper dimensions coordinates.</param>
        internal void SetScalingFactor(Graphics gr, RectangleF rect)
        {
            scalingFactor = ProtectedGetScalingFactor(gr, landscape, rect);
        }

        /// <summary>
        /// Set and enforce minimum value of paper width and paper height.
        /// </summary>
        /// <param name="rect">Paper coordinates.</param>
        internal RectangleF CorrectPageSize(RectangleF rect)
        {
            if (rect.Height < MinimalPageHeight)
            {
                rect.Height = MinimalPageHeight;
            }

            if (rect.Width < MinimalPageWidth)
            {
                rect.Width = MinimalPageWidth;
            }

            return rect;
        }

        /// <summary>
        /// Provides scalingFactor for the requested orientation.
        /// </summary>
        /// <param name="gr">Graphics on wich to draw.</param>
        /// <param name="isLandscapeOrientation">StartDrawing in landscape or portrait orientation.</param>
        /// <param name="pageSize">Rectangle with coordinates and dimensions.</param>
        /// <returns>The scaling factor.</returns>
        protected float ProtectedGetScalingFactor(Graphics gr, bool isLandscapeOrientation, RectangleF pageSize)
        {
            float returnScalingFactor;
            if (isLandscapeOrientation == false)
            {
                float scalingFactorWidth = pageSize.Width / XmlPen.PageSizeDINA4Width;
                if ((scalingFactorWidth > 1 - XmlPen.ScalingFactorInsensibilityEps) &&
                    (scalingFactorWidth < 1 + XmlPen.ScalingFactorInsensibilityEps))
                {
                    scalingFactorWidth = 1f;
                }
                float scalingFactorHeight = pageSize.Height / XmlPen.PageSizeDINA4Height;
                if ((scalingFactorHeight > 1.0 - XmlPen.ScalingFactorInsensibilityEps) &&
                    (scalingFactorHeight < 1.0 + XmlPen.ScalingFactorInsensibilityEps))
                {
                    scalingFactorHeight = 1f;
                }
                returnScalingFactor = Math.Min(scalingFactorWidth, scalingFactorHeight);
            }
            else
            {
                float scalingFactorWidth = pageSize.Width / XmlPen.PageSizeDINA4Height;
                if ((scalingFactorWidth > 1 - XmlPen.ScalingFactorInsensibilityEps) &&
                    (scalingFactorWidth < 1 + XmlPen.ScalingFactorInsensibilityEps))
                {
                    scalingFactorWidth = 1f;
                }
                float scalingFactorHeight = pageSize.Height / XmlPen.PageSizeDINA4Width;
                if ((scalingFactorHeight > 1.0 - XmlPen.ScalingFactorInsensibilityEps) &&
                    (scalingFactorHeight < 1.0 + XmlPen.ScalingFactorInsensibilityEps))
                {
                    scalingFactorHeight = 1f;
                }
                returnScalingFactor = Math.Min(scalingFactorWidth, scalingFactorHeight);
            }
            return returnScalingFactor;
        }

        /// <summary>
        /// Frees resources used by XmlPen.
        /// </summary>
        /// <param name="disposing">Indicates, if we are running in a finalizer.</param>
        private void Dispose(bool disposing)
        {
            lock (this)
            {
                if ((disposing) && (!disposed))
                {
                    if (xmlPen != null)
                    {
                        xmlPen.Dispose();
                    }
                    xmlPen = null;

                    if (dataSet != null)
                    {
                        dataSet.Dispose();
                    }
                    dataSet = null;
                }
                disposed = true;
            }
        }

    }
}
