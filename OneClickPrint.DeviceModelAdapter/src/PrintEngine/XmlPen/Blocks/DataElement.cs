/*
 * Pairs an index with a rectangle given in floating-point coordinates.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
	[ComVisible (false)]
	struct DataElement
	{
		public int Index;
		public RectangleF Rectangle;
	}
}
