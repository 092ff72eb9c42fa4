/*
 * Draws a straight line of a configured thickness across the block's rectangle, which BlockBase
 * computes. The thickness comes from the thickness attribute of the block's Parameters/Line
 * element.
 */
using System;
using System.Xml;
using System.Drawing;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen.Blocks
{
    internal class BlockLine : BlockBase
    {
        float thickness = 0.0f;

        public BlockLine()
        {
        }

        public override BlockType Type
        {
            get { return BlockType.Line; }
        }

        public new void Dispose()
        {
            base.Dispose();
        }

        public override bool Initialize(XmlNode xmlBlockDef)
        {
            bool bSuccess = base.Initialize(xmlBlockDef);

            XmlNode parametersNode = XmlPenTemplateLoader.GetNode("Parameters/Line", xmlBlockDef);

            if (null != parametersNode)
            {
                string strThickness = XmlPenTemplateLoader.GetAttribute(parametersNode, "thickness", string.Empty);
                thickness = 0.0f;
                try
                {
                    // XmlConvert parses independently of culture, so 0.5 needs a dot; a missing or
                    // unparsable value leaves 0, and a line of thickness 0 is not drawn.
                    thickness = (float)XmlConvert.ToDouble(strThickness);
                }
                catch { }
            }

            return bSuccess;
        }

        public override RectangleF GetDrawingSize(ref System.Drawing.Graphics gr, RectangleF childBlocksSize, bool bClippedByParent, out bool bOutOfDrawingArea)
        {
            return base.GetDrawingSize(ref gr, childBlocksSize, bClippedByParent, out bOutOfDrawingArea);
        }

        public override void DrawBlock(ref Graphics gr, System.Drawing.RectangleF rectDrawRegion, PointF offset)
        {
            bool bDummy = false;
            RectangleF rect = GetDrawingSize(ref gr, rectDrawRegion, true, out bDummy);

            if (thickness > 0.0f)
            {
                Pen pen = new Pen(this.Color, thickness);
                rect.X += offset.X;
                rect.Y += offset.Y;

                // Runs from the top-left to the bottom-right corner, so a rectangle of height 0
                // gives a horizontal line: X 10, Y 20, width 100 with offset (5,5) draws from
                // (15,25) to (115,25).
                gr.DrawLine(pen, rect.X, rect.Y, rect.X + rect.Width, rect.Y + rect.Height);

                pen.Dispose();
                pen = null;

            }
        }

        /// <summary>
        /// Lines cannot contain other blocks.
        /// </summary>
        public override bool AddChildBlock(IXmlPenBlock block)
        {
            return false;
        }
    }
}
