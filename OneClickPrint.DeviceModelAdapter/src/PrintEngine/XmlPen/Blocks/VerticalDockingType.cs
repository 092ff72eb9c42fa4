/*
 * Vertical docking choices: the normal position or the bottom.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
    enum VerticalDockingType
    {
        Normal = 0,
        Bottom = 1
    }
}
