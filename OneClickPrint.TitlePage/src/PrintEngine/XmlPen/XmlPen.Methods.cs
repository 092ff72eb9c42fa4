using System.Collections;
using System.Data;
using System.Drawing;
using System.Xml;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.Logging;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen.Blocks;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen
{
    /// <summary>
    /// Engine for print primitives to pages converter.
    /// </summary>
    internal partial class XmlPen
    {
        /// <summary>
        /// Starts drawing.
        /// </summary>
        /// <param name="dataset">Dataset to be printed.</param>
        /// <param name="layoutTemplateResourcePath">Layout template path and xml schema.</param>
        /// <param name="layoutSchemaResourcePath">Layout Schema resource path.</param>
        /// <returns>True in case of success, or False on failure.</returns>
        internal bool StartDrawing(DataSet dataset, string layoutTemplateResourcePath, string layoutSchemaResourcePath)
        {
            bool success = false;

            XmlPenTemplateLoader xmlPenTemplateLoader = new XmlPenTemplateLoader();

            if (xmlPenTemplateLoader.LoadValidateXml(layoutSchemaResourcePath, XmlPenTemplateLoader.EnumXmlLoadingType.XmlAsResource, layoutTemplateResourcePath, XmlPenTemplateLoader.EnumXmlLoadingType.XmlAsResource) == true)
            {
                xmlLayout = XmlPenTemplateLoader.CreateXmlDoc(xmlPenTemplateLoader.ResourceXmlFile);

                if (xmlLayout != null)
                {
                    if (PrivateProcessLayout() == true)
                    {
                        this.dataSet = dataset;
                        success = true;
                    }
                }
            }
            else
            {
                PrivateRaiseErrorMessage(xmlPenTemplateLoader.ValidationResult);
            }

            return success;
        }

        /// <summary>
        /// Draws a graphical page.
        /// </summary>
        /// <param name="gr">Graphics to draw on.</param>
        /// <param name="pageSize">Paper dimensions.</param>
        internal void DrawPage(Graphics gr, RectangleF pageSize)
        {
            PrivateDrawPage(gr, pageSize);
        }

        /// <summary>
        /// Frees resources used by XmlPen.
        /// </summary>
        /// <param name="disposing">Indicates, if we are running in a finalizer.</param>
        private void Dispose(bool disposing)
        {
            lock (this)
            {
                if ((disposing) && (!disposed))
                {
                    xmlLayout = null;

                    if (blocks != null)
                    {
                        foreach (DictionaryEntry blocksEntry in blocks)
                        {
                            BlockBase currentBlock = (BlockBase)blocksEntry.Value;
                            currentBlock.Dispose();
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
        /// Raises error message for UI display.
        /// </summary>
        /// <param name="error">Error description.</param>
        private void PrivateRaiseErrorMessage(string error)
        {
            if (OnError != null)
            {
                OnError(error);
            }
        }

        /// <summary>
        /// Processes the layout for creation of sub blocks and their initialization.
        /// </summary>
        /// <returns>Returns the result of the operation, if true the initialization is successful, otherwise false.</returns>
        private bool PrivateProcessLayout()
        {
            bool success = false;
            if (xmlLayout != null)
            {
                XmlNamespaceManager nsmgr = XmlPenTemplateLoader.InitializeXMLNSManager(xmlLayout);
                XmlNode pageList = xmlLayout.SelectSingleNode("//Page", nsmgr);
                string keepP = XmlPenTemplateLoader.GetAttribute(pageList, "keepProportional", string.Empty);
                keepProportional = false;
                // parse relative size attribute
                try
                {
                    keepProportional = XmlConvert.ToBoolean(keepP);
                }
                catch
                {
                    // Do nothing
                }

                XmlNodeList blocksList = xmlLayout.SelectNodes("//Page/Block", nsmgr);
                if (blocksList != null)
                {
                    for (int index = 0; index < blocksList.Count; index++)
                    {
                        XmlNode block = blocksList[index];
                        BlockBase blockItem = PrivateCreateBlock(block);
                        if (blockItem != null)
                        {
                            blocks.Add(blockItem.Name, blockItem);
                            success = true;
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Creates a block instance from a block Xml construct.
        /// </summary>
        /// <param name="block">XmlNode, containing the block element.</param>
        /// <returns>Returns a block instance, if no success returns null.</returns>
        private BlockBase PrivateCreateBlock(XmlNode block)
        {
            BlockBase returnBlock = null;

            if (block != null)
            {
                BlockBase parentBlock;

                // Get type attribute for proper block creation

                string blockTypeName = XmlPenTemplateLoader.GetAttribute(block, "type", string.Empty);

                returnBlock = (BlockBase)BlockBase.GetDrawingBlock(blockTypeName);

                if (returnBlock != null)
                {
                    if (returnBlock.Initialize(block) == true)
                    {
                        // create the Sub Blocks
                        XmlNamespaceManager nsmgr = XmlPenTemplateLoader.InitializeXMLNSManager(block);
                        XmlNodeList subBlocks = block.SelectNodes("Block", nsmgr);

                        if (subBlocks != null)
                        {
                            for (int index2 = 0; index2 < subBlocks.Count; index2++)
                            {
                                XmlNode subBlock = subBlocks[index2];
                                parentBlock = PrivateCreateBlock(subBlock);
                                if (parentBlock != null)
                                {
                                    returnBlock.AddChildBlock(parentBlock);
                                }
                            }
                        }
                    }
                    else
                    {
                        returnBlock = null;
                    }
                }
            }

            return returnBlock;
        }
        /// <summary>
        /// Draw a page.
        /// </summary>
        /// <param name="gr">Drawing Surface</param>
        /// <param name="pageSize">Provides a width and page</param>
        /// <returns>True if a page was drawn, otherwise false.</returns>
        private bool PrivateDrawPage(Graphics gr, RectangleF pageSize)
        {
            foreach (DictionaryEntry blocksEntry in blocks)
            {
                BlockBase currentBlock = (BlockBase)blocksEntry.Value;

                if (currentBlock != null)
                {
                    currentBlock.InitDataSet(ref this.dataSet);
                    currentBlock.SetScalingFactor(this.ScalingFactor);
                    pageSize = PrivateprocessProportionalSize(pageSize);
                    currentBlock.DrawBlock(ref gr, pageSize, new PointF(0, 0));
                }
            }

            return true;
        }

        /// <summary>
        /// Private process of the relative size if design provides it.
        /// </summary>
        /// <param name="rect">The rectangle to be updated.</param>
        private RectangleF PrivateprocessProportionalSize(RectangleF rect)
        {
            RectangleF retRect = rect;

            if (this.keepProportional)
            {
                if (rect.Height > rect.Width)
                {
                    retRect.Height = PageSizeDINA4Height * this.ScalingFactor;
                    retRect.Width = PageSizeDINA4Width * this.ScalingFactor;
                }
                else
                {
                    retRect.Width = PageSizeDINA4Height * this.ScalingFactor;
                    retRect.Height = PageSizeDINA4Width * this.ScalingFactor;
                }
            }
            return retRect;
        }
    }
}
