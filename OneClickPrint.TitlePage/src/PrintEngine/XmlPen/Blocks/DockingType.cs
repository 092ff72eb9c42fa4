/*
 * Declares horizontal docking choices (left, right, fill) and vertical ones (normal, bottom).
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen.Blocks
{
    enum enumDockingType
    {
        Left,
        Right,
        Fill
    }

    enum enumVerticalDockingType
    {
        Normal,
        Bottom
    }
}
