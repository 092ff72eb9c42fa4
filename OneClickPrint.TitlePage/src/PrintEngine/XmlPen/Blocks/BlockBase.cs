/*
 * Serves as the shared base for layout blocks. A template loader creates a block through
 * GetDrawingBlock, feeds it its XML definition through Initialize, adds child blocks and later
 * hands it a DataSet. Each axis of a block's position is stored either in absolute units or as a
 * percentage of the parent region. GetDrawingSize turns these into a rectangle, recursing into the
 * children of container blocks and growing autosized blocks to fit them. DrawBlock fills and
 * borders the block, then draws each child inside the block's region after passing down the same
 * DataSet. The current row of each table lives in that DataSet's ExtendedProperties, keyed by
 * table name, so every block sharing the DataSet reads and moves the same cursor, and
 * StartSizeCalculation and StopSizeCalculation save and restore these cursors around each
 * measuring pass.
 */
using System;
using System.Drawing;
using System.Data;
using System.Drawing.Printing;
using System.Xml;
using System.Collections;


using CoDIA.DeviceApplicationModules.PrintValueModules;
using CoDIA.BasicDataTypes;
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen.Blocks
{
	/// <summary>
	/// Subclasses decide whether they are containers by overriding IsContainer; the base returns
	/// false, so its child-walking branches in layout and drawing only run for subclasses that
	/// override it.
	/// </summary>
	internal abstract class BlockBase : IDisposable, IXmlPenBlock, IXmlPenBlockData
	{
		#region Members
		/// <summary>
		/// Block type ids matched by GetDrawingBlock; the switch compares them with exact,
		/// case-sensitive string equality.
		/// </summary>
		public const String BlockTypeLine					= "Line";
		public const String BlockTypePicture				= "Picture";
		public const String BlockTypePictureVariable		= "PictureVariable";
		public const String BlockTypeTextLabel				= "TextLabel";
		public const String BlockTypeTextVariable			= "TextVariable";
		public const String BlockTypePanel					= "Panel";
		public const String BlockTypeGroupPanel				= "GroupPanel";
		public const String BlockTypeTwoColumnGroupPanel	= "TwoColumnGroupPanel";
		public const String BlockFloatingPanel				= "FloatingPanel";
		public const String BlockTypeUserDefined			= "UserDefined";

		/// <summary>
		/// Guards Dispose(bool) so that children and the font are released only once, even when
		/// Dispose is called repeatedly.
		/// </summary>
		bool				_disposedValue	= false;

		/// <summary>
		/// Block placement read from the Coordinates node. Each of X, Y, Width and Height is either
		/// absolute or a percentage of the parent, as chosen by the four UseFixedCoordinates flags.
		/// Layout rewrites parts of it: ProtectedExecuteAlign changes X, and autosize changes Width
		/// and Height.
		/// </summary>
		protected RectangleF                    position		= new RectangleF();

		/// <summary>
		/// Data set from which the block takes its data
		/// </summary>
		protected DataSet						dataSet			= null;

		/// <summary>
		/// collection of block childs
		/// </summary>
		ArrayList                               childs			= null;

		/// <summary>
		/// Reference to value to be printed instead of this block
		/// </summary>
		String                                  valRef			= String.Empty;

		/// <summary>
		/// Block name
		/// </summary>
		public string                           Name { get; private set; }

		/// <summary>
		/// Type of Xml Pen block
		/// </summary>
		public virtual BlockType                Type { get { return BlockType.NotInitialized; } }


		/// <summary>
		/// When true, the border takes the parent's top and height instead of the block's own; see
		/// ProtectedDoDrawBorder.
		/// </summary>
		bool									borderFillParent	= false;


		/// <summary>
		/// Horizontal placement inside the parent. ProtectedExecuteAlign acts on it only when both
		/// X and width are percentages.
		/// </summary>
		AlignType								align				= AlignType.Left;

		/// <summary>
		/// Text alignment read from the Font node's align attribute; it falls back to Left when
		/// absent or unknown.
		/// </summary>
		AlignType								fontAlign			= AlignType.Left;

		/// <summary>
		/// When set, the block width is replaced after layout by the width of its content; see
		/// GetDrawingSize.
		/// </summary>
		bool									autosizeX			= false;
        /// <summary>
        /// Set for this block and its whole child tree by SetScalingFactor.
        /// </summary>
        float                                   scalingFactor		= 1;

		/// <summary>
		/// Vertical counterpart of autosizeX, applied to position.Height and the returned
		/// rectangle.
		/// </summary>
		bool									autosizeY			= false;

		/// <summary>
		/// True means the matching coordinate in position is an absolute offset from the parent
		/// origin. False means a percentage of the parent size. ProtectedProcessPositions chooses
		/// between them from a trailing % sign.
		/// </summary>
		bool									useFixedCoordinatesX	= true;
		bool									useFixedCoordinatesY	= true;
		bool									useFixedCoordinatesDX	= true;
		bool									useFixedCoordinatesDY	= true;

		/// <summary>
		/// Pen width for the border, clamped to 0..50; zero means no border is drawn.
		/// </summary>
		float									borderThickness		= 0;

		/// <summary>
		/// Background fill painted by ProtectedDoDrawBlock. A Color node replaces the default
		/// white, and any channel it omits defaults to 200, with alpha defaulting to opaque.
		/// </summary>
		Color									color				= Color.White;
		Color                                   borderColor			= Color.White;

		/// <summary>
		/// Text flags parsed from the Font node; the base stores them for subclasses to use.
		/// </summary>
		bool									wrapText			= true;
		bool									verticalText		= false;
		bool									scalableText		= true;

		/// <summary>
		/// Owned by this block: ProtectedProcessFont disposes the previous font before creating
		/// another, and Dispose releases the last one.
		/// </summary>
		Font									font				= null;

		/// <summary>
		/// Snapshot of table-name to row-index entries from the DataSet's ExtendedProperties.
		/// StartSizeCalculation takes it and StopSizeCalculation writes it back.
		/// </summary>
		Hashtable                               temporaryDataElementIndex	= new Hashtable();


		/// <summary>
		/// This flag is used in UseNextDataElement Xml element processing routines.
		/// </summary>
		bool									useNextDataElement				= false;

		/// <summary>
		/// valRef attribute of UseNextDataElement Xml element passes valRef into this variable.
		/// </summary>
		String									usedDataElementValRef			= String.Empty;

		#endregion Members

		#region Properties

		/// <summary>
		/// Layout, drawing and disposal cast every entry to BlockBase, so each child added must
		/// derive from it; the layout and drawing loops skip null entries.
		/// </summary>
		protected ArrayList Childs
		{
			get {return childs;}
			set{childs = value;}
		}

		/// <summary>
		/// Raw valRef attribute of the block element; the base only stores it for subclasses.
		/// </summary>
		protected String ValRef
		{
			get { return valRef; }
			set { valRef = value; }
		}
		protected bool BorderFillParent
		{
			get { return borderFillParent; }
			set { borderFillParent = value; }
		}
		protected AlignType Align
		{
			get { return align; }
			set { align = value; }
		}
		protected AlignType FontAlign
		{
			get { return fontAlign; }
			set { fontAlign = value; }
		}
		protected bool AutosizeX
		{
			get { return autosizeX; }
			set { autosizeX = value; }
		}
		protected float ScalingFactor
		{
			get { return scalingFactor; }
			set { scalingFactor = value; }
		}
		protected bool AutosizeY
		{
			get { return autosizeY; }
			set { autosizeY = value; }
		}
		protected bool UseFixedCoordinatesX
		{
			get { return useFixedCoordinatesX; }
			set { useFixedCoordinatesX = value; }
		}
		protected bool UseFixedCoordinatesY
		{
			get { return useFixedCoordinatesY; }
			set { useFixedCoordinatesY = value; }
		}
		protected bool UseFixedCoordinatesDX
		{
			get { return useFixedCoordinatesDX; }
			set { useFixedCoordinatesDX = value; }
		}
		protected bool UseFixedCoordinatesDY
		{
			get { return useFixedCoordinatesDY; }
			set { useFixedCoordinatesDY = value; }
		}
		protected float BorderThickness
		{
			get { return borderThickness; }
			set { borderThickness = value; }
		}
		protected bool WrapText
		{
			get { return wrapText; }
			set { wrapText = value; }
		}
		protected bool VerticalText
		{
			get {return verticalText;}
			set{verticalText = value;}
		}
		protected bool ScalableText
		{
			get {return scalableText;}
			set{scalableText = value;}
		}
		protected Font Font
		{
			get { return font; }
			set
			{
				font = value; 
			}
		}
		/// <summary>
		/// Per-instance snapshot store, so nested blocks measuring at the same time each keep their
		/// own copy.
		/// </summary>
		protected Hashtable TemporaryDataElementIndex
		{
			get { return temporaryDataElementIndex; }
			set { temporaryDataElementIndex = value; }
		}
		/// <summary>
		/// Set only by ProtectedProcessUseNextDataElement and reset on every Initialize. When it is
		/// true, GetUsedDataRefs reports this block's name.
		/// </summary>
		protected bool UseNextDataElement
		{
			get { return useNextDataElement; }
			set { useNextDataElement = value; }
		}
		protected String UsedDataElementValRef
		{
			get { return usedDataElementValRef; }
			set { usedDataElementValRef = value; }
		}
		protected Color Color
		{
			get { return color; }
			set { color = value; }
		}
		protected Color BorderColor
		{
			get { return borderColor; }
			set { borderColor = value; }
		}
		#endregion Properties

		#region Methods

		/// <summary>
		/// Constructor
		/// </summary>
		public BlockBase() : base()
        {
			// Name starts empty rather than null, so GetUsedDataRefs can use it as a key even
			// before Initialize runs.
			Name = String.Empty;
			// Every block starts with an empty child list, so AddChildBlock succeeds even on
			// blocks that never act as containers.
			Childs = new ArrayList();
		}

		/// <summary>
		/// Returns IXmlPenBlock containing type specific to passed id.
		/// Used in template file parsing routines as factory.
		/// </summary>
		/// <param name="id">Unique IXmlPenBlock type identifiers.
		/// These values are defined as constants in this class.</param>
		/// <returns>Returns IXmlPenBlock containing type specific to passed id.</returns>
		public static IXmlPenBlock GetDrawingBlock(String id)
		{
			// Stays null for Picture, TextLabel, UserDefined and any unrecognised id, so callers
			// must check the result before use.
			IXmlPenBlock block = null;

			// Matching is exact: "panel" returns null, while "Panel" yields a new BlockPanel.
			switch(id)
			{
				case BlockTypeLine:
					block = new BlockLine();
					break;
				case BlockTypePicture:
					break;
				case BlockTypePictureVariable:
					block = new BlockPictureVariable();
					break;
				case BlockTypeTextLabel:
					break;
				case BlockTypeTextVariable:
					block = new BlockTextVariable();
					break;
				case BlockTypePanel:
					block = new BlockPanel();
					break;
				case BlockTypeGroupPanel:
					block = new BlockGroupPanel();
					break;
				case BlockTypeTwoColumnGroupPanel:
					block = new BlockTwoColumnGroupPanel();
					break;
				case BlockFloatingPanel:
					block = new BlockFloatingPanel();
					break;
				case BlockTypeUserDefined:
					break;
			}

			return block;
		}

		#region IDisposable Members

		/// <summary>
		/// IDisposable.Dispose interface implementation.
		/// </summary>
		public void Dispose() 
		{
			// Passing true releases the managed parts: child blocks, the data set reference and
			// the font.
			Dispose(true);
			// No finalizer work remains after an explicit dispose, so the runtime is told to skip
			// it.
			GC.SuppressFinalize(this);    	
		}



		protected virtual void Dispose(bool disposing) 
        {
			if(!_disposedValue)
            {
				if(disposing)
                {
					if(Childs != null)
					{
						// Children are removed from the end so the indices of those still waiting
						// stay valid. RemoveChildBlock also disposes each child, which makes
						// disposal recursive through the whole tree.
						for(int i = Childs.Count - 1; i >= 0; i--)
						{
							RemoveChildBlock(i);
						}
					}

					// Once this is null, AddChildBlock returns false and GetChildCount returns 0.
					Childs = null;

					// Only the reference is dropped; the DataSet is shared with the parent and
					// sibling blocks and is not disposed here.
					dataSet = null;

					if ( Font != null )
						Font.Dispose();

					Font = null;
				}
				_disposedValue = true;
			}
		}
		#endregion

		#region IXmlPenBlock interface

		/// <summary>
		/// Returns size of block that would be drawn on graphics.
		/// This method calculates drawing size of block (and all it's child blocks if any) and
		/// returns it.
		/// When this method is applied to container (for example, to BlockPanel) it also returns size of
		/// all blocks that it contains as child blocks.
		/// With container this method can return drawing size that lies outside of it's source drawing size.
		/// This can happen when child blocks are bounded with fixed coordinates.
		/// </summary>
		/// <param name="gr">Graphicss object that method can use for calculation.</param>
		/// <param name="childBlocksSize">Rectangle specifying valid drawing region. Written and read
		/// by external call. Can void any drawings out of it.</param>
		/// <param name="bClippedByParent">Whether to clip drawing region by another // default - true</param>
		/// <param name="bOutOfDrawingArea">Returns true if some part of the block lies outside of the passed drawing region.</param>
		/// <returns>Calculated block drawing size.</returns>
		public virtual RectangleF GetDrawingSize(ref Graphics gr, RectangleF childBlocksSize, bool bClippedByParent, out bool bOutOfDrawingArea) 
        {
			// Out parameters must be assigned first. The value is recomputed at the end from this
			// block's own bounds only.
			bOutOfDrawingArea = false;

			// For a percentage-placed block, position.X is rewritten from Align before the region
			// is computed.
			ProtectedExecuteAlign(childBlocksSize);

			// The block's own rectangle with autosize applied. An autosized block first stretches
			// to the parent's remaining width or height, and its children are laid out inside that
			// space.
			RectangleF rectBlock = ProtectedGetDrawingRegion(childBlocksSize, false, true);

			RectangleF resRect = RectangleF.Empty;

			// A leaf's content size is its declared rectangle, computed without autosize.
			if ( !IsContainer() )
            {
				resRect	= ProtectedGetDrawingRegion(childBlocksSize, false, false);
			}

			// A container's content size is the union of its children's rectangles, which can
			// reach past the container when children use fixed coordinates.
			if(IsContainer())
			{
				for(int i = 0; i < Childs.Count; i++)
				{
					BlockBase block = (BlockBase)Childs[i];

					if(block != null)
					{
						// Children get the shared DataSet before measuring, so they read the same
						// row cursors as this block.
						if ( dataSet != null )
							block.InitDataSet(ref dataSet);

						// Children are measured without clipping. Each call overwrites
						// bOutOfDrawingArea, which is reset again below.
						RectangleF rectDest	= block.GetDrawingSize(ref gr, rectBlock, false, out bOutOfDrawingArea);

						// RectangleF.Empty is the seed of the union. A child that returns a
						// zero-size rectangle leaves the result empty, so the next child replaces
						// it.
						if(resRect.IsEmpty)
                        {
							resRect = rectDest;
						}
						else
                        {
							resRect = RectangleF.Union(resRect, rectDest);
						}
					}
				}
			}

			// Autosize writes the measured width back into position, so later passes start from
			// it. In percentage mode it is stored relative to the parent: content 50 wide in a
			// 200-wide parent gives position.Width = 25.
			if ( AutosizeX )
			{
				if ( !UseFixedCoordinatesDX )
				{
					// A zero-width parent stores 0 rather than dividing by zero.
					if ( childBlocksSize.Width != 0 )
						position.Width = (resRect.Width / childBlocksSize.Width) * 100;
					else
						position.Width = 0;
				}
				else
					position.Width = resRect.Width;

				// The returned rectangle keeps its left edge and takes the content width.
				rectBlock.Width	= resRect.Width;
			}

			// Same rule vertically: content 30 high in a 120-high parent stores 25 when the height
			// is a percentage.
			if ( AutosizeY )
			{
				if ( !UseFixedCoordinatesDY )
				{
					if ( childBlocksSize.Height != 0 )
						position.Height = (resRect.Height / childBlocksSize.Height) * 100;
					else
						position.Height = 0;
				}
				else
					position.Height = resRect.Height;

				rectBlock.Height	= resRect.Height;
			}

			// Only this block's own bounds decide overflow, not the children's results.
			bOutOfDrawingArea = false;

			// Overflow is flagged only for a block that is not autosized vertically and whose
			// bottom passes the parent's bottom. Example: parent top 0, height 100; block top 80,
			// height 40 ends at 120 and is flagged.
			if ( rectBlock.Height + rectBlock.Top > childBlocksSize.Height + childBlocksSize.Top  &&  !AutosizeY )
				bOutOfDrawingArea = true;

			// Clipping first moves the left and top edges into the parent without changing the
			// size, then trims the width and height at the parent's right and bottom. Example:
			// parent (0,0,100,100) and block X 80, width 50 gives width 100 - 80 = 20.
			if ( bClippedByParent )
			{
				if ( rectBlock.Left < childBlocksSize.Left )
					rectBlock.X = childBlocksSize.Left;

				if ( rectBlock.Top < childBlocksSize.Top )
					rectBlock.Y = childBlocksSize.Top;

				if ( rectBlock.Width + rectBlock.Left > childBlocksSize.Width + childBlocksSize.Left )
					rectBlock.Width = childBlocksSize.Width - (rectBlock.Left - childBlocksSize.Left);

				if ( rectBlock.Height + rectBlock.Top > childBlocksSize.Height + childBlocksSize.Top )
					rectBlock.Height = childBlocksSize.Height - (rectBlock.Top - childBlocksSize.Top);
			}

			return rectBlock;
		}

		/// <summary>
		/// Function draw block description on graphics.
		/// This method draws block and all it's child blocks on graphics.
		/// When block is a container this method draws child blocks only within limits calculated
		/// by container.
		/// </summary>
		/// <param name="gr">Graphics object where block would be drawn.</param>
		/// <param name="rectDrawRegion"> Rectangle specifying valid drawing region. Written and read
		/// by external call. Can void any drawings out of it.</param>
		/// <param name="offset"></param>
		public virtual void DrawBlock(ref Graphics gr, RectangleF rectDrawRegion, PointF offset) 
        {
			// This block's background and border are painted first, so children drawn afterwards
			// appear on top of them.
			ProtectedDoDrawBlock(ref gr, rectDrawRegion, offset);

			if(IsContainer())
			{
				// Children receive the block's declared rectangle, without autosize, clipped to
				// the draw region. The offset is not applied here; it is passed on, and each child
				// adds it to the region it receives.
				RectangleF rectDest = ProtectedGetDrawingRegion(rectDrawRegion, true, false);

				for(int i = 0; i < Childs.Count; i++)
				{
					BlockBase block = (BlockBase)Childs[i];

					if(block != null)
					{
						// The shared DataSet is passed down again before drawing, in case it was
						// set after measuring.
						if ( dataSet != null )
							block.InitDataSet(ref dataSet);

						block.DrawBlock(ref gr, rectDest, offset);
					}
				}
			}
		}

		/// <summary>
		/// Function initialize block.
		/// This method initializes block and its parameters using XmlNode object containing serialized
		/// block description.
		/// </summary>
		/// <param name="xmlBlockDef">XmlNode object containing serialized block formating description.</param>
		/// <returns>True if block correctly initialized.</returns>
		public virtual bool Initialize(XmlNode xmlBlockDef) 
        {
			// Returns true only when a Parameters node exists and every step below completes
			// without an exception. A block without Parameters still gets its name and valRef.
			bool ok = false;
			
			Name	= XmlPenTemplateLoader.GetAttribute(xmlBlockDef, "name", String.Empty);
			ValRef	= XmlPenTemplateLoader.GetAttribute(xmlBlockDef, "valRef", String.Empty);

			// All layout settings live under Parameters. Without it, the fields keep their current
			// values.
			XmlNode blockParams = XmlPenTemplateLoader.GetNode(("Parameters"), xmlBlockDef);

			if(blockParams != null)
			{
				try
                {
					XmlNode coordinatesNode = XmlPenTemplateLoader.GetNode(("Coordinates"), blockParams);

					if ( coordinatesNode != null )
					{
						// Without a Coordinates node, align stays Left and position stays empty,
						// with every axis absolute.
						String align  = XmlPenTemplateLoader.GetAttribute(coordinatesNode, "align", String.Empty);
						
						ProtectedProcessAlign(align);
						
						String x      = XmlPenTemplateLoader.GetAttribute(coordinatesNode, "x", String.Empty);
						String y      = XmlPenTemplateLoader.GetAttribute(coordinatesNode, "y", String.Empty);
						String width  = XmlPenTemplateLoader.GetAttribute(coordinatesNode, "width", String.Empty);
						String height = XmlPenTemplateLoader.GetAttribute(coordinatesNode, "height", String.Empty);
						
						// Arguments go in the order x, y, height, width, which is the method's
						// parameter order rather than the order the attributes were read.
						ProtectedProcessPositions(x, y, height, width);
					}

					XmlNode colorNode = XmlPenTemplateLoader.GetNode(("Color"), blockParams);

					if(colorNode != null)
					{
						String r = XmlPenTemplateLoader.GetAttribute(colorNode, "r", String.Empty);
						String g = XmlPenTemplateLoader.GetAttribute(colorNode, "g", String.Empty);
						String b = XmlPenTemplateLoader.GetAttribute(colorNode, "b", String.Empty);
						String a = XmlPenTemplateLoader.GetAttribute(colorNode, "a", String.Empty);
						
						// The parsed colour is written straight into the color field through the
						// out parameter.
						ProtectedProcessColor(r, g, b, a, out color);
					}

					XmlNode useDataNode = XmlPenTemplateLoader.GetNode(("UseNextDataElement"), blockParams);

					// Reset on every Initialize, so re-initialising a block whose XML has no
					// UseNextDataElement node clears an earlier setting.
					UseNextDataElement	= false;

					if(useDataNode != null)
					{
						String r = XmlPenTemplateLoader.GetAttribute(useDataNode, "valRef", String.Empty);
						
						ProtectedProcessUseNextDataElement(r);
					}

					// Border colour is found by the Border/Color path, separately from the
					// thickness held on the Border node itself.
					XmlNode borderColorNode = XmlPenTemplateLoader.GetNode(("Border/Color"), blockParams);

					if(borderColorNode != null)
					{
						String r = XmlPenTemplateLoader.GetAttribute(borderColorNode, "r", String.Empty);
						String g = XmlPenTemplateLoader.GetAttribute(borderColorNode, "g", String.Empty);
						String b = XmlPenTemplateLoader.GetAttribute(borderColorNode, "b", String.Empty);
						String a = XmlPenTemplateLoader.GetAttribute(borderColorNode, "a", String.Empty);
						
						ProtectedProcessColor(r, g, b, a, out borderColor);
					}

					XmlNode borderNode = XmlPenTemplateLoader.GetNode(("Border"), blockParams);

					if(borderNode != null)
					{
						String thickness	= XmlPenTemplateLoader.GetAttribute(borderNode, "thickness", String.Empty);
						String fillParent	= XmlPenTemplateLoader.GetAttribute(borderNode, "fillParent", String.Empty);
						
						ProtectedProcessBorder(thickness, fillParent);
					}

					// The autosize flags are attributes of the Parameters node itself, not child
					// nodes.
					String autosize_x = XmlPenTemplateLoader.GetAttribute(blockParams, "autoSizeX", String.Empty);
					String autosize_y = XmlPenTemplateLoader.GetAttribute(blockParams, "autoSizeY", String.Empty);
				
					ProtectedProcessAutosize(autosize_x, autosize_y);

					String fixed_coordinates = XmlPenTemplateLoader.GetAttribute(blockParams, "fixedCoordinates", String.Empty);

					ProtectedProcessFixedCoordinates(fixed_coordinates);

					// Without a Font node, Font keeps its current value and the text flags keep
					// their defaults.
					XmlNode fontNode = XmlPenTemplateLoader.GetNode(("Font"), blockParams);

					if(fontNode != null)
					{
						String family		= XmlPenTemplateLoader.GetAttribute(fontNode, "family", String.Empty);
						String bold			= XmlPenTemplateLoader.GetAttribute(fontNode, "bold", String.Empty);
						String underlined	= XmlPenTemplateLoader.GetAttribute(fontNode, "underlined", String.Empty);
						String size			= XmlPenTemplateLoader.GetAttribute(fontNode, "size", String.Empty);
						String wrapText		= XmlPenTemplateLoader.GetAttribute(fontNode, "wrapText", String.Empty);
						String vertical		= XmlPenTemplateLoader.GetAttribute(fontNode, "vertical", String.Empty);
						String scalable		= XmlPenTemplateLoader.GetAttribute(fontNode, "scalable", String.Empty);
						String italic		= XmlPenTemplateLoader.GetAttribute(fontNode, "italic", String.Empty);
						String align		= XmlPenTemplateLoader.GetAttribute(fontNode, "align", String.Empty);

						ProtectedProcessFont(family, bold, underlined, size, wrapText, vertical, scalable, italic);
						// Font alignment is parsed only when a Font node exists; otherwise
						// FontAlign keeps its current value.
						ProtectedProcessFontAlign(align);
					}

					ok = true;
				}
				catch
				{}
			}

			return ok;
		}


		/// <summary>
		/// This function sets scaling factor.
		/// Scaling factor is used for determining block size.
		/// </summary>
		/// <param name="scalingFactor">Scaling factor.</param>
		public void SetScalingFactor(float scalingFactor)
		{
			// Applied recursively, so every block in the subtree ends up with the same factor.
			ScalingFactor = scalingFactor;

			if ( Childs != null )
			{
				for ( int i = 0; i < Childs.Count; i++ )
				{
					BlockBase innerBlock = (BlockBase)Childs[i];
				
					if ( innerBlock != null )
					{
						innerBlock.SetScalingFactor(scalingFactor);
					}
				}
			}
		}

		/// <summary>
		/// Returns true if block (or child blocks if any) contains data untill page limits.
		/// </summary>
		/// <returns>True if block (or child blocks if any) contains data untill page limits.</returns>
		public virtual bool IsNextPageAvailable()
		{
			// The base answers only through its children: true as soon as any child reports more
			// data, false for a block without children.
			bool result = false;

			for(int i = 0; i < Childs.Count; i++)
			{
				BlockBase block = (BlockBase)Childs[i];

				if(block != null)
				{
					if(block.IsNextPageAvailable())
					{
						result = true;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Initializes start of drawing region size calculation.
		/// Call this method before calculating block size using GetDrawingSize method.
		/// </summary>
		public virtual void StartSizeCalculation()
		{
			// Measuring can advance row cursors in ExtendedProperties. This snapshot lets
			// StopSizeCalculation roll them back, so drawing starts from the same rows that
			// measuring saw.
			if ( dataSet != null )
			{
				// Clears the previous snapshot so it cannot restore cursors for tables that no
				// longer have one.
				TemporaryDataElementIndex.Clear();

				foreach ( DataTable table in dataSet.Tables )
				{
					// Only tables that currently have a cursor are recorded; a table missing from
					// the snapshot later means its cursor must not exist.
					if ( dataSet.ExtendedProperties.Contains(table.TableName) )
						TemporaryDataElementIndex[table.TableName] = dataSet.ExtendedProperties[table.TableName];
				}
			}
		}

		/// <summary>
		/// Restores some block data changed during block size evaluation.
		/// Call this method after using GetDrawingSize method.
		/// </summary>
		public virtual void StopSizeCalculation()
		{
			// Keys that are not table names, such as relations, are left untouched.
			if ( dataSet != null && TemporaryDataElementIndex != null )
			{
				foreach ( DataTable table in dataSet.Tables )
				{
					// Restores recorded cursors and removes cursors that measuring created.
					// Example: table A at row 2 advanced to 4 comes back to 2, while table B,
					// which had no cursor, loses the one that measuring added.
					if ( TemporaryDataElementIndex.Contains(table.TableName) )
						dataSet.ExtendedProperties[table.TableName] = TemporaryDataElementIndex[table.TableName];
					else
					{
						if ( dataSet.ExtendedProperties.Contains(table.TableName) )
							dataSet.ExtendedProperties.Remove(table.TableName);
					}
				}
			}
		}

		#endregion IXmlPenBlock interface

		#region IXmlPenContainerBlock interface

		/// <summary>
		/// Adds IXmlPenBlock to collection of child blocks within this block.
		/// </summary>
		/// <param name="block">IXmlPenBlock that would be added to collection.</param>
		/// <returns>True if block successfully added.</returns>
		public virtual bool AddChildBlock(IXmlPenBlock block)
		{
			// Returns false once the block is disposed, because Childs is then null. Duplicates
			// and null entries are accepted as given.
			bool ok = false;

			if ( Childs != null )
			{
				try
				{
					Childs.Add(block);

					ok = true;
				}
				catch
				{}
			}

			return ok;
		}

		/// <summary>
		/// Return IXmlPenBlock from collection of child blocks within this block.
		/// </summary>
		/// <param name="index">Index of IXmlPenBlock from collection of blocks.</param>
		/// <returns>IXmlPenBlock from collection of child blocks within this block.</returns>
		public virtual IXmlPenBlock GetChildBlock(int index)
		{
			// An out-of-range index, or a list cleared by disposal, yields null instead of
			// throwing.
			IXmlPenBlock resultBlock = null;

			if ( Childs != null )
			{
				try
				{
					resultBlock = (IXmlPenBlock)Childs[index];
				}
				catch
				{}
			}

			return resultBlock;
		}

		/// <summary>
		/// Returns count of child blocks within this block.
		/// </summary>
		/// <returns>Count of child blocks within this block.</returns>
		public virtual int GetChildCount()
		{
			int count = 0;

			if ( Childs != null )
			{
				count = Childs.Count;
			}

			return count;
		}

		/// <summary>
		/// Removes IXmlPenBlock from collection of child blocks within this block.
		/// </summary>
		/// <param name="index">Index of IXmlPenBlock from collection of blocks.</param>
		public virtual void RemoveChildBlock(int index)
		{
			// The child is removed before it is disposed, and disposing it removes its own
			// children in turn. An invalid index leaves the list unchanged.
			if ( Childs != null )
			{
				try
				{
					BlockBase block = (BlockBase)Childs[index];
					Childs.RemoveAt(index);
				
					block.Dispose();
					block = null;
				}
				catch
				{}
			}
		}

		#endregion IXmlPenContainerBlock interface

		#region IXmlPenBlockData interface


		/// <summary>
		/// Initializes internal data set where block description looking for data.
		/// </summary>
		/// <param name="ds">DataSet containing required data.</param>
		/// <returns>True if data set successsfully initialized.</returns>
		public virtual bool InitDataSet(ref DataSet ds)
		{
			// Stores a reference, not a copy, so all blocks given the same DataSet share its
			// ExtendedProperties cursors.
			dataSet = ds;

			return true;
		}

		public virtual bool GetDataSet(out DataSet dsFull, out DataSet dsCurrentCustomized)
		{
			// InitDataSet must have been called first.
			dsFull = dataSet.Copy();
			dsCurrentCustomized = dataSet.Copy();

			return true;
		}

		/// <summary>
		/// Returns true if block during drawing should evaluate child block bounds.
		/// Usually container blocks (BlockPanel, BlockGroupPanel ...) are containers.
		/// Containers are blocks used for grouping another blocks.
		/// </summary>
		/// <returns>True if block is container.</returns>
		public virtual bool IsContainer()
		{
			return false;
		}

		/// <summary>
		/// Returns if block require any data from dataset.
		/// For example if some block is text label that showing current date then GetUsedDataRefs should return <i>false</i>,
		/// if some block is picture variable block then GetUsedDataRefs should return <i>true</i>.
		/// </summary>
		/// <returns>True if block require any data from dataset.</returns>
		public virtual bool GetUsedDataRefs(out Hashtable hstUsedData)
		{
			// Collects name-to-valRef pairs from this block and its whole subtree. When two blocks
			// share a key, the one visited later overwrites the earlier entry.
			bool bUsed = false;
			hstUsedData = new Hashtable();
			Hashtable hstTemp = null;

			if ( UseNextDataElement )
			{
				hstUsedData[this.Name] = UsedDataElementValRef;
				bUsed = true;
			}

			if ( Childs != null )
			{
				for ( int i = 0; i < Childs.Count; i++ )
				{
					// Unlike layout, this loop casts to IXmlPenBlockData and calls each entry
					// without a null check.
					IXmlPenBlockData block = (IXmlPenBlockData)Childs[i];

					if ( block.GetUsedDataRefs(out hstTemp) )
					{
						bUsed = true;
						foreach ( DictionaryEntry entry in hstTemp )
						{
							hstUsedData[entry.Key] = entry.Value;
						}
					}
				}
			}

			return bUsed;
		}

		/// <summary>
		/// Is used for increasing data element index for specified table.
		/// </summary>
		/// <param name="strTableName">Name of table in CODIA dataset object.</param>
		/// <param name="bFirstElement">Flag defining if data element index should increase.</param>
		/// <returns>True if operation success.</returns>
		public virtual bool ProcessAsFirstElement(String strTableName, bool bFirstElement)
		{
			// The base only forwards to children and stops at the first one that handles the
			// table, so at most one child processes it per call.
			bool bFirstWasUsed = false;

			if ( Childs != null )
			{
				for ( int i = 0; i < Childs.Count; i++ )
				{
					IXmlPenBlockData block = (IXmlPenBlockData)Childs[i];

					if ( block.ProcessAsFirstElement(strTableName, bFirstElement) )
					{
						bFirstWasUsed = true;
						break;
					}
				}
			}

			return bFirstWasUsed;
		}

		#endregion IXmlPenBlockData interface

		/// <summary>
		/// Processes Align and sets align block in Parameters.
		/// </summary>
		/// <param name="align"></param>
		protected virtual void ProtectedProcessAlign(String align)
		{
			// Unknown or empty text yields NoAlignment, which makes ProtectedExecuteAlign keep the
			// parsed X.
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
		protected virtual void ProtectedProcessFontAlign(String align)
		{
			// Unlike block alignment, font alignment falls back to Left when the text is unknown.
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
		/// Processes x, y, height and width and sets block's layout scope parameters.
		/// </summary>
		protected virtual void ProtectedProcessPositions(String x, String y, String height, String width)
		{
			// Each axis is parsed on its own, and a trailing % switches that axis to percentage
			// mode. Example: x="25%" gives X 25 in percent, and y="40" gives Y 40 in absolute
			// units.
			float _x		= 0;
			float _y		= 0;
			float _dx		= 0;
			float _dy		= 0;

			// Each flag is reset to absolute before parsing, so a missing or empty attribute means
			// an absolute zero.
			UseFixedCoordinatesX	= true;

			if(x != null && x != String.Empty)
				try
				{
					if(x.EndsWith("%"))
					{
						x = x.Replace("%", String.Empty);

						UseFixedCoordinatesX	= false;
					}

					// XmlConvert uses the XML number format regardless of culture, so decimals
					// need a dot. For unparsable text the value stays 0, but a % already seen has
					// switched the flag: "abc%" gives percentage 0.
					_x = (float)XmlConvert.ToDouble(x);

					// Percentage positions are capped at 100 and absolute ones are not; negative
					// values become 0 in both modes.
					if(_x > 100 && !UseFixedCoordinatesX)
						_x = 100;

					if(_x < 0)
						_x = 0;
				}
				catch{};

			UseFixedCoordinatesY	= true;
		
			if(y != null && y != String.Empty)
				try
				{
					UseFixedCoordinatesY	= true;

					if(y.EndsWith("%"))
					{
						y = y.Replace("%", String.Empty);

						UseFixedCoordinatesY	= false;
					}

					_y = (float)XmlConvert.ToDouble(y);

					if(_y > 100 && !UseFixedCoordinatesY)
						_y = 100;

					if(_y < 0)
						_y = 0;
				}
				catch{};

			UseFixedCoordinatesDX	= true;
		
			// Width and height have no upper cap, so a 150% width is kept and the block extends
			// past its parent.
			if(width != null && width != String.Empty)
				try
				{
					if(width.EndsWith("%"))
					{
						width = width.Replace("%", String.Empty);

						UseFixedCoordinatesDX	= false;
					}

					_dx = (float)XmlConvert.ToDouble(width);

					if(_dx < 0)
						_dx = 0;
				}
				catch{};

			UseFixedCoordinatesDY	= true;
		
			if(height != null && height != String.Empty)
				try
				{
					UseFixedCoordinatesDY	= true;

					if(height.EndsWith("%"))
					{
						height = height.Replace("%", String.Empty);

						UseFixedCoordinatesDY	= false;
					}

					_dy = (float)XmlConvert.ToDouble(height);

					if(_dy < 0)
						_dy = 0;
				}
				catch{};

			// The rectangle is rebuilt from scratch, so any value that failed to parse is 0 here.
			position = new RectangleF(_x, _y, _dx, _dy);
		}

		/// <summary>
		/// Processes font parameters and create Font object and sets block's Font parameters.
		/// </summary>
		protected virtual void ProtectedProcessFont(String family, String bold, String underlined,String size, String wrapText, String vertical, String scalable, String italic)
		{
			// Releases the previous font before building a new one, so Initialize can run again on
			// the same block.
			if ( Font != null )
				Font.Dispose();

			Font = null;

			// An empty family falls back to Arial, and the size defaults to 10 points.
			String font_family					= "Arial";
			
			if(family != String.Empty)
				font_family						= family;

			bool font_bold						= false;
			bool font_underlined				= false;
			bool font_italic					= false;
			VerticalText						= false;
			ScalableText						= true;
			float font_size						= 10;
			WrapText							= false;

			if(bold != null && bold != String.Empty)
				try
				{
					// XmlConvert.ToBoolean accepts only true, false, 1 or 0; any other text keeps
					// the default.
					font_bold					= (bool)XmlConvert.ToBoolean(bold);
				}
				catch{}

			if(underlined != null && underlined != String.Empty)
				try
				{
					font_underlined				= (bool)XmlConvert.ToBoolean(underlined);
				}
				catch{}

			if(italic != null && italic != String.Empty)
				try
				{
					font_italic					= (bool)XmlConvert.ToBoolean(italic);
				}
				catch{}

			VerticalText						= false;

			if(vertical != null && vertical != String.Empty)
				try
				{
					VerticalText				= (bool)XmlConvert.ToBoolean(vertical);
				}
				catch{}

			WrapText							= false;

			if(wrapText != null && wrapText != String.Empty)
				try
				{
					WrapText					= (bool)XmlConvert.ToBoolean(wrapText);
				}
				catch{}

			// The final default for scalable is false, replacing the true set earlier; only an
			// explicit scalable attribute turns it on.
			ScalableText						= false;

			if(scalable != null && scalable != String.Empty)
				try
				{
					ScalableText				= (bool)XmlConvert.ToBoolean(scalable);
				}
				catch{}

			if(size != null && size != String.Empty)
				try
				{
					font_size					= (float)XmlConvert.ToDouble(size);
				}
				catch{}

			Font	= null;

			// Creation failures, such as a size of zero or less, leave Font null.
			try
			{
				// Style flags are combined with OR, so bold plus italic gives Bold | Italic.
				FontStyle fontStyle = FontStyle.Regular;

				if ( font_underlined )
					fontStyle	|= FontStyle.Underline;
				if ( font_bold )
					fontStyle	|= FontStyle.Bold;
				if ( font_italic )
					fontStyle	|= FontStyle.Italic;

				// The size is in points, so its height in device units depends on the Graphics it
				// is drawn on.
				Font			= new Font(font_family, 
									font_size, 
									fontStyle, 
									GraphicsUnit.Point);
			}
			catch
			{}
		}

		/// <summary>
		/// Processes border parameters and sets block's Border parameters.
		/// </summary>
		protected virtual void ProtectedProcessBorder(String t, String fillParent)
		{
			// Both settings are reset first, so a Border node without attributes means no border.
			BorderThickness = 0;
			BorderFillParent = false;

			if(t != null && t != String.Empty)
				try
				{
					BorderThickness = (float)XmlConvert.ToDouble(t);

					// Clamping: a thickness of 80 becomes 50, and -3 becomes 0.
					if(BorderThickness > 50)
						BorderThickness = 50;
					if(BorderThickness < 0)
						BorderThickness = 0;
				}
				catch{}

			if(fillParent != null && fillParent != String.Empty)
				try
				{
					BorderFillParent = (bool)XmlConvert.ToBoolean(fillParent);
				}
				catch{}
		}

		/// <summary>
		/// Processes autosize parameters and sets block's autosize parameters.
		/// </summary>
		protected virtual void ProtectedProcessAutosize(String autosize_x, String autosize_y)
		{
			// Reset first, so an attribute that is absent or unparsable turns autosize off.
			AutosizeX		= false;
			AutosizeY		= false;

			if(autosize_x != null && autosize_x != String.Empty)
				try
				{
					AutosizeX			= (bool)XmlConvert.ToBoolean(autosize_x);
				}
				catch{}

			if(autosize_y != null && autosize_y != String.Empty)
				try
				{
					AutosizeY			= (bool)XmlConvert.ToBoolean(autosize_y);
				}
				catch{}
		}

		/// <summary>
		/// Processes fixed coordinates parameters and sets block's fixed coordinates parameters.
		/// </summary>
		protected virtual void ProtectedProcessFixedCoordinates(String x)
		{
		}

		/// <summary>
		/// Processes background color parameters and sets block's background color parameters.
		/// </summary>
		protected virtual void ProtectedProcessColor(String r, String g, String b, String a, out Color  color)
		{
			// Missing or unparsable channels default to an opaque mid grey (200, 200, 200).
			// XmlConvert.ToByte throws for values outside 0..255, so "300" keeps the default
			// rather than being clamped. Example: r="10" with the rest absent gives ARGB (255, 10,
			// 200, 200).
			int alpha		= 255;
			int red			= 200;
			int green		= 200;
			int blue		= 200;

			if(a != null && a != String.Empty)
				try
				{
					alpha = (byte)XmlConvert.ToByte(a);

					if(alpha < 0)
						alpha = 0;
					if(alpha > 255)
						alpha = 255;
				}
				catch{}

			if(r != null && r != String.Empty)
				try
				{
					red =  (byte)XmlConvert.ToByte(r);

					if(red < 0)
						red = 0;
					if(red > 255)
						red = 255;
				}
				catch{}

			if(g != null && g != String.Empty)
				try
				{
					green =  (byte)XmlConvert.ToByte(g);

					if(green < 0)
						green = 0;
					if(green > 255)
						green = 255;
				}
				catch{}

			if(b != null && b != String.Empty)
				try
				{
					blue =  (byte)XmlConvert.ToByte(b);

					if(blue < 0)
						blue = 0;
					if(blue > 255)
						blue = 255;
				}
				catch{}

			color		= Color.FromArgb(alpha, red, green, blue);
		}

		/// <summary>
		/// Processes value reference parameters and sets block's value reference parameters.
		/// </summary>
		protected virtual void ProtectedProcessUseNextDataElement(String strValRef)
		{
			// The valRef is stored as given and reported later through GetUsedDataRefs under this
			// block's name.
			UsedDataElementValRef = strValRef;
			UseNextDataElement = true;
		}

		protected void ProtectedDoDrawBlock(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
		{
			SolidBrush sb = new SolidBrush(Color);

			bool bOutOfDrawingArea;
			
			// Measuring is wrapped in Start/StopSizeCalculation so any cursor moves made by
			// GetDrawingSize are undone before the children draw.
			StartSizeCalculation();

			// The offset moves the origin and shrinks the region by the same amount, keeping its
			// right and bottom edges. Example: (0,0,200,300) with offset (10,20) becomes
			// (10,20,190,280).
			rectDrawRegion.X += offset.X;
			rectDrawRegion.Y += offset.Y;
			rectDrawRegion.Height = rectDrawRegion.Height - offset.Y;
			rectDrawRegion.Width = rectDrawRegion.Width - offset.X;

			// Clipped to the region, so the fill never extends past it.
			RectangleF res = GetDrawingSize(ref gr, rectDrawRegion, true, out bOutOfDrawingArea);

			StopSizeCalculation();

			gr.FillRectangle(sb, res);

			// The offset region serves as the parent rectangle when BorderFillParent is set.
			ProtectedDoDrawBorder(ref gr, res, rectDrawRegion);

			sb.Dispose();
			sb = null;
		}

		/// <summary>
		/// Helper function used in BlockBase derivatives to draw Block's border.
		/// </summary>
		/// <param name="gr">Graphics object used to drawing.</param>
		/// <param name="rectDrawRegion">Block's rectangle to drawing.</param>
		/// <param name="rectParentDrawRegion">Parent Block's rectangle to drawing. Used if block's BorderFillParent property is
		/// equal to <i>true</i>.</param>
		protected void ProtectedDoDrawBorder(ref Graphics gr, RectangleF rectDrawRegion, RectangleF rectParentDrawRegion)
		{
			RectangleF rectUsed = rectDrawRegion;

			// With BorderFillParent, the outline keeps the block's horizontal extent but takes the
			// parent's top and height. Example: block (30,50,40,10) in parent (0,0,200,300) is
			// outlined as (30,0,40,300).
			if(BorderFillParent)
			{
				rectUsed = rectParentDrawRegion;

				rectUsed.X = rectDrawRegion.Left;
				rectUsed.Width = rectDrawRegion.Width;
			}

			// Thickness 0, the default, draws nothing. GDI+ centres the pen on the edge, so half
			// of its width falls outside the rectangle.
			if(BorderThickness > 0)
			{
				using (Pen pen = new Pen(BorderColor, BorderThickness))
				{
					gr.DrawRectangle(pen, rectUsed.Left, rectUsed.Top, rectUsed.Width, rectUsed.Height);
				}
			}
		}

		/// <summary>
		/// Helper function used in BlockBase derivatives to calculate align of block.
		/// Using this function it is possible to calculate location and size of block.
		/// rectDest is a size of destination box that is used as drawing region for a block.
		/// </summary>
		/// <param name="rectDest">Size of destination box that is used as drawing region.</param>
		protected void ProtectedExecuteAlign(RectangleF rectDest)
		{
			// Only blocks with both X and width in percent are aligned, and the values stay in
			// percent. Example: width 30 gives X 35 for Center, 70 for Right and 0 for Left.
			if(!UseFixedCoordinatesX && !UseFixedCoordinatesDX)
			{
				switch(Align)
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
					// NoAlignment keeps the X parsed from the template.
					case AlignType.NoAlignment:
						break;
				}
			}
		}

		/// <summary>
		/// Helper function used in BlockBase derivatives.
		/// Calculates drawing region and returns resulting rectangle.
		/// Calculates absolute coordinates using coordinate's scope propeties of block, size
		/// of available region (rectSource) and then returns resulting rectangle.
		/// If bUseAutosize is <i>true</i> them uses block's autosize property.
		/// </summary>
		/// <param name="rect">Scope rectangle.</param>
		/// <param name="rectSource">Size of available drawing region.</param>
		/// <param name="bUseAutosize">Flag defining will be autosize used or not</param>
		/// <returns>Result drawing region rectangle.</returns>
		protected RectangleF ProtectedRecalculateDrawingRegion(RectangleF rect, RectangleF rectSource, bool bUseAutosize)
		{
			// rect is passed by value, so widening it for autosize below does not change position.
			RectangleF res = rectSource;

			// Both forms are relative to the parent's left edge. Example: with parent left 50 and
			// width 200, X 10% gives 70 and absolute X 10 gives 60.
			if(!UseFixedCoordinatesX)
				res.X = (rectSource.Width * rect.Left) / 100 + rectSource.Left;
			else
				res.X = rect.Left + rectSource.Left;

			if(!UseFixedCoordinatesY)
				res.Y = (rectSource.Height * rect.Top) / 100 + rectSource.Top;
			else
				res.Y = rect.Top + rectSource.Top;

			// Autosize replaces the size with what remains to the parent's right edge: 100 minus
			// the start in percent mode, or the parent width minus the offset in absolute mode.
			// Example: X 10% autosized gives width 90%, which is 180 of 200.
			if(AutosizeX & bUseAutosize)
			{
				if(!UseFixedCoordinatesDX)
					rect.Width = 100 - rect.Left;
				else
					rect.Width = rectSource.Width - (res.Left - rectSource.Left);
			}

			// Vertical counterpart: an autosized height fills down to the parent's bottom edge.
			if(AutosizeY & bUseAutosize)
			{
				if(!UseFixedCoordinatesDY)
					rect.Height = 100 - rect.Top;
				else
					rect.Height = rectSource.Height - (res.Top - rectSource.Top);
			}

			// Percentage sizes scale with the parent's size, while absolute sizes are used
			// unchanged.
			if(!UseFixedCoordinatesDX)
				res.Width = (rectSource.Width * rect.Width) / 100;
			else
				res.Width = rect.Width;
			
			if(!UseFixedCoordinatesDY)
				res.Height = (rectSource.Height * rect.Height) / 100;
			else
				res.Height = rect.Height;

			return res;
		}

		/// <summary>
		/// Helper function used in BlockBase derivatives.
		/// Using this function it is possible to calculate location and size of block.
		/// rectDest is a size of destination box that is used as drawing region.
		/// bIntersect indicates whether to return intersection of drawing region and
		/// block's position or only recalculated block's position.
		/// bUseAutosize indicates should we use block's autosize property or no.
		/// </summary>
		/// <param name="rectDrawRegion">Source drawing region.</param>
		/// <param name="bIntersect">Flag indicates. Whether to return intersection of drawing region and block's position
		/// or only recalculated block's position</param>
		/// <param name="bUseAutosize">Flag indicates should we use block's autosize property or no.</param>
		/// <returns>Resulting drawing region</returns>
		protected RectangleF ProtectedGetDrawingRegion(RectangleF rectDrawRegion, bool bIntersect, bool bUseAutosize)
		{
			RectangleF rectFrom		= rectDrawRegion;

			RectangleF rectUse		= position;

			RectangleF rectNewPos	= ProtectedRecalculateDrawingRegion(position, rectFrom, bUseAutosize);

			// With bIntersect the result is clipped to the draw region and becomes
			// RectangleF.Empty when they do not overlap; without it the block rectangle is
			// returned unclipped.
			if(bIntersect)
				rectFrom.Intersect(rectNewPos);
			else
				rectFrom	= rectNewPos;

			return rectFrom;
		}

		/// <summary>
		/// Returns table name and field name specified in id.
		/// Id format: \<Table name\>.\<Column Name\>
		/// </summary>
		/// <param name="id">Id that should be parsed.</param>
		/// <param name="strTable">Return parameter, contain table name that was parsed from id.</param>
		/// <param name="strColumn">Return parameter, contain column name that was parsed from id.</param>
		/// <returns>True if table and column names successfully parsed, false otherwise.</returns>
		protected bool ProtectedParseValRef(String id, out String strTable, out String strColumn)
		{
			// Splits at the first dot: "Device.Serial" gives table Device and column Serial,
			// "Device" gives a table with an empty column, and "a.b.c" gives table a and column
			// b.c. A dot in the first position counts as no dot, so ".x" is read as table ".x".
			bool bResult = false;

			strTable	= String.Empty;
			strColumn	= String.Empty;

			if ( id != String.Empty )
			{
				int pos = id.IndexOf(".");

				if ( pos > 0 )
				{
					strTable	= id.Substring(0, pos);
					strColumn	= id.Remove(0, pos + 1);

					bResult = true;
				}
				else
				{
					strTable	= id;
					bResult = true;
				}
			}

			return bResult;
		}

		/// <summary>
		/// Returns data from dataset according to specified id. 
		/// Id can be virtualy of two formats:
		/// 
		/// Id format for data elements: \<Table Name\>.\<Column Name\>.
		/// Id format for labels: Labels::\<Table Name\>.\<Column Name\>.
		/// Labels are used only when the table has no current data element index. They return the first element.
		/// </summary>
		/// <param name="id">Element id.</param>
		/// <param name="data">Returns here found data.</param>
		/// <returns>True if data successfully extracted from data set.</returns>
		protected virtual bool ProtectedGetDataFromDataSet(String id, out object data)
		{
			bool bResult = false;

			String table, col;
			int iIndex = 0;

			data = null;

			bool bRes = ProtectedParseValRef(id, out table, out col);

			// Gives up at once when the id is empty or no DataSet is set.
			if ( !IfDataAbsent(bRes) )
			{
				// A missing table, column or row throws inside the try and ends as false, with
				// data left null.
				try
				{
					// A table with a cursor is read at the cursor's row. For example, cursor 2 and
					// id Device.Serial return Rows[2]["Serial"].
					if ( ProtectedGetCurrentDataElementIndex(id, out iIndex) )
					{
						DataRowCollection dr = dataSet.Tables[table].Rows;

						// An empty table returns false rather than indexing a missing row.
						if ( dr.Count == 0 )
							return bResult;

						data	= dr[iIndex][col];

						bResult = true;
					}
					else
					{
						// Without a cursor, only Labels:: ids resolve, and always from row 0 of
						// the table named after the prefix: Labels::Device.Serial reads row 0 of
						// Device, column Serial. A plain id without a cursor returns false.
						if ( table.StartsWith(TableNameLabels) )
						{
							table	= table.Replace(TableNameLabels, String.Empty);
							data	= dataSet.Tables[table].Rows[0][col];
							bResult = true;
						}
					}
				}
				catch
				{}
			}

			return bResult;
		}

		/// <summary>
		/// Returns true if the value reference could not be parsed or no data set is available.
		/// </summary>
		private bool IfDataAbsent(bool parseValRefTrue)
		{
			return !parseValRefTrue || dataSet == null;
		}

		/// <summary>
		/// Returns index of current data element.
		/// </summary>
		/// <param name="id">Id of data element.</param>
		/// <param name="iDataElementIndex"></param>
		/// <returns>Return <i>true</i> if current data element index successfully extracted.</returns>
		protected bool ProtectedGetCurrentDataElementIndex(String id, out int iDataElementIndex)
		{
			// The cursor is the int stored in ExtendedProperties under the table name. Only the
			// table part of the id is used, so "Device.Serial" and "Device" share one cursor.
			bool bResult = false;

			iDataElementIndex = 0;

			String table = String.Empty;
			String col	 = String.Empty;

			if 	( dataSet != null )
			{
				if( ProtectedParseValRef(id, out table, out col) )
				{
					if ( dataSet.ExtendedProperties.Contains(table) )
					{
						iDataElementIndex = (int)dataSet.ExtendedProperties[table];
						bResult = true;
					}
				}
			}

			return bResult;
		}

		#region data_element_index
		/// <summary>
		/// Increments and sets current element index for data element which Id (format: table.column) is specified in input parameter.
		/// </summary>
		/// <param name="id">Element id.</param>
		/// <returns>Return <i>true</i> if current data element index successfully incremented and reset.</returns>
		protected bool ProtectedSetNextDataElementIndex(string id)
		{
			// Returns false and creates nothing when the table has no cursor.
			bool bResult				= false;

			String table				= String.Empty;
			String col					= String.Empty;

			int iDataElementIndex = 0;

			if ( dataSet != null )
			{
				if ( ProtectedParseValRef(id, out table, out col)  )
				{
					if ( dataSet.ExtendedProperties.Contains(table) )
					{
						iDataElementIndex	= (int)dataSet.ExtendedProperties[table];
					
						iDataElementIndex++;

						// Moving past the last row removes the cursor instead of leaving it out of
						// range. Example: with 3 rows, cursor 1 becomes 2 and true is returned;
						// cursor 2 would become 3, so the cursor is removed and false is returned.
						if ( dataSet.Tables[table].Rows.Count > iDataElementIndex )
						{
							dataSet.ExtendedProperties[table] = iDataElementIndex;
							bResult = true;
						}
						else
						{
							dataSet.ExtendedProperties.Remove(table);
						}
					}
				}
			}

			return bResult;
		}

		/// <summary>
		/// Sets current element index for data element which Id is specified in input parameter.
		/// </summary>
		/// <param name="strTableName">Name of table.</param>
		/// <returns>Returns <i>true</i> if current data element index successfully changed.</returns>
		protected bool ProtectedSetDataElementIndex(string strTableName, int iNewValue)
		{
			// Only moves an existing cursor; an index at or past the row count removes it.
			bool bResult = false;

			if ( dataSet != null )
			{
				if ( dataSet.ExtendedProperties.Contains(strTableName) )
				{
					if ( dataSet.Tables[strTableName].Rows.Count > iNewValue )
					{
						dataSet.ExtendedProperties[strTableName] = iNewValue;
						bResult = true;
					}
					else
					{
						dataSet.ExtendedProperties.Remove(strTableName);
					}
				}
			}

			return bResult;
		}

		/// <summary>
		/// Initializes value of current data element index for data element which Id is specified in input parameter as
		/// zero.
		/// </summary>
		/// <param name="strTableName"></param>
		protected void ProtectedInitDataElementIndex(string strTableName)
		{
			// Creates or resets the cursor at row 0 even when the table is empty or missing; the
			// read helpers then find the empty table and return false.
			const int iDefValue = 0;

			if ( dataSet != null )
			{
				dataSet.ExtendedProperties[strTableName] = iDefValue;
			}
		}

		/// <summary>
		/// Removes data element index for data element which Id is specified in input parameter.
		/// </summary>
		/// <param name="strTableName">Name of table.</param>
		protected void ProtectedRemoveDataElementIndex(string strTableName)
		{
			if ( dataSet != null )
			{
				if ( dataSet.ExtendedProperties.Contains(strTableName) )
				{
					dataSet.ExtendedProperties.Remove(strTableName);
				}
			}
		}

		/// <summary>
		/// Returns <i>true</i> if data element index exists for data element.
		/// </summary>
		/// <param id="strTableName">Name of table.</param>
		/// <returns>Returns <i>true</i> if data element index/current data element exists for data element.</returns>
		protected bool ProtectedIsDataElementIndexExists(string strTableName)
		{
			// The read, advance and search helpers all check that a cursor exists before they use
			// its value.
			bool exists = false;

			if ( dataSet != null )
			{
				exists = dataSet.ExtendedProperties.Contains(strTableName);
			}

			return exists;
		}

		/// <summary>
		/// Returns <i>true</i> if data element specified by id is last element in data set.
		/// </summary>
		/// <param name="strTableName">Name of table.</param>
		/// <returns>Returns <i>true</i> if data element specified by id is last element in data set.</returns>
		protected bool ProtectedIsLastFoundDataElement(string strTableName)
		{
			// Looks ahead without moving anything: it advances the cursor, searches for the next
			// matching row and then writes back the saved value. Returns true when no cursor
			// exists or no later matching row is found.
			bool bRes		= true;

			if ( dataSet != null )
			{
				if ( dataSet.ExtendedProperties.Contains(strTableName) )
				{
					object oIndex = dataSet.ExtendedProperties[strTableName];

					// If the advance runs past the end, the cursor is removed and the search then
					// finds nothing, because it needs a cursor.
					ProtectedSetNextDataElementIndex(strTableName);

					if ( ProtectedSearchNextDataElement(strTableName) )
					{
						bRes = false;
					}

					// Writes back the saved boxed index, recreating the cursor if the steps above
					// removed it.
					dataSet.ExtendedProperties[strTableName] = oIndex;
				}
			}

			return bRes;
		}

		#endregion data_element_index

		#region data_relation

		/// <summary>
		/// Register or remove relation between tables (strTableName specifies father table and
		/// tableRelation specifies relation to subtable strTableName).
		/// </summary>
		/// <param name="tableRelation">Contains relation between tables.</param>
		protected void ProtectedAddTableRelation(TableRelation tableRelation)
		{
			// Stored in ExtendedProperties under the table name plus _Relation, so it sits beside
			// the row cursors without clashing with a plain table-name key. A later call for the
			// same table replaces it.
			if( dataSet != null )
				dataSet.ExtendedProperties[tableRelation.TableName + TableRelationName] = tableRelation;
		}

		/// <summary>
		/// Returns relation between tables (strTableName specifies subtable).
		/// </summary>
		/// <param name="strTableName"></param>
		/// <param name="tableRelation"></param>
		/// <returns>Return true if operation success.</returns>
		protected bool ProtectedGetTableRelation(string strTableName, out TableRelation tableRelation)
		{
			// TableRelation is a struct, so each field is assigned before the out parameter is
			// set. A missing relation yields empty strings and false.
			TableRelation table;

			table.TableName = String.Empty;
			table.ParentRef = String.Empty;
			table.ForeignKey = String.Empty;
			tableRelation = table;

			bool bResult = false;

			if ( dataSet != null )
			{
				if( dataSet.ExtendedProperties.Contains(strTableName + TableRelationName) )
				{
					tableRelation = (TableRelation)dataSet.ExtendedProperties[strTableName + TableRelationName];
					bResult = true;
				}
			}

			return bResult;
		}

		#endregion data_relation

		/// <summary>
		/// Moves the table's cursor forward from its current row to the first row whose foreign-key
		/// column matches the parent's current value, comparing both as strings. Needs the table, a
		/// registered relation and a cursor; otherwise it returns false without moving.
		/// </summary>
		protected bool ProtectedSearchNextDataElement(string strTableName)
		{
			bool bResult	= false;

			int iDataPos	= -1;

			if ( dataSet != null )
			{
				if ( dataSet.Tables.Contains(strTableName) )
				{
					TableRelation table;

					bResult = ProtectedGetTableRelation(strTableName, out table);

					if ( bResult )
					{
						bResult = false;

						DataTable dt = dataSet.Tables[strTableName];

						String strForeignnKey	= String.Empty;

						if ( ProtectedGetCurrentDataElementIndex(strTableName, out iDataPos) )
						{
							bool bFound = false;

							while ( dt.Rows.Count > iDataPos && !bFound )
							{
								DataRow row = dt.Rows[iDataPos];
								
								object oTest	= null;
								object oTest2	= null;

								// A relation with an empty ParentRef or ForeignKey accepts the
								// current row at once.
								if ( table.ParentRef != String.Empty && table.ForeignKey != String.Empty )
								{
									// The parent value is read through the parent table's own
									// cursor, so the parent must already be positioned. If that
									// read fails, the row counts as a mismatch.
									if ( ProtectedGetDataFromDataSet(table.ParentRef, out oTest) )
									{
										String strTable, strCol;

										if ( ProtectedParseValRef(table.ForeignKey, out strTable, out strCol) )
										{
											try
											{
												// Only the column part of ForeignKey is used,
												// because the row already belongs to strTableName; a
												// missing column leaves oTest2 null, which
												// Convert.ToString turns into an empty string.
												oTest2 = row[strCol];
											}catch{}

											// Example: parent Device.Id has current value 7 and
											// ForeignKey is Channel.DeviceId. Starting at cursor
											// 0, rows with DeviceId 5 and 7 stop the search at row
											// 1.
											if ( Convert.ToString(oTest2) == Convert.ToString(oTest) )
											{
												ProtectedSetDataElementIndex(strTableName, iDataPos);
												bFound = true;
												break;
											}
										}

									}
								}
								else
								{
									bFound = true;

									break;
								}

								// Each mismatch advances the cursor. Stepping past the last row
								// removes the cursor, and the loop ends because the row count is
								// no longer greater than the position.
								iDataPos++;

								ProtectedSetDataElementIndex(strTableName, iDataPos);
							}

							bResult = bFound;
						}
					}
				}
			}

			return bResult;
		}


		protected void ProtectedSetUserData(String strId, Object data)
		{
			// User values share ExtendedProperties with cursors and relations, so an id equal to a
			// table name overwrites that table's cursor.
			if ( dataSet != null )
				dataSet.ExtendedProperties[strId]	= data;
		}

		protected Object ProtectedGetUserData(String strId)
		{
			// Returns String.Empty when no DataSet is set, but null when the DataSet lacks the
			// key, because the Hashtable-based indexer returns null for missing keys.
			Object data = String.Empty;

			if ( dataSet != null )
				data	= dataSet.ExtendedProperties[strId];

			return data;
		}
		#endregion Methods

		#region Constants
		/// <summary>
		/// Compared case-sensitively with the align attribute values by both align parsers.
		/// </summary>
		private const String			AlignLeft						= "Left";
		private const String			AlignRight						= "Right";
		private const String			AlignCenter						= "Center";

		/// <summary>
		/// Prefix marking an id that reads row 0 of a table that has no cursor.
		/// </summary>
		private const String			TableNameLabels					= "Labels::";

		/// <summary>
		/// Suffix added to the table name to form the key of its relation in ExtendedProperties.
		/// </summary>
		private const String			TableRelationName				= "_Relation";
		private const String			TableStartPositionFlagSuffix	= "_StartPosition";
		#endregion Constants
	}
}
