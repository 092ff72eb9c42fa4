using System;
using System.Collections;
using System.Drawing;
using System.Xml;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
    internal class BlockFloatingPanel : BlockBase
    {
        private DockingType dockingType = DockingType.Left;

        private VerticalDockingType verticalDockingType = VerticalDockingType.Normal;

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

        public new void Dispose()
        {
            base.Dispose();
        }

        public override bool Initialize(XmlNode xmlBlockDef)
        {
            bool flag = base.Initialize(xmlBlockDef);
            if (this.AutosizeX && this.position.Width == 0f)
            {
                this.position.Width = 100f;
                this.UseFixedCoordinatesDX = false;
            }
            XmlNode xmlNodes = XmlPenTemplateLoader.GetNode("Parameters/Coordinates", xmlBlockDef);
            if (xmlNodes == null)
            {
                return flag;
            }
            string attribute = XmlPenTemplateLoader.GetAttribute(xmlNodes, "docking", string.Empty);
            this.InitDockingType(attribute);
            attribute = XmlPenTemplateLoader.GetAttribute(xmlNodes, "verticaldocking", string.Empty);
            this.InitVerticalDockingType(attribute);
            return flag;
        }

        public override RectangleF GetDrawingSize(ref Graphics gr, RectangleF childBlocksSize, bool clippedByParent, out bool outOfDrawingArea)
        {
            ArrayList arrayLists = null;
            RectangleF rectangle = this.GetRectangle(ref arrayLists, ref gr, childBlocksSize, clippedByParent, out outOfDrawingArea);
            return rectangle;
        }

        public override void DrawBlock(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
        {
            this.DoDraw(ref gr, rectDrawRegion, offset);
        }

        public override bool IsContainer()
        {
            return true;
        }

        public override bool AddChildBlock(IXmlPenBlock block)
        {
            if (((BlockBase)block).Type == BlockType.TwoColumnGroupPanel || ((BlockBase)block).Type == BlockType.GroupPanel)
            {
                return false;
            }
            bool flag = false;
            if (base.Childs.Count == 0)
            {
                flag = base.AddChildBlock(block);
            }
            else
            {
                if (((BlockBase)block).Type != BlockType.FloatingPanel)
                {
                    return false;
                }
                if (base.Childs.Count == 1 && ((BlockBase)base.Childs[0]).Type == BlockType.FloatingPanel)
                {
                    flag = base.AddChildBlock(block);
                }
            }
            return flag;
        }

        private static void ProcessVerticalDocking(BlockFloatingPanel block, ref RectangleF rectBlock, RectangleF rectBlockRef)
        {
            if (block.VerticalDockingType == VerticalDockingType.Bottom)
            {
                rectBlock.Y = rectBlockRef.Bottom - rectBlock.Height;
            }
        }

        private void InitDockingType(string strDockingType)
        {
            this.dockingType = DockingType.Left;
            if (string.IsNullOrEmpty(strDockingType))
            {
                return;
            }
            try
            {
                object obj = Enum.Parse(typeof(DockingType), strDockingType, false);
                this.dockingType = (DockingType)obj;
            }
            catch
            {
            }
        }

        private void InitVerticalDockingType(string strDockingType)
        {
            this.verticalDockingType = VerticalDockingType.Normal;
            if (string.IsNullOrEmpty(strDockingType))
            {
                return;
            }
            try
            {
                object obj = Enum.Parse(typeof(VerticalDockingType), strDockingType, false);
                this.verticalDockingType = (VerticalDockingType)obj;
            }
            catch
            {
            }
        }

        private RectangleF GetRectangle(ref ArrayList arrChildRects, ref Graphics gr, RectangleF parentBlock, bool clippedByParent, out bool outOfDrawingArea)
        {
            arrChildRects = null;
            RectangleF floatingRectangle = (this.IsFloatingLayout() ? this.GetFloatingRectangle(ref arrChildRects, ref gr, parentBlock, clippedByParent, out outOfDrawingArea) : this.GetFixedRectangle(ref arrChildRects, ref gr, parentBlock, clippedByParent, out outOfDrawingArea));
            return floatingRectangle;
        }

        private bool IsFloatingLayout()
        {
            return (base.Childs.Count > 1 ? true : false);
        }

        private RectangleF GetFixedRectangle(ref ArrayList arrChildRects, ref Graphics gr, RectangleF parentBlock, bool clippedByParent, out bool outOfDrawingArea)
        {
            bool flag;
            bool flag1;
            arrChildRects = new ArrayList();
            outOfDrawingArea = false;
            RectangleF rectangleF = this.ExecuteResizing(parentBlock, false, out flag);
            if (base.Childs.Count > 0)
            {
                BlockBase item = (BlockBase)base.Childs[0];
                if (base.dataSet != null)
                {
                    item.InitDataSet(ref base.dataSet);
                }
                RectangleF rectangleF1 = rectangleF;
                if (this.AutosizeX && !flag)
                {
                    if (this.dockingType != DockingType.Right)
                    {
                        rectangleF.Width = rectangleF.Width + parentBlock.Right - rectangleF.Right;
                    }
                    else
                    {
                        rectangleF.X = parentBlock.X;
                        rectangleF.Width = parentBlock.Width;
                    }
                }
                RectangleF drawingSize = item.GetDrawingSize(ref gr, rectangleF, clippedByParent, out flag1);
                if (this.AutosizeX && !flag)
                {
                    rectangleF = rectangleF1;
                    if (this.dockingType == DockingType.Right)
                    {
                        drawingSize.X = rectangleF1.Right - drawingSize.Width;
                    }
                }
                arrChildRects.Add(drawingSize);
                if (this.AutosizeY)
                {
                    rectangleF.Height = rectangleF.Height + drawingSize.Bottom - rectangleF.Bottom;
                }
                if (this.AutosizeX)
                {
                    if (this.dockingType != DockingType.Right)
                    {
                        if (rectangleF.Right < drawingSize.Right)
                        {
                            flag1 = true;
                        }
                    }
                    else if (rectangleF.X > drawingSize.X)
                    {
                        flag1 = true;
                    }
                }
                if (!flag1 || !this.AutosizeX)
                {
                    if (flag)
                    {
                        if (this.dockingType != DockingType.Right)
                        {
                            rectangleF.Width = rectangleF.Width - (rectangleF.Right - drawingSize.Right);
                        }
                        else
                        {
                            rectangleF.X = rectangleF.Right - drawingSize.Width;
                            rectangleF.Width = drawingSize.Width;
                        }
                    }
                }
                else
                {
                    if (!clippedByParent)
                    {
                        if (this.dockingType != DockingType.Right)
                        {
                            rectangleF.Width = rectangleF.Width + drawingSize.Right - rectangleF.Right;
                        }
                        else
                        {
                            rectangleF.X = drawingSize.X;
                            rectangleF.Width = drawingSize.Width;
                        }
                    }
                    if (!flag)
                    {
                        outOfDrawingArea = true;
                    }
                }
            }
            RectangleF rectangleF2 = this.RecalculateDrawingRegion(this.position, parentBlock, false);
            if (!rectangleF2.Contains(rectangleF))
            {
                outOfDrawingArea = true;
            }
            return rectangleF;
        }

        private RectangleF GetFloatingRectangle(ref ArrayList arrChildRects, ref Graphics gr, RectangleF parentBlock, bool clippedByParent, out bool outOfDrawingArea)
        {
            arrChildRects = new ArrayList();
            bool flag;
            RectangleF rectangleF = this.ExecuteResizing(parentBlock, false, out flag);
            outOfDrawingArea = false;
            RectangleF rectangleF1 = rectangleF;
            ArrayList arrayLists = new ArrayList();
            ArrayList arrayLists1 = new ArrayList();
            ArrayList arrayLists2 = new ArrayList();
            foreach (BlockFloatingPanel child in base.Childs)
            {
                switch (child.DockingType)
                {
                    case DockingType.Left:
                        {
                            arrayLists1.Add(child);
                            continue;
                        }
                    case DockingType.Right:
                        {
                            arrayLists2.Add(child);
                            continue;
                        }
                    case DockingType.Fill:
                        {
                            arrayLists.Add(child);
                            continue;
                        }
                    default:
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                }
            }
            BlockFloatingPanel[] blockFloatingPanelArray = (BlockFloatingPanel[])arrayLists.ToArray(typeof(BlockFloatingPanel));
            BlockFloatingPanel[] blockFloatingPanelArray1 = (BlockFloatingPanel[])arrayLists1.ToArray(typeof(BlockFloatingPanel));
            BlockFloatingPanel[] blockFloatingPanelArray2 = (BlockFloatingPanel[])arrayLists2.ToArray(typeof(BlockFloatingPanel));
            this.ProcessChildLayout(ref gr, ref arrChildRects, blockFloatingPanelArray1, blockFloatingPanelArray2, blockFloatingPanelArray, DockingType.Left, ref rectangleF1, rectangleF, flag);
            this.ProcessChildLayout(ref gr, ref arrChildRects, blockFloatingPanelArray1, blockFloatingPanelArray2, blockFloatingPanelArray, DockingType.Right, ref rectangleF1, rectangleF, flag);
            this.ProcessChildLayout(ref gr, ref arrChildRects, blockFloatingPanelArray1, blockFloatingPanelArray2, blockFloatingPanelArray, DockingType.Fill, ref rectangleF1, rectangleF, flag);
            RectangleF item = (RectangleF)arrChildRects[0];
            for (int i = 1; i < arrChildRects.Count; i++)
            {
                item = RectangleF.Union(item, (RectangleF)arrChildRects[i]);
            }
            if (this.AutosizeY)
            {
                rectangleF.Height = item.Height;
                rectangleF.Y = item.Y;
            }
            bool flag1 = false;
            if (this.AutosizeX && !rectangleF.Contains(item))
            {
                flag1 = true;
            }
            if (!flag1 || !this.AutosizeX)
            {
                if (flag)
                {
                    rectangleF.X = item.X;
                    rectangleF.Width = item.Width;
                }
            }
            else
            {
                if (!clippedByParent)
                {
                    rectangleF.Width = rectangleF.Width + item.Right - rectangleF.Right;
                }
                if (!flag)
                {
                    outOfDrawingArea = true;
                }
            }
            return rectangleF;
        }

        private void ProcessChildLayout(ref Graphics gr, ref ArrayList arrChildRects, BlockFloatingPanel[] blocksDockingLeft, BlockFloatingPanel[] blocksDockingRight, BlockFloatingPanel[] blocksDockingFill, DockingType dockType, ref RectangleF rectBlock, RectangleF rectBlockRef, bool allowAutosize)
        {
            BlockFloatingPanel[] blockFloatingPanelArray = null;
            switch (dockType)
            {
                case DockingType.Left:
                    {
                        blockFloatingPanelArray = blocksDockingLeft;
                        break;
                    }
                case DockingType.Right:
                    {
                        blockFloatingPanelArray = blocksDockingRight;
                        break;
                    }
                case DockingType.Fill:
                    {
                        blockFloatingPanelArray = blocksDockingFill;
                        break;
                    }
            }
            BlockFloatingPanel[] blockFloatingPanelArray1 = blockFloatingPanelArray;
            for (int i = 0; i < blockFloatingPanelArray1.Length; i++)
            {
                BlockFloatingPanel blockFloatingPanel = blockFloatingPanelArray1[i];
                if (blockFloatingPanel == null)
                {
                    continue;
                }
                if (base.dataSet != null)
                {
                    blockFloatingPanel.InitDataSet(ref base.dataSet);
                }
                bool flag = false;
                RectangleF drawingSize;
                if (blockFloatingPanel.DockingType != DockingType.Fill)
                {
                    drawingSize = blockFloatingPanel.GetDrawingSize(ref gr, rectBlockRef, false, out flag);
                }
                else
                {
                    RectangleF rectangleF = rectBlockRef;
                    RectangleF item = (RectangleF)arrChildRects[0];
                    this.SetFillRect(ref rectangleF, item, blockFloatingPanel);
                    drawingSize = blockFloatingPanel.GetDrawingSize(ref gr, rectangleF, true, out flag);
                }
                switch (blockFloatingPanel.DockingType)
                {
                    case DockingType.Left:
                        {
                            if (rectBlock.Right < drawingSize.Right && allowAutosize)
                            {
                                rectBlock.Width = drawingSize.Right - rectBlock.X;
                            }
                            RectangleF rectangleF1 = rectBlockRef;
                            drawingSize.X = rectBlock.X;
                            rectBlock.X = rectBlock.X + drawingSize.Width;
                            rectBlock.Width = rectBlock.Width - drawingSize.Width;
                            rectBlockRef.X = rectBlockRef.X + drawingSize.Width;
                            rectBlockRef.Width = rectBlockRef.Width - drawingSize.Width;
                            if (flag)
                            {
                                bool flag1 = false;
                                ArrayList arrayLists = new ArrayList();
                                RectangleF rectangleF2 = rectBlock;
                                this.ProcessChildLayout(ref gr, ref arrayLists, blocksDockingLeft, blocksDockingRight, blocksDockingFill, DockingType.Right, ref rectangleF2, rectangleF1, allowAutosize);
                                foreach (object obj in arrayLists)
                                {
                                    rectangleF2 = (RectangleF)obj;
                                    if (!drawingSize.IntersectsWith(rectangleF2))
                                    {
                                        continue;
                                    }
                                    flag1 = true;
                                    break;
                                }
                                if (flag1)
                                {
                                    rectBlock.Y = drawingSize.Bottom;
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
                            if (rectBlock.X > drawingSize.X && allowAutosize)
                            {
                                rectBlock.Width = rectBlock.Width + (rectBlock.X - drawingSize.X);
                                rectBlock.X = drawingSize.X;
                            }
                            drawingSize.X = rectBlock.Right - drawingSize.Width;
                            drawingSize.Y = rectBlock.Y;
                            rectBlock.Width = rectBlock.Width - drawingSize.Width;
                            rectBlockRef.Width = rectBlockRef.Width - drawingSize.Width;
                            break;
                        }
                    case DockingType.Fill:
                        {
                            if (rectBlock.X > drawingSize.X && allowAutosize)
                            {
                                rectBlock.Width = rectBlock.Width + (rectBlock.X - drawingSize.X);
                                rectBlock.X = drawingSize.X;
                            }
                            break;
                        }
                }
                arrChildRects.Add(drawingSize);
            }
        }

        private void SetFillRect(ref RectangleF rectForDrawing, RectangleF dockRect, BlockFloatingPanel block)
        {
            foreach (object child in base.Childs)
            {
                BlockFloatingPanel blockFloatingPanel = (BlockFloatingPanel)child;
                if (blockFloatingPanel == null)
                {
                    continue;
                }
                if (blockFloatingPanel.DockingType == DockingType.Left && rectForDrawing.X < dockRect.Right)
                {
                    rectForDrawing.X = dockRect.Right;
                    rectForDrawing.Width = rectForDrawing.Right - dockRect.Right;
                }
                if (blockFloatingPanel.DockingType != DockingType.Right || !(dockRect.X > rectForDrawing.X))
                {
                    continue;
                }
                rectForDrawing.Width = dockRect.X - rectForDrawing.X;
            }
        }

        private RectangleF ExecuteResizing(RectangleF rectParentBlock, bool staticMode, out bool allowAutosize)
        {
            RectangleF empty = RectangleF.Empty;
            bool flag = true;
            allowAutosize = true;
            if (this.position.Width > 0f & staticMode)
            {
                flag = false;
            }
            empty = this.RecalculateDrawingRegion(this.position, rectParentBlock, false);
            if (this.dockingType == DockingType.Right)
            {
                empty.X = rectParentBlock.Right - empty.Width;
            }
            if (this.AutosizeX)
            {
                if (flag)
                {
                    empty.Width = rectParentBlock.Right - empty.Left;
                }
                else
                {
                    allowAutosize = false;
                }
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
                empty.Height = rectParentBlock.Height - (empty.Y - rectParentBlock.Y);
            }
            return empty;
        }

        private void DoDraw(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
        {
            SolidBrush solidBrush = new SolidBrush(this.color);
            rectDrawRegion.X += offset.X;
            rectDrawRegion.Y += offset.Y;
            rectDrawRegion.Height -= offset.Y;
            rectDrawRegion.Width -= offset.X;
            RectangleF rectangleF = rectDrawRegion;
            gr.FillRectangle(solidBrush, rectangleF);
            this.DoDrawBorder(ref gr, rectangleF, rectDrawRegion);
            solidBrush.Dispose();
            if (this.IsFloatingLayout())
            {
                this.DoDrawFloatChilds(ref gr, rectangleF);
                return;
            }
            this.DoDrawFixedChild(ref gr, rectangleF);
        }

        private void DoDrawFloatChilds(ref Graphics gr, RectangleF rectDrawRegion)
        {
            bool flag;
            this.ExecuteResizing(rectDrawRegion, false, out flag);
            ArrayList arrayLists = new ArrayList();
            RectangleF rectangleF = rectDrawRegion;
            ArrayList arrayLists1 = new ArrayList();
            ArrayList arrayLists2 = new ArrayList();
            ArrayList arrayLists3 = new ArrayList();
            foreach (BlockFloatingPanel child in base.Childs)
            {
                switch (child.DockingType)
                {
                    case DockingType.Left:
                        {
                            arrayLists2.Add(child);
                            break;
                        }
                    case DockingType.Right:
                        {
                            arrayLists3.Add(child);
                            break;
                        }
                    case DockingType.Fill:
                        {
                            arrayLists1.Add(child);
                            break;
                        }
                }
            }
            BlockFloatingPanel[] array = (BlockFloatingPanel[])arrayLists1.ToArray(typeof(BlockFloatingPanel));
            BlockFloatingPanel[] blockFloatingPanelArray = (BlockFloatingPanel[])arrayLists2.ToArray(typeof(BlockFloatingPanel));
            BlockFloatingPanel[] blockFloatingPanelArray1 = (BlockFloatingPanel[])arrayLists3.ToArray(typeof(BlockFloatingPanel));
            this.ProcessChildLayout(ref gr, ref arrayLists, blockFloatingPanelArray, blockFloatingPanelArray1, array, DockingType.Left, ref rectDrawRegion, rectangleF, flag);
            int num = 0;
            BlockFloatingPanel[] blockFloatingPanelArray2 = blockFloatingPanelArray;
            for (int i = 0; i < blockFloatingPanelArray2.Length; i++)
            {
                BlockFloatingPanel blockFloatingPanel = blockFloatingPanelArray2[i];
                if (blockFloatingPanel == null)
                {
                    continue;
                }
                if (base.dataSet != null)
                {
                    blockFloatingPanel.InitDataSet(ref base.dataSet);
                }
                RectangleF item = (RectangleF)arrayLists[num++];
                ProcessVerticalDocking(blockFloatingPanel, ref item, rectangleF);
                blockFloatingPanel.DrawBlock(ref gr, item, new PointF(0f, 0f));
            }
            int num1 = arrayLists.Count;
            this.ProcessChildLayout(ref gr, ref arrayLists, blockFloatingPanelArray, blockFloatingPanelArray1, array, DockingType.Right, ref rectDrawRegion, rectangleF, flag);
            num = num1;
            BlockFloatingPanel[] blockFloatingPanelArray3 = blockFloatingPanelArray1;
            for (int j = 0; j < blockFloatingPanelArray3.Length; j++)
            {
                BlockFloatingPanel blockFloatingPanel1 = blockFloatingPanelArray3[j];
                if (blockFloatingPanel1 == null)
                {
                    continue;
                }
                if (base.dataSet != null)
                {
                    blockFloatingPanel1.InitDataSet(ref base.dataSet);
                }
                RectangleF rectangleF1 = (RectangleF)arrayLists[num++];
                ProcessVerticalDocking(blockFloatingPanel1, ref rectangleF1, rectangleF);
                blockFloatingPanel1.DrawBlock(ref gr, rectangleF1, new PointF(0f, 0f));
            }
            int num2 = arrayLists.Count;
            this.ProcessChildLayout(ref gr, ref arrayLists, blockFloatingPanelArray, blockFloatingPanelArray1, array, DockingType.Fill, ref rectDrawRegion, rectangleF, flag);
            num = num2;
            BlockFloatingPanel[] blockFloatingPanelArray4 = array;
            for (int k = 0; k < blockFloatingPanelArray4.Length; k++)
            {
                BlockFloatingPanel blockFloatingPanel2 = blockFloatingPanelArray4[k];
                if (blockFloatingPanel2 == null)
                {
                    continue;
                }
                if (base.dataSet != null)
                {
                    blockFloatingPanel2.InitDataSet(ref base.dataSet);
                }
                RectangleF item1 = (RectangleF)arrayLists[num++];
                ProcessVerticalDocking(blockFloatingPanel2, ref item1, rectangleF);
                blockFloatingPanel2.DrawBlock(ref gr, item1, new PointF(0f, 0f));
            }
        }

        private void DoDrawFixedChild(ref Graphics gr, RectangleF rectDrawRegion)
        {
            if (base.Childs.Count <= 0)
            {
                return;
            }
            BlockBase item = (BlockBase)base.Childs[0];
            item.DrawBlock(ref gr, rectDrawRegion, new PointF(0f, 0f));
        }
    }
}
