/*
 * Renders a page from an XML layout template. StartDrawing loads and schema-validates the template
 * from resources, builds a block tree from each Page/Block element and keeps the data set.
 * DrawPage then passes that data set, the scaling factor and the page rectangle to each top-level
 * block. IsNextPageAvailable asks the blocks whether more pages remain. StartDrawing must return
 * true before drawing, otherwise the block table is empty or the data set is unset.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen
{
  internal class XmlPen : IDisposable
  {
    #region Public members

    /// <summary>
    /// Page size used in place of the caller's rectangle when the template's Page sets
    /// keepProportional; portrait uses width by height, landscape swaps the two.
    /// </summary>
    internal const float PageSizeDINA4Width = 826.3333f;
    internal const float PageSizeDINA4Height = 1169.3333f;
    internal const float ScalingFactorInsensibilityEps = 0.05f;

    internal delegate void DelError(string error);

    /// <summary>
    /// Raised only when template validation fails, carrying the loader's validation result; other
    /// failures just return false.
    /// </summary>
    internal event DelError OnError;

    public float ScalingFactor
    {
      get { return scalingFactor; }
      set { scalingFactor = value; }
    }

    public bool Landscape { get; set; }

    #endregion // Public members

    #region Constructors

    internal XmlPen()
    {
      blocks = new Hashtable();
      
      Landscape = false;
    }

    #endregion // Constructors

    #region Properties

    public bool IsNextPageAvailable
    {
      get
      {
        // True as soon as any top-level block reports a further page; with no blocks loaded it is
        // false.
        return blocks.Cast<DictionaryEntry>().Select(entry => (BlockBase)entry.Value).Any(block => block.IsNextPageAvailable());
      }
    }

    #endregion // Properties

    #region IDisposable

    /// <summary>
    /// Dispose all resources
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      
      // Take yourself off the Finalization queue to prevent finalization code for this object from executing a second time.
      GC.SuppressFinalize(this);
    }

    #endregion // IDisposable

    #region Internal members

    /// <summary>
    /// Start drawing procedure - load and validate layout template
    /// </summary>
    /// <param name="dataset">DataSet with all data</param>
    /// <param name="layoutTemplateResourcePath">Path to xml layout template as resource</param>
    /// <param name="layoutSchemaResourcePath">Path to validation schema (in resources)</param>
    internal bool StartDrawing(DataSet dataset, string layoutTemplateResourcePath, string layoutSchemaResourcePath)
    {
      var xmlPenTemplateLoader = new XmlPenTemplateLoader();
      // Schema and template are both read as embedded resources.
      if (xmlPenTemplateLoader.LoadValidateXml(layoutSchemaResourcePath, XmlPenTemplateLoader.XmlLoadingType.XmlAsResource, layoutTemplateResourcePath, XmlPenTemplateLoader.XmlLoadingType.XmlAsResource))
      {
        xmlLayout = XmlPenTemplateLoader.CreateXmlDoc(xmlPenTemplateLoader.ResourceXmlFile);
        if (xmlLayout == null)
        {
          return false;
        }

        // Fails when no top-level block could be built, and in that case the data set is not
        // stored.
        if (!ProcessLayout())
        {
          return false;
        }
      }
      else
      {
        RaiseErrorMessage(xmlPenTemplateLoader.ValidationResult);
        return false;
      }
        
      // Stored only on success; each draw hands it to the blocks.
      dataSet = dataset;
      
      return true;
    }

    internal void DrawPage(Graphics gr, RectangleF pageSize)
    {
      DrawPageInternal(gr, pageSize);
    }

    #endregion // Internal members

    #region Private members

    private XmlDocument xmlLayout;
    private Hashtable blocks;
    private DataSet dataSet;
    private bool disposed;
    private float scalingFactor = 1.0f;
    private bool keepProportional;

    /// <summary>
    /// Create block from xml node
    /// </summary>
    /// <param name="block">Block node</param>
    /// <returns>New block</returns>
    private static BlockBase CreateBlock(XmlNode block)
    {
      if (block == null)
      {
        return null;
      }
      // The type attribute selects the concrete block class; an unknown type or a failed
      // Initialize returns null, dropping this node and its whole subtree.
      var type = XmlPenTemplateLoader.GetAttribute(block, "type", String.Empty);
      var newBlock = (BlockBase)BlockBase.GetDrawingBlock(type);
      if (newBlock == null)
      {
        return null;
      }

      if (!newBlock.Initialize(block)) return null;

      var nsmgr = XmlPenTemplateLoader.InitializeXMLNSManager(block);

      // Process child blocks
      var childBlocks = block.SelectNodes("Block", nsmgr);
      if (childBlocks == null)
      {
        return newBlock;
      }

      // Recurses into nested Block elements; a child that cannot be built is skipped silently
      // while its parent is kept.
      for (var i = 0; i < childBlocks.Count; i++)
      {
        var childBlock = childBlocks[i];
        var block2 = CreateBlock(childBlock);
        if (block2 != null)
        {
          newBlock.AddChildBlock(block2);
        }
      }

      return newBlock;
    }

    /// <summary>
    /// Dispose all resources
    /// </summary>
    /// <param name="disposing"></param>
    private void Dispose(bool disposing)
    {
      // disposed is set even when disposing is false, so a later Dispose(true) no longer releases
      // the blocks.
      lock (this)
      {
        if (disposing && !disposed)
        {
          xmlLayout = null;

          if (blocks != null)
          {
            // Each block is disposed before the table is cleared and released.
            foreach (DictionaryEntry pair in blocks)
            {
              var bk = (BlockBase)pair.Value;
              bk.Dispose();
            }
            blocks.Clear();
          }
          blocks = null;
          dataSet = null;
        }
        disposed = true;
      }
    }

    /// <summary>
    /// Throw error message event
    /// </summary>
    /// <param name="error">Error message</param>
    private void RaiseErrorMessage(String error)
    {
      if (OnError != null)
      {
        OnError(error);
      }
    }

    /// <summary>
    /// Process layout - load and validate all blocks
    /// </summary>
    /// <returns>true if all is ok</returns>
    private bool ProcessLayout()
    {
      if (xmlLayout == null)
      {
        return false;
      }

      var nsmgr = XmlPenTemplateLoader.InitializeXMLNSManager(xmlLayout);
      var page = xmlLayout.SelectSingleNode("//Page", nsmgr);
      var keepProportionalString = XmlPenTemplateLoader.GetAttribute(page, "keepProportional", String.Empty);

      // A missing or invalid attribute leaves it false; XmlConvert.ToBoolean accepts "true",
      // "false", "1" and "0" and throws on anything else, which the catch absorbs.
      keepProportional = false;
      try
      {
        keepProportional = XmlConvert.ToBoolean(keepProportionalString);
      }
      catch
      {
        // ignored
      }

      // Only direct Block children of Page become top-level entries; deeper ones are attached by
      // CreateBlock.
      var templates = xmlLayout.SelectNodes("//Page/Block", nsmgr);

      if (templates == null)
      {
        return false;
      }

      bool retVal = false;

      for (var i = 0; i < templates.Count; i++)
      {
        var block = templates[i];
        var newBlock = CreateBlock(block);
        if (newBlock == null)
        {
          continue;
        }
        // Keyed by block name, so two top-level blocks with the same name make Hashtable.Add
        // throw.
        blocks.Add(newBlock.Name, newBlock);
        // Succeeds if at least one top-level block was built, even if others were dropped.
        retVal = true;
      }

      return retVal;
    }

    private void DrawPageInternal(Graphics gr, RectangleF pageSize)
    {
      // Hashtable enumeration order is not the template order, so top-level blocks are not
      // guaranteed to draw in document order.
      var visibleBlocks = blocks.Cast<DictionaryEntry>().Select(entry => (BlockBase)entry.Value).Where(b => b != null);
      
      foreach (var b in visibleBlocks)
      {
        // Data set and scale are pushed again on every page, so a ScalingFactor change between
        // pages takes effect.
        b.InitDataSet(ref dataSet);
        b.SetScalingFactor(scalingFactor);
        
        // Reapplying inside the loop is stable, because the adjusted rectangle keeps its
        // orientation and maps to the same size again.
        pageSize = ProcessProportionalSize(pageSize);
        
        // X and Y of the rectangle are untouched by the size adjustment; only width and height may
        // change.
        b.DrawBlock(ref gr, pageSize, new PointF(0, 0));
      }
    }

    private RectangleF ProcessProportionalSize(RectangleF rect)
    {
      var currentSize = rect;
      // Without keepProportional the caller's rectangle is used unchanged.
      if (!keepProportional) return currentSize;

      // Example: scale 0.5 with a portrait 800 x 1100 rectangle gives 413.17 x 584.67; a square
      // rectangle falls into the landscape branch.
      if (rect.Height > rect.Width)
      {
        currentSize.Height = XmlPen.PageSizeDINA4Height * scalingFactor;
        currentSize.Width = XmlPen.PageSizeDINA4Width * scalingFactor;
      }
      else
      {
        currentSize.Width = XmlPen.PageSizeDINA4Height * scalingFactor;
        currentSize.Height = XmlPen.PageSizeDINA4Width * scalingFactor;
      }
      return currentSize;
    }

    #endregion // Private members
  }
}
