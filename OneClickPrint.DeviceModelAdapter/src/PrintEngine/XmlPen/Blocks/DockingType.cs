/*
 * Horizontal docking choices: to the left, to the right, or filling the space.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
   	enum DockingType
	{
        Left = 0,
        Right = 1,
        Fill = 2
  	}
}
