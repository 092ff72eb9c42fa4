/*
 * Horizontal alignment choices for a block, plus one for none.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
    internal enum AlignType
    {
        Left = 0,
        Right = 1,
        Center = 2,
        NoAlignment = 3
    }
}
