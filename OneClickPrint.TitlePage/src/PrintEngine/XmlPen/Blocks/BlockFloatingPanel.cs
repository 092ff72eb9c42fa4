/*
 * Lays out and draws a rectangular print block that fills its area with a color, draws a border
 * and hosts child blocks. Initialize reads horizontal and vertical docking from the template's
 * Coordinates node, GetDrawingSize measures the block and DrawBlock paints it. Measuring and
 * drawing both pick a mode from the child count. With one child the panel sizes itself around that
 * child. With two floating-panel children, the most AddChildBlock admits, it places left-docked,
 * then right-docked, then fill-docked children inside a shrinking free area. Drawing repeats that
 * layout pass from its own region instead of reusing measured rectangles.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Xml;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Trace;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen.Blocks
{
    /// <summary>
    /// Container block whose child rules and layout depend on the DockingType and
    /// VerticalDockingType of itself and of its children.
    /// </summary>
    internal class BlockFloatingPanel : BlockBase
    {
        #region Constructors
        //************************************************************

        internal BlockFloatingPanel()
            : base()
        {
            // The same defaults the docking parsers fall back to when the template gives no value
            // or one that cannot be parsed.
            this.DockingType = EnumDockingType.Left;
            this.VerticalDockingType = EnumVerticalDockingType.Normal;
        }

        #endregion // Constructors

        #region Properties and Indexers
        //************************************************************

        public override BlockType Type
        {
            get
            {
                // Parent floating panels check this value in AddChildBlock to decide whether a
                // second child may be added.
                return BlockType.FloatingPanel;
            }
        }

        /// <summary>
        /// Read by a parent floating panel to sort this block into its left, right or fill pass; it
        /// also decides in PrivateExecuteResizing whether this panel's own rectangle is
        /// right-aligned.
        /// </summary>
        public EnumDockingType DockingType { get; private set; }

        /// <summary>
        /// Only Bottom changes anything: the parent's draw pass then moves this block's rectangle
        /// so its bottom meets the bottom of the parent's region.
        /// </summary>
        public EnumVerticalDockingType VerticalDockingType { get; private set; }

        #endregion // Properties and Indexers

        #region Methods
        //************************************************************

        public new void Dispose()
        {
            // Declared with new, so it hides rather than overrides the base method, and it adds
            // nothing of its own.
            base.Dispose();
        }

        public override bool Initialize(XmlNode xmlBlockDef)
        {
            bool retVal = false;

            retVal = base.Initialize(xmlBlockDef);

            // An autosizing panel with no width from the template gets a starting width of 100 and
            // stops treating its width as a fixed coordinate.
            if ((this.AutosizeX) && (this.position.Width == 0))
            {
                this.position.Width = 100;
                this.UseFixedCoordinatesDX = false;
            }

            // Docking attributes are optional; without a Coordinates node the constructor's Left
            // and Normal defaults stay.
            XmlNode xmlCoordinatesNode = XmlPenTemplateLoader.GetNode("Parameters/Coordinates", xmlBlockDef);
            if (xmlCoordinatesNode != null)
            {
                string strDockingType = XmlPenTemplateLoader.GetAttribute(xmlCoordinatesNode, "docking", string.Empty);
                this.PrivateInitDockingType(strDockingType);

                strDockingType = XmlPenTemplateLoader.GetAttribute(xmlCoordinatesNode, "verticaldocking", string.Empty);
                this.PrivateInitVerticalDockingType(strDockingType);
            }

            // Returns the base initialization result; docking parsing never changes it, since
            // unreadable values are ignored.
            return retVal;
        }

        public override RectangleF GetDrawingSize(ref Graphics gr, RectangleF childBlocksSize,
                                                      bool bClippedByParent, out bool bOutOfDrawingArea)
        {
            ArrayList arrChildRects = null;
            RectangleF retVal = RectangleF.Empty;

            // The per-child rectangles are computed but dropped; only the panel's rectangle is
            // returned, and bOutOfDrawingArea is what a parent panel receives as its overflow
            // signal.
            retVal = this.PrivateGetRectangle(ref arrChildRects, ref gr, childBlocksSize,
                                               bClippedByParent, out bOutOfDrawingArea);

            return retVal;
        }

        public override void DrawBlock(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
        {
            this.PrivateDoDraw(ref gr, rectDrawRegion, offset);
        }

        public override bool IsContainer()
        {
            return true;
        }

        public override bool AddChildBlock(IXmlPenBlock block)
        {
            bool retVal = false;

            // Group panels may never be nested here, not even as the first child.
            if (((BlockBase)block).Type == BlockType.TwoColumnGroupPanel ||
                ((BlockBase)block).Type == BlockType.GroupPanel)
            {
                return false;
            }

            // The first child may be any other block type; it is laid out by the fixed path.
            if (this.Childs.Count == 0)
            {
                retVal = base.AddChildBlock(block);
            }
            else
            {
                // A second child is accepted only when both it and the single existing child are
                // floating panels, so through this method a panel gets at most two children and
                // the floating path can cast each child to BlockFloatingPanel.
                if (((BlockBase)block).Type == BlockType.FloatingPanel)
                {
                    if ((this.Childs.Count == 1) && (((BlockBase)this.Childs[0]).Type == BlockType.FloatingPanel))
                    {
                        retVal = base.AddChildBlock(block);
                    }
                }
            }

            // False means the block was refused, which includes a third child or a mixed pair.
            return retVal;
        }

        #endregion // Methods

        #region Auxiliary Private Methods
        //************************************************************
        // Auxiliary Private Methods
        //************************************************************

        private void PrivateInitDockingType(string strDockingType)
        {
            // Reset first so that a missing, empty or unparsable attribute leaves Left rather than
            // an earlier value.
            this.DockingType = EnumDockingType.Left;

            if (strDockingType == null)
            {
                return;
            }
            if (strDockingType == string.Empty)
            {
                return;
            }

            try
            {
                // Case-sensitive parse; a name that matches no member throws, and the empty catch
                // keeps Left.
                this.DockingType = (EnumDockingType)Enum.Parse(typeof(EnumDockingType), strDockingType, false);
            }
            catch
            {
            }
        }

        private void PrivateInitVerticalDockingType(string strDockingType)
        {
            // Same reset-then-parse scheme as PrivateInitDockingType, defaulting to Normal.
            this.VerticalDockingType = EnumVerticalDockingType.Normal;
        
            if (strDockingType == null)
            {
                return;
            }
            if (strDockingType == string.Empty)
            {
                return;
            }

            try
            {
                this.VerticalDockingType = (EnumVerticalDockingType)Enum.Parse(typeof(EnumVerticalDockingType), strDockingType, false);
            }
            catch
            {
            }
        }

        private RectangleF PrivateGetRectangle(ref ArrayList arrChildRects, ref Graphics gr, RectangleF parentBlock, bool bClippedByParent, out bool bOutOfDrawingArea)
        {
            arrChildRects = null;
            RectangleF retVal = RectangleF.Empty;

            // The mode depends only on the child count, so PrivateDoDraw picks the same path as
            // this measuring step.
            if (this.PrivateIsFloatingLayout())
            {
                retVal = this.PrivateGetFloatingRectangle(ref arrChildRects, ref gr, parentBlock, bClippedByParent, out bOutOfDrawingArea);
            }
            else
            {
                retVal = this.PrivateGetFixedRectangle(ref arrChildRects, ref gr, parentBlock, bClippedByParent, out bOutOfDrawingArea);
            }

            return retVal;
        }

        private bool PrivateIsFloatingLayout()
        {
            bool retVal = false;

            // Zero or one child means fixed layout; two children mean floating layout.
            if (this.Childs.Count > 1)
            {
                retVal = true;
            }

            return retVal;
        }

        private RectangleF PrivateGetFixedRectangle(ref ArrayList arrChildRects, ref Graphics gr, RectangleF parentBlock, bool bClippedByParent, out bool bOutOfDrawingArea)
        {
            bool bIsStaticMode = false;
            bool bStaticSizeXManuallySet = false;
            

            arrChildRects = new ArrayList();

            RectangleF retVal = RectangleF.Empty;
            bOutOfDrawingArea = false;

            // Here bIsStaticMode is still false, so the width is stretched to the parent's right
            // edge whenever AutosizeX is set, and the out flag then comes back true.
            retVal = this.PrivateExecuteResizing(parentBlock, bIsStaticMode, out bStaticSizeXManuallySet);

            if (this.Childs.Count > 0)
            {
                BlockBase blockChild = (BlockBase)this.Childs[0];
                
                // The child is given the data set before it measures itself.
                if (this.dataSet != null)
                {
                    blockChild.InitDataSet(ref this.dataSet);
                }

                RectangleF rectBlockChild = retVal;

                if ((this.AutosizeX) && (!bStaticSizeXManuallySet))
                {
                    if (this.DockingType != EnumDockingType.Right)
                    {
                        retVal.Width += parentBlock.Right - retVal.Right;
                    }
                    else
                    {
                        retVal.X = parentBlock.X;
                        retVal.Width = parentBlock.Width;
                    }
                }

                // The child measures against this panel's rectangle; its out flag, reused as
                // bIsStaticMode, is true when the child reported that it overflowed its own area.
                RectangleF rectChild = blockChild.GetDrawingSize(ref gr, retVal, bClippedByParent, out bIsStaticMode);

                if ((this.AutosizeX) && (!bStaticSizeXManuallySet))
                {
                    retVal = rectBlockChild;

                    if (this.DockingType == EnumDockingType.Right)
                    {
                        float teste = retVal.Right - rectChild.Width;
                        rectChild.X = teste;
                    }
                }

                arrChildRects.Add(rectChild);

                // Matches the panel's bottom to the child's bottom, growing or shrinking it: panel
                // Y=0, H=50 and child bottom 70 give H=70.
                if (this.AutosizeY)
                {
                    retVal.Height += rectChild.Bottom - retVal.Bottom;
                }

                // The child also counts as overflowing when it reaches past the panel's right
                // edge, or past its left edge for a right-docked panel.
                if (this.AutosizeX)
                {
                    if (this.DockingType != EnumDockingType.Right)
                    {
                        if (retVal.Right < rectChild.Right)
                            bIsStaticMode = true;
                    }
                    else
                    {
                        if (retVal.X > rectChild.X)
                            bIsStaticMode = true;
                    }
                }

                // On overflow the panel widens to cover the child unless the parent clips it, and
                // the overflow is reported upward only when the width did not come from
                // autosizing.
                if ((bIsStaticMode) && (this.AutosizeX))
                {
                    if (!bClippedByParent)
                    {
                       if (this.DockingType != EnumDockingType.Right)
                       {
                           retVal.Width += rectChild.Right - retVal.Right;
                       }
                       else
                       {
                           retVal.X = rectChild.X;
                           retVal.Width = rectChild.Width;
                       }
                    }

                    if (!bStaticSizeXManuallySet)
                    {
                        bOutOfDrawingArea = true;
                    }
                }
                else
                {
                    // With an autosized width and no overflow, the panel shrinks to the child:
                    // X=0, W=200 and child Right=120 give W=120. A right-docked panel takes the
                    // child's width instead and keeps its right edge.
                    if (bStaticSizeXManuallySet)
                    {
                        if (this.DockingType != EnumDockingType.Right)
                        { 
                            retVal.Width -= retVal.Right - rectChild.Right;
                        }
                        else
                        {
                            retVal.X = retVal.Right - rectChild.Width;
                            retVal.Width = rectChild.Width;
                        }
                    }
                }                
            }

            // Apart from the child, the result is also flagged when it leaves the region that the
            // panel's own position describes inside the parent.
            RectangleF rectDraw = this.ProtectedRecalculateDrawingRegion(this.position, parentBlock, false);
            if (!rectDraw.Contains(retVal))
            {
                bOutOfDrawingArea = true;
            }

            return retVal;
        }

        private RectangleF PrivateGetFloatingRectangle(ref ArrayList arrChildRects, ref Graphics gr, RectangleF parentBlock, bool bClippedByParent, out bool bOutOfDrawingArea)
        {
            RectangleF retVal = RectangleF.Empty;
            bool bStaticSizeXManuallySet = false;

            arrChildRects = new ArrayList();

            // retVal keeps the panel's full area and is passed by value as the reference, while
            // localChildsRect is the free area that each docked child consumes.
            retVal = this.PrivateExecuteResizing(parentBlock, false, out bStaticSizeXManuallySet);
            bOutOfDrawingArea = false;

            RectangleF localChildsRect = retVal;

            ArrayList arrChildsFill = new ArrayList();
            ArrayList arrChildsLeft = new ArrayList();
            ArrayList arrChildsRight = new ArrayList();

            // Children are split by docking; a value other than Left, Right or Fill puts a child
            // in no list, so it is neither measured nor placed.
            for (int i = 0; i < this.Childs.Count; i++)
            {
                BlockFloatingPanel block = (BlockFloatingPanel)this.Childs[i];

                switch (block.DockingType)
                { 
                    case EnumDockingType.Left:
                        arrChildsLeft.Add(block);
                        break;

                    case EnumDockingType.Right:
                        arrChildsRight.Add(block);
                        break;

                    case EnumDockingType.Fill:
                        arrChildsFill.Add(block);
                        break;
                }
            }

            BlockFloatingPanel[] childBlocksFill = (BlockFloatingPanel[])arrChildsFill.ToArray(typeof(BlockFloatingPanel));
            BlockFloatingPanel[] childBlocksLeft = (BlockFloatingPanel[])arrChildsLeft.ToArray(typeof(BlockFloatingPanel));
            BlockFloatingPanel[] childBlocksRight = (BlockFloatingPanel[])arrChildsRight.ToArray(typeof(BlockFloatingPanel));

            // Order matters: right children are placed in the space the left ones left free, and
            // fill children are trimmed against the first rectangle already placed.
            PrivateProcessChildLayout(ref gr, ref arrChildRects, childBlocksLeft, childBlocksRight, childBlocksFill, EnumDockingType.Left, ref localChildsRect, retVal, bStaticSizeXManuallySet);
            PrivateProcessChildLayout(ref gr, ref arrChildRects, childBlocksLeft, childBlocksRight, childBlocksFill, EnumDockingType.Right, ref localChildsRect, retVal, bStaticSizeXManuallySet);
            PrivateProcessChildLayout(ref gr, ref arrChildRects, childBlocksLeft, childBlocksRight, childBlocksFill, EnumDockingType.Fill, ref localChildsRect, retVal, bStaticSizeXManuallySet);

            // The union of all placed child rectangles is the area the panel has to cover.
            RectangleF rectChildsUnion = (RectangleF)arrChildRects[0];
            for (int i = 1; i < arrChildRects.Count; i++)
            {
                rectChildsUnion = RectangleF.Union(rectChildsUnion, (RectangleF)arrChildRects[i]);
            }

            // The vertical size follows the children exactly, including their top edge.
            if (this.AutosizeY)
            {
                retVal.Height = rectChildsUnion.Height;
                retVal.Y = rectChildsUnion.Y;
            }

            bool bIsStaticMode = false;
            // Any child outside the panel's area counts as overflow here, not just one past the
            // right edge as in fixed layout.
            if (this.AutosizeX)
            {
                if (!retVal.Contains(rectChildsUnion))
                {
                    bIsStaticMode = true;
                }
            }

            // Overflow widens only the right side, and only when the parent does not clip the
            // panel; with an autosized width and no overflow, the panel snaps to the union's
            // horizontal extent.
            if ((bIsStaticMode) && (this.AutosizeX))
            {
                if (!bClippedByParent)
                {
                    retVal.Width += rectChildsUnion.Right - retVal.Right;
                }
                           
                if (!bStaticSizeXManuallySet)
                {
                    bOutOfDrawingArea = true;
                }
            }
            else
            {
                if (bStaticSizeXManuallySet)
                {
                    retVal.X = rectChildsUnion.X;
                    retVal.Width = rectChildsUnion.Width;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Bottom docking with reference Y=0, H=200 and child H=50 gives child Y=150; other values
        /// leave the rectangle as it was laid out.
        /// </summary>
        private void PrivateProcessVerticalDocking(BlockFloatingPanel block,
                                                   ref RectangleF rectBlock, RectangleF rectBlockRef)
        {
            if (block.VerticalDockingType == EnumVerticalDockingType.Bottom)
            {
                rectBlock.Y = rectBlockRef.Bottom - rectBlock.Height;
            }
        }

        private void PrivateProcessChildLayout(ref Graphics gr, ref ArrayList arrChildRects,
                                               BlockFloatingPanel[] blocksDockingLeft, BlockFloatingPanel[] blocksDockingRight,
                                               BlockFloatingPanel[] blocksDockingFill, EnumDockingType dockingType,
                                               ref RectangleF rectBlock, RectangleF rectBlockRef, bool bAllowAutosize)
        {
            // Selects the docking group this pass handles. rectBlock is the free area, shared
            // across passes by reference, while rectBlockRef is a per-pass copy that each placed
            // child also shrinks.
            BlockFloatingPanel[] blocksDockingTmp = null;

            if (dockingType == EnumDockingType.Fill)
            {
                blocksDockingTmp = blocksDockingFill;
            }
            if (dockingType == EnumDockingType.Left)
            {
                blocksDockingTmp = blocksDockingLeft;
            }
            if (dockingType == EnumDockingType.Right)
            {
                blocksDockingTmp = blocksDockingRight;
            }

            foreach (BlockFloatingPanel block in blocksDockingTmp)
            {
                if (block != null)
                {
                    if (this.dataSet != null)
                    {
                        block.InitDataSet(ref this.dataSet);
                    }

                    bool autosizeChanged = false;
                    RectangleF rectChild = RectangleF.Empty;     

                    // A fill child measures in the reference area trimmed against the first
                    // rectangle in the list and is told it is clipped; left and right children
                    // measure in the whole reference area and are not clipped.
                    if (block.DockingType == EnumDockingType.Fill)
                    {
                        RectangleF rectForDrawing = rectBlockRef;

                        if (arrChildRects.Count > 0)
                        {
                            RectangleF rectDockLeft = (RectangleF)arrChildRects[0];
                            this.PrivateSetFillRect(ref rectForDrawing, rectDockLeft, block);
                        }
                        rectChild = block.GetDrawingSize(ref gr, rectForDrawing, true, out autosizeChanged);
                    }
                    else
                    {
                        rectChild = block.GetDrawingSize(ref gr, rectBlockRef, false, out autosizeChanged);
                    }

                    // A left child goes to the free area's left edge, and its width is removed
                    // from both areas: free X=0, W=300 and child W=100 give child X=0, free X=100,
                    // W=200. When autosizing is allowed, the free area first grows to reach the
                    // child's right edge.
                    if (block.DockingType == EnumDockingType.Left)
                    {                        
                        if ((rectBlock.Right < rectChild.Right) && (bAllowAutosize))
                        {
                            rectBlock.Width = rectChild.Right - rectBlock.X;                            
                        }

                        // Copy of the reference taken before this child consumes it, for the trial
                        // right-hand layout below.
                        RectangleF rectBlockRefLeft = rectBlockRef;

                        rectChild.X = rectBlock.X;

                        rectBlock.X = rectBlock.X + rectChild.Width;
                        rectBlock.Width = rectBlock.Width - rectChild.Width;

                        rectBlockRef.X = rectBlockRef.X + rectChild.Width;
                        rectBlockRef.Width = rectBlockRef.Width - rectChild.Width;

                        // When the left child overflowed, the right children are laid out on a
                        // scratch list and a copy of the free area. If any of them intersects this
                        // child, the free area's top moves to the child's bottom so later children
                        // sit below it.
                        if (autosizeChanged)
                        {
                            bool bIntersectionFound = false;

                            ArrayList arrChildRectsDockRight = new ArrayList();

                            RectangleF rectBlockTmp = rectBlock;

                            // This nested call handles only the Right group, which makes no nested
                            // call of its own, so the recursion stops after one level; the right
                            // children are measured an extra time.
                            PrivateProcessChildLayout(ref gr, ref arrChildRectsDockRight, 
                                                        blocksDockingLeft, blocksDockingRight, blocksDockingFill, 
                                                        EnumDockingType.Right,
                                                        ref rectBlockTmp, rectBlockRefLeft, bAllowAutosize);

                            for (int i = 0; i < arrChildRectsDockRight.Count; i++)
                            {
                                rectBlockTmp = (RectangleF)arrChildRectsDockRight[i];

                                if (rectChild.IntersectsWith(rectBlockTmp))
                                {
                                    bIntersectionFound = true;
                                    break;
                                }
                            }

                            if (bIntersectionFound)
                            {
                                rectBlock.Y = rectChild.Bottom;
                            }                        
                        }
                    }

                    // A right child goes against the free area's right edge, at its top, which may
                    // have moved down after a left overflow: free X=100, W=200 and child W=80 give
                    // child X=220, free W=120. When allowed, the free area first extends left to
                    // the child's X.
                    if (block.DockingType == EnumDockingType.Right)
                    {
                        if ((rectBlock.X > rectChild.X) && (bAllowAutosize))
                        {
                            rectBlock.Width = rectBlock.Width + (rectBlock.X - rectChild.X);
                            rectBlock.X = rectChild.X;
                        }

                        rectChild.X = rectBlock.Right - rectChild.Width;
                        rectChild.Y = rectBlock.Y;

                        rectBlock.Width = rectBlock.Width - rectChild.Width;

                        rectBlockRef.Width = rectBlockRef.Width - rectChild.Width;
                    }

                    // A fill child keeps its measured position and consumes no width; it can only
                    // extend the free area to the left.
                    if (block.DockingType == EnumDockingType.Fill)
                    {
                        if ((rectBlock.X > rectChild.X) && (bAllowAutosize))
                        {
                            rectBlock.Width = rectBlock.Width + (rectBlock.X - rectChild.X);
                            rectBlock.X = rectChild.X;
                        }
                    }

                    // One rectangle per non-null block, in array order; the draw pass relies on
                    // this to find each block's rectangle by index.
                    arrChildRects.Add(rectChild);
                }
            }
        }

        /// <summary>
        /// Trims the fill area against one docked rectangle. If any child is left-docked the area
        /// shifts to start at dockRect's right edge, and if any is right-docked it is cut to end at
        /// dockRect's left edge. Further children with the same docking change nothing more.
        /// </summary>
        private void PrivateSetFillRect(ref RectangleF rectForDrawing, RectangleF dockRect, BlockFloatingPanel block)
        {
            BlockFloatingPanel blockTmp = null;

            for(int i=0; i < this.Childs.Count; i++)
            {
                blockTmp = (BlockFloatingPanel)this.Childs[i];

                if (blockTmp != null)
                {
                    if (blockTmp.DockingType == EnumDockingType.Left)
                    {
                        if (rectForDrawing.X < dockRect.Right)
                        {
                            rectForDrawing.X = dockRect.Right;
                            rectForDrawing.Width = rectForDrawing.Right - dockRect.Right;
                        }
                    }

                    if (blockTmp.DockingType == EnumDockingType.Right)
                    {
                        if (dockRect.X > rectForDrawing.X)
                        {
                            rectForDrawing.Width = dockRect.X - rectForDrawing.X;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the panel's starting rectangle inside rectParentBlock from its template position,
        /// moving a right-docked panel so its right edge meets the parent's. With AutosizeX the
        /// width stretches to the parent's right edge unless bStaticMode is set and the template
        /// width is positive. The out flag is true when the width was stretched or for a Fill panel
        /// with AutosizeX, and false without AutosizeX.
        /// </summary>
        private RectangleF PrivateExecuteResizing(RectangleF rectParentBlock,
                                                     bool bStaticMode, out bool bAllowAutosize)
        {
            RectangleF retVal = RectangleF.Empty;

            bool bIsDynamicMode = true;
            bAllowAutosize = true;

            if ((this.position.Width > 0) && (bStaticMode))
            {
                bIsDynamicMode = false;
            }

            retVal = this.ProtectedRecalculateDrawingRegion(this.position, rectParentBlock, false);

            if (this.DockingType == EnumDockingType.Right)
            {
                retVal.X = rectParentBlock.Right - retVal.Width;
            }

            if (this.AutosizeX)
            {
                if (bIsDynamicMode)
                {
                    retVal.Width = rectParentBlock.Right - retVal.Left;
                }
                else
                {
                    bAllowAutosize = false;
                }
                
                if (this.DockingType == EnumDockingType.Fill)
                {
                    bAllowAutosize = true;
                }
            }
            else
            {
                bAllowAutosize = false;
            }

            // The height runs to the parent's bottom: parent Y=10, H=100 and panel Y=30 give H=80.
            if (this.AutosizeY)
            {
                retVal.Height = rectParentBlock.Height - (retVal.Y - rectParentBlock.Y);
            }

            return retVal;
        }

        private void PrivateDoDraw(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
        {
            RectangleF rectActDrawRegion;

            using (SolidBrush br = new SolidBrush(this.Color))
            {
                // The offset moves the top-left corner while width and height shrink by the same
                // amount, so the far edges stay put: X=10, W=100 with offset X=5 give X=15, W=95.
                rectDrawRegion.X += offset.X;
                rectDrawRegion.Y += offset.Y;

                rectDrawRegion.Height = rectDrawRegion.Height - offset.Y;
                rectDrawRegion.Width = rectDrawRegion.Width - offset.X;

                rectActDrawRegion = rectDrawRegion;

                // Background first, then border, then children, so the children paint over the
                // panel.
                gr.FillRectangle(br, rectActDrawRegion);
                this.ProtectedDoDrawBorder(ref gr, rectActDrawRegion, rectDrawRegion);
            }

            if (this.PrivateIsFloatingLayout())
            {
                this.PrivateDoDrawFloatChilds(ref gr, rectActDrawRegion);
            }
            else
            {
                this.PrivateDoDrawFixedChild(ref gr, rectActDrawRegion);
            }
        }

        private void PrivateDoDrawFloatChilds(ref Graphics gr, RectangleF rectDrawRegion)
        {
            RectangleF retVal = RectangleF.Empty;
            bool bStaticSizeXManuallySet = false;

            // Only the out flag is used here; as in measuring, it decides whether docked children
            // may widen the free area.
            retVal = this.PrivateExecuteResizing(rectDrawRegion, false, out bStaticSizeXManuallySet);

            ArrayList arrChildRects = new ArrayList();

            // The whole draw region stays fixed as the reference and as the target for bottom
            // docking, while rectDrawRegion itself becomes the free area that each pass consumes.
            RectangleF localChildsRect = rectDrawRegion;

            ArrayList arrChildsFill = new ArrayList();
            ArrayList arrChildsLeft = new ArrayList();
            ArrayList arrChildsRight = new ArrayList();

            for (int i = 0; i < this.Childs.Count; i++)
            {
                BlockFloatingPanel block = (BlockFloatingPanel)this.Childs[i];

                switch (block.DockingType)
                {
                    case EnumDockingType.Left:
                        arrChildsLeft.Add(block);
                        break;

                    case EnumDockingType.Right:
                        arrChildsRight.Add(block);
                        break;

                    case EnumDockingType.Fill:
                        arrChildsFill.Add(block);
                        break;
                }
            }

            BlockFloatingPanel[] childBlocksFill = (BlockFloatingPanel[])arrChildsFill.ToArray(typeof(BlockFloatingPanel));
            BlockFloatingPanel[] childBlocksLeft = (BlockFloatingPanel[])arrChildsLeft.ToArray(typeof(BlockFloatingPanel));
            BlockFloatingPanel[] childBlocksRight = (BlockFloatingPanel[])arrChildsRight.ToArray(typeof(BlockFloatingPanel));

            this.PrivateProcessChildLayout(ref gr, ref arrChildRects, childBlocksLeft, childBlocksRight, childBlocksFill, EnumDockingType.Left, ref rectDrawRegion, localChildsRect, bStaticSizeXManuallySet);

            // Left rectangles fill the list from index 0 in the same order as childBlocksLeft,
            // because the layout pass appends one for each non-null block.
            int i1 = 0;
            foreach (BlockFloatingPanel block in childBlocksLeft)
            {
                if (block != null)
                {
                    if (this.dataSet != null)
                    {
                        block.InitDataSet(ref this.dataSet);
                    }

                    RectangleF childRect = (RectangleF)arrChildRects[i1++];
                    this.PrivateProcessVerticalDocking(block, ref childRect, localChildsRect);
                    block.DrawBlock(ref gr, childRect, new PointF(0, 0));
                }
            }

            // Left rectangles are set aside and the list is emptied, so the right pass writes its
            // rectangles from index 0.
            ArrayList arrDockRects = new ArrayList(arrChildRects);
            arrChildRects.Clear();

            this.PrivateProcessChildLayout(ref gr, ref arrChildRects, childBlocksLeft, childBlocksRight, childBlocksFill, EnumDockingType.Right, ref rectDrawRegion, localChildsRect, bStaticSizeXManuallySet);

            i1 = 0;
            foreach (BlockFloatingPanel block in childBlocksRight)
            {
                if (block != null)
                {
                    if (this.dataSet != null)
                    {
                        block.InitDataSet(ref this.dataSet);
                    }

                    RectangleF childRect = (RectangleF)arrChildRects[i1++];
                    this.PrivateProcessVerticalDocking(block, ref childRect, localChildsRect);
                    block.DrawBlock(ref gr, childRect, new PointF(0, 0));
                }
            }

            // The list is refilled with the left and then the right rectangles, so the fill pass
            // trims against its first entry as in measuring and appends the fill rectangles after
            // them.
            arrDockRects.AddRange(arrChildRects);
            arrChildRects.Clear();
            arrChildRects.AddRange(arrDockRects);

            this.PrivateProcessChildLayout(ref gr, ref arrChildRects, childBlocksLeft, childBlocksRight, childBlocksFill, EnumDockingType.Fill, ref rectDrawRegion, localChildsRect, bStaticSizeXManuallySet);

            i1 = arrDockRects.Count;
            foreach (BlockFloatingPanel block in childBlocksFill)
            {
                if (block != null)
                {
                    if (this.dataSet != null)
                    {
                        block.InitDataSet(ref this.dataSet);
                    }

                    RectangleF childRect = (RectangleF)arrChildRects[i1++];
                    this.PrivateProcessVerticalDocking(block, ref childRect, localChildsRect);
                    block.DrawBlock(ref gr, childRect, new PointF(0, 0));
                }
            }
        }

        /// <summary>
        /// The single child draws in the panel's whole adjusted region, not in a rectangle taken
        /// from measuring.
        /// </summary>
        private void PrivateDoDrawFixedChild(ref Graphics gr, RectangleF rectDrawRegion)
        {
            if (this.Childs.Count > 0)
            {
                BlockBase blockChild = (BlockBase)this.Childs[0];

                blockChild.DrawBlock(ref gr, rectDrawRegion, new PointF(0, 0));
            }
        }

        #endregion // Auxiliary Private Methods
    }
}
