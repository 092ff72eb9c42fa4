/*
 * Defines a container block whose IsContainer returns true, marking it as able to hold child
 * blocks.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
    using System;
    using System.Drawing;

    class BlockPanel : BlockBase
    {

        public override BlockType Type { get { return BlockType.Panel; } }

        public new void Dispose()
        {
            base.Dispose();
        }

        public override RectangleF GetDrawingSize(ref Graphics gr, RectangleF childBlocksSize, bool clippedByParent, out bool outOfDrawingArea)
        {
            // The child block bounds go straight to the base calculation, and its result is
            // returned unchanged.
            RectangleF rect = base.GetDrawingSize(ref gr, childBlocksSize, clippedByParent, out outOfDrawingArea);

            return rect;
        }

        public override bool IsContainer()
        {
            return true;
        }

    }

}
