/*
 * Defines a leaf block that draws one straight line. Initialize reads a thickness from the
 * Parameters/Line node of its XML definition, and DrawBlock strokes a line from the top-left to
 * the bottom-right corner of the block's drawing rectangle, shifted by the given offset.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
    using System;
    using System.Xml;
    using System.Drawing;

    class BlockLine : BlockBase
    {

        private float thickness;

        public override BlockType Type { get { return BlockType.Line; } }

        public new void Dispose()
        {
            base.Dispose();
        }

        public override bool Initialize(XmlNode xmlBlockDef)
        {
            // call parent

            bool retVal = base.Initialize(xmlBlockDef);

            // parse node

            XmlNode tempXmlNode = XmlPenTemplateLoader.GetNode("Parameters/Line", xmlBlockDef);

            if (tempXmlNode == null)
                return retVal;

            string ssz = XmlPenTemplateLoader.GetAttribute(tempXmlNode, "thickness", string.Empty);

            // Reset before parsing, so a missing or unparsable attribute leaves zero, which
            // DrawBlock treats as nothing to draw.
            thickness = 0;

            try
            {
                thickness = (float)System.Xml.XmlConvert.ToDouble(ssz);
            }
            catch 
            {
            }

            return retVal;
        }


        public override void DrawBlock(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
        {
            // Get drawing size

            bool outOfDrawingArea;

            RectangleF rectDraw = GetDrawingSize(ref gr, rectDrawRegion, true, out outOfDrawingArea);

            if (thickness <= 0)
            {
                return;
            }

            Pen pen = new Pen(color, thickness);

            rectDraw.X += offset.X;
            rectDraw.Y += offset.Y;

            // The line runs corner to corner, so a zero height, such as a shifted rectangle at
            // (10,20) sized 100 by 0, gives a horizontal line from (10,20) to (110,20).
            gr.DrawLine(pen, rectDraw.X, rectDraw.Y, rectDraw.X + rectDraw.Width, rectDraw.Y + rectDraw.Height);

            pen.Dispose();
        }

        public override bool AddChildBlock(IXmlPenBlock block)
        {
            // Rejects every child, so a line never holds other blocks.
            return false;
        }

    }

}
