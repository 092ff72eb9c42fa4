/*
 * Prints a text value read from the block's bound data, measuring it to size the block and then
 * drawing it with the block's font, alignment, wrap and direction settings. A block flagged to use
 * the next data element, with ValRef equal to that element's reference, runs row-index steps on
 * every read of its value. ProcessAsFirstElement tells it whether the current pass is the first
 * one, which searches from the current row instead of advancing. GetDrawingSize and DoDraw both
 * read the value through GetData and build matching fonts and formats, so measured and drawn text
 * agree.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
    using System;
    using System.Xml;
    using System.Drawing;

    class BlockTextVariable : BlockBase
    {
        /// <summary>
        /// Set by ProcessAsFirstElement. When true, GetData searches from the current row without
        /// first advancing the index.
        /// </summary>
        private bool firstDataIteration;

        private static Pen whiteThinPen = new Pen(Color.White, 0);

        public override BlockType Type { get { return BlockType.TextVariable; } }

        public new void Dispose()
        {
            base.Dispose();
        }

        public override bool Initialize(XmlNode xmlBlockDef)
        {
            // call base class

            bool retVal = base.Initialize(xmlBlockDef);

            // A template without a font gets 10-point Arial, so measuring and drawing never see a
            // null Font.
            if (this.Font == null)
            {
                this.Font = new Font("Arial", 10);
            }

            return retVal;
        }

        /// <summary>
        /// Returns true, and stores the flag, only for a next-element block bound to
        /// UsedDataElementValRef whose parsed table equals tableName, and only when firstElement is
        /// true. Every earlier exit returns false and leaves the stored flag unchanged.
        /// </summary>
        public override bool ProcessAsFirstElement(string tableName, bool firstElement)
        {
            // -------------------------------
            // UseNextDataElement special
            // -------------------------------
            // first check it is UseNextDataElement block

            if (this.UseNextDataElement == false)
                return false;

            // then check bind value is an element

            if (this.ValRef != UsedDataElementValRef)
                return false;

            // valref points to ELEMENT
            string tbl;
            string col;

            if (ParseValRef(UsedDataElementValRef, out tbl, out col) == false) 
                return false;

            // process this call only if tag table matches with this press

            if (tableName != tbl)
                return false;

            this.firstDataIteration = firstElement;
            return firstElement;
        }

        public override RectangleF GetDrawingSize(ref Graphics gr, RectangleF childBlocksSize, bool clippedByParent, out bool outOfDrawingArea)
        {
            outOfDrawingArea = false;
            string text;

            // get base rectangle

            RectangleF rect = base.GetDrawingSize(ref gr, childBlocksSize, clippedByParent, out outOfDrawingArea);
            SizeF textRect = SizeF.Empty; 

            // The first base call sizes the block from its template position; that rectangle is
            // the result when there is no data.
            if (this.GetData(out text) == true)
            {
                // Empty text is replaced by one space, so the measurement still yields a line
                // height rather than zero.
                if (text == string.Empty) 
                {
                    text = " ";
                }

                StringFormat format = new StringFormat();

                if (this.WrapText == false) 
                {
                    format.FormatFlags |= StringFormatFlags.NoWrap;
                }

                if (this.VerticalText == true) 
                {
                    format.FormatFlags |= StringFormatFlags.DirectionVertical;
                }

                switch(this.FontAlign) 
                {
                    case AlignType.Center:
                        format.Alignment = StringAlignment.Center;
                        break;

                    case AlignType.Right:
                        format.Alignment = StringAlignment.Far;
                        break;
                }

                // Gather scaled font

                float size = Font.Size;

                // Only scalable text follows ScalingFactor: a 10-point font with factor 1.5 is
                // measured at 15 points.
                if (ScalingFactor != 1)
                {
                    if (ScalableText == true)
                    {
                        size = size * (float)ScalingFactor;
                    }
                }

                Font f = new Font(Font.FontFamily, size, Font.Style);

                // get "draw" rect

                RectangleF drawRect = rect;

                // With AutosizeX the measuring width is the parent region width plus one instead
                // of the template width, so the text can widen the block.
                if (AutosizeX == true)
                {
                    drawRect.Width = childBlocksSize.Width + 1;    // here will be the calculated size
                }

                // MeasureString takes the layout width as an int here, so a fractional width is
                // truncated.
                textRect = gr.MeasureString(text, f, (int)drawRect.Width, format);

                f.Dispose();
                format.Dispose();

                // The measured size is written back into position, and the second base call then
                // builds the rectangle from it.
                if (this.AutosizeX == true)
                {
                    if (this.UseFixedCoordinatesDX == false)
                    {
                        // Measured width becomes a percentage of the region: 120 of 400 gives 30.
                        // A zero-width region gives 1.
                        this.position.Width = childBlocksSize.Width != 0 ? ((textRect.Width / childBlocksSize.Width) * 100) : 1;
                    }
                    else
                    {
                        this.position.Width = textRect.Width;
                    }
                }

                if (this.AutosizeY == true)
                {
                    if (this.UseFixedCoordinatesDY == false)
                    {
                        this.position.Height = childBlocksSize.Height != 0 ? ((textRect.Height / childBlocksSize.Height) * 100) : 1;
                    }
                    else
                    {
                        this.position.Height = textRect.Height;
                    }
                }

                // get rectangle according to letter size !

                rect = base.GetDrawingSize(ref gr, childBlocksSize, clippedByParent, out outOfDrawingArea);
            }
            else
            {
                // no data

                if (this.AutosizeY == true)
                {
                    // With no data, an auto-height block collapses to zero height and takes no
                    // space.
                    rect.Height = 0;
                }
            }

            return rect;
        }

        public override void DrawBlock(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
        {
            DoDraw(ref gr, rectDrawRegion, offset);
        }

        /// <summary>
        /// Text blocks accept no child blocks.
        /// </summary>
        public override bool AddChildBlock(IXmlPenBlock block)
        {
            return false;
        }

        /// <summary>
        /// Sizing runs between StartSizeCalculation and StopSizeCalculation, clipped by the parent,
        /// and the offset is added afterwards. The border is drawn whether or not data was found.
        /// </summary>
        protected void DoDraw(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
        {
            SolidBrush brush = new SolidBrush(color);
            StartSizeCalculation();
            bool outOfDrawingArea;
            RectangleF rectDraw = GetDrawingSize(ref gr, rectDrawRegion, true, out outOfDrawingArea);
            StopSizeCalculation();
            rectDraw.X += offset.X;
            rectDraw.Y += offset.Y;

            string text;

            // Like the call inside GetDrawingSize, this GetData call runs the row-index steps
            // again for a row-stepping block.
            if (this.GetData(out text) == true)
            {
                // Gather StringFormat

                if (text == string.Empty)
                {
                    text = " ";
                }

                StringFormat format = new StringFormat();

                if (this.WrapText == false)
                {
                    format.FormatFlags |= StringFormatFlags.NoWrap;
                }

                if (VerticalText == true)
                {
                    format.FormatFlags |= StringFormatFlags.DirectionVertical;
                }

                switch (FontAlign)
                {
                    case AlignType.Center:
                        format.Alignment = StringAlignment.Center;
                        break;

                    case AlignType.Right:
                        format.Alignment = StringAlignment.Far;
                        break;
                }

                // Gather scaled font

                float size = Font.Size;

                if (ScalingFactor != 1)
                {
                    if (ScalableText == true)
                    {
                        size = size * (float)ScalingFactor;
                    }
                }

                Font f = new Font(Font.FontFamily, size, Font.Style);

                // show field if has data
                gr.DrawString(text, f, brush, rectDraw, format);
                DrawDummyLine(gr, rectDraw.X, rectDraw.Y);
                f.Dispose();
                format.Dispose();
            }

            // show borders if present

            DoDrawBorder(ref gr, rectDraw, rectDrawRegion);

            brush.Dispose();

        }

        private static void DrawDummyLine(Graphics gr, float x, float y)
        {
        }

        /// <summary>
        /// Returns false, with text left empty, when the bound value cannot be read from the data
        /// set or converted to a string.
        /// </summary>
        private bool GetData(out string text)
        {
            text = string.Empty;

            object dataObject;

            // if its table & col we drawing next data element from the content
            string tableName = string.Empty;

            bool iterateUntillNextDataElementRowIndexChange = false;

            // Row stepping applies only when the block uses the next data element, is bound to
            // UsedDataElementValRef, and that reference parses into a table and column.
            if (UseNextDataElement == true)
            {
                // check if refers to UsedDataElementValRef

                if (ValRef == UsedDataElementValRef)
                {
                    string colName;

                    if (ParseValRef(this.UsedDataElementValRef, out tableName, out colName) == true)
                    {
                        iterateUntillNextDataElementRowIndexChange = true;
                    }
                }
            }

            // first set the row number for element
            if (iterateUntillNextDataElementRowIndexChange == true)
            {
                // set next row
                if (this.firstDataIteration == true)
                {
                    // On the first pass the index is only searched from where it stands; later
                    // passes advance it before searching.
                    this.SearchNextDataElement(tableName);
                }
                else
                {
                    this.SetNextDataElementIndex(tableName);
                    this.SearchNextDataElement(tableName);
                }
            }

            if (GetDataFromDataSet(ValRef, out dataObject) == false)
            {
                return false;
            }

            bool convertedToText =  false;

            try
            {
                // A DBNull value becomes an empty string here, which both callers then turn into a
                // single space.
                text = Convert.ToString(dataObject);
                convertedToText = true;
            }
            catch 
            {
            }

            return convertedToText;
        }
    }

}
