/*
 * Defines a container block that holds other blocks; sizing and drawing are left entirely to
 * BlockBase, and only the block type and the container flag are its own.
 */
using System;
using System.Xml;
using System.Drawing;
using CoDIA.Infrastructure;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen.Blocks
{
    internal class BlockPanel : BlockBase
    {
        public override BlockType Type
        {
            get { return BlockType.Panel; }
        }

        public new void Dispose()
        {
            base.Dispose();
        }

        public override bool Initialize(XmlNode xmlBlockDef)
        {
            bool bSuccess = base.Initialize(xmlBlockDef);
            return bSuccess;

        }

        public override RectangleF GetDrawingSize(ref System.Drawing.Graphics gr, RectangleF childBlocksSize, bool bClippedByParent, out bool bOutOfDrawingArea)
        {
            RectangleF rect = base.GetDrawingSize(ref gr, childBlocksSize, bClippedByParent, out bOutOfDrawingArea);

            return rect;
        }

        public override void DrawBlock(ref System.Drawing.Graphics gr, System.Drawing.RectangleF rectDrawRegion, PointF offset)
        {
            base.DrawBlock(ref gr, rectDrawRegion, offset);
        }

        /// <summary>
        /// Reports that this block may hold child blocks, unlike the line and text blocks, whose
        /// AddChildBlock rejects them.
        /// </summary>
        public override bool IsContainer()
        {
            return true;
        }
    }
}
