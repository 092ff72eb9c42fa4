using System.Drawing;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using System;
using CoDIA.Infrastructure.Localization;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine
{
  /// <summary>
  /// Draws the cover page and the signature page from XML templates.
  /// </summary>
  internal class DatasetPrintEngine : IDisposable
  {
    #region Private constants

		private const string XmlPenTemplateCoverPageLandscape = "ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.Templates.CoverPage_landscape.xml";
		private const string XmlPenTemplateCoverPagePortrait = "ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.Templates.CoverPage_portrait.xml";
		private const string XmlPenTemplateSignaturePageLandscape = "ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.Templates.SignaturePage_landscape.xml";
		private const string XmlPenTemplateSignaturePagePortrait = "ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.Templates.SignaturePage_portrait.xml";
    #endregion

    #region Private fields

    /// <summary>
    /// Creates the page contents
    /// </summary>
    XmlPenDrawing xmlPenDrawing;

    /// <summary>
    /// The localization mechanism;
    /// </summary>
    IResourceManager resourceManager = null;

    /// <summary>
    /// Support the the dispose pattern.
    /// </summary>
    private bool disposed = false;
    #endregion

    #region Construction and Destruction

    /// <summary>
    /// Constructor
    /// </summary>
    internal DatasetPrintEngine(IResourceManager resourceManager)
    {
      this.resourceManager = resourceManager;
      xmlPenDrawing = new XmlPenDrawing();
    }

    /// <summary>
    /// Releases the drawing resources.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion

    #region Printing methods

    /// <summary>
    /// Initializes the printer engine with the data of a print item.
    /// Returns an info if something to print is available.
    /// </summary>
    /// <param name="item">The print item.</param>
    /// <param name="isCoverPage">True for the cover page, false for the signature page.</param>
    /// <returns>True if something to print is available, false else</returns>
    public bool StartPrint(OneClickPrintItem item, bool isCoverPage)
    {
      bool isPrintAvailable = false;
      string templateFileName;

      bool isLandscapeMode = item.Configuration.PrintPageOrientation == global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.PrintPageOrientation.Landscape;

      // Converts the user data to the plugin dataset
      DatasetConverter converter = new DatasetConverter(resourceManager, isCoverPage);

      if (isCoverPage)
      {
        converter.AddPrintDataCoverPage(item);

        if (isLandscapeMode)
          templateFileName = XmlPenTemplateCoverPageLandscape;
        else
          templateFileName = XmlPenTemplateCoverPagePortrait;
      }
      else
      {
        if (isLandscapeMode)
          templateFileName = XmlPenTemplateSignaturePageLandscape;
        else
          templateFileName = XmlPenTemplateSignaturePagePortrait;
      }

      isPrintAvailable =
          xmlPenDrawing.StartDrawing(converter.Dataset, isLandscapeMode, templateFileName);

      converter.Dispose();

      return isPrintAvailable;
    }

    /// <summary>
    /// Returns true if a further page is available.
    /// </summary>
    public bool IsNextPageAvailable()
    {
      return xmlPenDrawing.IsNextPageAvailable;
    }

    /// <summary>
    /// Prints a new Page on the graphics.
    /// </summary>
    /// <param name="graphics">graphics object.</param>
    public void PrintNextPage(Graphics graphics)
    {
      RectangleF targetPageSize = graphics.VisibleClipBounds;
      targetPageSize = xmlPenDrawing.CorrectPageSize(graphics.VisibleClipBounds);

      xmlPenDrawing.SetScalingFactor(graphics, targetPageSize);
      xmlPenDrawing.DrawPage(graphics, graphics.VisibleClipBounds);
    }
    #endregion
    #region Disposing pattern

    /// <summary>
    /// Implements the dispose pattern
    /// </summary>
    /// <param name="disposing"></param>
    private void Dispose(bool disposing)
    {
      lock (this)
      {
        if (disposing)
        {
          if (!disposed)
          {
            xmlPenDrawing.Dispose();
            xmlPenDrawing = null;
          }
        }

        disposed = true;
      }
    }
    #endregion
  }
}
