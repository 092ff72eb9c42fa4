using System;
using System.Xml;
using System.Drawing;
using System.Data;
using System.Collections;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen.Blocks
{
	/// <summary>
	/// Summary description for BlockTwoColumnGroupPanel.
	/// </summary>
	internal class BlockTwoColumnGroupPanel : BlockBase
	{
		#region members specific to BlockGroupPanel
		int		numberOfColumns			= 2;
		int		lineVerticalOffset		= 5;
		bool	nextPageRequired		= false;

		string	parentRef				= String.Empty;
		string	foreignKey				= String.Empty;
		string	mainTable				= String.Empty;		

		bool	usePercentForColumnSeparator	= false;
		float	columnSeparatorWidth			= 0;
	
		#endregion

		
		public override BlockType Type 
		{
			get
			{				
				// return the block type
				return BlockType.TwoColumnGroupPanel;
			}
		}

		#region IXmlPenBlock Implementation

		/// <summary>
		/// Initializes the block with block definition, passed as XmlNode
		/// </summary>
		/// <param name="xmlBlockDef">XmlNode, which contains block definition</param>
		/// <returns>True, if block was successfully initialized, false otherwise</returns>
		public override bool Initialize(XmlNode xmlBlockDef)
		{
			// inherited initialization first
			bool bRetVal = base.Initialize (xmlBlockDef);
			
			XmlNode node = XmlPenTemplateLoader.GetNode ("Parameters/MultiColumnGroupData", xmlBlockDef);
				
			if(node != null)
			{
				this.parentRef = XmlPenTemplateLoader.GetAttribute (node, "parentRef", String.Empty);
				this.mainTable = XmlPenTemplateLoader.GetAttribute (node, "mainTable", String.Empty);

				// initialize the current view on the data table
				if(this.mainTable != String.Empty)
				{
					ProtectedInitDataElementIndex(this.mainTable);
				}

				this.foreignKey = XmlPenTemplateLoader.GetAttribute (node, "foreignKey", String.Empty);

				string strSeparator	= XmlPenTemplateLoader.GetAttribute (node, "columnSeparatorSpace", String.Empty);
				PrivateProcessColumnSeparator(strSeparator);

			}

			// indicate the success
			return bRetVal;
		}

		/// <summary>
		/// Assigns the dataset to the block
		/// </summary>
		/// <param name="ds">The original dataset</param>
		/// <returns>The result of the inherited initialization</returns>
		public override bool InitDataSet(ref DataSet ds)
		{
			bool bRetVal = base.InitDataSet (ref ds);
				
			TableRelation tr;
			if(this.mainTable != string.Empty)
			{
				tr.TableName	= this.mainTable;
				tr.ParentRef	= this.parentRef;
				tr.ForeignKey	= this.foreignKey;
			
				this.ProtectedAddTableRelation(tr);
			}

			// return the indicatio, that we have main table
			return bRetVal;
		}

				/// <summary>
		/// Gets the dataset for currently processed data element
		/// </summary>
		/// <param name="dsFull">The dataset for all childs of this block. Can be used as input for InitDataSet for w</param>
		/// <param name="dsCurrentCustomized">The dataset for currently processed data element. For example, the cuttent item from a ListItems table</param>
		/// <returns>True, if datsset was successfully retrieved.</returns>
		public override bool GetDataSet(out DataSet dsFull, out DataSet dsCurrentCustomized)
		{
			// assign the available data to out variables
			dsFull					= this.dataSet.Copy();
			dsCurrentCustomized		= dsFull;

			// all were triggered
			return true;
		}

		public override void DrawBlock(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
		{
			PrivateDoDraw (ref gr, rectDrawRegion, offset);
		}


		/// <summary>
		/// Returns the size, which is required for drawing
		/// </summary>
		/// <param name="gr">Current graphics obhect</param>
		/// <param name="parentBlocksSize">Rectangle, which bounds the parent block. The return value must not exceed this values</param>
		/// <param name="bClippedByParent">Indication, if the block is allowed to draw outside the parent block</param>
		/// <param name="bOutOfDrawingArea">Indication, if the block requires more space, than offered (rectangle too small)</param>
		/// <returns>Size, required for drawing</returns>
		public override RectangleF GetDrawingSize(ref Graphics gr, 
												RectangleF parentBlocksSize, 
												bool bClippedByParent, 
												out bool bOutOfDrawingArea)
		{	
			bOutOfDrawingArea = false;

			RectangleF retVal =  PrivateGetDrawingSize (ref gr, 
										parentBlocksSize, 
										bClippedByParent, 
										out bOutOfDrawingArea);


			return retVal;
			}

		/// <summary>
		/// Indicates if a picturebox has more data, which does currentle not fit on current page
		/// </summary>
		/// <returns>True, if there a re more data, false otherwise.</returns>
		public override bool IsNextPageAvailable()
		{
			// inherited implementation
			bool bRetVal = base.IsNextPageAvailable ();

			bRetVal |=  nextPageRequired;

			return bRetVal;
		}

		/// <summary>
		/// Adds the container to the block
		/// </summary>
		/// <param name="block">The block, wihich should act a a childs</param>
		/// <returns>True, if the block was added, false for nested group panels</returns>
		public override bool AddChildBlock(IXmlPenBlock block)
		{
			bool bRetVal = false;
			if(((BlockBase)block).Type != BlockType.TwoColumnGroupPanel)
			{
				if(((BlockBase)block).Type != BlockType.GroupPanel)
				{
					bRetVal = base.AddChildBlock (block);
				}
			}
			return bRetVal;
		}

		/// <summary>
		/// Returns the indication, that a panel is a container
		/// </summary>
		/// <returns>True, if block could hold child blocks, false otherwise</returns>
		public override bool IsContainer()
		{
			return true;
		}
		#endregion
		
		#region Separator logic


		/// <summary>
		/// Processes the column separator rule
		/// </summary>
		/// <param name="strValue">Separator as string decimal value</param>
		private void PrivateProcessColumnSeparator(string strValue)
		{
			this.usePercentForColumnSeparator = false;
			
			// check for percent sign existence
			if(strValue.IndexOf("%") > 0)
			{
				this.usePercentForColumnSeparator = true;
				strValue = strValue.Replace("%", String.Empty);
			}
			
			this.columnSeparatorWidth = 0;
			try
			{
				this.columnSeparatorWidth = XmlConvert.ToSingle(strValue);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Gets the column separator width
		/// </summary>
		/// <param name="fDrawingRegionWidth">Width of the drawing region, used for percent values</param>
		/// <returns>The separator width</returns>
		private float PrivateGetColumnSeparatorWidth(float fDrawingRegionWidth)
		{
			float retVal = this.columnSeparatorWidth;
			if(this.usePercentForColumnSeparator)
			{
				retVal = fDrawingRegionWidth * this.columnSeparatorWidth / 100.0f;
			}
			return retVal;
		}
		#endregion

		#region drawing logic

		/// <summary>
		/// Returns the couple, indicating the block height, and the data index before first outoff block size
		/// </summary>
		/// <param name="gr">Current graphics object</param>
		/// <param name="parentBlocksSize">Rectangle, which bounds the parent block</param>
		/// <param name="bClippedByParent">Indication, if the block is allowed to draw outside the parent block</param>
		/// <param name="bOutOfDrawingArea">Indication, if not even a single data element fits</param>
		/// <returns>Size, required for drawing</returns>
		private RectangleF PrivateGetDrawingSize(ref Graphics gr, 
													RectangleF parentBlocksSize, 
													bool bClippedByParent, 
													out bool bOutOfDrawingArea)
		{
			DataElement[]	availableData	= null;
			bOutOfDrawingArea				= false;

			StartSizeCalculation();

			// calculate the all-over size of container
			RectangleF retVal = base.GetDrawingSize (ref gr, 
				parentBlocksSize, 
				bClippedByParent, 
				out bOutOfDrawingArea);

			StopSizeCalculation();

			// set the with of futher interchile elements 
			parentBlocksSize.Height	-= (retVal.Y - parentBlocksSize.Y);
			parentBlocksSize.Width  -= (retVal.X - parentBlocksSize.X);

			// remember the all-over size
			retVal			= parentBlocksSize;
			
			// reduce width, by column separator width
			parentBlocksSize.Width   = (parentBlocksSize.Width - ((this.numberOfColumns-1) * this.PrivateGetColumnSeparatorWidth(parentBlocksSize.Width)))/this.numberOfColumns;

			// make sure, that alignment is inside the right space
			this.ProtectedExecuteAlign(parentBlocksSize);

			// search the amount of the block, which we could draw in one spot
			if(this.dataSet != null
				&& this.dataSet.Tables.Contains(this.mainTable))
			{
				// retrieve all available Data Series objects, which we can access without errors				
				availableData	= PrivateGetAvailableData(ref gr, parentBlocksSize);
			}

			// ok, now we know, that we can draw nms elements 
			// calculate the estimated height, required to draw mns elements in m columns
			float fMaximalColumnHeight		= 0;
			
			// Calculate, how the whole height should be splittet into n columns
			for(int i=0;availableData != null && i<availableData.GetLength(0);i++)
			{
				DataElement data	= availableData[i];
				fMaximalColumnHeight	+= data.Rectangle.Height;
			}
			
			float fAverageColumnHigh		= fMaximalColumnHeight / (float)this.numberOfColumns;

			float fMaximalHeight			= 0;
			bool errorColumnWidth			= false;
			// next data element to draw

			int iElementIndex				= 0;
			
			// For every column
			for(int currentColumn	=0;currentColumn<this.numberOfColumns;currentColumn++)
			{
				float fColumnHeight	= 0.1f;
				
				// Elements are added into the column, until a) all data are printed b) average height is reached
				bool bAverageHeightReached	= false;
				while(!bAverageHeightReached)
				{
					// check, if we have still data
					if( availableData != null
						&& iElementIndex < availableData.GetLength(0))
					{
						DataElement ideaData = availableData[iElementIndex];
						// determine, if the element can fit into column and average width would be not exceeded
						if(fColumnHeight + ideaData.Rectangle.Height <= fAverageColumnHigh)
						{
							// check if the item fit into the regon
							if(fColumnHeight + ideaData.Rectangle.Height <= parentBlocksSize.Height)
							{
								fColumnHeight += ideaData.Rectangle.Height;
								
								iElementIndex++;							
								errorColumnWidth = true;
							}
							else
							{
								// some column could not draw at all
								bAverageHeightReached = true;
							}
						}
						else
						{
							// add at least one item into the column, if potential overlapping is not out of the page
							if(fColumnHeight + ideaData.Rectangle.Height <= parentBlocksSize.Height)
							{
								fColumnHeight += ideaData.Rectangle.Height;
								
								iElementIndex++;
								errorColumnWidth = true;
							}						
							// average height was exceeded 
							bAverageHeightReached = true;
						}
					}
					else
					{
						// abort, all data were used
						bAverageHeightReached = true;
					}
				}
								
				// store the column height, if it churn out to be a maximum height
				if(fMaximalHeight < fColumnHeight & errorColumnWidth)
				{
					fMaximalHeight = fColumnHeight;
				}
			}

			if((availableData != null && availableData.GetLength(0) >0) && !errorColumnWidth )
			{
				bOutOfDrawingArea = true;
				retVal.Height = 0;
			}
			else
			{
				retVal.Height	= fMaximalHeight;
			}

			return retVal;
		}


		/// <summary>
		/// Returns the data, available on the page. Area can be specified.
		/// </summary>
		/// <param name="gr">Current graphics object</param>
		/// <param name="parentBlock">Rectangle, which bounds a single column</param>
		/// <returns>The data elements with their index and required size</returns>
		private DataElement [] PrivateGetAvailableData(ref Graphics	gr, RectangleF parentBlock)
		{
			DataElement[]		retVal		= null;
			DataElement			dataElementIndex;

			int					iElementIndex			= 0;
			ArrayList			lstDataElementIndex		= new ArrayList();
			
				StartSizeCalculation();
			
			// remember the current data element view to restore it
			// after size calculation
			//
			Hashtable indexPoints	= (Hashtable)this.TemporaryDataElementIndex.Clone();			
			
			// make sure the table was initialized
			if(!ProtectedIsDataElementIndexExists(this.mainTable))
			{
				ProtectedInitDataElementIndex(this.mainTable);
			}

			// start to search next data
			ProtectedSearchNextDataElement(this.mainTable);

			// do the loop for the given table, wihich ends when all data was printed
			while (ProtectedIsDataElementIndexExists(this.mainTable))
			{			
				float currentTopOffset = 0;	// additional height for children
				ProtectedGetCurrentDataElementIndex(this.mainTable, out iElementIndex); // remember the index
				for(int i =0;i<Childs.Count;i++)
				{						
					RectangleF pos	= parentBlock;
					pos.Y			+= currentTopOffset;
					pos.Height		-= currentTopOffset;

					BlockBase chBlock = (BlockBase)Childs[i];
					if(chBlock != null)
					{						
						if(this.dataSet != null)
						{
							chBlock.InitDataSet(ref this.dataSet);
						}

						StartSizeCalculation();

						// Get the block size with height calculation
						bool innerOutOfDrawingArea;
						RectangleF innerTotalSize = chBlock.GetDrawingSize(
							ref gr,
							pos,
							false,
							out innerOutOfDrawingArea);

						StopSizeCalculation();

						// calculate the currently reached y offset
						currentTopOffset			+= innerTotalSize.Height + innerTotalSize.Y - pos.Y;
					}
				}

				// Create a container from it
				RectangleF containerRect	= new RectangleF(0,0, parentBlock.Width,currentTopOffset);


				dataElementIndex.Index		= iElementIndex;
				dataElementIndex.Rectangle	= containerRect;

				// and add to the list
				lstDataElementIndex.Add(dataElementIndex);								
				
				this.ProtectedSetNextDataElementIndex(this.mainTable);
				ProtectedSearchNextDataElement(this.mainTable);
			}

			// make it an array
			retVal = (DataElement[])lstDataElementIndex.ToArray(typeof(DataElement));

			this.TemporaryDataElementIndex = (Hashtable)indexPoints.Clone();
				
				StopSizeCalculation();

			return retVal;
		}

		/// <summary>
		/// Draw the block with specified graphics
		/// </summary>
		/// <param name="gr">Graphics, which should be used to draw</param>
		/// <param name="rectDrawRegion">Rectangle, which bounds the draw region</param>
		/// <param name="offset">PointF, which is used to draw relative to another block</param>
		private void PrivateDoDraw(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
		{
			bool bOutOfDrawingArea;

			this.StartSizeCalculation();

			rectDrawRegion.X	+= offset.X;
			rectDrawRegion.Y	+= offset.Y;
			rectDrawRegion.Height	-= offset.Y;
			rectDrawRegion.Width	-= offset.X;

			RectangleF outerContainerRect = this.GetDrawingSize (ref gr, rectDrawRegion, false, out bOutOfDrawingArea);
			
			this.StopSizeCalculation();

			// draw border first
			this.ProtectedDoDrawBorder (ref gr, outerContainerRect, rectDrawRegion);

			// calculate the column with
			outerContainerRect.Width	= (outerContainerRect.Width - ((this.numberOfColumns-1) * this.PrivateGetColumnSeparatorWidth(outerContainerRect.Width)))/this.numberOfColumns;

			DataElement[] availableData = null;
			if(this.dataSet != null
				&& this.dataSet.Tables.Contains(this.mainTable))
			{
				// retrieve all available Data Series objects, which we can access without errors				
				availableData	= PrivateGetAvailableData(ref gr, outerContainerRect);
			}

			// next data element to draw
			int iElementIndex			= 0;

			// Draw it in m columns
			for (int column			= 0; column < this.numberOfColumns; column++)
			{
				RectangleF innerContainerRect = new RectangleF(
					outerContainerRect.X + column * (outerContainerRect.Width + this.PrivateGetColumnSeparatorWidth(outerContainerRect.Width)),
					outerContainerRect.Y,
					outerContainerRect.Width,
					0);
				
				// Elements are added into the column, until a) all data are printed b) average height is reached
				bool bAverageHeightReached	= false;
				while(!bAverageHeightReached)
				{
					// check, if we have still data
					if( availableData != null
						&& iElementIndex < availableData.GetLength(0))
					{
						DataElement ideaData = availableData[iElementIndex];
						// check, if the item fit into the regon
						if(innerContainerRect.Y + ideaData.Rectangle.Height <= outerContainerRect.Y + outerContainerRect.Height)
						{
							innerContainerRect.Height = ideaData.Rectangle.Height;
							PrivateDrawChild (ref gr, 
								ideaData.Index, 
								innerContainerRect);
							innerContainerRect.Y += ideaData.Rectangle.Height;

							iElementIndex++;							
						}
						else
						{
							// some column could not draw at all
							bAverageHeightReached = true;
						}
					}
					else
					{
						// abort, all data were used
						bAverageHeightReached = true;
					}
				}
				
				// Draw a separator line to the right of each column
				if(column < this.numberOfColumns-1)
				{
					float xLine = innerContainerRect.Right + this.PrivateGetColumnSeparatorWidth(outerContainerRect.Width) / 2;

					float yLineTop		= outerContainerRect.Top    + this.lineVerticalOffset;
					float yLineBottom	= outerContainerRect.Bottom ;

					using (Pen p = new Pen (Color.FromKnownColor(KnownColor.Gray)))
					{
						gr.DrawLine (p, xLine, yLineTop, xLine, yLineBottom);
					}
				}
			}

			// make sure, that there is more page needed  by checking consistency
			if(availableData != null && iElementIndex < availableData.GetLength(0))
			{
				nextPageRequired = true;

				// make sure the next data element is used on the next run !
				if(!ProtectedSetDataElementIndex(this.mainTable, availableData[iElementIndex].Index))
				{
					this.ProtectedInitDataElementIndex(this.mainTable);
					ProtectedSetDataElementIndex(this.mainTable, availableData[iElementIndex].Index);
				}
			}
			else
			{
				// all data were drawn, release the view on the data table
				ProtectedRemoveDataElementIndex(this.mainTable);
				this.nextPageRequired = false;
			}
		
		}
		private void PrivateDrawChild ( ref Graphics gr,
							int iDataElementIndex,
							RectangleF rectDrawRegion)
		{
			bool bOutOfDrawingArea;
			PointF offset = new PointF(0,0);
			for(int i =0;i<Childs.Count;i++)
			{						
				BlockBase chBlock = (BlockBase)Childs[i];
				
				// move to specific data element ?
				if(!ProtectedSetDataElementIndex(this.mainTable, iDataElementIndex))
				{
					this.ProtectedInitDataElementIndex(this.mainTable);
					ProtectedSetDataElementIndex(this.mainTable, iDataElementIndex);
				}
				this.StartSizeCalculation();
				
				RectangleF innerRec = chBlock.GetDrawingSize (
						ref gr, 
						rectDrawRegion, 
						false,
						out bOutOfDrawingArea);
				// reduce to ameount drwaing size
				innerRec.Height = innerRec.Height + innerRec.Y - rectDrawRegion.Y; 
				
				this.StopSizeCalculation();
				
				this.StartSizeCalculation();
				
				// Draw the child
				chBlock.DrawBlock(
					ref gr,
					innerRec,
					offset);
				
				this.StopSizeCalculation();


				// Calculate the proceeding drawing position, to draw the
				// next block noch at the same position
				offset.Y += innerRec.Height;
							
			}
		}
		


		#endregion
	}
}
