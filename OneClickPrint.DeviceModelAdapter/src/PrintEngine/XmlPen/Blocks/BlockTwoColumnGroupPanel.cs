/*
 * Lays out one group of child blocks per row of a main data table, flowing the groups down two
 * side-by-side columns with a gray divider. Rows that do not fit are carried to the next page.
 * Initialize reads the table, relation and separator settings, and InitDataSet registers the
 * relation. GetAvailableData measures each row's group height for both sizing and drawing, then
 * restores the row index. Sizing balances rows across the columns to find the block height, and
 * DoDraw fills that height column by column, recording the first row left over.
 */
using System;
using System.Collections;
using System.Xml;
using System.Drawing;
using System.Data;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen;
using CoDIA.Devices.EH.PatientModels.CommonTools;


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
    class BlockTwoColumnGroupPanel : BlockBase
	{
		#region Private Fields
		private const int NumberOfColumns = 2;
		private const int LineVerticalOffset = 5;
		private string parentRef = String.Empty;
		private string foreignKey = String.Empty;
		private string mainTable = String.Empty;

		/// <summary>
		/// Set by DoDraw when rows remain unprinted; IsNextPageAvailable ORs it with the base
		/// result.
		/// </summary>
		private bool nextPageRequired = false;

		/// <summary>
		/// Both come from the columnSeparatorSpace attribute: a plain width, or a percentage of the
		/// drawing width when usePercentForColumnSeparator is set.
		/// </summary>
		private bool usePercentForColumnSeparator;
		private float columnSeparatorWidth;
		#endregion

		#region Public Properties( Override )
		/// <summary>
		/// Returns BlockType.TwoColumnGroupPanel
		/// </summary>
		public override BlockType Type
		{
			get
			{
				return BlockType.TwoColumnGroupPanel;
			}
		}
		#endregion

		#region Public Methods(Override)
		/// <summary>
		/// Initializes block.
		/// </summary>
		/// <param name="xmlBlockDef">Block description node.</param>
		public override bool Initialize(XmlNode xmlBlockDef)
		{
			bool retVal = base.Initialize ( xmlBlockDef );

			// Without a Parameters/MultiColumnGroupData node the table settings stay empty, so no
			// relation is added and no rows are drawn.
			XmlNode groupDataNode = XmlPenTemplateLoader.GetNode( "Parameters/MultiColumnGroupData", xmlBlockDef );
			if( groupDataNode == null )
				return retVal;

			//Parse Parameters/GroupData node
			parentRef = XmlPenTemplateLoader.GetAttribute( groupDataNode, "parentRef", String.Empty );

			mainTable = XmlPenTemplateLoader.GetAttribute( groupDataNode, "mainTable", String.Empty );
			// The main table's row index is created at load time whenever a table is named.
			if( mainTable != String.Empty )
				InitDataElementIndex( mainTable );

			foreignKey = XmlPenTemplateLoader.GetAttribute( groupDataNode, "foreignKey", String.Empty );

			string columnSeparatorSpace =  XmlPenTemplateLoader.GetAttribute( groupDataNode, "columnSeparatorSpace", String.Empty );
			ProcessColumnSeparator(columnSeparatorSpace);
			
			return retVal;
		}

		/// <summary>
		/// Initialize child with new DataSet
		/// </summary>
		public override bool InitDataSet(ref DataSet ds)
		{
			bool retVal = base.InitDataSet( ref ds );

			// A relation is added only when a main table is configured, linking mainTable to its
			// parent through parentRef and foreignKey.
			if( mainTable == String.Empty )
				return retVal;

			TableRelation tblRelation;
			tblRelation.TableName = mainTable;
			tblRelation.ParentRef = parentRef;
			tblRelation.ForeignKey = foreignKey;

			AddTableRelation( tblRelation );
			return retVal;
		}

		public override bool GetDataSet(out System.Data.DataSet dsFull, out System.Data.DataSet dsCurrentCustomized)
		{
			// Both out parameters receive the same copy, so changes to it do not reach this
			// block's data set.
			dsFull = dataSet.Copy();
			dsCurrentCustomized = dsFull;
			return true;
		}

		/// <summary>
		/// This method is used to draw block on drag device.
		/// </summary>
		/// <param name="gr">Graphics interface for paint.</param>
		/// <param name="rectDrawRegion">Rectangle that bounded block.</param>
		/// <param name="offset">Offset for child paint device origin.</param>
		public override void DrawBlock(ref System.Drawing.Graphics gr, System.Drawing.RectangleF rectDrawRegion, PointF offset)
		{
			DoDraw( ref gr, rectDrawRegion, offset );
		}

		/// <summary>
		/// Returns drawing size of block.
		/// </summary>
		/// <param name="gr">Graphics for measure string.</param>
		/// <param name="parentDrawingRegion">Parent drawing region that should contain current block.</param>
		/// <param name="clippedByParent">true if clipped by parent</param>
		/// <param name="outOfDrawingArea">true if parent drawing area is out of need size for drawing. </param>
		/// <returns>Drawing size of block.</returns>
		public override RectangleF GetDrawingSize(ref System.Drawing.Graphics gr, System.Drawing.RectangleF parentBlocksSize, bool clippedByParent, out bool outOfDrawingArea)
		{
		    outOfDrawingArea = false;
		    return GetDrawingSizeInternal(ref gr, parentBlocksSize, clippedByParent, out outOfDrawingArea);
		}

		public override bool IsNextPageAvailable()
		{
			//Get base class value.
			bool retVal = base.IsNextPageAvailable();

			//If this class requires drawing next page it will want to proceed.
			retVal |= nextPageRequired;

			return retVal;
		}

		/// <summary>
		/// Determines whether the block is the container for internal blocks.
		/// </summary>
		/// <returns>True if the block is the container for internals.</returns>
		public override bool IsContainer()
		{
			return true;
		}

		public override bool AddChildBlock(IXmlPenBlock block)
		{
			bool bRetVal=false;

			// Nested TwoColumnGroupPanel and GroupPanel blocks are refused with false; any other
			// block goes to the base, whose result is returned.
			if( (block as BlockBase).Type != BlockType.TwoColumnGroupPanel && (block as BlockBase).Type != BlockType.GroupPanel  )
				bRetVal = base.AddChildBlock(block);
			return bRetVal;
		}
		#endregion end Public Methods(Override)

		#region Private Methods
		/// <summary>
		/// "10%" gives 10 in percent mode, and "8" gives an absolute 8. A % in the first position
		/// is not detected, and any text that fails to parse leaves the width at 0.
		/// </summary>
		private void ProcessColumnSeparator(string strValue)
		{
			usePercentForColumnSeparator=false;
			if(strValue.IndexOf("%") > 0)
			{
				usePercentForColumnSeparator=true;
				strValue=strValue.Replace("%","");
			}
			columnSeparatorWidth = 0.0F;
			try
			{
				columnSeparatorWidth = XmlConvert.ToSingle(strValue);
			}
			catch(Exception)  {}
		}

		/// <summary>
		/// In percent mode the width is a share of the given width: 10 percent of 400 is 40.
		/// </summary>
		private float GetColumnSeparatorWidth(float drawingRegionWidth)
		{
			float fw = columnSeparatorWidth;
			if(usePercentForColumnSeparator)
			{
				fw = drawingRegionWidth  * columnSeparatorWidth / 100;
			}
			return fw;
		}

		/// <summary>
		/// Returns the parent region from the block's origin on, with its height set to the taller
		/// column when rows are split by height across both columns.
		/// </summary>
		private RectangleF GetDrawingSizeInternal(ref System.Drawing.Graphics gr, System.Drawing.RectangleF parentBlocksSize, bool clippedByParent, out bool outOfDrawingArea)
		{
			DataElement[] arrAvailableData = new DataElement[0];
			outOfDrawingArea = false;
			StartSizeCalculation();
			// First step - determines block size based on region of document, that was returned from parent level.
			RectangleF retVal = base.GetDrawingSize ( ref gr, parentBlocksSize, clippedByParent, out outOfDrawingArea );
			StopSizeCalculation();

			// Second step - determines block size based on its childs.
			parentBlocksSize.Height = parentBlocksSize.Height - ( retVal.Y - parentBlocksSize.Y );
			// The region shrinks by the distance the base sizing moved the block's origin, and
			// this reduced region becomes the result.
			parentBlocksSize.Width = parentBlocksSize.Width - ( retVal.X - parentBlocksSize.X );

			retVal = parentBlocksSize;
			// The working width is cut to one column: for width 400 and a 10 percent separator,
			// (400 - 40) / 2 = 180.
			parentBlocksSize.Width = ( parentBlocksSize.Width - (NumberOfColumns - 1) * GetColumnSeparatorWidth(parentBlocksSize.Width) ) / NumberOfColumns;

			// Align child to left/center/right
			ExecuteAlign( parentBlocksSize );

			// Rows are measured only when the data set holds the main table; otherwise the array
			// stays empty and the height becomes 0.
			if( dataSet != null && dataSet.Tables.Contains( mainTable ) )
				arrAvailableData = GetAvailableData(ref gr, parentBlocksSize);

			float fullHeight = 0;
			for (int i = 0; i < arrAvailableData.GetLength(0); i++)
			{
				DataElement current = arrAvailableData[i];
				fullHeight += current.Rectangle.Height;
			}

			// floor is half the total row height, the target for each column.
			float floor = fullHeight / NumberOfColumns;
			float maxColumnWidth = 0;
			bool filled = false;

			int dataElementCounter = 0;
			for (int i = 0; i < NumberOfColumns; i++)
			{
				// curColumnWidth accumulates row heights. Starting at 0.1 leaves that much slack
				// over the rows' sum for DoDraw's fit test.
				float curColumnWidth=0.1F;
				bool done = false;
				while(!done)
				{
					if( dataElementCounter < arrAvailableData.GetLength(0) )
					{
						DataElement child = arrAvailableData[dataElementCounter];
						// Rows below the floor are added while they fit the available height, and
						// the first row that crosses the floor is still added if it fits, closing
						// the column. With heights 30, 30, 40 and room for 200, floor is 50.
						// Column one takes 30 and 30 (60.1, closed), column two takes 40 (40.1),
						// so the block is 60.1 high.
						if( curColumnWidth + child.Rectangle.Height <= floor )
						{
							if( curColumnWidth + child.Rectangle.Height <= parentBlocksSize.Height)
							{
								curColumnWidth += child.Rectangle.Height;
								dataElementCounter++;
								filled = true;
							}
							else
							{
								done = true; // Out if block height
							}
							continue;

						}
						else
						{
							if( curColumnWidth + child.Rectangle.Height <= parentBlocksSize.Height)
							{
								curColumnWidth += child.Rectangle.Height;
								dataElementCounter++;
								filled = true;
							}

							done = true; // Block height is bigger than floor, but no need to calculate second column.
							continue;
						}
					}
					done = true; // Finished all data elements
				}

				if( ( maxColumnWidth < curColumnWidth ) && filled )
					maxColumnWidth = curColumnWidth;
			}

			// If rows exist but not one fits, the block reports it is out of the drawing area and
			// has zero height.
			if( (arrAvailableData.GetLength(0) > 0) &&  !filled )
			{
				outOfDrawingArea = true;
				retVal.Height = 0;
			}
			else
			{
				retVal.Height = maxColumnWidth;
			}

			return retVal;
		}


		/// <summary>
		/// Measures every remaining row of mainTable by sizing the children one under another in
		/// parentBlock; the total becomes that row's height, stored with its index.
		/// TemporaryDataElementIndex is saved first and restored at the end, so measuring does not
		/// consume rows.
		/// </summary>
		private DataElement[] GetAvailableData(ref System.Drawing.Graphics gr, RectangleF parentBlock)
		{
			ArrayList availableData = new ArrayList();

			StartSizeCalculation();

			Hashtable currentDEIndex = (Hashtable)TemporaryDataElementIndex.Clone();
			// The index is created if missing and then moved to the first row the search finds;
			// the loop ends once the index no longer exists.
			if( !IsDataElementIndexExists(mainTable ) )
				InitDataElementIndex(mainTable);

			SearchNextDataElement(mainTable);

			while( IsDataElementIndexExists(mainTable) )
			{
				float drawPosition = 0;

				int index;
				GetCurrentDataElementIndex(mainTable, out index);

				foreach(object child in Childs)
				{
					RectangleF rc = parentBlock;
					rc.Y += drawPosition;
					rc.Height -= drawPosition;

					BlockBase block = (BlockBase)child;
					if( block == null )
						continue;
					if( dataSet != null)
						block.InitDataSet( ref dataSet );

					StartSizeCalculation();
					bool oda;
					RectangleF rrcc = block.GetDrawingSize(ref gr, rc, false, out oda );
					StopSizeCalculation();
					// Each child's height plus any shift of its top within the region is added, so
					// the next child starts below it.
					drawPosition += rrcc.Height + rrcc.Y - rc.Y;
				}

				RectangleF rr = new RectangleF(0.0F, 0.0F, parentBlock.Width, drawPosition);

				DataElement data;
				data.Index = index;
				data.Rectangle = rr;

				availableData.Add(data);

				SetNextDataElementIndex( mainTable );
				SearchNextDataElement( mainTable );
			}

			DataElement[] retVal = (DataElement[])availableData.ToArray(typeof(DataElement));
			TemporaryDataElementIndex = (Hashtable)currentDEIndex.Clone();
			StopSizeCalculation();
			return retVal;
		}

		/// <summary>
		/// Draws the border, places measured rows down each column while they fit the height from
		/// GetDrawingSize, then records where the next page starts.
		/// </summary>
		private void DoDraw(ref System.Drawing.Graphics gr, System.Drawing.RectangleF rectDrawRegion, PointF offset)
		{
			DataElement[] availableData = null;

			StartSizeCalculation();

			rectDrawRegion.X += offset.X;
			rectDrawRegion.Y += offset.Y;
			// The offset moves the region and is taken off its size, so the block stays within the
			// original bounds.
			rectDrawRegion.Height -= offset.Y;
			rectDrawRegion.Width -= offset.X;

			bool outOfDrawingArea;
			RectangleF curRect = GetDrawingSize( ref gr, rectDrawRegion, false, out outOfDrawingArea );
			StopSizeCalculation();
			DoDrawBorder(ref gr, curRect, rectDrawRegion );
			// The border covers the whole block; only after it is drawn is the width cut to one
			// column for measuring and placing rows.
			curRect.Width = (curRect.Width - (NumberOfColumns - 1) * GetColumnSeparatorWidth(curRect.Width) ) / NumberOfColumns;

			if( dataSet != null && dataSet.Tables.Contains( mainTable ) )
				availableData = GetAvailableData(ref gr, curRect);

			int dataElementCounter = 0;
			for (int currentColumn = 0; currentColumn < NumberOfColumns; currentColumn++)
			{
				// Column n starts at X + n * (column width + separator), and each column begins at
				// the block's top.
				RectangleF curEl = new RectangleF(curRect.X + currentColumn * (curRect.Width + GetColumnSeparatorWidth(curRect.Width)), curRect.Y, curRect.Width, 0);
				bool done = false;
				while(!done)
				{
					if (availableData != null && dataElementCounter < availableData.GetLength(0))
					{
						DataElement child = availableData[dataElementCounter];

						// A row is drawn only if it still fits above the block's bottom; the first
						// that does not fit ends the column, and the next column tries it again.
						// In a 60.1-high block, column one draws 30 and 30, 40 does not fit, and
						// column two draws it.
						if (curEl.Y + child.Rectangle.Height <= curRect.Y + curRect.Height)
						{
							curEl.Height = child.Rectangle.Height;
							DrawChild(ref gr, child.Index, curEl);//draw child
							curEl.Y += child.Rectangle.Height;
							dataElementCounter++;
						}
						else
						{
							done = true; // Out if block height
						}
					}
					else
					{
						done = true; // Finished all data elements
					}
				}

				if (currentColumn >= NumberOfColumns - 1)
					// need to draw only for two columns
					continue;

				// The divider sits in the middle of the separator gap, running from 5 units below
				// the block's top to its bottom, and is drawn only after the first column.
				float x = curEl.Right + GetColumnSeparatorWidth(curRect.Width) / 2;
				float y1 = curRect.Top + LineVerticalOffset;
				float y2 = curRect.Bottom;
				Pen p = new Pen(Color.FromKnownColor(KnownColor.Gray));
				gr.DrawLine(p, x, y1, x, y2);
				p.Dispose();
			}

			// Leftover rows make the next page start at the first undrawn row, and a failed set
			// recreates the index and sets it again. With no leftovers the index is removed.
			if (availableData != null && dataElementCounter < availableData.GetLength(0))
			{
				nextPageRequired = true;
				if( !SetDataElementIndex(mainTable, availableData[dataElementCounter].Index) )
				{
					// Initialize DataElementIndex and restart
					InitDataElementIndex( mainTable );
					SetDataElementIndex(mainTable, availableData[dataElementCounter].Index);
				}
			}
			else
			{
				RemoveDataElementIndex( mainTable );
				nextPageRequired = false;
			}
		}

		/// <summary>
		/// Draws every child for one row. Before each child the main table index is set to that
		/// row; the child is sized in the row's rectangle and drawn with a vertical offset that
		/// grows by each child's height.
		/// </summary>
		private void DrawChild(ref System.Drawing.Graphics gr, int iDataElementIndex, System.Drawing.RectangleF rectDrawRegion)
		{
			PointF offset = new PointF(0,0);

			foreach(object child in Childs)
			{
				BlockBase block = (BlockBase)child;
				if( !SetDataElementIndex(mainTable, iDataElementIndex ) )
				{
					InitDataElementIndex( mainTable );
					SetDataElementIndex(mainTable, iDataElementIndex);
				}

				StartSizeCalculation();
				bool outOfDrawingArea;
				RectangleF rec = block.GetDrawingSize(ref gr, rectDrawRegion, false, out outOfDrawingArea );
				// The child's height is extended by its shift from the row top, so the offset also
				// covers that gap.
				rec.Height += rec.Y - rectDrawRegion.Y;
				StopSizeCalculation();

				StartSizeCalculation();
				block.DrawBlock(ref gr, rec, offset);
				StopSizeCalculation();

				offset.Y += rec.Height;
			}
		}
		#endregion
	}
}
