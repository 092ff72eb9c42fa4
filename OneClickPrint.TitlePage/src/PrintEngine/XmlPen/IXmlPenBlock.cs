/*
 * Contract for a drawable XmlPen block built from an XML node. A block is initialized, scaled,
 * measured and then drawn. Blocks hold child blocks by index to form a tree, and each can report
 * whether another page follows.
 */
using System.Drawing;
using System.Xml;

using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen
{
    interface IXmlPenBlock
    {
        bool Initialize(XmlNode xmlBlockDef);

        void SetScalingFactor(float scalingFactor);

        RectangleF GetDrawingSize(ref Graphics gr, RectangleF childBlocksSize, bool isClippedByParent, out bool isOutOfDrawingArea);

        void DrawBlock(ref Graphics gr, RectangleF rectDrawRegion, PointF offset);

        void StartSizeCalculation();

        void StopSizeCalculation();

        bool AddChildBlock(IXmlPenBlock block);

        IXmlPenBlock GetChildBlock(int index);

        int GetChildCount();

        void RemoveChildBlock(int index);

        bool IsNextPageAvailable();
    }
}
