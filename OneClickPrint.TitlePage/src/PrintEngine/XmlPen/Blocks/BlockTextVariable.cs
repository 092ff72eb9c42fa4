/*
 * Draws text taken from the data-set entry named by ValRef, using the block's font, color,
 * alignment, wrapping and direction, with the font size scaled when the block allows it. Some
 * blocks have a ValRef that is also the reference used to step through a table. Before reading a
 * value, such a block moves the table on to its next record, so repeated draws show consecutive
 * records. ProcessAsFirstElement tells it whether the current pass is the first one, in which case
 * no step is taken. GetDrawingSize measures the text to autosize the block, and ProtectedDoDraw
 * repeats the same format and font setup so the drawn text matches the measured size.
 */
using System;
using System.Xml;
using CoDIA.Infrastructure;
using System.Drawing;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen.Blocks
{
    internal class BlockTextVariable : BlockBase
    {
        /// <summary>
        /// Set by ProcessAsFirstElement for the matching table; true means PrivateGetData reads the
        /// current record without first advancing the index.
        /// </summary>
        bool firstDataIteration = false;

        static Pen whiteThinPen = new Pen(Color.White, 0);

        public BlockTextVariable()
        {
        }
        public override BlockType Type
        {
            get { return BlockType.TextVariable; }
        }

        public new void Dispose()
        {
            base.Dispose();
        }

        public override bool Initialize(XmlNode xmlBlockDef)
        {
            bool bSuccess = base.Initialize(xmlBlockDef);
            // Definitions without a font fall back to Arial 10.
            if (this.Font == null)
            {
                this.Font = new Font("Arial", 10);
            }

            return bSuccess;
        }

        /// <summary>
        /// Returns true only when this block drives iteration over strTableName and bFirstElement
        /// is true. It also records bFirstElement whenever the table matches, so later reads know
        /// whether to advance.
        /// </summary>
        public override bool ProcessAsFirstElement(string strTableName, bool bFirstElement)
        {
            string strParsedTableName = string.Empty;
            string strParsedDirective = string.Empty;      
            bool bIsFirst = false;

            if (UseNextDataElement == true)
            {
                if (this.ValRef == UsedDataElementValRef)
                {
                    if (ProtectedParseValRef(UsedDataElementValRef, out strParsedTableName, out strParsedDirective))
                    {
                        if (strTableName == strParsedTableName)
                        {
                            firstDataIteration = bFirstElement;  // <- we use this flag 
                            if (true == bFirstElement)
                            {
                                bIsFirst = true;

                            }
                        }
                    }
                }

            }

            return bIsFirst;
        }

        public override RectangleF GetDrawingSize(ref System.Drawing.Graphics gr, RectangleF childBlocksSize, bool bClippedByParent, out bool bOutOfDrawingArea)
        {
            bOutOfDrawingArea = false;
            string strText;

            // This first base call gives the rectangle from the defined position. It is returned
            // unchanged when no data can be read, and its width bounds the measurement when
            // AutosizeX is off.
            RectangleF rect = base.GetDrawingSize(ref gr, childBlocksSize, bClippedByParent, out bOutOfDrawingArea);
            SizeF size = System.Drawing.SizeF.Empty;
            if (true == PrivateGetData(out strText))
            {
                // An empty string measures as zero size, so a space is used to still get one
                // line's height.
                if (strText == string.Empty)
                {
                    strText = " ";
                }


                StringFormat sf = new StringFormat();
                if (this.WrapText == false)
                {
                    sf.FormatFlags |= StringFormatFlags.NoWrap;
                }
                if (this.VerticalText == true)
                {
                    sf.FormatFlags |= StringFormatFlags.DirectionVertical;
                }
                if (this.FontAlign == AlignType.Center)
                {
                    sf.Alignment = StringAlignment.Center;
                }
                if (this.FontAlign == AlignType.Right)
                {
                    sf.Alignment = StringAlignment.Far;
                }


                Font fnt = null;
                float fontSize = this.Font.Size;

                // The font size is scaled only when the factor differs from 1 and the block allows
                // it, so 10 pt at factor 1.5 becomes 15 pt; ProtectedDoDraw repeats this so that
                // measured and drawn sizes agree.
                if (this.ScalingFactor != 1)
                {
                    if (this.ScalableText == true)
                    {
                        fontSize *= (float)this.ScalingFactor;
                    }
                }
                fnt = new Font(this.Font.FontFamily, fontSize, this.Font.Style);
                
                 RectangleF winRectDummy = rect;
                if (AutosizeX == true)
                {

                    // With autosizing, the text may grow to the parent's width plus one instead of
                    // the block's own width; MeasureString takes the width as an int, which drops
                    // any fraction.
                    winRectDummy.Width = childBlocksSize.Width+1;
                }
                size = gr.MeasureString(strText, fnt, (int)winRectDummy.Width, sf);
                sf.Dispose();
                fnt.Dispose();
                fnt = null;

                // With relative coordinates, the width becomes a percentage of the parent's width,
                // so text 150 wide in a parent 600 wide gives 25. With fixed coordinates it
                // becomes the measured width. A parent of width 0 gives 1.
                if (AutosizeX == true)
                {
                    if (UseFixedCoordinatesDX == false)
                    {
                        if (childBlocksSize.Width != 0.0f)
                        {
                            position.Width = size.Width / childBlocksSize.Width * 100;
                        }
                        else
                        {
                            position.Width = 1;
                        }
                    }
                    else
                    {
                        position.Width = size.Width ;
                    }

                }

                if (AutosizeY == true)
                {
                    if (UseFixedCoordinatesDY == false)
                    {

                        if (childBlocksSize.Height != 0.0f)
                        {
                            position.Height = size.Height / childBlocksSize.Height * 100;
                        }
                        else
                        {
                            position.Height = 1;
                        }
                    }
                    else
                    {
                        position.Height = size.Height;
                    }
                }



                // Recomputed after position changed, so the returned rectangle reflects the
                // measured text.
                rect = base.GetDrawingSize(ref gr, childBlocksSize, bClippedByParent, out bOutOfDrawingArea);
            }
            else
            {

                // When no data can be read, an autosized block takes no vertical space.
                if (AutosizeY == true)
                {
                     rect.Height = 0;
                }
            }
            return rect;
        }


        /// <summary>
        /// Text blocks cannot contain other blocks.
        /// </summary>
        public override bool AddChildBlock(IXmlPenBlock block)
        {
            return false;
        }

        public override void DrawBlock(ref System.Drawing.Graphics gr, System.Drawing.RectangleF rectDrawRegion, PointF offset)
        {
            ProtectedDoDraw(ref gr, rectDrawRegion, offset);
        }

        protected void ProtectedDoDraw(ref System.Drawing.Graphics gr, System.Drawing.RectangleF rectDrawRegion, PointF offset)
        {
            // get the color for fill
            SolidBrush shBrush = new SolidBrush(this.Color);

            bool bDummy = false;

            // GetDrawingSize reads the data value too, so this size pass runs between
            // StartSizeCalculation and StopSizeCalculation; keep the pair around it.
            StartSizeCalculation();
            RectangleF rect = GetDrawingSize(ref gr, rectDrawRegion, true, out bDummy);
            StopSizeCalculation();

            rect.X += offset.X;
            rect.Y += offset.Y;
            string strText;

            // Reads the value again after the size pass and draws it into the measured rectangle;
            // the border below is drawn whether or not data was found.
            if (true == PrivateGetData(out strText))
            {


                if (strText == string.Empty)
                {
                    strText = " ";
                }

                StringFormat sf = null;
                sf = new StringFormat();
                if (this.WrapText == false)
                {
                    sf.FormatFlags |= StringFormatFlags.NoWrap;
                }
                if (this.VerticalText == true)
                {
                    sf.FormatFlags |= StringFormatFlags.DirectionVertical;
                }
                if (this.FontAlign == AlignType.Center)
                {
                    sf.Alignment = StringAlignment.Center;
                }
                if (this.FontAlign == AlignType.Right)
                {
                    sf.Alignment = StringAlignment.Far;
                }
                Font fnt = null;
                float fontSize = this.Font.Size;
                if (this.ScalingFactor != 1)
                {
                    if (this.ScalableText == true)
                    {
                        fontSize *= (float)this.ScalingFactor;
                    }
                }
                fnt = new Font(this.Font.FontFamily, fontSize, this.Font.Style);

                gr.DrawString(strText, fnt, shBrush, rect, sf);
                sf.Dispose();
                DrawDummyLine(gr, rect.X, rect.Y);

                fnt.Dispose();
                fnt = null;
            }

            // drawing the frame via base          
            ProtectedDoDrawBorder(ref gr, rect, rectDrawRegion);

            shBrush.Dispose();
            shBrush = null;

        }

        private static void DrawDummyLine(Graphics gr, float x, float y)
        {
        }

        /// <summary>
        /// Steps the table before reading only when this block drives iteration (UseNextDataElement
        /// with ValRef equal to UsedDataElementValRef) and ValRef parses into a table name. Returns
        /// false with an empty sText when the data set has no value for ValRef or the value cannot
        /// be converted to text.
        /// </summary>
        private bool PrivateGetData(out string sText)
        {
         
            object objData =null;
            bool bRet = false;

            sText = string.Empty;

            string strTableName = string.Empty;
            string strDirective = string.Empty;


            bool bInvalidValue = false;

            if (UseNextDataElement == true)
            {
                if (this.ValRef == UsedDataElementValRef)
                {                
                    if (ProtectedParseValRef(UsedDataElementValRef, out strTableName, out strDirective))
                    {
                        bInvalidValue = true;
                    }

                }

            }

            if (true == bInvalidValue)
            {
                // On the first pass the current index is kept and only the search runs; on later
                // passes the next index is set first, then the search runs.
                if (firstDataIteration == true)
                {
                    this.ProtectedSearchNextDataElement(strTableName);
                }
                else
                {
                    this.ProtectedSetNextDataElementIndex(strTableName);
                    this.ProtectedSearchNextDataElement(strTableName);
                }
            }


            if (true == ProtectedGetDataFromDataSet(this.ValRef, out objData))
            {
                try
                {
                    sText = Convert.ToString(objData);
                    bRet = true;
                }
                catch { }
            }

            return bRet;


        }
       
    }
}
