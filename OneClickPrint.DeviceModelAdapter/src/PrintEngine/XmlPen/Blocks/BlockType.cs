/*
 * Kinds of print blocks, with NotInitialized for a block whose kind is not set yet; each value has
 * a fixed number.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
    internal enum BlockType
    {
        Line = 0,
        Picture = 1,
        TextLabel = 2,
        TextVariable = 3,
        Panel = 4,
        UserDefined = 5,
        NotInitialized = 6,
        PictureVariable = 7,
        GroupPanel = 8,
				TwoColumnGroupPanel = 9,
				FloatingPanel = 10
    }
}
