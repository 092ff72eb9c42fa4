/*
 * Gives a print job's page code one Graphics to draw on, which is the document's printer graphics
 * object itself, with anti-aliasing turned on for shapes and text. The constructor saves that
 * object's visible clip bounds. SetClip clips to the printer's bounds as they are when called, and
 * ResetClip goes back to the saved bounds. Close flushes pending drawing synchronously.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.PrintEngine
{
    internal  class PagePrintContext
    {
        #region Constructor
        
        internal PagePrintContext(DocumentPrintContext documentPrintContext, RectangleF pageBounds)
        {
            DbC.RequireParameterNotNull(this, documentPrintContext);
            DbC.RequireParameterNotNull(this, pageBounds);

            // libgdiplus records nothing into a Metafile, so the page is drawn straight onto the printer page.
            this.pageGraphics = documentPrintContext.PrinterDirectGraphics;
            // Captured in the constructor, so ResetClip later restores the bounds as they were
            // when this page context was created.
            defaultClipRegion = PageGraphics.VisibleClipBounds;

            this.documentPrintContext = documentPrintContext;
            
            // These settings change the shared printer Graphics itself, so later drawing through
            // that object uses them too.
            PageGraphics.SmoothingMode = SmoothingMode.AntiAlias;
            PageGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
        }

        #endregion

        #region Implementation

        public Graphics PageGraphics
        {
            get
            {
                return pageGraphics;
            }
        }

        internal void Close()
        {
            DbC.Assert(this, PageGraphics != null, "Page is already closed and must be initalized with Init call.");

            // Sync flushing waits until all queued drawing operations are done, so the page
            // content is complete before the caller continues.
            documentPrintContext.PrinterDirectGraphics.Flush(FlushIntention.Sync);
        }


        internal void SetClip()
        {
            // Since PageGraphics is the printer graphics object itself, this clips to whatever
            // area it reports as visible at the moment of the call.
            PageGraphics.SetClip(documentPrintContext.PrinterDirectGraphics.VisibleClipBounds);
        }

        internal void ResetClip()
        {
            // Restores the bounds saved at construction, undoing any clip set since then.
            PageGraphics.SetClip(defaultClipRegion);
        }

        #endregion

        #region Members

        readonly Graphics pageGraphics;
        MemoryStream stream;
        Metafile metafile;
        
        DocumentPrintContext documentPrintContext;
        RectangleF defaultClipRegion;
        #endregion
    }
}
