/*
 * Turns a dataset's root menus into printable pages. StartPrint converts every menu into pen data
 * with a fresh converter, then starts drawing with the portrait or landscape template the caller
 * chose. PrintNextPage then draws one page per call onto the given Graphics and reports whether
 * another page follows; IsNextPageAvailable gives the same answer between calls. StartPrint must
 * succeed before pages are drawn, and Dispose releases the drawing object that all of these calls
 * use.
 */
using System;
using System.Drawing;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader;
using CoDIA.Infrastructure.Localization;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine
{
    /// <summary>
    /// The DatasetPrintEngine
    /// </summary>
    internal class DatasetPrintEngine : IDisposable
    {
        /// <summary>
        /// The landscape XML pen template definition document resource location.
        /// </summary>
        private const string XmlPenTemplateLandscape =
            "ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.Templates.Parameters_landscape.xml";

        /// <summary>
        /// The portrait XML pen template definition document resource location.
        /// </summary>
        private const string XmlPenTemplatePortrait =
            "ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.Templates.Parameters_portrait.xml";

        /// <summary>
        /// The resource manager
        /// </summary>
        private readonly IResourceManager resourceManager;

        /// <summary>
        /// The XML pen drawing object
        /// </summary>
        private XmlPenDrawing xmlPenDrawing;

        /// <summary>
        /// Initializes a new instance of the DatasetPrintEngine class.
        /// </summary>
        /// <param name="resourceManager">The resource manager.</param>
        internal DatasetPrintEngine(IResourceManager resourceManager)
        {
            // The drawing object lives as long as the engine; the resource manager is handed to
            // each converter that StartPrint creates.
            this.resourceManager = resourceManager;
            this.xmlPenDrawing = new XmlPenDrawing();
        }

        /// <summary>
        /// Dispose method of IDIsposable. Dispose should call GC.SuppressFinaliz(this)
        /// </summary>
        /// <remarks>Do not override this method.  Use protected Dispose(bool disposing)</remarks>
        public void Dispose()
        {
            // Calls the private overload with true, which is the only path that releases the
            // drawing object.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Start print parsing and drawing
        /// </summary>
        /// <param name="rootMenus">The root menus</param>
        /// <param name="isLandscape">If set to true print must be executed in landscape mode</param>
        /// <returns>Success flag</returns>
        public bool StartPrint(EDDMenuDataItem[] rootMenus, bool isLandscape)
        {
            // Starts as false, so an empty rootMenus array, where the loop never runs, returns
            // false without starting to draw.
            bool result = false;

            // Convert the DM dataset into the XML pen data section or xml pen dataset
            var dmToXmlPenParser = new EDDDatasetConverter(this.resourceManager);

            // Menus are converted in order. The first one that AddPrintData rejects stops the loop
            // and leaves result false, which skips drawing even if earlier menus were added.
            foreach (var menu in rootMenus)
            {
                // bitmapFile is reset to empty for each menu before being passed by reference.
                String bitmapFile = string.Empty;
                result = dmToXmlPenParser.AddPrintData(menu, false, ref bitmapFile);
                if (!result)
                {
                    // Do not continue on error
                    break;
                }
            }

            if (result)
            {
                // isLandscape picks both the embedded template resource and the orientation
                // argument, so the two always agree.
                string printTemplateLocation = isLandscape ? XmlPenTemplateLandscape : XmlPenTemplatePortrait;
                result = this.xmlPenDrawing.StartDrawing(
                                    dmToXmlPenParser.Dataset,
                                    isLandscape,
                                    printTemplateLocation);
            }

            // The converter is disposed on both the success and failure paths, after drawing has
            // been started from its Dataset.
            dmToXmlPenParser.Dispose();
            return result;
        }

        /// <summary>
        /// Check if a next page is possible
        /// </summary>
        /// <returns>If true another page is available</returns>
        public bool IsNextPageAvailable()
        {
            // Reads the drawing object's state, which DrawPage updates; calling this does not
            // advance a page.
            return this.xmlPenDrawing.IsNextPageAvailable;
        }

        /// <summary>
        /// Print the next page
        /// </summary>
        /// <param name="graphics">The new graphics print object</param>
        /// <param name="isNextPageAvailable">If true, a next page is available</param>
        public void PrintNextPage(Graphics graphics, out bool isNextPageAvailable)
        {
            // The drawing object first corrects the page boundaries, and the scaling factor is set
            // from that corrected rectangle before DrawPage runs. DrawPage is then given the
            // Graphics' visible clip bounds, read again after scaling.
            RectangleF originalPageBoundaries = graphics.VisibleClipBounds;
            RectangleF modifiedPageBoundaries = this.xmlPenDrawing.CorrectPageSize(originalPageBoundaries);
            this.xmlPenDrawing.SetScalingFactor(graphics, modifiedPageBoundaries);

            this.xmlPenDrawing.DrawPage(graphics, graphics.VisibleClipBounds, out isNextPageAvailable);
        }
        
        /// <summary>
        /// Dispose method of IDisposable. If the disposing parameter is true, the method has been called directly or
        ///  indirectly by a user's code. Managed and unmanaged resources can be disposed. if the disposing parameter is false, the  method has been called 
        ///  by the runtime from inside the finalizer and you should not reference other objects.
        ///  Only unmanaged resources can be disposed.
        /// </summary>
        /// <param name="disposing">Used to indicate if the dispose method is being called from managed/unmanaged environment</param>
        private void Dispose(bool disposing)
        {
            // Make method thread safe.
            lock (this)
            {
                // Check to see if Dispose has already been called.
                if (disposing)
                {
                    // disposed is set to true even on a non-disposing call, and a second disposing
                    // call finds it already true and skips the release. The lock keeps two threads
                    // from releasing the drawing object at the same time.
                    if (!this.disposed)
                    {
                        if (this.xmlPenDrawing != null)
                        {
                            this.xmlPenDrawing.Dispose();
                            // After this, xmlPenDrawing is null, so StartPrint,
                            // IsNextPageAvailable and PrintNextPage have no drawing object to use.
                            this.xmlPenDrawing = null;
                        }
                    }
                }

                // Note disposing has been done.
                this.disposed = true;
            }
        }

        /// <summary>
        /// True if disposed object has been called
        /// </summary>
        private bool disposed = false;
    }
}
