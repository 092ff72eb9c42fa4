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
        /// Scaling factor.
        /// </summary>
        public float ScalingFactor { get; set; }
        /// <summary>
        /// Orientation.
        /// </summary>
        public bool Landscape { get; set; }

        /// <summary>
        /// Indicates if another page of content is available for rendering.
        /// True - another page is available, False - no more pages.
        /// </summary>
        public bool IsNextPageAvailable
        {
            get
            {
                bool isNextPageAvailable = false;

                foreach (DictionaryEntry blocksEntry in blocks)
                {
                    BlockBase currentBlock = (BlockBase)blocksEntry.Value;
                    if (currentBlock.IsNextPageAvailable())
                    {
                        isNextPageAvailable = true;
                        break;
                    }
                }
                return isNextPageAvailable;
            }
        }
    }
}
