/*
 * Bundles a printer device handle with the Graphics object used to draw on that printer, so print
 * routines can pass both as one value.
 */
using System.Drawing;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.PrintEngine
{

  /// <summary>
  /// This class holds important printer information for the printing (jobhandle and DirectGraphic context).
  /// </summary>
  public class DocumentPrintContext
  {
    private int handle;
    private Graphics printerDirectGraphics;

    public DocumentPrintContext(int hDC, Graphics printerGraphics)
    {
      // Only the Graphics is checked, and only in the constructor; the property setters accept any
      // value later, including null.
      DbC.RequireParameterNotNull(this, printerGraphics);
      Handle = hDC;
      PrinterDirectGraphics = printerGraphics;
    }

    public int Handle
    {
      get { return handle; }
      set { handle = value; }
    }

    public Graphics PrinterDirectGraphics
    {
      get { return printerDirectGraphics; }
      set { printerDirectGraphics = value; }
    }
  }
}
