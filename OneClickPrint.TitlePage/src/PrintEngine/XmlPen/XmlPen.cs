using System;
using System.Collections;
using System.Data;
using System.Xml;
using CoDIA.Infrastructure.Logging;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen.Blocks;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen
{
    /// <summary>
    /// Engine for print primitives to pages converter.
    /// </summary>
    internal partial class XmlPen : IDisposable
    {
        /// <summary>
        /// Paper width DINA4 with default 100% zoom.
        /// </summary>
        internal const float PageSizeDINA4Width = 826.3333f;
        /// <summary>
        /// Paper height DINA4 with default 100% zoom.
        /// </summary>
        internal const float PageSizeDINA4Height = 1169.3333f;
        
        /// <summary>
        /// Dimensions will be treated as default if relative change is less then this.
        /// </summary>
        internal const float ScalingFactorInsensibilityEps = 0.05f;

        /// <summary>
        /// Layout xml document.
        /// </summary>
        private XmlDocument xmlLayout = null;

        /// <summary>
        /// True if the page keeps its proportional size.
        /// </summary>
        private bool keepProportional = false;

        /// <summary>
        /// Blocks array.
        /// </summary>
        private Hashtable blocks = null;

        /// <summary>
        /// Dataset for printing.
        /// </summary>
        private DataSet dataSet = null;

        /// <summary>
        /// True if resources has been already released.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Frees resources used by XmlPen.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
