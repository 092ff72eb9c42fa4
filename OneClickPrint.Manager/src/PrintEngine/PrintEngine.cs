using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Localization;
using CoDIA.Infrastructure.Logging;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.PrintEngine
{
  /// <summary>
  /// Puts the pages the modules draw on paper: each print item is one print job on the selected printer, in the
  /// item's orientation. To save a PDF the jobs go as PostScript files to the PDF printer and are joined into the
  /// PDF by the <see cref="PDFConverter"/>; a printer that prints into a file gets the jobs joined into that file.
  /// A print job asks for its pages on its own thread (PrintPage), while the module draws a page later on the CoDIA
  /// thread: PrintPage hands its printer page over and waits until the page is finished and the next one is asked
  /// for (<see cref="PrintNextPage"/>) or the item ends (<see cref="EndPrintItem"/>).
  /// </summary>
  public class PrintEngine
  {
    #region Members

    private readonly IResourceManager resourceManager;
    private readonly List<string> printFiles = new List<string>();
    private PrinterSettings printerSettings = new PrinterSettings();
    private string printFileName;
    private string pdfFile;
    private OneClickPrintConfiguration itemConfiguration;
    private PrintDocument document;
    private Thread printingThread;
    private SemaphoreSlim pageReady;
    private SemaphoreSlim pageDone;
    private PrintPageEventArgs printerPage;
    private bool morePages;
    private string error;
    private int pageNumber;
    private GraphicsState pageState;

    #endregion

    public PrintEngine(IResourceManager resourceManager)
    {
      this.resourceManager = resourceManager;
    }

    /// <summary>Whether header and footer are printed on the pages of the current item.</summary>
    public bool PrintHeaderFooter { get; set; }

    #region Printer

    /// <summary>Selects the printer; a file name makes it print into that file.</summary>
    public void SetPrinter(PrinterSettings settings, string fileName)
    {
      DbC.RequireParameterNotNull(this, settings);
      printerSettings = settings;
      printFileName = string.IsNullOrEmpty(fileName) ? null : fileName;
    }

    /// <summary>Prints to the PDF printer into PostScript files until <see cref="EndSaveAsPDF"/>; false if there is no PDF printer.</summary>
    public bool BeginSaveAsPDF(string file)
    {
      foreach (string printer in PrinterSettings.InstalledPrinters)
      {
        if (printer.IndexOf("PDF", StringComparison.OrdinalIgnoreCase) >= 0)
        {
          pdfFile = file;
          printerSettings = new PrinterSettings { PrinterName = printer };
          return true;
        }
      }
      return false;
    }

    /// <summary>Drops the pages printed since <see cref="BeginSaveAsPDF"/>; no PDF is written.</summary>
    public void CancelSaveAsPDF()
    {
      DeletePrintFiles();
      pdfFile = null;
    }

    /// <summary>Joins the printed pages into the PDF; returns "" or the converter's error.</summary>
    public string EndSaveAsPDF()
    {
      string result = error ?? string.Empty;
      string output = string.Empty;
      if (error == null && !Converter.ConvertPsToPDF(printFiles.ToArray(), pdfFile, out output))
      {
        result = "Ghostscript: " + output;
      }
      DeletePrintFiles();
      pdfFile = null;
      return result;
    }

    #endregion

    #region Document and items

    public void StartPrintDocument()
    {
      DeletePrintFiles();
      error = null;
      pageNumber = 0;
    }

    public void StartPrintItem(OneClickPrintConfiguration configuration)
    {
      itemConfiguration = configuration;
    }

    /// <summary>Ends the print job of the item, if it printed a page.</summary>
    public void EndPrintItem()
    {
      if (document == null)
      {
        return;
      }
      morePages = false;
      pageDone.Release();
      printingThread.Join();
      document = null;
    }

    public void EndPrintDocument(bool canceled, bool failed)
    {
      EndPrintItem();
      if (pdfFile == null && printFileName != null)
      {
        string output;
        if (!canceled && printFiles.Count > 0 && !Converter.RunMerge(printFiles.ToArray(), printFileName, out output))
        {
          Log.Error(this, "Cannot write the print file " + printFileName + ": " + output);
        }
        DeletePrintFiles();
      }
      if (error != null)
      {
        Log.Error(this, "Printing failed: " + error);
      }
    }

    #endregion

    #region Pages

    /// <summary>The next printer page of the current item; the item's print job starts with its first page.</summary>
    internal PagePrintContext PrintNextPage()
    {
      if (document == null)
      {
        StartPrintJob();
      }
      else
      {
        morePages = true;
        pageDone.Release();
      }
      pageReady.Wait();
      pageNumber++;
      Graphics graphics;
      RectangleF bounds;
      if (printerPage == null)
      {
        // the print job failed (error): the page is drawn into nothing
        graphics = Graphics.FromImage(new Bitmap(827, 1169));
        bounds = graphics.VisibleClipBounds;
      }
      else
      {
        graphics = printerPage.Graphics;
        bounds = ShowPageBounds(printerPage);
      }
      pageState = graphics.Save();
      return new PagePrintContext(new DocumentPrintContext(0, graphics), bounds);
    }

    /// <summary>Finishes the page: header and footer, then it is handed to the printer.</summary>
    internal void PrintNextPageFinished(PagePrintContext page)
    {
      DbC.RequireParameterNotNull(this, page);
      page.PageGraphics.Restore(pageState);
      if (PrintHeaderFooter)
      {
        RectangleF bounds = page.PageGraphics.VisibleClipBounds;
        using (Font font = new Font(FontFamily.GenericSansSerif, 8))
        using (StringFormat right = new StringFormat { Alignment = StringAlignment.Far })
        {
          string footer = resourceManager.GetString(new LocalizedString("OneClickPrint.Manager", "Label.PageFooter", "3f1f5b8e-6a3c-4f0e-9d7a-2b5c8e4d1a90", "Page {0}", "page number in the footer", pageNumber));
          page.PageGraphics.DrawString(DateTime.Now.ToString("g"), font, Brushes.Black, bounds.Right - bounds.Width / 20, bounds.Top + bounds.Height / 100, right);
          page.PageGraphics.DrawString(footer, font, Brushes.Black, bounds.Right - bounds.Width / 20, bounds.Bottom - bounds.Height / 30, right);
        }
      }
      page.Close();
    }

    #endregion

    #region Print job

    /// <summary>Converts with the Ghostscript folder gs beside the program.</summary>
    private PDFConverter Converter
    {
      get { return new PDFConverter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gs")); }
    }

    /// <summary>Starts the item's print job on its own thread; it waits in each PrintPage for the page to be drawn.</summary>
    private void StartPrintJob()
    {
      PrinterSettings settings = (PrinterSettings)printerSettings.Clone();
      if (pdfFile != null || printFileName != null)
      {
        settings.PrintToFile = true;
        settings.PrintFileName = Path.Combine(Path.GetTempPath(), "OneClickPrint-" + Guid.NewGuid() + ".ps");
        printFiles.Add(settings.PrintFileName);
      }
      pageReady = new SemaphoreSlim(0);
      pageDone = new SemaphoreSlim(0);
      morePages = true;
      document = new PrintDocument { PrinterSettings = settings, DocumentName = "OneClickPrint", PrintController = new StandardPrintController() };
      document.DefaultPageSettings.Landscape = itemConfiguration != null && itemConfiguration.PrintPageOrientation == PrintPageOrientation.Landscape;
      document.DefaultPageSettings.Color = itemConfiguration == null || itemConfiguration.HasColors;
      document.PrintPage += (sender, e) =>
      {
        printerPage = e;
        pageReady.Release();
        pageDone.Wait();
        e.HasMorePages = morePages;
      };
      printingThread = new Thread(() =>
      {
        try
        {
          document.Print();
        }
        catch (Exception ex)
        {
          error = ex.Message;
          while (morePages)   // a job that failed still answers the pages asked for
          {
            printerPage = null;
            pageReady.Release();
            pageDone.Wait();
          }
        }
      }) { IsBackground = true, Name = "OneClickPrint printing" };
      printingThread.Start();
    }

    /// <summary>
    /// The printer page's bounds, also as its visible clip bounds, which the modules take as page size. libgdiplus
    /// (Mono) reports 0x0 for a printer page and the portrait bounds for a landscape one, and clips text drawn into
    /// a rectangle as if the rectangle were in the page's device unit (the point): so the page is measured in points.
    /// </summary>
    private static RectangleF ShowPageBounds(PrintPageEventArgs page)
    {
      Rectangle bounds = page.PageBounds;
      if (page.PageSettings.Landscape && bounds.Width < bounds.Height)
      {
        bounds = new Rectangle(0, 0, bounds.Height, bounds.Width);
      }
      if (page.Graphics.VisibleClipBounds.IsEmpty && Type.GetType("Mono.Runtime") != null)
      {
        page.Graphics.PageUnit = GraphicsUnit.Point;
        bounds = new Rectangle(0, 0, bounds.Width * 72 / 100, bounds.Height * 72 / 100);
        IntPtr graphics = page.Graphics.GetHdc();
        GdipSetVisibleClip_linux(graphics, ref bounds);
        page.Graphics.ReleaseHdc(graphics);
      }
      return page.Graphics.VisibleClipBounds;
    }

    [DllImport("libgdiplus", ExactSpelling = true)]
    private static extern int GdipSetVisibleClip_linux(IntPtr graphics, ref Rectangle bounds);

    private void DeletePrintFiles()
    {
      foreach (string file in printFiles)
      {
        File.Delete(file);
      }
      printFiles.Clear();
    }

    #endregion
  }
}
