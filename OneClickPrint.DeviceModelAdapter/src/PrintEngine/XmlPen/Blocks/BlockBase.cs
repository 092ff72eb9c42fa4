using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Xml;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
    /// <summary>
    /// Base class for basic components used to create layout definitions
    /// </summary>
    internal abstract class BlockBase : IDisposable, IXmlPenBlock, IXmlPenBlockData
    {
        #region constants

        // xml node names in layout definition file

        /// <summary>
        /// Drawing object type id. It define Line object.
        /// </summary>
        public const string BlockTypeLine = "Line";

        /// <summary>
        /// Drawing object type id. It define Picture.
        /// </summary>
        public const string BlockTypePicture = "Picture";

        /// <summary>
        /// Drawing object type id. It define Variable Picture.
        /// </summary>
        public const string BlockTypePictureVariable = "PictureVariable";

        /// <summary>
        /// Drawing object type id. It define Text label.
        /// </summary>
        public const string BlockTypeTextLabel = "TextLabel";

        /// <summary>
        /// Drawing object type id. It define Variable text label.
        /// </summary>
        public const string BlockTypeTextVariable = "TextVariable";

        /// <summary>
        /// Drawing object type id. It define Panel, container for other drawing objects.
        /// </summary>
        public const string BlockTypePanel = "Panel";

        /// <summary>
        /// Drawing object type id. It define group of drawing objects.
        /// </summary>
        public const string BlockTypeGroupPanel = "GroupPanel";

        /// <summary>
        /// Drawing object type id. It define group of drawing objects. Objects are shown in two columns of panel.
        /// </summary>
        public const string BlockTypeTwoColumnGroupPanel = "TwoColumnGroupPanel";

        /// <summary>
        /// Drawing object type id. It define floating panel, container for other drawing objects.
        /// </summary>
        public const string BlockFloatingPanel = "FloatingPanel";

        /// <summary>
        /// Drawing object type id. It define user defined drawing object.
        /// </summary>
        public const string BlockTypeUserDefined = "UserDefined";

        // xml alignment options in layout definition file

        // text and graphics 

        /// <summary>
        /// align constant. Text or graphic object is aligned to the left side en layout element.
        /// </summary>
        private const string AlignLeft = "Left";

        /// <summary>
        /// align constant. Text or graphic object is aligned to the right side en layout element.
        /// </summary>
        private const string AlignRight = "Right";

        /// <summary>
        /// align constant. Text or graphic object is centered in layout element.
        /// </summary>
        private const string AlignCenter = "Center";

        // table operations

        /// <summary>
        /// Prefix of all tables from labels collection.
        /// </summary>
        private const string TableNameLabels = "Labels::";
        /// <summary>
        /// Sufix of all extended property items generated to describe relations between tables.
        /// </summary>
        private const string TableRelationName = "_Relation";

        /// <summary>
        /// Sufix of all extended property items generated to describe start position of repeatable elements
        /// </summary>
        private const string TableStartPositionFlagSuffix = "_StartPosition";

        #endregion



        #region protected members

        /// <summary>
        /// Collection of child layout elements in container type layout element.
        /// </summary>
        protected ArrayList Childs { get; set; }
     
        /// <summary>
        /// Name of layout element
        /// </summary>
        protected string BlockName { get; set; }
    
        /// <summary>
        /// Reference to required data
        /// </summary>
        protected string ValRef { get; set; }
     
        /// <summary>
        /// Flag, show to draw border outside xml layout element definition.
        /// In case of group panel borders from child elements are outside defintion of the group panel. 
        /// The Parent flag illustrate method to processing child elements.
        /// true = Border thickness is not included in construction of layout element clipping area for child elements.
        /// false = Border thickness is included in construction of layout element clipping area for child elements.
        /// </summary>
        protected bool BorderFillParent { get; set; }

        /// <summary>
        /// Type of layout element alignment in the parent layout element.
        /// Required when element is constructed from the dynamic size elements.
        /// </summary>
        protected AlignType Align { get; set; }

        /// <summary>
        /// Alignment of the text inside the layout element.
        /// </summary>
        protected AlignType FontAlign { get; set; }

        /// <summary>
        /// Element size depend on the child elements.
        /// True = Element width depend on child elements, false - not depend.
        /// </summary>
        protected bool AutosizeX { get; set; }
      
        ///<summary>
        ///Scaling factor for xml layout
        ///</summary>
        protected float ScalingFactor { get; set; }

        /// <summary>
        /// Element size depend on the child elements.
        /// True = Element height depend on child elements, false - not depend.
        /// </summary>
        protected bool AutosizeY { get; set; }

        /// <summary>
        /// True = Element x position will be in absolute units, false = Element x position will be in cascade from 0 - 100.
        /// </summary>
        protected bool UseFixedCoordinatesX { get; set; }

        /// <summary>
        /// True = Element y position will be in absolute units, false = Element y position will be in cascade from 0 - 100.
        /// </summary>
        protected bool UseFixedCoordinatesY { get; set; }

        /// <summary>
        /// True = Element widht will be in absolute units, false = Element width will be in cascade from 0 - 100.
        /// </summary>
        protected bool UseFixedCoordinatesDX { get; set; }

        /// <summary>
        /// True = Element height will be in absolute units, false = Element height will be in cascade from 0 - 100.
        /// </summary>
        protected bool UseFixedCoordinatesDY { get; set; }

        /// <summary>
        /// Thickness of border of element
        /// </summary>
        protected float BorderThickness { get; set; }

        /// <summary>
        /// Text will be repeated - started on new line - until it has place in layout element.
        /// </summary>
        protected bool WrapText { get; set; }

        /// <summary>
        /// Text will be showed vertically.
        /// </summary>
        protected bool VerticalText { get; set; }

        /// <summary>
        /// Font size will be automaticaly resized to fit to available layout space.
        /// </summary>
        protected bool ScalableText { get; set; }

        /// <summary>
        /// Font used to text drawing
        /// </summary>
        protected Font Font { get; set; }

        /// <summary>
        /// Current active state of data sources used in variable text nodes.
        /// </summary>
        protected Hashtable TemporaryDataElementIndex { get; set; }

        /// <summary>
        /// data element will be iterated in every new text node use
        /// </summary>
        protected bool UseNextDataElement { get; set; }


        protected string UsedDataElementValRef { get; set; }

        #endregion
    
        #region constructor

        protected BlockBase()
        {
            Childs = new ArrayList();
            BlockName = string.Empty;
            ValRef = string.Empty;
            Align = AlignType.Left;
            FontAlign = AlignType.Left;
            UsedDataElementValRef = string.Empty;
            FontAlign = AlignType.Left;
            ScalingFactor = 1.0f;

            TemporaryDataElementIndex = new Hashtable();
            UsedDataElementValRef= string.Empty;
            UseFixedCoordinatesX = true;
            UseFixedCoordinatesY = true;
            UseFixedCoordinatesDX = true;
            UseFixedCoordinatesDY = true;
            WrapText = true;
            ScalableText = true;
        }

        #endregion

        #region IXmlPenBlock Members
        /// <summary>
        /// Get element name.
        /// </summary>
        public string Name
        {
            get { return BlockName; }
        }

        /// <summary>
        /// Get element type.
        /// </summary>
        public virtual BlockType Type
        {
            get { return BlockType.NotInitialized; }
        }

     
        /// <summary>
        /// Construct and return an element.
        /// </summary>
        /// <param name="id">Element type as defined in constant declarations.</param>
        /// <returns>Constructed element.</returns>
        public static IXmlPenBlock GetDrawingBlock(string id)
        {
            IXmlPenBlock block = null;
            switch (id)
            {
                case (BlockTypeLine):
                    block = new BlockLine();
                    break;
                case (BlockTypePicture):
                    break;
                case (BlockTypePictureVariable):
                    block = new BlockPictureVariable();
                    break;
                case (BlockTypeTextLabel):
                    break;
                case BlockTypeTextVariable:
                    block = new BlockTextVariable();
                    break;
                case (BlockTypePanel):
                    block = new BlockPanel();
                    break;
                case (BlockTypeGroupPanel):
                    block = new BlockGroupPanel();
                    break;
                case (BlockTypeTwoColumnGroupPanel):
                    block = new BlockTwoColumnGroupPanel();
                    break;
                case (BlockBase.BlockFloatingPanel):
                    block = new BlockFloatingPanel();
                    break;
                case (BlockTypeUserDefined):
                    break;
                default:
                    break;
            }
            return block;
        }

        /// <summary>
        /// Clean-up resources.
        /// </summary>
        public void Dispose()
        {
            if (Childs != null)
                for (int i = Childs.Count - 1; i >= 0; i--)
                    RemoveChildBlock(i);

            Childs = null;

            dataSet = null;

            if (Font != null)
                Font.Dispose();

            Font = null;
        }

        /// <summary>
        /// Construct data specified by clipping rectangle defining drawing size if the data should be clipped.
        /// </summary>
        /// <param name="gr">Reference to graphic object</param>
        /// <param name="childBlocksSize">Clipping rectangle</param>
        /// <param name="clippedByParent">Flag, signalize that all out-of-defined-area data is clipped out.</param>
        /// <param name="outOfDrawingArea">Flag, signalize the drawing process faild because of defining drawing region isn't big enough.</param>
        /// <returns>Rectangle containing basic information about drawing area of current element.</returns>
        public virtual RectangleF GetDrawingSize(ref Graphics gr, RectangleF childBlocksSize, bool clippedByParent, out bool outOfDrawingArea)
        {
            outOfDrawingArea = false;

            ExecuteAlign(childBlocksSize);

            RectangleF  clippedChildrenBlocksSize = GetDrawingRegion(childBlocksSize, false, true);
            RectangleF childs = RectangleF.Empty;

            if (!IsContainer())
                childs = GetDrawingRegion(childBlocksSize, false, false);     

            // if current element is container we need iterate child elements
            if (IsContainer())
            {
                  foreach (BlockBase block in  Childs)
                  {
                
                    if (block == null)
                        continue;

                    if (dataSet != null)
                        block.InitDataSet(ref dataSet);

                    RectangleF blockSize = block.GetDrawingSize(ref gr, clippedChildrenBlocksSize, false, out outOfDrawingArea);
                    childs = childs.IsEmpty ? blockSize : RectangleF.Union(childs,blockSize);
                }
            }

            // recalculate dimensions if element is autosizable
            if (AutosizeX)
            {
              if (!UseFixedCoordinatesDX)
                position.Width = childBlocksSize.Width != 0 ? (childs.Width) / childBlocksSize.Width * 100 : 0;
              else
                position.Width = childs.Width;

              clippedChildrenBlocksSize.Width = childs.Width;
            }

            if (AutosizeY)
            {
                if (!UseFixedCoordinatesDY)
                    position.Height = childBlocksSize.Height != 0 ? (childs.Height) / childBlocksSize.Height * 100 : 0;
                else
                    position.Height = childs.Height;

                clippedChildrenBlocksSize.Height = childs.Height;
            }


            // check if resulted data height is placed outside drawable area (data height is bigger than parent element)
            outOfDrawingArea = (clippedChildrenBlocksSize.Height + clippedChildrenBlocksSize.Top > childBlocksSize.Height + childBlocksSize.Top && !AutosizeY);

            // clip data to parent element area ?
            if (!clippedByParent)
                return clippedChildrenBlocksSize;

            if (clippedChildrenBlocksSize.Left < childBlocksSize.Left)           
                clippedChildrenBlocksSize.X = childBlocksSize.Left;
            
            if (clippedChildrenBlocksSize.Top < childBlocksSize.Top)                
                clippedChildrenBlocksSize.Y = childBlocksSize.Top;

            if (clippedChildrenBlocksSize.Width + clippedChildrenBlocksSize.Left > childBlocksSize.Width + childBlocksSize.Left)           
                clippedChildrenBlocksSize.Width = childBlocksSize.Width - (clippedChildrenBlocksSize.Left - childBlocksSize.Left);
            
            if (clippedChildrenBlocksSize.Height + clippedChildrenBlocksSize.Top > childBlocksSize.Height + childBlocksSize.Top)            
                clippedChildrenBlocksSize.Height = childBlocksSize.Height - (clippedChildrenBlocksSize.Top - childBlocksSize.Top);
            
            return clippedChildrenBlocksSize;
        }

        /// <summary>
        /// Process layout definition and draw drawable elements into specified region of graphic object.
        /// </summary>
        /// <param name="gr">Drawing Graphic object</param>
        /// <param name="rectDrawRegion">Region rectangle, set layout element drawing area in drawing graphic object</param>
        /// <param name="offset">Offset from printable area margins</param>
        public virtual void DrawBlock(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
        {
            DoDrawBlock(ref gr, rectDrawRegion, offset);

            if (!IsContainer())
                return;

            RectangleF rectUpdatedDrawArea = GetDrawingRegion(rectDrawRegion, true, false);

            foreach (BlockBase block in Childs)
            {
                if (block == null)
                    continue;

                if (dataSet != null)
                    block.InitDataSet(ref dataSet);

                block.DrawBlock(ref gr, rectUpdatedDrawArea, offset);
            }
        }

        /// <summary>
        /// Initialize element with information in xml layout definition.
        /// </summary>
        /// <param name="xmlBlockDef">Reference to xml layout definition node</param>
        public virtual bool Initialize(XmlNode xmlBlockDef)
        {
            BlockName = XmlPenTemplateLoader.GetAttribute(xmlBlockDef, "name", string.Empty);
            ValRef = XmlPenTemplateLoader.GetAttribute(xmlBlockDef, "valRef", string.Empty);

            XmlNode nodeParams = XmlPenTemplateLoader.GetNode("Parameters", xmlBlockDef);
            if (nodeParams == null)
                return false;

            bool bRet = false;
            try
            {
                XmlNode nodeCoord = XmlPenTemplateLoader.GetNode("Coordinates", nodeParams);
                if (nodeCoord != null)
                {
                    string align = XmlPenTemplateLoader.GetAttribute(nodeCoord, "align", string.Empty);
                    ProcessAlign(align);

                    string x = XmlPenTemplateLoader.GetAttribute(nodeCoord, "x", string.Empty);
                    string y = XmlPenTemplateLoader.GetAttribute(nodeCoord, "y", string.Empty);
                    string width = XmlPenTemplateLoader.GetAttribute(nodeCoord, "width", string.Empty);
                    string height = XmlPenTemplateLoader.GetAttribute(nodeCoord, "height", string.Empty);

                    ProcessPositions(x, y, height, width);
                }

                // Font background color 
                XmlNode nodeColor = XmlPenTemplateLoader.GetNode("Color", nodeParams);
                if (nodeColor != null)
                {
                    string r = XmlPenTemplateLoader.GetAttribute(nodeColor, "r", string.Empty);
                    string g = XmlPenTemplateLoader.GetAttribute(nodeColor, "g", string.Empty);
                    string b = XmlPenTemplateLoader.GetAttribute(nodeColor, "b", string.Empty);
                    string a = XmlPenTemplateLoader.GetAttribute(nodeColor, "a", string.Empty);

                    ProcessColor(r, g, b, a, out color);
                }

                XmlNode nodeUseNextDE = XmlPenTemplateLoader.GetNode("UseNextDataElement", nodeParams);
                UseNextDataElement = false;
                if (nodeUseNextDE != null)
                {
                    string strUseNextDE = XmlPenTemplateLoader.GetAttribute(nodeUseNextDE, "valRef", string.Empty);
                    ProcessUseNextDataElement(strUseNextDE);
                }

                XmlNode nodeColorBorder = XmlPenTemplateLoader.GetNode("Border/color", nodeParams);
                if (nodeColorBorder != null)
                {
                    string r = XmlPenTemplateLoader.GetAttribute(nodeColorBorder, "r", string.Empty);
                    string g = XmlPenTemplateLoader.GetAttribute(nodeColorBorder, "g", string.Empty);
                    string b = XmlPenTemplateLoader.GetAttribute(nodeColorBorder, "b", string.Empty);
                    string a = XmlPenTemplateLoader.GetAttribute(nodeColorBorder, "a", string.Empty);
                    ProcessColor(r, g, b, a, out borderColor);
                }

                XmlNode nodeBorder = XmlPenTemplateLoader.GetNode("Border", nodeParams);
                if (nodeBorder != null)
                {
                    string t = XmlPenTemplateLoader.GetAttribute(nodeBorder, "thickness", string.Empty);
                    string fillParent = XmlPenTemplateLoader.GetAttribute(nodeBorder, "fillParent", string.Empty);
                    ProcessBorder(t, fillParent);
                }

                string autosizeX = XmlPenTemplateLoader.GetAttribute(nodeParams, "autoSizeX", string.Empty);
                string autosizeY = XmlPenTemplateLoader.GetAttribute(nodeParams, "autoSizeY", string.Empty);
                ProcessAutosize(autosizeX, autosizeY);

                string fixedCoordinates = XmlPenTemplateLoader.GetAttribute(nodeParams, "fixedCoordinates", string.Empty);
                ProcessFixedCoordinates(fixedCoordinates);

                XmlNode nodeFont = XmlPenTemplateLoader.GetNode("Font", nodeParams);
                if (nodeFont != null)
                {
                    string family = XmlPenTemplateLoader.GetAttribute(nodeFont, "family", string.Empty);
                    string bold = XmlPenTemplateLoader.GetAttribute(nodeFont, "bold", string.Empty);
                    string underlined = XmlPenTemplateLoader.GetAttribute(nodeFont, "underlined", string.Empty);
                    string size = XmlPenTemplateLoader.GetAttribute(nodeFont, "size", string.Empty);

                    string wrapText = XmlPenTemplateLoader.GetAttribute(nodeFont, "wrapText", string.Empty);
                    string vertical = XmlPenTemplateLoader.GetAttribute(nodeFont, "vertical", string.Empty);
                    string scalable = XmlPenTemplateLoader.GetAttribute(nodeFont, "scalable", string.Empty);
                    string italic = XmlPenTemplateLoader.GetAttribute(nodeFont, "italic", string.Empty);

                    string alignFont = XmlPenTemplateLoader.GetAttribute(nodeFont, "align", string.Empty);
                    ProcessFont(family, bold, underlined, size, wrapText, vertical, scalable, italic);
                    ProcessFontAlign(alignFont);
                }

                bRet = true;
            }
            catch
            {
            }

            return bRet;
        }

        public void SetScalingFactor(float scalingFactor)
        {
            ScalingFactor = scalingFactor;

            if (Childs == null)
                return;

            foreach (BlockBase childBlock in Childs)
            {
                if (childBlock != null)
                    childBlock.SetScalingFactor(scalingFactor);
            }
        }

        #region IXmlPenBlockData Members
        public virtual bool IsNextPageAvailable()
        {
            return Childs.Cast<BlockBase>().Any(bl => bl != null && bl.IsNextPageAvailable());
        }

        public virtual void StartSizeCalculation()
        {
            if (dataSet == null)
                return;

            TemporaryDataElementIndex.Clear();

            foreach (DataTable table in dataSet.Tables)
            {
                if (dataSet.ExtendedProperties.Contains(table.TableName))
                    TemporaryDataElementIndex[table.TableName] = dataSet.ExtendedProperties[table.TableName];
            }
        }

        public virtual void StopSizeCalculation()
        {
            if (dataSet == null || TemporaryDataElementIndex == null)
                return;

            foreach (DataTable table in dataSet.Tables)
            {
                if (TemporaryDataElementIndex.Contains(table.TableName))
                    dataSet.ExtendedProperties[table.TableName] = TemporaryDataElementIndex[table.TableName];
                else
                {
                    if (dataSet.ExtendedProperties.Contains(table.TableName))
                        dataSet.ExtendedProperties.Remove(table.TableName);
                }
            }
        }

        #endregion

        #region IXmlBlockContainer Members

        /// <summary>
        /// Add specified element to the element collection, if the current element is container.
        /// </summary>
        /// <param name="block">Reference to layout element</param>
        /// <returns>Processing result (false in all cases out of container element)</returns>
        public virtual bool AddChildBlock(IXmlPenBlock block)
        {
            if (Childs == null)
                return false;

            bool bRet = false;
            try
            {
                Childs.Add(block);
                bRet = true;
            }
            catch
            {
            }
            return bRet;
        }

        /// <summary>
        /// Get child element at spcified position in elements collection.
        /// </summary>
        /// <param name="index">Element position in collection</param>
        /// <returns>Wanted element</returns>
        public virtual IXmlPenBlock GetChildBlock(int index)
        {
            if (Childs == null)
                return null;

            IXmlPenBlock block = null;

            try
            {
                block = (IXmlPenBlock)Childs[index];
            }
            catch
            {
                //Fehler: falscher Indexwert, keine Konvertierung, etc
            }
            return block;
        }

        /// <summary>
        /// Get element count in collection.
        /// </summary>
        /// <returns>Elements count</returns>
        public virtual int GetChildCount()
        {
            int iRet = 0;
            if (Childs != null)
                iRet = Childs.Count;

            return iRet;
        }


        /// <summary>
        /// Remove element specified by position from element collection.
        /// </summary>
        /// <param name="index">Element position in collection</param>
        public virtual void RemoveChildBlock(int index)
        {
            if (Childs == null)
                return;	//Fehler: nicht initialisiert

            try
            {
                BlockBase block = (BlockBase)Childs[index];
                Childs.RemoveAt(index);
                block.Dispose();
                block = null;
            }
            catch
            {
                // Fehler: falscher Indexwert, nicht initialisiert, Freigeben fehlgeschlagen
            }
        }
        #endregion



        /// <summary>
        /// Initialize element with data source.
        /// </summary>
        /// <param name="ds">Reference to data source</param>
        public virtual  bool InitDataSet(ref DataSet ds)
        {
            dataSet = ds;
            return true;
        }

        /// <summary>
        /// Get used data source.
        /// </summary>
        /// <param name="dsFull">Data source - full resource</param>
        /// <param name="dsCurrentCustomized">Data source - remainder resource.</param>
        /// <returns>Processing result</returns>
        public virtual bool GetDataSet(out DataSet dsFull, out DataSet dsCurrentCustomized)
        {
            dsFull = dataSet.Copy();
            dsCurrentCustomized = dataSet.Copy();
            return true;
        }

        /// <summary>
        /// Get state of container element.
        /// </summary>
        /// <returns>Container / not container</returns>
        public virtual bool IsContainer()
        {
            return false;
        }

        /// <summary>
        /// Get list of used references.
        /// </summary>
        /// <param name="hstUsedData">Active list of used data references</param>
        /// <returns>Processing result</returns>
        public virtual bool GetUsedDataRefs(out Hashtable hstUsedData)
        {
            bool bRet = false;
            hstUsedData = new Hashtable();

            if (UseNextDataElement)
            {
                hstUsedData[BlockName] = UsedDataElementValRef;
                bRet = true;
            }

            if (Childs == null)
                return bRet;

            foreach (object itemBlock in Childs)
            {
                IXmlPenBlockData blockData = (IXmlPenBlockData)itemBlock;
                Hashtable hstChildUsedData;
                if (!blockData.GetUsedDataRefs(out hstChildUsedData))
                    continue;
                bRet = true;
                foreach (DictionaryEntry entry in hstChildUsedData)
                    hstUsedData[entry.Key] = entry.Value;
            }

            return bRet;
        }

        public virtual bool ProcessAsFirstElement(string strTableName, bool firstElement)
        {
            return Childs != null && Childs.Cast<IXmlPenBlockData>().Any(block => block.ProcessAsFirstElement(strTableName, firstElement));
        }

        #endregion

        #region protected methods
        #region Properties processing

        /// <summary>
        /// Set element alignment inside parent element.
        /// </summary>
        /// <param name="align">Element alignment</param>
        protected virtual void ProcessAlign(string align)
        {
            Align = AlignType.NoAlignment;

            switch (align)
            {
                case AlignCenter:
                    Align = AlignType.Center;
                    break;
                case AlignLeft:
                    Align = AlignType.Left;
                    break;
                case AlignRight:
                    Align = AlignType.Right;
                    break;
            }
        }

        /// <summary>
        /// Set text alignment inside its element.
        /// </summary>
        /// <param name="align">Text alignment</param>
        protected virtual void ProcessFontAlign(string align)
        {
            FontAlign = AlignType.Left;

            switch (align)
            {
                case AlignCenter:
                    FontAlign = AlignType.Center;
                    break;
                case AlignLeft:
                    FontAlign = AlignType.Left;
                    break;
                case AlignRight:
                    FontAlign = AlignType.Right;
                    break;
            }
        }

        /// <summary>
        /// Set positions for the specific element.
        /// </summary>
        /// <param name="x">Horizontal position</param>
        /// <param name="y">Vertical position</param>
        /// <param name="height">Height</param>
        /// <param name="width">Width</param>
        protected virtual void ProcessPositions(string x, string y, string height, string width)
        {
            float posX = 0;
            float posY = 0;
            float dx = 0;
            float dy = 0;

            UseFixedCoordinatesX = true;
            if (x != null && x != string.Empty)
            {
                try
                {
                    if (x.EndsWith("%"))
                    {
                        x = x.Replace("%", string.Empty);
                        UseFixedCoordinatesX = false;
                    }
                    posX = (float)XmlConvert.ToDouble(x);
                    if (posX > 100 && !UseFixedCoordinatesX)
                        posX = 100;

                    if (posX < 0)
                        posX = 0;
                }
                catch
                {
                }
            }

            UseFixedCoordinatesY = true;
            if (y != null && y != string.Empty)
            {
                try
                {
                    UseFixedCoordinatesY = true;
                    if (y.EndsWith("%"))
                    {
                        y = y.Replace("%", string.Empty);
                        UseFixedCoordinatesY = false;
                    }
                    posY = (float)XmlConvert.ToDouble(y);
                    if (posY > 100 && !UseFixedCoordinatesY)
                        posY = 100;

                    if (posY < 0)
                        posY = 0;
                }
                catch
                {
                }
            }

            UseFixedCoordinatesDX = true;
            if (width != null && width != string.Empty)
            {
                try
                {
                    if (width.EndsWith("%"))
                    {
                        width = width.Replace("%", string.Empty);
                        UseFixedCoordinatesDX = false;
                    }
                    dx = (float)XmlConvert.ToDouble(width);

                    if (dx < 0)
                        dx = 0;
                }
                catch
                {
                }
            }

            UseFixedCoordinatesDY = true;
            if (height != null && height != string.Empty)
            {
                try
                {
                    UseFixedCoordinatesDY = true;
                    if (height.EndsWith("%"))
                    {
                        height = height.Replace("%", string.Empty);
                        UseFixedCoordinatesDY = false;
                    }
                    dy = (float)XmlConvert.ToDouble(height);

                    if (dy < 0)
                        dy = 0;
                }
                catch
                {
                }
            }

            position = new RectangleF(posX, posY, dx, dy);
        }

        /// <summary>
        /// Create font used to text drawing.
        /// </summary>
        /// <param name="family">Font family</param>
        /// <param name="bold">Font bold mark</param>
        /// <param name="underlined">Font underlined check mark</param>
        /// <param name="size">Font size</param>
        /// <param name="wrapText">Wrap text</param>
        /// <param name="vertical">Show text vertically</param>
        /// <param name="scalable">Resize font to fit text in layout definition container</param>
        /// <param name="italic">Font italic mark</param>
        protected virtual void ProcessFont(string family, string bold, string underlined, string size, string wrapText,
                                            string vertical, string scalable, string italic)
        {

            if (Font != null)
                Font.Dispose();
            Font = null;

            string fontFamily = "Arial";
            if (family != string.Empty)
                fontFamily = family;

            bool fontBold = false;
            bool fontUnderlined = false;
            bool fontItalic = false;
            VerticalText = false;
            ScalableText = true;
            float fontSize = 10;
            WrapText = false;

            if (bold != null && bold != string.Empty)
            {
                try
                {
                    fontBold = XmlConvert.ToBoolean(bold);
                }
                catch
                {
                }
            }

            if (underlined != null && underlined != string.Empty)
            {
                try
                {
                    fontUnderlined = XmlConvert.ToBoolean(underlined);
                }
                catch
                {
                }
            }

            if (italic != null && italic != string.Empty)
            {
                try
                {
                    fontItalic = XmlConvert.ToBoolean(italic);
                }
                catch
                {
                }
            }

            VerticalText = false;
            if (vertical != null && vertical != string.Empty)
            {
                try
                {
                    VerticalText = XmlConvert.ToBoolean(vertical);
                }
                catch
                {
                }
            }

            WrapText = false;
            if (wrapText != null && wrapText != string.Empty)
            {
                try
                {
                    WrapText = XmlConvert.ToBoolean(wrapText);
                }
                catch
                {
                }
            }

            ScalableText = false;
            if (scalable != null && scalable != string.Empty)
            {
                try
                {
                    ScalableText = XmlConvert.ToBoolean(scalable);
                }
                catch
                {
                }
            }

            if (size != null && size != string.Empty)
            {
                try
                {
                    fontSize = (float)XmlConvert.ToDouble(size);
                }
                catch
                {
                }
            }


            Font = null;
            try
            {
                FontStyle fontStyle = FontStyle.Regular;

                if (fontUnderlined)
                    fontStyle |= FontStyle.Underline;

                if (fontBold)
                    fontStyle |= FontStyle.Bold;

                if (fontItalic)
                    fontStyle |= FontStyle.Italic;

                Font = new Font(fontFamily, fontSize, fontStyle, GraphicsUnit.Point);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Process borders for graphic elements.
        /// </summary>
        /// <param name="t">Border thickness</param>
        /// <param name="fillParent">Draw Border outside the altered area (parent size fill)</param>
        protected virtual void ProcessBorder(string t, string fillParent)
        {
            BorderThickness = 0;
            BorderFillParent = false;

            if (t != null && t != string.Empty)
            {
                try
                {
                    BorderThickness = (float)XmlConvert.ToDouble(t);
                    if (BorderThickness > 50)
                        BorderThickness = 50;

                    if (BorderThickness < 0)
                        BorderThickness = 0;
                }
                catch
                {
                }
            }

            if (fillParent != null && fillParent != string.Empty)
            {
                try
                {
                    BorderFillParent = XmlConvert.ToBoolean(fillParent);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Set autosize mark for xml layout element.
        /// If element isn't autosized, scale to required size after all its child elements are measured.
        /// </summary>
        /// <param name="autosizeX">Horizontal autosize condition</param>
        /// <param name="autosizeY">Vertical autosize condition</param>
        protected virtual void ProcessAutosize(string autosizeX, string autosizeY)
        {
            AutosizeX = false;
            AutosizeY = false;

            if (autosizeX != null && autosizeX != string.Empty)
            {
                try
                {
                    AutosizeX = XmlConvert.ToBoolean(autosizeX);
                }
                catch
                {
                }
            }

            if (autosizeY != null && autosizeY != string.Empty)
            {
                try
                {
                    AutosizeY = XmlConvert.ToBoolean(autosizeY);
                }
                catch
                {
                }
            }
        }

        protected virtual void ProcessFixedCoordinates(string x)
        {
        }

        /// <summary>
        /// Create color from specified r,g,b and a component value.
        /// </summary>
        /// <param name="r">Red color component</param>
        /// <param name="b">Blue color component</param>
        /// <param name="g">Green color component</param>
        /// <param name="a">Alpha channel component</param>
        /// <param name="color">Reference to the color structure</param>
        protected virtual void ProcessColor(string r, string g, string b, string a, out Color color)
        {
            int alpha = 255;
            int red = 200;
            int green = 200;
            int blue = 200;

            if (a != null && a != string.Empty)
            {
                try
                {
                    alpha = (int)XmlConvert.ToByte(a);
                    if (alpha < 0)
                        alpha = 0;

                    if (alpha > 255)
                        alpha = 255;
                }
                catch
                {
                }
            }

            if (r != null && r != string.Empty)
            {
                try
                {
                    red = (int)XmlConvert.ToByte(r);
                    if (red < 0)
                        red = 0;

                    if (red > 255)
                        red = 255;
                }
                catch
                {
                }
            }

            if (g != null && g != string.Empty)
            {
                try
                {
                    green = (int)XmlConvert.ToByte(g);
                    if (green < 0)
                        green = 0;

                    if (green > 255)
                        green = 255;
                }
                catch
                {
                }
            }

            if (b != null && b != string.Empty)
            {
                try
                {
                    blue = (int)XmlConvert.ToByte(b);
                    if (blue < 0)
                        blue = 0;

                    if (blue > 255)
                        blue = 255;
                }
                catch
                {
                }
            }

            color = Color.FromArgb(alpha, red, green, blue);
        }

        protected virtual void ProcessUseNextDataElement(string strValRef)
        {
            UsedDataElementValRef = strValRef;
            UseNextDataElement = true;
        }

        #endregion

        /// <summary>
        /// Drawing "background". Draw element backgroung and borders. 
        /// </summary>
        /// <param name="gr">Drawing Graphic object</param>
        /// <param name="rectDrawRegion">Region rectangle, set layout element drawing area in drawing graphic object</param>
        /// <param name="offset">Offset from printable area margins</param>
        protected void DoDrawBlock(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
        {
            SolidBrush solidBrush = new SolidBrush(color);
            StartSizeCalculation();

            // deduct offset
            rectDrawRegion.X += offset.X;
            rectDrawRegion.Y += offset.Y;
            rectDrawRegion.Height -= offset.Y;
            rectDrawRegion.Width -= offset.X;

            bool outOfDrawingArea;
            RectangleF calculatedDrawingArea = GetDrawingSize(ref gr, rectDrawRegion, true, out outOfDrawingArea);

            StopSizeCalculation();
            // Draw the background
            gr.FillRectangle(solidBrush, calculatedDrawingArea);

            // Draw border
            DoDrawBorder(ref gr, calculatedDrawingArea, rectDrawRegion);

            solidBrush.Dispose();
        }

        /// <summary>
        /// Draw layout element border.
        /// </summary>
        /// <param name="gr">Drawing Graphic object</param>
        /// <param name="rectDrawRegion">Filled rectangle to which border paint</param>
        /// <param name="rectParentDrawRegion">Parent element rectange and containing droup panels</param>
        protected void DoDrawBorder(ref Graphics gr, RectangleF rectDrawRegion, RectangleF rectParentDrawRegion)
        {
            RectangleF drawBorderRect = rectDrawRegion;

            if (BorderFillParent)
            {
                drawBorderRect = rectParentDrawRegion;
                drawBorderRect.X = rectDrawRegion.Left;
                drawBorderRect.Width = rectDrawRegion.Width;
            }


            if (BorderThickness <= 0)
                return;

            Pen pen = new Pen(borderColor, BorderThickness);
            gr.DrawRectangle(pen, drawBorderRect.Left, drawBorderRect.Top, drawBorderRect.Width, drawBorderRect.Height);
            pen.Dispose();
        }

        /// <summary>
        /// Align element if Autoaligne flagg is set.
        /// </summary>
        /// <param name="rectDest">Area used to conteain current layout element</param>
        protected void ExecuteAlign(RectangleF rectDest)
        {
            if (!UseFixedCoordinatesX && !UseFixedCoordinatesDX)
            {
                switch (Align)
                {
                    case AlignType.Left:
                        position.X = 0;
                        break;
                    case AlignType.Center:
                        position.X = (100 - position.Width) / 2;
                        break;
                    case AlignType.Right:
                        position.X = 100 - position.Width;
                        break;
                    case AlignType.NoAlignment:
                        break;
                }
            }
        }

        /// <summary>
        /// Recalculate drawing region rectangle into absolute mode.
        /// </summary>
        protected RectangleF RecalculateDrawingRegion(RectangleF rect, RectangleF rectSource, bool bUseAutosize)
        {
            RectangleF rectRet = rectSource;
            rectRet.X = UseFixedCoordinatesX ? rect.Left + rectSource.Left : rectSource.Width * rect.Left / 100 + rectSource.Left;
            rectRet.Y = UseFixedCoordinatesY ? rect.Top + rectSource.Top : rectSource.Height * rect.Top / 100 + rectSource.Top;
            if (AutosizeX && bUseAutosize)
                rect.Width = UseFixedCoordinatesDX ? rectSource.Width - (rectRet.Left - rectSource.Left) : 100 - rect.Left;

            if (AutosizeY && bUseAutosize)
                rect.Height = UseFixedCoordinatesDY ? rectSource.Height - (rectRet.Top - rectSource.Top) : 100 - rect.Top;

            rectRet.Width = UseFixedCoordinatesDX ? rect.Width : rectSource.Width * rect.Width / 100;
            rectRet.Height = UseFixedCoordinatesDY ? rect.Height : rectSource.Height * rect.Height / 100;
            return rectRet;
        }

        /// <summary>
        /// Calculate drawing region.
        /// </summary>
        /// <param name="rectDrawRegion">Wanted drawing are</param>
        /// <param name="bIntersect">Resulted region is intersection of wanted and Used.DrawingRegion</param>
        /// <param name="useAutosize">Autosized region</param>
        /// <returns>Rectangle of drawing region</returns>
        protected RectangleF GetDrawingRegion(RectangleF rectDrawRegion, bool bIntersect, bool useAutosize)
        {
            RectangleF rectSource = rectDrawRegion;
            RectangleF rect = position;
            RectangleF rectRet = RecalculateDrawingRegion(position, rectSource, useAutosize);

            if (bIntersect)
                rectSource.Intersect(rectRet);
            else
                rectSource = rectRet;

            return rectSource;
        }

        /// <summary>
        /// Parse value reference
        /// Value reference is in format Table.Column
        /// </summary>
        /// <param name="id">Value reference in form Table.Column</param>
        /// <param name="strTable">Used Table</param>
        /// <param name="strColumn">Table Column</param>
        /// <returns>Processing result</returns>
        protected bool ParseValRef(string id, out string strTable, out string strColumn)
        {
            bool bRet = false;
            strTable = string.Empty;
            strColumn = string.Empty;

            if (id != string.Empty)
            {
                int pos = id.IndexOf(".");
                if (pos > 0)
                {
                    strTable = id.Substring(0, pos);
                    strColumn = id.Remove(0, pos + 1);
                    bRet = true;
                }
                else
                {
                    strTable = id;
                    bRet = true;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Process Value reference to get required data from data source.
        /// </summary>
        /// <param name="id">Value reference as Table.Column</param>
        /// <param name="data">Processed value reference value</param>
        /// <returns>Processing result</returns>
        protected bool GetDataFromDataSet(string id, out object data)
        {
            bool bRet = false;
            data = null;

            string strCol;
            string strTable;
            if (!ParseValRef(id, out strTable, out strCol) || dataSet == null)
                return bRet;

            int dataIndex;
            try
            {
                if (GetCurrentDataElementIndex(id, out dataIndex))
                {
                    DataRowCollection rows = dataSet.Tables[strTable].Rows;
                    if (rows.Count == 0)
                        return false;//Fehler: Tabelle leer!

                    data = rows[dataIndex][strCol];
                    bRet = true;
                }
                else
                {
                    if (strTable.StartsWith(TableNameLabels))
                    {
                        strTable = strTable.Replace(TableNameLabels, string.Empty);
                        data = dataSet.Tables[strTable].Rows[0][strCol];
                        bRet = true;
                    }
                }
            }
            catch
            {
            }
            return bRet;
        }

        /// <summary>
        /// Get current element index in table specified by element id.
        /// </summary>
        /// <param name="id">Element value reference</param>
        /// <param name="dataElementIndex">Data element index</param>
        /// <returns>processing result</returns>
        protected bool GetCurrentDataElementIndex(string id, out int dataElementIndex)
        {
            dataElementIndex = 0;
            if (dataSet == null)
                return false;

            string strCol;
            string strTable;
            if (!ParseValRef(id, out strTable, out strCol) || !dataSet.ExtendedProperties.Contains(strTable))
                return false;

            dataElementIndex = (int)dataSet.ExtendedProperties[strTable];
            return true;
        }

        /* set intern counter on wanted values */
        protected bool SetNextDataElementIndex(string id)
        {
            string strCol;
            string strTable;
            if (dataSet == null || !ParseValRef(id, out strTable, out strCol) || !dataSet.ExtendedProperties.Contains(strTable))
                return false;

            bool bRet = false;
            int iNewI = (int)dataSet.ExtendedProperties[strTable];
            iNewI++;

            if (dataSet.Tables[strTable].Rows.Count > iNewI)
            {
                dataSet.ExtendedProperties[strTable] = iNewI;
                bRet = true;
            }
            else
                dataSet.ExtendedProperties.Remove(strTable);

            return bRet;
        }

        /// <summary>
        /// Set data element index for specific table.
        /// Used for tables with more than one value.
        /// </summary>
        /// <param name="strTableName">Table name</param>
        /// <param name="newValue">Index to acces actual element</param>
        /// <returns>Processing result</returns>
        protected bool SetDataElementIndex(string strTableName, int newValue)
        {
            if (dataSet == null || !dataSet.ExtendedProperties.Contains(strTableName))
                return false;

            bool bRet = false;
            if (dataSet.Tables[strTableName].Rows.Count > newValue)
            {
                dataSet.ExtendedProperties[strTableName] = newValue;
                bRet = true;
            }
            else
                dataSet.ExtendedProperties.Remove(strTableName);

            return bRet;
        }

        /// <summary>
        /// Create index item in customized dataSet for required table.
        /// </summary>
        /// <param name="strTableName">table name</param>
        protected void InitDataElementIndex(string strTableName)
        {
            if (dataSet != null)
                dataSet.ExtendedProperties[strTableName] = 0;
        }

        /// <summary>
        /// Remove data element index item from dataSet Extended properties.
        /// </summary>
        /// <param name="strTableName">table name</param>
        protected void RemoveDataElementIndex(string strTableName)
        {
            if (dataSet == null)
                return;

            if (dataSet.ExtendedProperties.Contains(strTableName))
                dataSet.ExtendedProperties.Remove(strTableName);
        }

        /// <summary>
        /// Check if index item for required table exists.
        /// </summary>
        /// <param name="strTableName">table name</param>
        /// <returns>Processing result</returns>
        protected bool IsDataElementIndexExists(string strTableName)
        {
            return (dataSet != null && dataSet.ExtendedProperties.Contains(strTableName));
        }

        /// <summary>
        /// Check if the table row specified by element index is the last one in required table.
        /// </summary>
        protected bool IsLastFoundDataElement(string strTableName)
        {
            if (dataSet == null || !dataSet.ExtendedProperties.Contains(strTableName))
                return true;

            bool bRetVal = true;
            object oldValue = dataSet.ExtendedProperties[strTableName];

            SetNextDataElementIndex(strTableName);
            if (SearchNextDataElement(strTableName))
                bRetVal = false;

            dataSet.ExtendedProperties[strTableName] = oldValue;
            return bRetVal;
        }
        
        /// <summary>
        /// Process table relation structure to possible add to dataSet extended properties for defined data source.
        /// </summary>
        /// <param name="tableRelation">TableRelation structure with investigated values</param>
        protected void AddTableRelation(TableRelation tableRelation)
        {
            if (dataSet != null)
                dataSet.ExtendedProperties[tableRelation.TableName + TableRelationName] = tableRelation;
        }

        /// <summary>
        /// Get required table relation from dataSet extended properties
        /// </summary>
        /// <param name="strTableName">table name</param>
        /// <param name="tableRelation">TableRelation structure with assigned values</param>
        /// <returns>Processing result</returns>
        protected bool GetTableRelation(string strTableName, out TableRelation tableRelation)
        {
            TableRelation tableRelationX;
            tableRelationX.TableName = string.Empty;
            tableRelationX.ParentRef = string.Empty;
            tableRelationX.ForeignKey = string.Empty;
            tableRelation = tableRelationX;

            if (dataSet == null || !dataSet.ExtendedProperties.Contains(strTableName + TableRelationName))
                return false;

            tableRelation = (TableRelation)dataSet.ExtendedProperties[strTableName + TableRelationName];
            return true;
        }

        /// <summary>
        /// Set data searching index to the point of next table having relation to current parent element value.
        /// </summary>
        /// <param name="tableName">required table name</param>
        /// <returns>Processing result</returns>
        protected bool SearchNextDataElement(string tableName)
        {
            if (dataSet == null || !dataSet.Tables.Contains(tableName))
                return false;

            TableRelation tableRelation;
            if (!GetTableRelation(tableName, out tableRelation))
                return false;

            int elementIndex;
            if (!GetCurrentDataElementIndex(tableName, out elementIndex))
                return false;


            bool bRetVal = false;
            DataTable dataTable = dataSet.Tables[tableName];
            while (dataTable.Rows.Count > elementIndex)
            {
                DataRow dataRow = dataTable.Rows[elementIndex];
                object strValue = null;

                if (tableRelation.ParentRef != string.Empty && tableRelation.ForeignKey != string.Empty)
                {
                    object parentRow;
                    if (GetDataFromDataSet(tableRelation.ParentRef, out parentRow))
                    {
                        string strTblName;
                        string strColName;
                        if (ParseValRef(tableRelation.ForeignKey, out strTblName, out strColName))
                        {
                            try
                            {
                                strValue = dataRow[strColName];
                            }
                            catch
                            {
                            }

                            if (Convert.ToString(strValue) == Convert.ToString(parentRow))
                            {
                                SetDataElementIndex(tableName, elementIndex);
                                bRetVal = true;
                                break;
                            }
                        }
                    }  
                }
                else
                {
                    bRetVal = true;
                    break;
                }
                elementIndex++;
                SetDataElementIndex(tableName, elementIndex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Add customized item in DataSet extended properties
        /// </summary>
        /// <param name="strId">customized id</param>
        /// <param name="data">customized value</param>
        protected void SetUserData(string strId, object data)
        {
            if (dataSet != null)
                dataSet.ExtendedProperties[strId] = data;
        }

        /// <summary>
        /// Get customized property from DataSet extended properties
        /// </summary>
        /// <param name="strId">id</param>
        /// <returns>found value</returns>
        protected object GetUserData(string strId)
        {
            return (dataSet != null) ? dataSet.ExtendedProperties[strId] : string.Empty;
        }

        #endregion

        #region protected members

        /// <summary>
        /// Color of the layout element.
        /// </summary>
        protected Color color = Color.White;

        /// <summary>
        /// Border color of the layout element
        /// </summary>
        protected Color borderColor = Color.White;

        /// <summary>
        /// Element position and size in layout definition file
        /// </summary>
        protected RectangleF position;

        /// <summary>
        /// Used data resource.
        /// </summary>
        protected DataSet dataSet;

        #endregion

 
    }
}
