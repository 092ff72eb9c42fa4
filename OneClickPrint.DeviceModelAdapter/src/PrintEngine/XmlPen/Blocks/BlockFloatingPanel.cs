/*
 * Lays out and paints a rectangular panel block of an XML-driven print template. The panel holds
 * either one child block or, through AddChildBlock, up to two child floating panels docked left,
 * right or fill. Initialize reads the panel's horizontal and vertical docking from the template's
 * Coordinates node. GetDrawingSize measures the panel, and DrawBlock fills its background, draws
 * its border and then its children. With one child the panel sizes itself around that child (fixed
 * layout); with more than one, measuring and drawing both run left, right and fill passes of
 * ProcessChildLayout that share and shrink a free-space rectangle (floating layout).
 */
using System;
using System.Collections;
using System.Drawing;
using System.Xml;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
    internal class BlockFloatingPanel : BlockBase
    {
        /// <summary>
        /// Horizontal docking; stays Left unless Initialize parses another value from the template.
        /// Right docking right-aligns this panel in its parent, and the value also selects the pass
        /// in which a parent panel lays this panel out.
        /// </summary>
        private DockingType dockingType = DockingType.Left;

        /// <summary>
        /// Vertical docking; Bottom makes a parent panel align this panel's bottom with the
        /// parent's drawing region when drawing, while Normal keeps the laid-out Y.
        /// </summary>
        private VerticalDockingType verticalDockingType = VerticalDockingType.Normal;

        /// <summary>
        /// AddChildBlock checks this value when deciding whether a second child is allowed.
        /// </summary>
        public override BlockType Type
        {
            get
            {
                return BlockType.FloatingPanel;
            }
        }

        public DockingType DockingType
        {
            get
            {
                return this.dockingType;
            }
        }

        public VerticalDockingType VerticalDockingType
        {
            get
            {
                return this.verticalDockingType;
            }
        }

        /// <summary>
        /// Hides rather than overrides the base Dispose, so it runs only through a
        /// BlockFloatingPanel-typed reference; it only forwards to the base.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
        }

        public override bool Initialize(XmlNode xmlBlockDef)
        {
            bool retVal = base.Initialize(xmlBlockDef);
            // When autosizing horizontally with no configured width, a width of 100 is set and
            // UseFixedCoordinatesDX is cleared.
            if (this.AutosizeX && this.position.Width == 0f)
            {
                this.position.Width = 100f;
                this.UseFixedCoordinatesDX = false;
            }
            // Without a Coordinates node the docking fields keep their current values and the base
            // result is returned.
            XmlNode xmlCoordinatesNode = XmlPenTemplateLoader.GetNode("Parameters/Coordinates", xmlBlockDef);
            if (xmlCoordinatesNode == null)
            {
                return retVal;
            }
            // A missing attribute yields an empty string, which each Init method maps to its
            // default; the same variable is reused for the verticaldocking text.
            string strDockingType = XmlPenTemplateLoader.GetAttribute(xmlCoordinatesNode, "docking", string.Empty);
            this.InitDockingType(strDockingType);
            strDockingType = XmlPenTemplateLoader.GetAttribute(xmlCoordinatesNode, "verticaldocking", string.Empty);
            this.InitVerticalDockingType(strDockingType);
            return retVal;
        }

        /// <summary>
        /// Measures the panel with childBlocksSize as the parent area. The per-child rectangles
        /// computed along the way are discarded, and outOfDrawingArea reports whether the result
        /// spills beyond the allowed region.
        /// </summary>
        public override RectangleF GetDrawingSize(ref Graphics gr, RectangleF childBlocksSize, bool clippedByParent, out bool outOfDrawingArea)
        {
            ArrayList arrChildRects = null;
            RectangleF retVal = this.GetRectangle(ref arrChildRects, ref gr, childBlocksSize, clippedByParent, out outOfDrawingArea);
            return retVal;
        }

        public override void DrawBlock(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
        {
            this.DoDraw(ref gr, rectDrawRegion, offset);
        }

        public override bool IsContainer()
        {
            return true;
        }

        /// <summary>
        /// Group panels of either kind are always refused. The first child may be any other block,
        /// but a second is accepted only when both it and the existing child are floating panels,
        /// and a third is refused. Children added here therefore reach floating layout as exactly
        /// two BlockFloatingPanel instances. Returns the base result on acceptance, false
        /// otherwise.
        /// </summary>
        public override bool AddChildBlock(IXmlPenBlock block)
        {
            if (((BlockBase)block).Type == BlockType.TwoColumnGroupPanel || ((BlockBase)block).Type == BlockType.GroupPanel)
            {
                return false;
            }
            bool retVal = false;
            if (base.Childs.Count == 0)
            {
                retVal = base.AddChildBlock(block);
            }
            else
            {
                if (((BlockBase)block).Type != BlockType.FloatingPanel)
                {
                    return false;
                }
                if (base.Childs.Count == 1 && ((BlockBase)base.Childs[0]).Type == BlockType.FloatingPanel)
                {
                    retVal = base.AddChildBlock(block);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Bottom vertical docking moves the rectangle so its bottom meets rectBlockRef's bottom
        /// and keeps its height; for example, a reference at Y 0 with height 300 and a child of
        /// height 40 give Y 260.
        /// </summary>
        private static void ProcessVerticalDocking(BlockFloatingPanel block, ref RectangleF rectBlock, RectangleF rectBlockRef)
        {
            if (block.VerticalDockingType == VerticalDockingType.Bottom)
            {
                rectBlock.Y = rectBlockRef.Bottom - rectBlock.Height;
            }
        }

        /// <summary>
        /// Resets to Left first, so empty, unparsable or differently cased text (parsing is
        /// case-sensitive) all end as Left, and the parse exception is swallowed. Enum.Parse also
        /// accepts numeric text, which can yield a value the floating layout's switch rejects.
        /// </summary>
        private void InitDockingType(string strDockingType)
        {
            this.dockingType = DockingType.Left;
            if (string.IsNullOrEmpty(strDockingType))
            {
                return;
            }
            try
            {
                object parsedDockingType = Enum.Parse(typeof(DockingType), strDockingType, false);
                this.dockingType = (DockingType)parsedDockingType;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same scheme as InitDockingType: Normal unless the text exactly names another
        /// VerticalDockingType member or is numeric.
        /// </summary>
        private void InitVerticalDockingType(string strDockingType)
        {
            this.verticalDockingType = VerticalDockingType.Normal;
            if (string.IsNullOrEmpty(strDockingType))
            {
                return;
            }
            try
            {
                object parsedVerticalDockingType = Enum.Parse(typeof(VerticalDockingType), strDockingType, false);
                this.verticalDockingType = (VerticalDockingType)parsedVerticalDockingType;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Picks the layout by child count: floating layout for two or more children, fixed layout
        /// otherwise, including when there are no children.
        /// </summary>
        private RectangleF GetRectangle(ref ArrayList arrChildRects, ref Graphics gr, RectangleF parentBlock, bool clippedByParent, out bool outOfDrawingArea)
        {
            arrChildRects = null;
            RectangleF retVal = (this.IsFloatingLayout() ? this.GetFloatingRectangle(ref arrChildRects, ref gr, parentBlock, clippedByParent, out outOfDrawingArea) : this.GetFixedRectangle(ref arrChildRects, ref gr, parentBlock, clippedByParent, out outOfDrawingArea));
            return retVal;
        }

        private bool IsFloatingLayout()
        {
            return (base.Childs.Count > 1 ? true : false);
        }

        private RectangleF GetFixedRectangle(ref ArrayList arrChildRects, ref Graphics gr, RectangleF parentBlock, bool clippedByParent, out bool outOfDrawingArea)
        {
            bool allowAutosize;
            bool childOutOfDrawingArea;
            arrChildRects = new ArrayList();
            outOfDrawingArea = false;
            // Starts from the configured region as stretched by ExecuteResizing; allowAutosize
            // tells whether the panel may shrink or grow horizontally to its content.
            RectangleF retVal = this.ExecuteResizing(parentBlock, false, out allowAutosize);
            if (base.Childs.Count > 0)
            {
                BlockBase blockChild = (BlockBase)base.Childs[0];
                // The shared data set is handed down before measuring so that the child's size
                // reflects its data.
                if (base.dataSet != null)
                {
                    blockChild.InitDataSet(ref base.dataSet);
                }
                // Keeps the stretched rectangle so it can be restored after the child is measured
                // in a possibly widened area.
                RectangleF rectBlockChild = retVal;
                // When horizontal autosizing is requested but not allowed, the child is measured
                // in a temporarily widened area. For left and fill docking that area reaches the
                // parent's right edge; for right docking it spans the whole parent.
                if (this.AutosizeX && !allowAutosize)
                {
                    if (this.dockingType != DockingType.Right)
                    {
                        retVal.Width = retVal.Width + parentBlock.Right - retVal.Right;
                    }
                    else
                    {
                        retVal.X = parentBlock.X;
                        retVal.Width = parentBlock.Width;
                    }
                }
                RectangleF rectChild = blockChild.GetDrawingSize(ref gr, retVal, clippedByParent, out childOutOfDrawingArea);
                // Restores the panel rectangle. For right docking the child is moved so its right
                // edge meets the panel's; for example, panel right 200 and child width 40 give
                // child X 160.
                if (this.AutosizeX && !allowAutosize)
                {
                    retVal = rectBlockChild;
                    if (this.dockingType == DockingType.Right)
                    {
                        rectChild.X = rectBlockChild.Right - rectChild.Width;
                    }
                }
                arrChildRects.Add(rectChild);
                if (this.AutosizeY)
                {
                    // Moves the bottom to the child's bottom, which may grow or shrink the panel.
                    retVal.Height = retVal.Height + rectChild.Bottom - retVal.Bottom;
                }
                // A child spilling past the panel's right edge (left or fill docking) or its left
                // edge (right docking) counts as out of area, in addition to whatever the child
                // itself reported.
                if (this.AutosizeX)
                {
                    if (this.dockingType != DockingType.Right)
                    {
                        if (retVal.Right < rectChild.Right)
                        {
                            childOutOfDrawingArea = true;
                        }
                    }
                    else if (retVal.X > rectChild.X)
                    {
                        childOutOfDrawingArea = true;
                    }
                }
                // When the child fits, or horizontal autosize is off, an autosizing panel shrinks
                // to the child. Left or fill docking keeps X and moves the right edge to the
                // child's, so X 50 width 150 with child right 120 gives width 70. Right docking
                // keeps the right edge and takes the child's width.
                if (!childOutOfDrawingArea || !this.AutosizeX)
                {
                    if (allowAutosize)
                    {
                        if (this.dockingType != DockingType.Right)
                        {
                            retVal.Width = retVal.Width - (retVal.Right - rectChild.Right);
                        }
                        else
                        {
                            retVal.X = retVal.Right - rectChild.Width;
                            retVal.Width = rectChild.Width;
                        }
                    }
                }
                else
                {
                    // An overflowing child makes the panel grow to cover it unless the panel is
                    // clipped by its parent. Without autosize permission, the panel itself is
                    // flagged as out of area.
                    if (!clippedByParent)
                    {
                        if (this.dockingType != DockingType.Right)
                        {
                            retVal.Width = retVal.Width + rectChild.Right - retVal.Right;
                        }
                        else
                        {
                            retVal.X = rectChild.X;
                            retVal.Width = rectChild.Width;
                        }
                    }
                    if (!allowAutosize)
                    {
                        outOfDrawingArea = true;
                    }
                }
            }
            // Any result reaching outside the configured region, recomputed from position, is
            // reported as out of area, so growing beyond that region always sets the flag.
            RectangleF rectDraw = this.RecalculateDrawingRegion(this.position, parentBlock, false);
            if (!rectDraw.Contains(retVal))
            {
                outOfDrawingArea = true;
            }
            return retVal;
        }

        private RectangleF GetFloatingRectangle(ref ArrayList arrChildRects, ref Graphics gr, RectangleF parentBlock, bool clippedByParent, out bool outOfDrawingArea)
        {
            arrChildRects = new ArrayList();
            bool allowAutosize;
            RectangleF retVal = this.ExecuteResizing(parentBlock, false, out allowAutosize);
            outOfDrawingArea = false;
            // localChildsRect is the free space narrowed by each pass. retVal is passed by value
            // as the reference area, so every pass measures against the full stretched area.
            RectangleF localChildsRect = retVal;
            ArrayList arrChildsFill = new ArrayList();
            ArrayList arrChildsLeft = new ArrayList();
            ArrayList arrChildsRight = new ArrayList();
            // The foreach casts every child to BlockFloatingPanel and groups the children by
            // docking, keeping child order within each group.
            foreach (BlockFloatingPanel child in base.Childs)
            {
                switch (child.DockingType)
                {
                    case DockingType.Left:
                        {
                            arrChildsLeft.Add(child);
                            continue;
                        }
                    case DockingType.Right:
                        {
                            arrChildsRight.Add(child);
                            continue;
                        }
                    case DockingType.Fill:
                        {
                            arrChildsFill.Add(child);
                            continue;
                        }
                    default:
                        {
                            // A docking value other than Left, Right or Fill, for example one
                            // parsed from numeric text, stops the measurement here.
                            throw new ArgumentOutOfRangeException();
                        }
                }
            }
            BlockFloatingPanel[] childBlocksFill = (BlockFloatingPanel[])arrChildsFill.ToArray(typeof(BlockFloatingPanel));
            BlockFloatingPanel[] childBlocksLeft = (BlockFloatingPanel[])arrChildsLeft.ToArray(typeof(BlockFloatingPanel));
            BlockFloatingPanel[] childBlocksRight = (BlockFloatingPanel[])arrChildsRight.ToArray(typeof(BlockFloatingPanel));
            // Order matters: left children claim space first, right children take the remaining
            // right side, and fill children are measured last so that SetFillRect can see earlier
            // rectangles.
            this.ProcessChildLayout(ref gr, ref arrChildRects, childBlocksLeft, childBlocksRight, childBlocksFill, DockingType.Left, ref localChildsRect, retVal, allowAutosize);
            this.ProcessChildLayout(ref gr, ref arrChildRects, childBlocksLeft, childBlocksRight, childBlocksFill, DockingType.Right, ref localChildsRect, retVal, allowAutosize);
            this.ProcessChildLayout(ref gr, ref arrChildRects, childBlocksLeft, childBlocksRight, childBlocksFill, DockingType.Fill, ref localChildsRect, retVal, allowAutosize);
            // The union of all placed child rectangles drives autosizing; indexing at 0 needs at
            // least one recorded rectangle.
            RectangleF rectChildsUnion = (RectangleF)arrChildRects[0];
            for (int i = 1; i < arrChildRects.Count; i++)
            {
                rectChildsUnion = RectangleF.Union(rectChildsUnion, (RectangleF)arrChildRects[i]);
            }
            if (this.AutosizeY)
            {
                // Adopts the union's Y and height exactly, so the panel can move as well as resize
                // vertically.
                retVal.Height = rectChildsUnion.Height;
                retVal.Y = rectChildsUnion.Y;
            }
            bool childsOutOfDrawingArea = false;
            // As in fixed layout, an autosizing panel that contains the union fits itself to the
            // union. Otherwise it extends its right edge to the union's unless clipped, and it is
            // flagged out of area if it may not autosize. Unlike fixed layout, the result is not
            // checked against the configured region.
            if (this.AutosizeX && !retVal.Contains(rectChildsUnion))
            {
                childsOutOfDrawingArea = true;
            }
            if (!childsOutOfDrawingArea || !this.AutosizeX)
            {
                if (allowAutosize)
                {
                    retVal.X = rectChildsUnion.X;
                    retVal.Width = rectChildsUnion.Width;
                }
            }
            else
            {
                if (!clippedByParent)
                {
                    retVal.Width = retVal.Width + rectChildsUnion.Right - retVal.Right;
                }
                if (!allowAutosize)
                {
                    outOfDrawingArea = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Lays out one docking group and appends one rectangle per non-null block to arrChildRects
        /// in array order; drawing relies on that order to match rectangles to blocks. rectBlock is
        /// the free space shared across passes by reference, while rectBlockRef is a copy local to
        /// this call.
        /// </summary>
        private void ProcessChildLayout(ref Graphics gr, ref ArrayList arrChildRects, BlockFloatingPanel[] blocksDockingLeft, BlockFloatingPanel[] blocksDockingRight, BlockFloatingPanel[] blocksDockingFill, DockingType dockType, ref RectangleF rectBlock, RectangleF rectBlockRef, bool allowAutosize)
        {
            BlockFloatingPanel[] blocksDocking = null;
            switch (dockType)
            {
                case DockingType.Left:
                    {
                        blocksDocking = blocksDockingLeft;
                        break;
                    }
                case DockingType.Right:
                    {
                        blocksDocking = blocksDockingRight;
                        break;
                    }
                case DockingType.Fill:
                    {
                        blocksDocking = blocksDockingFill;
                        break;
                    }
            }
            for (int i = 0; i < blocksDocking.Length; i++)
            {
                BlockFloatingPanel block = blocksDocking[i];
                if (block == null)
                {
                    continue;
                }
                if (base.dataSet != null)
                {
                    block.InitDataSet(ref base.dataSet);
                }
                bool autosizeChanged = false;
                RectangleF rectChild;
                // Docked children are measured against the reference area without parent clipping;
                // the child's out-of-area flag comes back as autosizeChanged.
                if (block.DockingType != DockingType.Fill)
                {
                    rectChild = block.GetDrawingSize(ref gr, rectBlockRef, false, out autosizeChanged);
                }
                else
                {
                    // Fill children are measured clipped, in an area narrowed by SetFillRect
                    // against the first rectangle recorded so far. During the measuring and
                    // drawing passes that is the first left-docked child's rectangle whenever any
                    // exists.
                    RectangleF rectForDrawing = rectBlockRef;
                    if (arrChildRects.Count > 0)
                    {
                        RectangleF rectDockLeft = (RectangleF)arrChildRects[0];
                        this.SetFillRect(ref rectForDrawing, rectDockLeft, block);
                    }
                    rectChild = block.GetDrawingSize(ref gr, rectForDrawing, true, out autosizeChanged);
                }
                switch (block.DockingType)
                {
                    case DockingType.Left:
                        {
                            // A left child reaching past the free space widens it when autosizing
                            // is allowed. The child is then placed at the free space's left edge,
                            // and the free space and the reference area both move right by its
                            // width; for example, free space X 0 width 200 and child width 60
                            // leave X 60 width 140.
                            if (rectBlock.Right < rectChild.Right && allowAutosize)
                            {
                                rectBlock.Width = rectChild.Right - rectBlock.X;
                            }
                            RectangleF rectBlockRefLeft = rectBlockRef;
                            rectChild.X = rectBlock.X;
                            rectBlock.X = rectBlock.X + rectChild.Width;
                            rectBlock.Width = rectBlock.Width - rectChild.Width;
                            rectBlockRef.X = rectBlockRef.X + rectChild.Width;
                            rectBlockRef.Width = rectBlockRef.Width - rectChild.Width;
                            // If the child reported spilling out, the right-docked children are
                            // laid out again into a scratch list from the pre-shift reference,
                            // which re-measures them. If any of them overlaps this child, the free
                            // space's top moves to the child's bottom, and right children later
                            // take that Y.
                            if (autosizeChanged)
                            {
                                bool intersectionFound = false;
                                ArrayList arrChildRectsDockRight = new ArrayList();
                                RectangleF rectBlockTmp = rectBlock;
                                this.ProcessChildLayout(ref gr, ref arrChildRectsDockRight, blocksDockingLeft, blocksDockingRight, blocksDockingFill, DockingType.Right, ref rectBlockTmp, rectBlockRefLeft, allowAutosize);
                                foreach (object childRectDockRight in arrChildRectsDockRight)
                                {
                                    rectBlockTmp = (RectangleF)childRectDockRight;
                                    if (!rectChild.IntersectsWith(rectBlockTmp))
                                    {
                                        continue;
                                    }
                                    intersectionFound = true;
                                    break;
                                }
                                if (intersectionFound)
                                {
                                    rectBlock.Y = rectChild.Bottom;
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    case DockingType.Right:
                        {
                            // Right children may first extend the free space leftwards when
                            // allowed. Each is then placed flush with the free space's right edge
                            // at its current top, and the free space narrows; for example, free
                            // space X 60 width 140 and child width 50 put the child at X 150 and
                            // leave width 90.
                            if (rectBlock.X > rectChild.X && allowAutosize)
                            {
                                rectBlock.Width = rectBlock.Width + (rectBlock.X - rectChild.X);
                                rectBlock.X = rectChild.X;
                            }
                            rectChild.X = rectBlock.Right - rectChild.Width;
                            rectChild.Y = rectBlock.Y;
                            rectBlock.Width = rectBlock.Width - rectChild.Width;
                            rectBlockRef.Width = rectBlockRef.Width - rectChild.Width;
                            break;
                        }
                    case DockingType.Fill:
                        {
                            // Fill children keep their measured rectangle and only extend the free
                            // space leftwards, when they start before it and autosizing is
                            // allowed.
                            if (rectBlock.X > rectChild.X && allowAutosize)
                            {
                                rectBlock.Width = rectBlock.Width + (rectBlock.X - rectChild.X);
                                rectBlock.X = rectChild.X;
                            }
                            break;
                        }
                }
                arrChildRects.Add(rectChild);
            }
        }

        /// <summary>
        /// For each child, a left-docked one moves the fill area's start to dockRect's right edge
        /// when the area starts before that edge. A right-docked one makes the area end at
        /// dockRect's left edge when that edge lies right of the area's start. Null entries are
        /// skipped.
        /// </summary>
        private void SetFillRect(ref RectangleF rectForDrawing, RectangleF dockRect, BlockFloatingPanel block)
        {
            foreach (object child in base.Childs)
            {
                BlockFloatingPanel blockTmp = (BlockFloatingPanel)child;
                if (blockTmp == null)
                {
                    continue;
                }
                if (blockTmp.DockingType == DockingType.Left && rectForDrawing.X < dockRect.Right)
                {
                    rectForDrawing.X = dockRect.Right;
                    rectForDrawing.Width = rectForDrawing.Right - dockRect.Right;
                }
                if (blockTmp.DockingType != DockingType.Right || !(dockRect.X > rectForDrawing.X))
                {
                    continue;
                }
                rectForDrawing.Width = dockRect.X - rectForDrawing.X;
            }
        }

        /// <summary>
        /// Stretches the configured region toward the parent. Right docking right-aligns it,
        /// horizontal autosize extends its right edge to the parent's right, and vertical autosize
        /// extends its bottom to the parent's bottom. For example, parent X 0 width 200 and region
        /// X 50 width 30 give width 150; right-docked, the region first moves to X 170 and keeps
        /// width 30.
        /// </summary>
        private RectangleF ExecuteResizing(RectangleF rectParentBlock, bool staticMode, out bool allowAutosize)
        {
            RectangleF retVal = RectangleF.Empty;
            bool isDynamicMode = true;
            allowAutosize = true;
            // Static mode with a configured width disables stretching. With staticMode false,
            // which every call here passes, isDynamicMode stays true and allowAutosize ends equal
            // to AutosizeX.
            if (this.position.Width > 0f & staticMode)
            {
                isDynamicMode = false;
            }
            retVal = this.RecalculateDrawingRegion(this.position, rectParentBlock, false);
            if (this.dockingType == DockingType.Right)
            {
                retVal.X = rectParentBlock.Right - retVal.Width;
            }
            if (this.AutosizeX)
            {
                if (isDynamicMode)
                {
                    retVal.Width = rectParentBlock.Right - retVal.Left;
                }
                else
                {
                    allowAutosize = false;
                }
                // Fill docking allows autosizing even when static mode blocked stretching.
                if (this.DockingType == DockingType.Fill)
                {
                    allowAutosize = true;
                }
            }
            else
            {
                allowAutosize = false;
            }
            if (this.AutosizeY)
            {
                // For example, parent Y 10 height 100 and region Y 30 give height 80, which ends
                // at the parent's bottom of 110.
                retVal.Height = rectParentBlock.Height - (retVal.Y - rectParentBlock.Y);
            }
            return retVal;
        }

        /// <summary>
        /// The offset moves the region's top-left corner but keeps its right and bottom edges, so X
        /// 0 width 100 with offset 10 becomes X 10 width 90. The background is filled before the
        /// border and the children so that they paint over it.
        /// </summary>
        private void DoDraw(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
        {
            SolidBrush solidBrush = new SolidBrush(this.color);
            rectDrawRegion.X += offset.X;
            rectDrawRegion.Y += offset.Y;
            rectDrawRegion.Height -= offset.Y;
            rectDrawRegion.Width -= offset.X;
            RectangleF rectActDrawRegion = rectDrawRegion;
            gr.FillRectangle(solidBrush, rectActDrawRegion);
            this.DoDrawBorder(ref gr, rectActDrawRegion, rectDrawRegion);
            solidBrush.Dispose();
            if (this.IsFloatingLayout())
            {
                this.DoDrawFloatChilds(ref gr, rectActDrawRegion);
                return;
            }
            this.DoDrawFixedChild(ref gr, rectActDrawRegion);
        }

        /// <summary>
        /// Repeats the measuring passes against the actual drawing region and draws each group
        /// right after its pass, left, then right, then fill, so fill children paint last.
        /// ExecuteResizing supplies allowAutosize. Children with any other docking value are simply
        /// not drawn.
        /// </summary>
        private void DoDrawFloatChilds(ref Graphics gr, RectangleF rectDrawRegion)
        {
            bool allowAutosize;
            this.ExecuteResizing(rectDrawRegion, false, out allowAutosize);
            ArrayList arrChildRects = new ArrayList();
            RectangleF localChildsRect = rectDrawRegion;
            ArrayList arrChildsFill = new ArrayList();
            ArrayList arrChildsLeft = new ArrayList();
            ArrayList arrChildsRight = new ArrayList();
            foreach (BlockFloatingPanel child in base.Childs)
            {
                switch (child.DockingType)
                {
                    case DockingType.Left:
                        {
                            arrChildsLeft.Add(child);
                            break;
                        }
                    case DockingType.Right:
                        {
                            arrChildsRight.Add(child);
                            break;
                        }
                    case DockingType.Fill:
                        {
                            arrChildsFill.Add(child);
                            break;
                        }
                }
            }
            BlockFloatingPanel[] childBlocksFill = (BlockFloatingPanel[])arrChildsFill.ToArray(typeof(BlockFloatingPanel));
            BlockFloatingPanel[] childBlocksLeft = (BlockFloatingPanel[])arrChildsLeft.ToArray(typeof(BlockFloatingPanel));
            BlockFloatingPanel[] childBlocksRight = (BlockFloatingPanel[])arrChildsRight.ToArray(typeof(BlockFloatingPanel));
            // rectDrawRegion is passed by reference as the shrinking free space. localChildsRect
            // keeps the full region and serves both as each pass's reference and as the bottom
            // edge for vertical docking.
            this.ProcessChildLayout(ref gr, ref arrChildRects, childBlocksLeft, childBlocksRight, childBlocksFill, DockingType.Left, ref rectDrawRegion, localChildsRect, allowAutosize);
            int rectIndex = 0;
            for (int i = 0; i < childBlocksLeft.Length; i++)
            {
                BlockFloatingPanel block = childBlocksLeft[i];
                if (block == null)
                {
                    continue;
                }
                if (base.dataSet != null)
                {
                    block.InitDataSet(ref base.dataSet);
                }
                // rectIndex walks the rectangles this pass appended. The layout and this loop skip
                // null blocks the same way, so the indices line up.
                RectangleF childRect = (RectangleF)arrChildRects[rectIndex++];
                ProcessVerticalDocking(block, ref childRect, localChildsRect);
                // Child rectangles are already absolute, hence the zero offset.
                block.DrawBlock(ref gr, childRect, new PointF(0f, 0f));
            }
            // arrChildRects keeps growing across passes, so the right group's rectangles start
            // after the left group's.
            int rightRectsStartIndex = arrChildRects.Count;
            this.ProcessChildLayout(ref gr, ref arrChildRects, childBlocksLeft, childBlocksRight, childBlocksFill, DockingType.Right, ref rectDrawRegion, localChildsRect, allowAutosize);
            rectIndex = rightRectsStartIndex;
            for (int j = 0; j < childBlocksRight.Length; j++)
            {
                BlockFloatingPanel block = childBlocksRight[j];
                if (block == null)
                {
                    continue;
                }
                if (base.dataSet != null)
                {
                    block.InitDataSet(ref base.dataSet);
                }
                RectangleF childRect = (RectangleF)arrChildRects[rectIndex++];
                ProcessVerticalDocking(block, ref childRect, localChildsRect);
                block.DrawBlock(ref gr, childRect, new PointF(0f, 0f));
            }
            int fillRectsStartIndex = arrChildRects.Count;
            // The fill pass reads the rectangle at index 0, the first left child's when one
            // exists, to fit fill children beside it.
            this.ProcessChildLayout(ref gr, ref arrChildRects, childBlocksLeft, childBlocksRight, childBlocksFill, DockingType.Fill, ref rectDrawRegion, localChildsRect, allowAutosize);
            rectIndex = fillRectsStartIndex;
            for (int k = 0; k < childBlocksFill.Length; k++)
            {
                BlockFloatingPanel block = childBlocksFill[k];
                if (block == null)
                {
                    continue;
                }
                if (base.dataSet != null)
                {
                    block.InitDataSet(ref base.dataSet);
                }
                RectangleF childRect = (RectangleF)arrChildRects[rectIndex++];
                ProcessVerticalDocking(block, ref childRect, localChildsRect);
                block.DrawBlock(ref gr, childRect, new PointF(0f, 0f));
            }
        }

        /// <summary>
        /// The single child is drawn across the panel's whole drawing region, not its measured
        /// size; nothing is drawn when there is no child.
        /// </summary>
        private void DoDrawFixedChild(ref Graphics gr, RectangleF rectDrawRegion)
        {
            if (base.Childs.Count <= 0)
            {
                return;
            }
            BlockBase blockChild = (BlockBase)base.Childs[0];
            blockChild.DrawBlock(ref gr, rectDrawRegion, new PointF(0f, 0f));
        }
    }
}
