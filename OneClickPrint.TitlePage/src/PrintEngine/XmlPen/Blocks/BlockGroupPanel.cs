using System;
using System.Xml;
using System.Drawing;
using System.Data;
using System.Collections;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen.Blocks
{
	/// <summary>
	/// This block represents a simple container for components and panels.
	/// The basic difference between this block and the BasicPanel block is the
	/// possibility of dataset mapping to own children.
	/// Each parent panel supplies information about a part of dataset and own position
	/// of this in the Dataset to children.
	/// Parent Panel knows only about his direct children, not about underlaying panels.
	/// </summary>	
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	internal class BlockGroupPanel : BlockBase
	{		
		#region members specific to BlockGroupPanel		
		bool				repeatOnNextPage	= true;
		bool				repeateDataOnce		= false;
		bool				insertPageBreak		= false;
		bool				repeateDataCompleted= false;
		bool				nextPageRequired	= false;
		bool				currentConsistentBreak = false;
		bool				continueDrawing		= false;

		string				parentRef			= String.Empty;
		string				foreignKey			= String.Empty;
		string				mainTable			= String.Empty;		
		#endregion

		/// <summary>
		/// Returns the block type of this block
		/// </summary>
		public override BlockType Type 
		{
			get
			{				
				// return the block type
				return BlockType.GroupPanel;
			}
		}

		/// <summary>
		/// Indicates, if the block should be printed on next page
		/// if some data available
		/// </summary>
		protected bool RepeatOnNextPage
		{
			get
			{
				return repeatOnNextPage;
			}
			set
			{
				repeatOnNextPage = value;
			}
		}

		/// <summary>
		/// Indicates, if the block should be printed only once at the beginnig complete
		/// </summary>
		protected bool RepeateDataOnce
		{
			get
			{
				return repeateDataOnce;
			}
			set
			{
				repeateDataOnce = value;
			}
		}

		/// <summary>
		/// Indicates, if each row should be printed on a separate pageauto
		/// </summary>
		protected bool InsertPageBreak
		{
			get
			{
				return insertPageBreak;
			}
			set
			{
				insertPageBreak = value;
			}
		}

		/// <summary>
		/// Indicates, if the complete table rows were already printed
		/// </summary>
		protected bool RepeateDataCompleted
		{
			get
			{
				return repeateDataCompleted;
			}
			set
			{
				repeateDataCompleted = value;
			}
		}

		#region IXmlPenBlock Implementation

		/// <summary>
		/// Releases resources assigned to the XmlPen block
		/// </summary>
		public void Dispose()
		{
			// clearup base class data
			base.Dispose();
		}

		/// <summary>
		/// Initializes the block with block definition, passed as XmlNode
		/// </summary>
		/// <param name="xmlBlockDef">XmlNode, which contains block definition</param>
		/// <returns>True, if block was successfully initialized, false otherwise</returns>
		public override bool Initialize(XmlNode xmlBlockDef)
		{
			// inherited initialization first
			bool bRetVal = base.Initialize(xmlBlockDef);

			XmlNode node = XmlPenTemplateLoader.GetNode ("Parameters/GroupData", xmlBlockDef);
				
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

				string strRepeatOnNextPage	= XmlPenTemplateLoader.GetAttribute (node, "repeateForNextPage", String.Empty);
				string strRepeatOnce		= XmlPenTemplateLoader.GetAttribute (node, "repeateOnce", String.Empty);
				ProtectedProcessRepeat(strRepeatOnNextPage,
										strRepeatOnce);

				string strPageBreak			= XmlPenTemplateLoader.GetAttribute (node, "insertPageBreak", String.Empty);
				ProtectedProcessInsertPageBreak(strPageBreak);
			}

			// indicate the success
			return bRetVal;
		}

		/// <summary>
		/// Returns the size, which is required for drawing
		/// </summary>
		/// <param name="gr">Current graphics obhect</param>
		/// <param name="childBlocksSize">Rectangle, which bounds the child block. The return value must not exceed this values</param>
		/// <param name="bClippedByParent">Indication, if the block is allowed to draw outside the parent block</param>
		/// <param name="bOutOfDrawingArea">Indication, if the block requires more space, than offered (rectangle too small)</param>
		/// <returns>Size, required for drawing</returns>
		public override RectangleF GetDrawingSize(ref Graphics gr, 
													RectangleF childBlocksSize,
													bool bClippedByParent, 
													out bool bOutOfDrawingArea)
		{
			RectangleF retVal	= new RectangleF(0f, 0f,0f,0f);
			bOutOfDrawingArea	= false;

			StartSizeCalculation();
			
			// get the own all over size to track our own area
			retVal = base.GetDrawingSize(ref gr, childBlocksSize, bClippedByParent, out bOutOfDrawingArea);

			StopSizeCalculation();

			StartSizeCalculation();
			
			// remember the current data element view to restore it
			// after size calculation
			Hashtable indexPoints	= (Hashtable)this.TemporaryDataElementIndex.Clone();			
			
			childBlocksSize.Height	-= (retVal.Y - childBlocksSize.Y);
			childBlocksSize.Width	-= (retVal.X - childBlocksSize.X);
			bOutOfDrawingArea		=false;
						
			try
			{
				// execute the internal alignement
				ProtectedExecuteAlign(childBlocksSize);

				// initilize the corner draw position
				PointF currentDrawPos	= new PointF(0f, 0f);
				
				if(this.dataSet != null
					&& this.dataSet.Tables.Contains(this.mainTable))
				{
					#region Block with DataSet

					// retrieve the repeat once condition
					bool bRepeat		= this.RepeatOnNextPage;
					int iNPages			= 0;

					// make sure, that we start at the beginning of data table for a new memeber
					if(!ProtectedIsDataElementIndexExists(this.mainTable))
					{
						ProtectedInitDataElementIndex(this.mainTable);
					}
					
					ProtectedSearchNextDataElement(this.mainTable);

					bool bFirstIteration	= true;
					bool bDataAccessed		= false;

					// repeateding can't be completed, if block is the only printed on next page				
					if(!PrivateIsRepeateDataOnceCompleted())
					{
						// do the loop for the given table, until there is no data present anymore
						while (ProtectedIsDataElementIndexExists(this.mainTable))
						{
							bool bTakeNextDataElement	= false;
							float currentTopOffset		= currentDrawPos.Y;

							#region Block with Child Blocks and data
							// determine the size taken up by the childs
							for(int i =0;i<Childs.Count;i++)
							{						
								RectangleF childRect	= childBlocksSize;								
								childRect.Y				+= currentTopOffset;
								childRect.Height		-= currentTopOffset;

								BlockBase chBlock		= (BlockBase)Childs[i];
								if(chBlock != null)
								{
									bool drawChild = true;

									// if there was already a nested page consistent break, we need to continue drawing
									// no more blocks can be switchet off
									if	(
											nextPageRequired
											&& continueDrawing
											&& !(chBlock.Type == BlockType.GroupPanel)
										)
									{
										// check only, if consistency wasn't broken
										if(!currentConsistentBreak)
										{
											// the childs are repeated only, if required
											if(!bRepeat)
											{
												drawChild = false;
											}
										}
									}

									if(drawChild)
									{
										// if we have dataset, pass the ds
										if(this.dataSet != null)
										{
											chBlock.InitDataSet(ref this.dataSet);
										}

										chBlock.ProcessAsFirstElement(this.mainTable, bFirstIteration);
										StartSizeCalculation();
										RectangleF innerTotalSize = chBlock.GetDrawingSize(ref gr, 
																							childRect, 
																							bClippedByParent, 
																							out bOutOfDrawingArea);
										StopSizeCalculation();
									
										#region Does it Fit on one page ?
										// Block does not fit on one Page
										if (bOutOfDrawingArea)
										{
											break;													
										}
										#endregion
										
										// calculate the currently reached y offset
										currentTopOffset += innerTotalSize.Height + innerTotalSize.Y - childRect.Y;
									
										#region check if the data is really used in this child

										// Define the Data Hash
										System.Collections.Hashtable hstUsedData;

										// Do the rule check, which indicates if the data was
										// really used
										if(chBlock.GetUsedDataRefs(out hstUsedData))
										{							
											// Determine how often this table is used. May be its
											// used in several related tables
											int iAccessCount = this.PrivateGetDataAccessCount(hstUsedData);
											if(iAccessCount > 0)
											{
												bDataAccessed = true;

												// Move the counter in the current data view
												for(int accessCount = 0; accessCount < iAccessCount; accessCount++)
												{
													// move the counter
													ProtectedSetNextDataElementIndex(this.mainTable);

													// move to the next data, if data element was found
													this.ProtectedSearchNextDataElement(this.mainTable);
													if(!ProtectedIsDataElementIndexExists(this.mainTable))
													{
														break;
													}
												}
												bTakeNextDataElement	= true;
											}
											else
											{
												bDataAccessed			= false;
											}
										}
										#endregion
									
										// abort size calculation, if last data element was found already
										if(!ProtectedIsDataElementIndexExists(this.mainTable))
										{
											// abort
											break;
										}
									}
								}
							}

							#region Data too big to fit on one page

							// take over the reached offset, if the data series fit onto the page
							if(!bOutOfDrawingArea)
							{
								currentDrawPos.Y = currentTopOffset;

								// prettermate the user wish for repeating
								if(!bTakeNextDataElement)
								{
									this.ProtectedSetNextDataElementIndex(this.mainTable);
									ProtectedSearchNextDataElement(this.mainTable);
								}
							}
							#endregion

							#region Check for possible line break, caused by potential nested page consistent break
							if(this.InsertPageBreak 
								&& ProtectedIsDataElementIndexExists(this.mainTable))
							{
								currentTopOffset		= childBlocksSize.Height;
								break;
							}
							#endregion


							#region Check the prettermating break not reached, to drow on next page, if there is more data than one page
							if(
								(currentTopOffset > childBlocksSize.Height)
								|| bOutOfDrawingArea
								)
							{
								// enforce to overwrite outOfDrawingArea indication, if the draw area
								// is not bigger than it should.
								bOutOfDrawingArea = false;
									
								// indicate an overflow error, if there is not even a single block row fits
								// onto a page
								if(
									(iNPages == 0) 
									& bDataAccessed
									)
								{
									bOutOfDrawingArea = true;
								}
									
								// abort drawing process for this table
								break;
							}
									
							#endregion

							// enable repeate flag for each new page
							bRepeat = true;

							// count the completed pages without conedition break
							iNPages++;
						}

						#endregion	

					}
					else
					{
						// all data was already printed
						retVal					= childBlocksSize;
						retVal.Height			= 0.0f;
						bOutOfDrawingArea		= false;
					}

					#endregion
				}
				else
				{
					// DataSet not present or requested Table wasn't found
					#region Standard block definition
					
					// additional height for children
					float currentTopOffset = currentDrawPos.Y;
	
					bOutOfDrawingArea = false;
					for(int i =0;i<Childs.Count;i++)
					{						
						BlockBase chBlock = (BlockBase)Childs[i];
						if(chBlock != null)
						{						
							// if we have dataset, pass the ds
							if(this.dataSet != null)
							{
								chBlock.InitDataSet(ref this.dataSet);
							}

							RectangleF innerTotalSize = chBlock.GetDrawingSize(
								ref gr,
								childBlocksSize,
								false,
								out bOutOfDrawingArea);
							
							// calculate the currently reached y offset
							currentTopOffset += innerTotalSize.Height + innerTotalSize.Y - childBlocksSize.Y;
						}
					}
					if(currentTopOffset > childBlocksSize.Height)
					{
						bOutOfDrawingArea = true;
					}
					else
					{
						currentDrawPos.Y = currentTopOffset;
					}

					#endregion	
				}

				float fTop			= currentDrawPos.Y ;
				float fHeight		= fTop + 0.1f;


				if (AutosizeY == true)
				{
					retVal.Height = fHeight;
				}

				if(retVal.Height == 0.0f)
				{
					retVal.Height = 0.1f;
				}
			}
			catch
			{}
			
			
			// restore the current view on data table
			this.TemporaryDataElementIndex = (Hashtable)indexPoints.Clone();							
			
			StopSizeCalculation();

			return retVal;
		}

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

		/// <summary>
		/// Draws the block with specified graphics context and scope
		/// </summary>
		/// <param name="gr">Graphics, which should be used to draw</param>
		/// <param name="rectDrawRegion">Rectangle, which bounds the draw region</param>
		/// <param name="offset">PointF, which is used to draw relative to another block</param>
		public override void DrawBlock(	ref Graphics gr, 
										RectangleF rectDrawRegion,
										PointF offset)
		{
			// draw the block in loop, until there is no more data to draw
			this.PriaveteDoDraw(ref gr,rectDrawRegion,offset);
		}


		public override bool IsNextPageAvailable()
		{
			// inherited implementation
			bool bRetVal = base.IsNextPageAvailable ();

			bRetVal |=  nextPageRequired;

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

		/// <summary>
		/// Processes the Repeat rules
		/// </summary>
		/// <param name="repeat">Repeat rule as string value</param>
		/// <param name="repeateOnce">Repeat once condition as string value parameter</param>
		protected virtual void ProtectedProcessRepeat(string repeat, string repeateOnce)
		{
			this.RepeatOnNextPage = true;
			this.RepeateDataOnce	=false;

			// check the repeat rule
			if(null != repeat)
			{
				if(repeat != string.Empty)
				{
					try
					{
						this.RepeatOnNextPage = System.Xml.XmlConvert.ToBoolean(repeat);
					}
					catch
					{}
				}
			}
		
			// check the repeat once rule
			if(null != repeateOnce)
			{
				if(repeateOnce == string.Empty)
				{
					return;
				}
				try
				{
					this.RepeateDataOnce	= System.Xml.XmlConvert.ToBoolean(repeateOnce);
				}
				catch
				{}
			}
		}

		/// <summary>
		/// Processes the InsertPageBreak rules
		/// </summary>
		/// <param name="insertPageBreak">InsertPageBreak rule as string value</param>
		protected virtual void ProtectedProcessInsertPageBreak(string insertPageBreak)
		{
			this.InsertPageBreak = false;

			// check the repeat rule
			if(null != insertPageBreak)
			{
				if(insertPageBreak == string.Empty)
				{
					return;
				}
				try
				{
					this.InsertPageBreak = System.Xml.XmlConvert.ToBoolean(insertPageBreak);
				}
				catch
				{}
			}
		}
		#endregion

		#region Repeate Logic

		private string PriavteGetUserDataId()
		{
			string name = this.GetType().ToString()+"."+ this.Name;
			return name;
		}

		private bool PrivateIsRepeateDataOnceCompleted()
		{
			bool bRetVal = false;
			if(this.RepeateDataOnce)
			{
				object userData = ProtectedGetUserData(PriavteGetUserDataId());
				int data_counter = -1;

				// Get the most recent row counter from the related Item
				if(ProtectedGetCurrentDataElementIndex(this.parentRef, out data_counter))
				{
					// if ID was already set, than the repeateOnce was once completed
					if(userData != null)
					{
						if((int)userData == data_counter)
						{
							bRetVal = true;
						}
					}
				}
			}
			return bRetVal;
		}

		private void PrivateSetRepeateDataOnceCompleted()
		{
			if(this.RepeateDataOnce)
			{
				int data_counter = -1;

				// Get the most recent row counter from the related Item
				if(ProtectedGetCurrentDataElementIndex(this.parentRef, out data_counter))
				{
					// set the current row counter as completion indication
					ProtectedSetUserData(PriavteGetUserDataId(),
						data_counter); 
				}
			}
		}
		#endregion

		#region Repeate / DataSet draw logic

		/// <summary>
		/// Draw the block with specified gr
		///  the size of drawing region 
		/// </summary>
		/// <param name="gr">Graphics, which should be used to draw</param>
		/// <param name="rectDrawRegion">Rectangle, which bounds the draw region</param>
		/// <param name="offset">PointF, which is used to draw relative to another block</param>
		private bool PriaveteDoDraw(ref Graphics gr, 
										RectangleF rectDrawRegion,
										PointF offset)
		{			
			// Indicates if this item is not in the printable area
			bool bRetVal	= false;
			bool bOutOfDrawingArea = false;
			
			// calculate the boundarys of the container incl. the offsetand alignment
			RectangleF pos = rectDrawRegion;
			
				// handle the spare relative postioning
			pos.X += offset.X; 
			pos.Y += offset.Y;
			
			pos.Height -= offset.Y; 
			pos.Width -= offset.X;
			
						
			// get the overall size
			RectangleF innerTotalSize = this.GetDrawingSize (
				ref gr, 
				pos, 
				false,
				out bOutOfDrawingArea);			
			
			if (innerTotalSize.Y + innerTotalSize.Height > rectDrawRegion.Y
				+ rectDrawRegion.Height)
			{
				innerTotalSize.Height = rectDrawRegion.Height + rectDrawRegion.Y - innerTotalSize.Y;
			}
				
			// draw border first
			this.ProtectedDoDrawBorder (ref gr, innerTotalSize, rectDrawRegion);
			
			//zero, because no positioning is possible inside the panel (use sub panels)
			offset = PointF.Empty;
			
			// local break flag for the rows
			bool bBreakOuter	= false;


			// remeber the repeat indication localy, because we change it during drawing process
			bool localRepeat	= this.RepeatOnNextPage;
			bool bConsistentBreak = currentConsistentBreak;


			// drawing was already done completely
			if(!this.PrivateIsRepeateDataOnceCompleted())
			{
				// make sure, that table was initialized
				if(!ProtectedIsDataElementIndexExists(this.mainTable))
				{
					ProtectedInitDataElementIndex(this.mainTable);
				}
				
				// move to first element index
				ProtectedSearchNextDataElement(this.mainTable);

				// indicates the first iteration, important for for Repeat header rows functionality
				bool bFirstIteration = true;

				// indicates the movement of date view, done in child blocks
				bool bDataReferenceFound = false;

				// indicates, if for this panel no panels were started to draw
				bool bNoPanelsStarted = false;

				// do the loop for the given table, until all data is printed
				while(!bBreakOuter)
				{
					// Check DataSet
					if(this.dataSet != null
						&& this.dataSet.Tables.Contains(this.mainTable))
					{
						// Indicates if the draw process hit the end
						if(ProtectedIsDataElementIndexExists(this.mainTable))
						{						

							// Draw the Row child blocks
							this.PrivateDoDrawChilds(
									ref gr, 
									innerTotalSize,
									ref offset,
									ref bNoPanelsStarted,
									localRepeat,
									ref bConsistentBreak,
									ref bDataReferenceFound,
									bFirstIteration);

						}

						if(!bNoPanelsStarted)
						{
							if(this.InsertPageBreak 
								&& ProtectedIsDataElementIndexExists(this.mainTable))
							{								
								#region Check if its the last data element, than no still panel drawing is required
								if(!ProtectedIsLastFoundDataElement(this.mainTable))
								{
									bNoPanelsStarted		= true;
									bConsistentBreak		= true;
								}
								#endregion
							}
						}

						localRepeat = true;

						bBreakOuter =	ProtectedIsLastFoundDataElement(this.mainTable)
										|| bNoPanelsStarted
							;

						#region Check for Repeat Once
						
						// exit the data loop, when repeat once was requested
						if(this.RepeateDataOnce)
						{
							if(!bNoPanelsStarted)
							{
								this.PrivateSetRepeateDataOnceCompleted();
								bBreakOuter = true;
							}
						}
						#endregion
					}
					else
					{
						// DataSet not present or requested Table wasn't found
						// exit in every case
						bBreakOuter = true;

						this.PrivateDoDrawChilds(
							ref gr, 
							innerTotalSize,
							ref offset,
							ref bNoPanelsStarted,
							localRepeat,
							ref bConsistentBreak,
							ref bDataReferenceFound,
							bFirstIteration);
					}
					bFirstIteration = false;
				}
					
				// potential Nested conedition break found
				this.currentConsistentBreak = false;

				// indicates if the block should be printed on the next page
				bool bDataAvailable = false;
				if(this.dataSet != null
					&& this.dataSet.Tables.Contains(this.mainTable))
				{
					if (	this.ProtectedIsLastFoundDataElement(this.mainTable)
							&& !bNoPanelsStarted
						)
					{
						bDataAvailable		= false;
					}
					else
					{
						bDataAvailable		= true;
					}
				}
					
				if(!bDataAvailable)
				{
					this.nextPageRequired	= false;

					// reset counter in drawing data index
					if (!String.Equals(this.RepeateDataOnce.ToString().ToLower(), "true" )) 
					{
						this.ProtectedInitDataElementIndex(this.mainTable);
					}
				}
				else
				{
					this.nextPageRequired	= true;
					// take over the nested and local indication
					currentConsistentBreak = bConsistentBreak;

					// goto to next event, if required
					if(bDataReferenceFound)
					{
						this.ProtectedSetNextDataElementIndex(this.mainTable);
					}
				}
					
				// Draw the border after the whole printing was done
				this.ProtectedDoDrawBorder (ref gr, innerTotalSize, rectDrawRegion);
			}			
			return bRetVal;
		}

		private void PrivateDoDrawChilds(ref Graphics gr, 
											RectangleF pos,
											ref PointF offset, 
											ref bool bNextPageRequired,
											bool bRepeat,
											ref bool bConsistentBreak,
											ref bool bTakeNextDataElement,
											bool bFirstIteration)
		{
			bool bOutOfDrawingArea;
			bNextPageRequired = false;

			// steal the current consistency flag and reset it
			bool localCCB = bConsistentBreak;
			bConsistentBreak = false;

			// make sure the next data element would be read,
			// if nested block consistent break was found
			bool bValRefFound = false;
			bool bNestedBreak = false;
			
			// Move to the next element before drawing started
			if(bTakeNextDataElement)
			{
				this.ProtectedSetNextDataElementIndex(this.mainTable);
				ProtectedSearchNextDataElement(this.mainTable);
			}

			// Counter for current inner height 
			for(int i =0;i<Childs.Count;i++)
			{						
				BlockBase chBlock = (BlockBase)Childs[i];
				if(chBlock != null)
				{
					bool drawChild = true;

					// if there was already a nested page consistent break, we need to continue drawing
					// no more blocks can be switchet off
					if	(
							nextPageRequired
							&& continueDrawing
							&& !(chBlock.Type == BlockType.GroupPanel)
						)
					{
						// check only, if consistency wasn't broken
						if(!localCCB)
						{
							// the childs are repeated only, if required
							if(!bRepeat)
							{
								drawChild = false;
							}
						}
					}

					if(drawChild)
					{
						chBlock.InitDataSet(ref this.dataSet);

						// Move area beginning for the child by the currently required offset
						RectangleF childRect	= pos;
						childRect.Y				+= offset.Y;
						childRect.Height		-= offset.Y;

						// Sometime barcodes or images etc. would required more space
						// than have. This leads to negative drwaing area for this child
						if(childRect.Height < 0.0f)
						{
							bNextPageRequired		=true;
							bConsistentBreak		=true;
							break;
						}

						chBlock.ProcessAsFirstElement(this.mainTable, bFirstIteration);
						
						StartSizeCalculation();
						RectangleF innerTotalSize = chBlock.GetDrawingSize(
																			ref gr, 
																			childRect, 
																			false,
																			out bOutOfDrawingArea);
						StopSizeCalculation();

						#region Is Block not inside the drawing area ?
						// Does not fit on one Page
						if (bOutOfDrawingArea
							|| innerTotalSize.Width < 0.0f
							|| innerTotalSize.Height < 0.0f)
						{
							bNextPageRequired		=true;
							bConsistentBreak		=true;
							break;
						}
						#endregion
							
						#region Is Block overlappend each other ?
						// Block overlappend each other ?
						if (innerTotalSize.Height + innerTotalSize.Y - pos.Y > pos.Height + 0.1f)
						{
							innerTotalSize.Height = pos.Height;
							bNextPageRequired = true;
						}
						#endregion	

						if(!bNextPageRequired			// draw always
							|| chBlock.Type == BlockType.GroupPanel) // nested panels would break inside their drawing method
						{							
							// Draw the child
							chBlock.ProcessAsFirstElement(this.mainTable, bFirstIteration);							
							chBlock.DrawBlock(
								ref gr,
								childRect,
								new PointF(0.0f,0.0f));
							
							// go to next row
							offset.Y += innerTotalSize.Height + (innerTotalSize.Y - childRect.Y);

							// Block requires more space than Blockdef offers to me
							if(chBlock.IsNextPageAvailable())
							{
								bNextPageRequired			=true;
								continueDrawing				=true;
								bConsistentBreak			=false; // nested conedition break, draw the followers
								break;
							}
							else
							{
								#region First examine, which tables were accessed as output of rules

								// Define the Data Hash
								System.Collections.Hashtable hstUsedData;

								// Do the rule check, which indicates if the data was
								// really used
								if(chBlock.GetUsedDataRefs(out hstUsedData))
								{							
									// Determine how often this table is used. May be its
									// used in several related tables
									int iAccessCount = this.PrivateGetDataAccessCount(hstUsedData);
									if(iAccessCount > 0)
									{
										// refernce found, move later
										bValRefFound = true;

										// move to the next data, if data element was found
										this.ProtectedSearchNextDataElement(this.mainTable);
									}
									#endregion
			
									// abort drawing, if last data element was found already
									if(!ProtectedIsDataElementIndexExists(this.mainTable))
									{
										bNextPageRequired			= false;
										continueDrawing				= false;
										bConsistentBreak			= false;
										break;
									}
								}
							}
						}
						else
						{
							// if a potential consistency breal was found, inform the output

							bConsistentBreak			=true; // nested conedition break, draw the followers

							#region First examine, if data element index was moved

							// Define the Data Hash
							System.Collections.Hashtable hstUsedData;

							// Do the rule check, which indicates if the data was
							// really used
							if(chBlock.GetUsedDataRefs(out hstUsedData))
							{							
								// Determine how often this table is used. May be its
								// used in several related tables
								int iAccessCount = this.PrivateGetDataAccessCount(hstUsedData);
								if(iAccessCount > 0)
								{
									// refernce found, move on next iteration
									bNestedBreak = true;
								}
							}
							#endregion

							break;									                            
						}
					}
					bFirstIteration = false;
				}
			}
			
			// goto next data element normally on the end or fit
			bTakeNextDataElement = false;
			if(!bNextPageRequired)
			{
				// Practically move, if previous items were not used
				if(this.ProtectedIsDataElementIndexExists(this.mainTable))
				{
					if(!bValRefFound)
					{
						bTakeNextDataElement = true;
					}
				}
			}

			// move, because the items were not filled completeley
			if(bNextPageRequired & bNestedBreak)
			{
				bTakeNextDataElement = true;
			}
		}
		#endregion
 

		/// <summary>
		/// Determins, how many times the regular ValRefs can be found
		/// in the hashtable. The count of found items is returned.
		/// </summary>
		/// <param name="hstUsedData">Hashtable with potential ValRefs</param>
		/// <returns>the count of item with same refToInRule(first part of ValRef</returns>
		private int PrivateGetDataAccessCount
			(System.Collections.Hashtable hstUsedData)
		{
			int iRetVal		= 0;
			string tableName;
			string columnName;

			foreach(System.Collections.DictionaryEntry de in hstUsedData)
			{
				string valRef = (string)de.Value;
				
				// Ensure valRef is well formed
				if(this.ProtectedParseValRef(valRef, out tableName, out columnName))
				{	
					// Search Item
					if(tableName == this.mainTable)
					{
						iRetVal++;
					}
				}
			}
			return iRetVal;
		}

	}
}
