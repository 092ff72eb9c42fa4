using System.Drawing;
using System.Xml;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen
{
    internal interface IXmlPenBlock
    {
		/// <summary>
		/// Read XML-Part with XmlNode Class.
		/// </summary>
		/// <param name="xmlBlockDef">XmlNode</param>
		/// <returns>Returns false as fail</returns>
		bool Initialize(XmlNode xmlBlockDef);

        void SetScalingFactor(float scalingFactor);

				/// <summary>
				/// Return Size of this element from the pen.
				/// </summary>
				/// <param name="gr">CDC-Handl</param>
				/// <param name="childBlocksSize">The accumulated width and height 
				/// of the child blocks that are already drawn but clipped by this parent block.</param>
				/// <param name="clippedByParent">True if parent clip child size.</param>
				/// <returns>the Size of this Block.</returns>
				RectangleF GetDrawingSize(ref Graphics gr, RectangleF childBlocksSize, 
    			bool clippedByParent, out bool outOfDrawingArea);

				/// <summary>
				/// Draw current block.
				/// </summary>
				/// <param name="gr">Handle of device</param>
				/// <param name="rectDrawRegion">Absolute position of block</param>
				/// <param name="offset">Offset of clipped block (e.g. 100 mm on the right side of the parent) </param>
				void DrawBlock(ref Graphics gr, RectangleF rectDrawRegion, PointF offset);

				/// <summary>
				/// Starts the calculation of the size of this block and its children during processing of GetDrawingSize().
				/// </summary>
				void StartSizeCalculation();

				/// <summary>
				/// Stops the calculation of the size of this block and its childeren during processing of GetDrawingSize().
				/// </summary>
				void StopSizeCalculation();

        /// <summary>
        /// Add another block.
        /// </summary>
        /// <param name="block">Holds a Pointer to a drawing Part.</param>
        /// <returns></returns>
        bool  AddChildBlock(IXmlPenBlock block);

        IXmlPenBlock GetChildBlock(int index);

        int GetChildCount();

        void RemoveChildBlock(int index);

        bool IsNextPageAvailable();
    }
}
