using System;
using System.Collections;
using System.Xml;
using System.Drawing;
using System.Data;
using System.Runtime.InteropServices;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen;
using CoDIA.Devices.EH.PatientModels.CommonTools;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
	/// <summary>
	/// Group Panel.
	/// </summary>
	[ComVisible(false)]
    class BlockGroupPanel : BlockBase
	{
		#region Private Fields

		private bool repeatOnNextPage = true;
		private readonly bool repeatDataCompleted = false; //true - indicate data repeatation completed
		private bool repeatDataOnce = false; //true - repeat only once

		private string parentRef = string.Empty;
		private string foreignKey = string.Empty;
		private string mainTable = string.Empty;

		private bool insertPageBreak = false;
		private bool nextPageRequired = false;

		private bool currentConsistentBreak = false;
		private bool continueDrawing = false; // true - indicate that drawing of next page was required by current BlockClass otside GroupPanel

		#endregion

		#region Public Properties( Override )

		/// <summary>
		/// Returns BlockType.GroupPanel
		/// </summary>
		public override BlockType Type
		{
			get
			{
				return BlockType.GroupPanel;
			}
		}

		#endregion

		#region Public Methods(Override)

        public void Dispose()
        {
            base.Dispose();
        }

		/// <summary>
		/// Initializes block.
		/// </summary>
		/// <param name="xmlBlockDef">Block description node.</param>
		public override bool Initialize(XmlNode xmlBlockDef)
		{
			bool retVal = base.Initialize ( xmlBlockDef );

			XmlNode groupDataNode = XmlPenTemplateLoader.GetNode( "Parameters/GroupData", xmlBlockDef );
			if( groupDataNode == null )
				return retVal;

			//Parse Parameters/GroupData node

			parentRef = XmlPenTemplateLoader.GetAttribute( groupDataNode, "parentRef", String.Empty );

			mainTable = XmlPenTemplateLoader.GetAttribute( groupDataNode, "mainTable", String.Empty );
			if( mainTable != String.Empty )
				InitDataElementIndex( mainTable );

			foreignKey = XmlPenTemplateLoader.GetAttribute( groupDataNode, "foreignKey", String.Empty );

			string repeat = XmlPenTemplateLoader.GetAttribute(groupDataNode, "repeateForNextPage", String.Empty);

			string repeatOnce = XmlPenTemplateLoader.GetAttribute(groupDataNode, "repeateOnce", String.Empty);
			ProcessRepeat(repeat, repeatOnce);

			string insertPageBreak = XmlPenTemplateLoader.GetAttribute(groupDataNode, "insertPageBreak", String.Empty);
			ProcessInsertPageBreak(insertPageBreak);

			return retVal;
		}

		/// <summary>
		/// Returns drawing size of block.
		/// </summary>
		/// <param name="gr">Graphics for measure string.</param>
		/// <param name="parentDrawingRegion">Parent drawing region that should contain current block.</param>
		/// <param name="clippedByParent">true if clipped by parent</param>
		/// <param name="outOfDrawingArea">true if parent drawing area is out of need size for drawing. </param>
		/// <returns>Drawing size of block.</returns>
		public override RectangleF GetDrawingSize(ref System.Drawing.Graphics gr, System.Drawing.RectangleF childBlocksSize, bool clippedByParent, out bool outOfDrawingArea)
		{
			outOfDrawingArea = false;
			StartSizeCalculation();

			// First step - determines block size based on region of document, that was returned from parent level.
			RectangleF retVal = base.GetDrawingSize ( ref gr, childBlocksSize, clippedByParent, out outOfDrawingArea );
			StopSizeCalculation();
			StartSizeCalculation();
			Hashtable hstCurrentDataElementIndex = (Hashtable)TemporaryDataElementIndex.Clone();

			// Second step - determines block size based on its childs.
			childBlocksSize.Height = childBlocksSize.Height - ( retVal.Y - childBlocksSize.Y );
			childBlocksSize.Width = childBlocksSize.Width - ( retVal.X - childBlocksSize.X );

			outOfDrawingArea = false;

			try
			{
				// Align child to left/center/right
				ExecuteAlign( childBlocksSize );

				PointF patient_offset = new PointF (0,0);
				float neededHeight;
				if( dataSet != null && dataSet.Tables.Contains( mainTable ) )
				{
					bool bUseDataOnce = this.repeatOnNextPage;
					int counter = 0;

					if( !IsDataElementIndexExists(mainTable ) )
						InitDataElementIndex( mainTable );

					SearchNextDataElement( mainTable );

					bool bInfinitePossible = false;

					if( !IsRepeatedDataOnceCompleted() )
					{
						while( IsDataElementIndexExists(mainTable) )
						{
							bool bReached = false;

							float cur_height = patient_offset.Y;

							foreach(object child in Childs)
							{
								RectangleF rc = childBlocksSize;
								rc.Y += cur_height;
								rc.Height -= cur_height;

								BlockBase block = (BlockBase)child;
								if( block == null )
									continue;

								bool bProceedChild = true;

								//do not consider next page
								if( nextPageRequired && continueDrawing && block.Type != BlockType.GroupPanel )
								{
									if( !currentConsistentBreak )
									{
										if( !bUseDataOnce )
											bProceedChild = false;
									}
								}

								if( !bProceedChild )
									continue;

								if( dataSet != null)
									block.InitDataSet( ref dataSet );

								block.ProcessAsFirstElement( mainTable, true );

								StartSizeCalculation();
								RectangleF rrcc = block.GetDrawingSize(ref gr, rc, clippedByParent, out outOfDrawingArea );
								StopSizeCalculation();

								if( outOfDrawingArea == true )
									break;

								cur_height += rrcc.Height + rrcc.Y - rc.Y;

								Hashtable hstUsedData;
								if( block.GetUsedDataRefs(out hstUsedData ) )
								{
									int dataAccessCount = GetDataAccessCount( hstUsedData );

									if( dataAccessCount > 0 )
									{
										bInfinitePossible = true;

										//try to increment data element
										for( int i=0; i<dataAccessCount; i++ )
										{
											SetNextDataElementIndex( mainTable );
											SearchNextDataElement( mainTable );

											if(!IsDataElementIndexExists(mainTable))
												// data element was not found - break
												break;
										}
										bReached=true;
									}
									else
										bInfinitePossible=false;
								}

								//no more data - break
								if(!IsDataElementIndexExists(mainTable))
									break;

							}//end foreach

							if( !outOfDrawingArea)
							{
								patient_offset.Y = cur_height;
								if( !bReached ) //We never were on data element that was used in current child
									{
										SetNextDataElementIndex( mainTable );
										SearchNextDataElement( mainTable );
									}
							}

							if( insertPageBreak )
							{
								if( IsDataElementIndexExists(mainTable ) )
									//Searth next data element - indicate that drawing will continue
									break;
							}

							//No more space for drawing or Busy childs?
							if( cur_height > childBlocksSize.Height || outOfDrawingArea == true )
							{
								//Section can't be drawing
								outOfDrawingArea = ( counter == 0 && bInfinitePossible ); //nothing was printed
								break;
							}

							bUseDataOnce=true;
							counter++;
						}//end while

					}
					else//IsRepeatedDataOnceCompleted()
					{
						//return empry area
						retVal = childBlocksSize;
						retVal.Height = 0;
						outOfDrawingArea = false;
					}
				}
				else//if(dataSet)
				{
					float cur_height = patient_offset.Y;

					outOfDrawingArea = false;

					foreach(object child in Childs)
					{
						BlockBase block = (BlockBase)child;
						if( block == null )
							continue;

						if( dataSet != null )
							block.InitDataSet( ref dataSet );

						RectangleF rrcc = block.GetDrawingSize(ref gr, childBlocksSize, false, out outOfDrawingArea );

						cur_height += rrcc.Height + rrcc.Y - childBlocksSize.Y;
					}//end foreach

					if( cur_height > childBlocksSize.Height )
					{
						outOfDrawingArea = true;
					}
					else
					{
						patient_offset.Y = cur_height;
					}
				}//end if/else

				neededHeight = patient_offset.Y + 0.1F;
				//Get actual size
				if( AutosizeY )
					retVal.Height = neededHeight;
				if( retVal.Height == 0 )
					retVal.Height = 0.1F;
			}
			catch
			{
				//doesn't need to do anything
			}

			TemporaryDataElementIndex = (Hashtable)hstCurrentDataElementIndex.Clone();
			StopSizeCalculation();
			return retVal;
		}

		/// <summary>
		/// Initialize child with new DataSet
		/// </summary>
		public override bool InitDataSet(ref DataSet ds)
		{
			bool retVal = base.InitDataSet( ref ds );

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

		#endregion end Public Methods(Override)

		#region Private Methods

		/// <summary>
		/// Extends parent's method with checking nextPageRequired flag.
		/// </summary>
		/// <returns></returns>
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

		protected virtual void ProcessRepeat(string repeat, string repeatOnce)
		{
			repeatOnNextPage = true;
			repeatDataOnce = false;

			if (!String.IsNullOrEmpty(repeat))
			{
				try
				{
					repeatOnNextPage = XmlConvert.ToBoolean(repeat);
				}
				catch{;}
			}

			if (String.IsNullOrEmpty(repeatOnce))
				return;

			try
			{
				repeatDataOnce = XmlConvert.ToBoolean(repeatOnce);
			}
			catch{;}
		}

		protected virtual void ProcessInsertPageBreak(string insertPageBreak)
		{
			this.insertPageBreak = false;

			if (String.IsNullOrEmpty(insertPageBreak))
				return;

			try
			{
				this.insertPageBreak = XmlConvert.ToBoolean(insertPageBreak);
			}
			catch{;}
		}

		private string GetUserDataId()
		{
			return GetType()?.ToString() + "."  + this.BlockName;
		}

		private bool IsRepeatedDataOnceCompleted()
		{
			if( repeatDataOnce == false )
				return false;

			object  val = GetUserData( GetUserDataId() );

			int index;
			if( !GetCurrentDataElementIndex( parentRef, out index )
				|| val == null || ((int)val != index) )
				return false;

			return true;
		}

		private void SetRepeateDataOnceCompleted()
		{
			if( repeatDataOnce == false )
				return;

			int index;
			if( GetCurrentDataElementIndex( parentRef, out index ) )
				SetUserData( GetUserDataId(), index );
		}

		/// <summary>
		/// As DrawBlock method
		/// </summary>
		/// <returns>false - nothing was printed </returns>
		private bool DoDraw(ref System.Drawing.Graphics gr, System.Drawing.RectangleF rectDrawRegion, PointF offset)
		{
			bool outOfDrawingArea;

			RectangleF rc = rectDrawRegion;
			rc.X += offset.X;
			rc.Y += offset.Y;
			rc.Height -= offset.Y;
			rc.Width -= offset.X;

			RectangleF curRect = GetDrawingSize( ref gr, rc, false, out outOfDrawingArea );

			if( curRect.Y + curRect.Height > rectDrawRegion.Y + rectDrawRegion.Height )
				curRect.Height = rectDrawRegion.Height + rectDrawRegion.Y - curRect.Y;

			DoDrawBorder( ref gr, curRect, rectDrawRegion );

			offset = PointF.Empty;

			bool bReached=false; //true if last data element reached

			bool bUseDataOnce = repeatOnNextPage;
			bool bTempConsistentBreak = currentConsistentBreak;

			if( IsRepeatedDataOnceCompleted() )
				return false; // nothing drawing

			if( !IsDataElementIndexExists(mainTable ) )
				InitDataElementIndex( mainTable );

			SearchNextDataElement( mainTable );

			bool firstIteration = true;

			bool bInfinitePossible = false;
			outOfDrawingArea = false;
			while( !bReached )
			{
				if( dataSet != null && dataSet.Tables.Contains( mainTable ) )
				{
					if( IsDataElementIndexExists(mainTable ) )
					{
						DoDrawChilds(ref gr, curRect, ref offset, ref outOfDrawingArea, bUseDataOnce, ref bTempConsistentBreak, ref bInfinitePossible, firstIteration );

						if( !outOfDrawingArea )
							if( insertPageBreak )
							{
								if( IsDataElementIndexExists(mainTable ) )
									if( !IsLastFoundDataElement( mainTable ) )
										outOfDrawingArea = bTempConsistentBreak = true;
							}

					}

					bUseDataOnce = true; //first iteration uses data, that was found by parent;
					bReached = IsLastFoundDataElement( mainTable ) || outOfDrawingArea;

					if( repeatDataOnce )
						if( outOfDrawingArea == false )
						{
							//Data element were drawn - mark it as repeated.
							SetRepeateDataOnceCompleted();
							bReached = true;
						}

				}
				else
				{
					bReached = true;
					DoDrawChilds(ref gr, curRect, ref offset, ref outOfDrawingArea, bUseDataOnce, ref bTempConsistentBreak, ref bInfinitePossible, firstIteration );
				}

				firstIteration = false;

			}

			currentConsistentBreak = false;

			bool nextPageIsAvailable = false;

			if( dataSet != null && dataSet.Tables.Contains( mainTable ) )
				nextPageIsAvailable = !IsLastFoundDataElement( mainTable ) || outOfDrawingArea;

			if( !nextPageIsAvailable)
			{
				nextPageRequired = false;
				if( !repeatDataOnce )
					InitDataElementIndex( mainTable );
			}
			else
			{
				nextPageRequired = true;
				currentConsistentBreak = bTempConsistentBreak;
				if( bInfinitePossible )
					SetNextDataElementIndex( mainTable );
			}

			DoDrawBorder( ref gr, curRect, rectDrawRegion );
			return false;
		}

		private void DoDrawChilds(ref System.Drawing.Graphics gr, RectangleF pos, ref PointF offset, 
								ref bool nextPageRequired, bool repeat, ref bool consistentBreak,
								ref bool takeNextDataElement, bool firstIteration
								)
		{
			nextPageRequired = false;
			bool tempConsistentBreak = consistentBreak;
			consistentBreak = false;

			bool bUsedDataFounded = false;
			bool bNoDataExpected = false;

			if( takeNextDataElement )
			{
				SetNextDataElementIndex( mainTable );
				SearchNextDataElement( mainTable );
			}

			foreach(object child in Childs)
			{
				BlockBase block = (BlockBase)child;
				if( block == null )
					continue;

				bool bProceedChild = true;

				//do not consider next page
				if( this.nextPageRequired && continueDrawing && block.Type != BlockType.GroupPanel )
				{
					if( !tempConsistentBreak )
						if( !repeat )
							bProceedChild = false;
				}

				if( bProceedChild )
				{
					block.InitDataSet( ref dataSet );

					RectangleF rrcc = pos;
					rrcc.Y += offset.Y;
					rrcc.Height -= offset.Y;

					if( rrcc.Height < 0 )
					{
						nextPageRequired = true;
						consistentBreak = true;
						break;// break foreach
					}

					block.ProcessAsFirstElement( mainTable, firstIteration );

					StartSizeCalculation();
					bool outOfDrawingArea;
					RectangleF rectNeeded = block.GetDrawingSize(ref gr, rrcc, false, out outOfDrawingArea );

					StopSizeCalculation();

					if( outOfDrawingArea || rectNeeded.Width < 0 || rectNeeded.Height < 0 )
					{
						nextPageRequired = true; //block is not fit, remaining
						consistentBreak = true;
						break;// break foreach
					}
					else
					{

						if( rectNeeded.Height + rectNeeded.Y - pos.Y > pos.Height + 0.1F )
						{
							rectNeeded.Height = pos.Height;
							nextPageRequired = true; //block is not fit, remaining
						}

						if( !nextPageRequired || block.Type == BlockType.GroupPanel)
						{	
							block.ProcessAsFirstElement( mainTable, firstIteration );
							block.DrawBlock(ref gr, rrcc, new PointF(0,0));

							offset.Y += rectNeeded.Height +(rectNeeded.Y - rrcc.Y);

							if( block.IsNextPageAvailable() )
							{
								nextPageRequired = true;
								continueDrawing = true;
								consistentBreak = false;
								break; //break foreach
							}

							Hashtable uses;
							if( block.GetUsedDataRefs(out uses ))
							{
								int dataAccessCount = GetDataAccessCount( uses );

								if( dataAccessCount > 0 )
								{
									bUsedDataFounded = true;
									SearchNextDataElement( mainTable );
								}

								if(!IsDataElementIndexExists(mainTable))
								{
									nextPageRequired = false;
									continueDrawing = false;
									consistentBreak = false;
									break;// break foreach - data element was not found
								}
							}
						}
						else
						{
							consistentBreak = true;
							Hashtable uses;
							if( block.GetUsedDataRefs(out uses ))
							{
								int dataAccessCount = GetDataAccessCount( uses );

								if( dataAccessCount > 0 )
								{
									bNoDataExpected = true;
								}
							}

							break; // break foreach - current block does not fit page
						}
					}
				}//end if( bProceedChild )

				firstIteration = false;
			}//end foreach

			takeNextDataElement = false;

			if( !nextPageRequired &&  IsDataElementIndexExists(mainTable ) )
				if( !bUsedDataFounded )
					takeNextDataElement = true;

			if( nextPageRequired && bNoDataExpected )
				takeNextDataElement = true;
		}

		private int GetDataAccessCount( Hashtable hstUsedData )
		{
			int retVal = 0;
			foreach(DictionaryEntry item in hstUsedData)
			{
				string strValue = (string)item.Value;

				string tableDataElement;
				string field;

				if( !ParseValRef(strValue, out tableDataElement, out field))
					// cannot parse - skip it
					continue;

				if( tableDataElement == mainTable )
					retVal ++;
			}

			return retVal;
		}

		#endregion
	}
}
