// Stand-in for the DevExpress WinForms controls (DevExpress.XtraTreeList part), written from how
// the OneClickPrint GUI calls them (called members only): a tree list control that draws its own
// rows (expand box, state image, one cell per column), lets the owner draw cells, and raises
// focus and state-image click events from mouse and keyboard input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Columns
{
	/// <summary>A column; the last column also takes the width left over.</summary>
	public class TreeListColumn
	{
		private string _caption;
		private int _width = 75;
		internal TreeList TreeList;

		public string Caption { get => _caption; set { _caption = value; TreeList?.Invalidate(); } }
		public string FieldName { get; set; }
		public int MinWidth { get; set; } = 20;
		public string Name { get; set; }
		/// <summary>
		/// Stored only in this stub: columns are always drawn in Columns order, and a value of -1
		/// does not hide the column as it does in DevExpress, where VisibleIndex sets the display
		/// order and -1 hides the column.
		/// </summary>
		public int VisibleIndex { get; set; }
		public int Width { get => _width; set { _width = value; TreeList?.Invalidate(); } }
		/// <summary>The column's index in the tree's Columns, -1 before it is added.</summary>
		public int AbsoluteIndex => TreeList == null ? -1 : TreeList.Columns.IndexOf(this);
	}

	public class TreeListColumnCollection : CollectionBase
	{
		private readonly TreeList _treeList;
		internal TreeListColumnCollection(TreeList treeList) { _treeList = treeList; }

		public TreeListColumn this[int index] => (TreeListColumn)List[index];
		public void AddRange(TreeListColumn[] columns) { foreach (TreeListColumn column in columns) List.Add(column); }
		internal int IndexOf(TreeListColumn column) => List.IndexOf(column);

		protected override void OnInsertComplete(int index, object value)
		{
			((TreeListColumn)value).TreeList = _treeList;
			_treeList.Invalidate();
		}
	}
}

namespace DevExpress.XtraTreeList.Nodes
{
	/// <summary>The child nodes of a node, or the root nodes of a tree.</summary>
	public class TreeListNodes : IEnumerable
	{
		private readonly List<TreeListNode> _nodes = new List<TreeListNode>();

		internal TreeListNodes(TreeList treeList, TreeListNode parentNode) { TreeList = treeList; ParentNode = parentNode; }

		internal TreeList TreeList { get; }
		internal TreeListNode ParentNode { get; }
		public int Count => _nodes.Count;
		public TreeListNode this[int index] => _nodes[index];
		public IEnumerator GetEnumerator() => _nodes.GetEnumerator();

		internal void Add(TreeListNode node) { _nodes.Add(node); TreeList.NodesChanged(); }

		public void Clear()
		{
			foreach (TreeListNode node in _nodes)
				node.Owner = null;
			_nodes.Clear();
			TreeList.NodesChanged();
		}
	}

	/// <summary>A row: one value per column, a state image index into the tree's StateImageList
	/// (-1 for none) and child nodes shown when Expanded.</summary>
	public class TreeListNode
	{
		private readonly Dictionary<TreeListColumn, object> _values = new Dictionary<TreeListColumn, object>();
		private int _stateImageIndex = -1;
		private bool _expanded;

		/// <summary>
		/// The id is ignored in this stub, so a node has no Id to read back. In DevExpress, the
		/// nodeID passed to CreateNode becomes the node's Id.
		/// </summary>
		public TreeListNode(int id, TreeListNodes owner)
		{
			Owner = owner;
			Nodes = new TreeListNodes(owner.TreeList, this);
		}

		public TreeListNodes Nodes { get; }
		internal TreeListNodes Owner { get; set; }
		public TreeListNode ParentNode => Owner?.ParentNode;
		public TreeList TreeList => Nodes.TreeList;
		internal int Level => ParentNode == null ? 0 : ParentNode.Level + 1;

		public bool Expanded { get => _expanded; set { _expanded = value; TreeList.NodesChanged(); } }
		public int StateImageIndex { get => _stateImageIndex; set { _stateImageIndex = value; TreeList.Invalidate(); } }

		/// <summary>Expands this node and every node below it.</summary>
		public void ExpandAll()
		{
			_expanded = true;
			foreach (TreeListNode child in Nodes)
				child.ExpandAll();
			TreeList.NodesChanged();
		}

		public void SetValue(TreeListColumn column, object value) { _values[column] = value; TreeList.Invalidate(); }
		public object GetValue(TreeListColumn column) => _values.TryGetValue(column, out object value) ? value : null;
	}
}

namespace DevExpress.XtraTreeList
{
	public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);
	public delegate void NodeClickEventHandler(object sender, NodeClickEventArgs e);
	public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

	/// <summary>One cell about to be drawn; a handler that draws it sets Handled.</summary>
	public class CustomDrawNodeCellEventArgs : EventArgs
	{
		public CustomDrawNodeCellEventArgs(Graphics graphics, Rectangle bounds, TreeListNode node, TreeListColumn column, string cellText, AppearanceObject appearance)
		{
			Graphics = graphics; Bounds = bounds; Node = node; Column = column; CellText = cellText; Appearance = appearance;
		}
		public Graphics Graphics { get; }
		public Rectangle Bounds { get; }
		public TreeListNode Node { get; }
		public TreeListColumn Column { get; }
		public string CellText { get; }
		public AppearanceObject Appearance { get; }
		public bool Handled { get; set; }
	}

	public class NodeClickEventArgs : EventArgs
	{
		public NodeClickEventArgs(TreeListNode node) { Node = node; }
		public TreeListNode Node { get; }
	}

	public class FocusedNodeChangedEventArgs : EventArgs
	{
		/// <summary>
		/// In this stub the previous node is dropped and cannot be read from the event arguments.
		/// DevExpress passes it on as OldNode alongside Node.
		/// </summary>
		public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) { Node = node; }
		public TreeListNode Node { get; }
	}

	public class TreeListOptionsBehavior
	{
		/// <summary>Kept only: cells are never edited in place.</summary>
		public bool Editable { get; set; } = true;
	}

	public class TreeListOptionsView
	{
		public bool ShowHorzLines { get; set; } = true;
		/// <summary>A narrow column on the left marking the focused row.</summary>
		public bool ShowIndicator { get; set; } = true;
	}

	/// <summary>The named view styles; the tree paints with "Row", "FocusedRow", "HeaderPanel" and
	/// "Empty" when they are enabled.</summary>
	public class TreeListStyles
	{
		private readonly Dictionary<string, ViewStyle> _styles = new Dictionary<string, ViewStyle>();
		private readonly TreeList _treeList;
		internal TreeListStyles(TreeList treeList) { _treeList = treeList; }

		public void AddReplace(string name, ViewStyle style) { _styles[name] = style; _treeList.Invalidate(); }
		internal ViewStyle Get(string name) => _styles.TryGetValue(name, out ViewStyle style) && style.Enabled ? style : null;
	}

	/// <summary>
	/// The tree list. Rows are the expanded nodes in tree order, one RowHeight each, below a header
	/// row of column captions. In the first column a row shows, after an indent per level, an
	/// expand box (when the node has children) and the node's state image. A mouse press on a row
	/// focuses its node (raising FocusedNodeChanged); on the expand box it also toggles Expanded;
	/// on the state image it also raises StateImageClick. Up/Down move the focus, Left/Right
	/// collapse/expand. The first node appended to an empty tree becomes the focused node without
	/// an event (the owner reads FocusedNode after filling the tree); clearing the focused node's
	/// list clears the focus the same way.
	/// </summary>
	public class TreeList : Control, ISupportInitialize
	{
		private const int Indent = 16, IndicatorWidth = 12, ExpandBox = 16;
		private TreeListNode _focusedNode;
		private ImageList _stateImageList;
		private int _nextId;
		private readonly VScrollBar _scrollBar = new VScrollBar { Dock = DockStyle.Right, Visible = false };

		public TreeList()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			Nodes = new TreeListNodes(this, null);
			Columns = new TreeListColumnCollection(this);
			Styles = new TreeListStyles(this);
			BackColor = SystemColors.Window;
			_scrollBar.ValueChanged += (s, e) => Invalidate();
			Controls.Add(_scrollBar);
		}

		public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
		public event NodeClickEventHandler StateImageClick;
		public event FocusedNodeChangedEventHandler FocusedNodeChanged;

		public TreeListNodes Nodes { get; }
		public TreeListColumnCollection Columns { get; }
		public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
		public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
		public TreeListStyles Styles { get; }
		public ImageList StateImageList { get => _stateImageList; set { _stateImageList = value; NodesChanged(); } }

		public TreeListNode FocusedNode
		{
			get => _focusedNode;
			set
			{
				if (value == _focusedNode)
					return;
				TreeListNode old = _focusedNode;
				_focusedNode = value;
				MakeVisible(value);
				Invalidate();
				FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, value));
			}
		}

		/// <summary>Appends a node made by CreateNode to the parent's children (the root list when
		/// parent is null); an object[] data gives the values of the columns in order.</summary>
		public TreeListNode AppendNode(object data, TreeListNode parent)
		{
			TreeListNodes owner = parent == null ? Nodes : parent.Nodes;
			TreeListNode node = CreateNode(_nextId++, owner);
			if (data is object[] values)
				for (int i = 0; i < values.Length && i < Columns.Count; i++)
					node.SetValue(Columns[i], values[i]);
			owner.Add(node);
			if (_focusedNode == null)
				_focusedNode = node;
			return node;
		}

		public virtual void ExpandAll()
		{
			foreach (TreeListNode node in Nodes)
				node.ExpandAll();
		}

		protected virtual TreeListNode CreateNode(int nodeID, TreeListNodes owner) => new TreeListNode(nodeID, owner);

		public void BeginInit() { }
		public void EndInit() { NodesChanged(); }

		#region geometry

		private Font RowFont => Styles.Get("Row")?.Font ?? Font;
		private int RowHeight => Math.Max(Math.Max(18, RowFont.Height + 4), (_stateImageList?.ImageSize.Height ?? 0) + 2);
		private int HeaderHeight => Columns.Count > 0 ? RowHeight : 0;
		private int Left0 => OptionsView.ShowIndicator ? IndicatorWidth : 0;
		private int VisibleRowCount => Math.Max(1, (ClientSize.Height - HeaderHeight) / RowHeight);
		private int TopRow => _scrollBar.Visible ? _scrollBar.Value : 0;
		private int ContentWidth => ClientSize.Width - (_scrollBar.Visible ? _scrollBar.Width : 0);

		private List<TreeListNode> VisibleNodes()
		{
			List<TreeListNode> rows = new List<TreeListNode>();
			AddVisible(Nodes, rows);
			return rows;
		}

		private static void AddVisible(TreeListNodes nodes, List<TreeListNode> rows)
		{
			foreach (TreeListNode node in nodes)
			{
				rows.Add(node);
				if (node.Expanded)
					AddVisible(node.Nodes, rows);
			}
		}

		/// <summary>Left edges of the columns and, last, the right edge of the last column: the columns share the
		/// width in proportion to their widths (the control's default auto width).</summary>
		private int[] ColumnEdges()
		{
			int[] edges = new int[Columns.Count + 1];
			edges[0] = Left0;
			int total = 0;
			for (int i = 0; i < Columns.Count; i++) total += Math.Max(Columns[i].MinWidth, Columns[i].Width);
			for (int i = 0; i < Columns.Count; i++)
				edges[i + 1] = edges[i] + Math.Max(Columns[i].MinWidth, Columns[i].Width * Math.Max(0, ContentWidth - Left0) / Math.Max(1, total));
			if (Columns.Count > 0)
				edges[Columns.Count] = Math.Max(edges[Columns.Count], ContentWidth);
			return edges;
		}

		private Rectangle RowBounds(int row) => new Rectangle(0, HeaderHeight + (row - TopRow) * RowHeight, ContentWidth, RowHeight);

		private Rectangle ExpandBounds(TreeListNode node, Rectangle row) => new Rectangle(Left0 + node.Level * Indent, row.Y, ExpandBox, row.Height);

		private Rectangle StateImageBounds(TreeListNode node, Rectangle row)
		{
			if (_stateImageList == null || node.StateImageIndex < 0)
				return new Rectangle(ExpandBounds(node, row).Right, row.Y, 0, row.Height);
			Size size = _stateImageList.ImageSize;
			return new Rectangle(ExpandBounds(node, row).Right, row.Y + (row.Height - size.Height) / 2, size.Width, size.Height);
		}

		internal void NodesChanged()
		{
			if (_focusedNode != null && !IsAttached(_focusedNode))
				_focusedNode = null;
			int rows = VisibleNodes().Count, visible = VisibleRowCount;
			_scrollBar.Visible = rows > visible;
			_scrollBar.Maximum = Math.Max(0, rows - 1);
			_scrollBar.LargeChange = visible;
			_scrollBar.Value = Math.Min(_scrollBar.Value, Math.Max(0, rows - visible));
			Invalidate();
		}

		private static bool IsAttached(TreeListNode node)
		{
			for (; node != null; node = node.ParentNode)
				if (node.Owner == null)
					return false;
			return true;
		}

		private void MakeVisible(TreeListNode node)
		{
			if (node == null || !_scrollBar.Visible)
				return;
			int row = VisibleNodes().IndexOf(node);
			if (row >= 0 && row < _scrollBar.Value)
				_scrollBar.Value = row;
			else if (row >= _scrollBar.Value + VisibleRowCount)
				_scrollBar.Value = Math.Min(row - VisibleRowCount + 1, _scrollBar.Maximum);
		}

		protected override void OnResize(EventArgs e) { base.OnResize(e); NodesChanged(); }
		protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); Invalidate(); }

		#endregion

		#region drawing

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			ViewStyle rowStyle = Styles.Get("Row"), focusedStyle = Styles.Get("FocusedRow"), header = Styles.Get("HeaderPanel"), empty = Styles.Get("Empty");
			using (Brush back = new SolidBrush(empty?.BackColor ?? BackColor))
				g.FillRectangle(back, ClientRectangle);
			int[] edges = ColumnEdges();
			if (Columns.Count > 0)
			{
				Rectangle bar = new Rectangle(0, 0, ContentWidth, HeaderHeight);
				using (Brush back = new SolidBrush(header?.BackColor ?? SystemColors.Control))
					g.FillRectangle(back, bar);
				using (Brush fore = new SolidBrush(Enabled ? header?.ForeColor ?? SystemColors.ControlText : SystemColors.GrayText))
				using (StringFormat format = new AppearanceObject().GetStringFormat())
					for (int i = 0; i < Columns.Count; i++)
					{
						Rectangle cell = new Rectangle(edges[i], 0, edges[i + 1] - edges[i], HeaderHeight);
						g.DrawString(Columns[i].Caption, header?.Font ?? Font, fore, new Rectangle(cell.X + 3, cell.Y, cell.Width - 6, cell.Height), format);
						g.DrawLine(SystemPens.ControlDark, cell.Right - 1, 2, cell.Right - 1, cell.Bottom - 3);
					}
				g.DrawLine(SystemPens.ControlDark, 0, HeaderHeight - 1, ContentWidth, HeaderHeight - 1);
			}
			List<TreeListNode> rows = VisibleNodes();
			for (int r = TopRow; r < rows.Count && r < TopRow + VisibleRowCount + 1; r++)
				DrawRow(g, rows[r], RowBounds(r), edges, rows[r] == _focusedNode ? focusedStyle ?? rowStyle : rowStyle, rows[r] == _focusedNode);
		}

		private void DrawRow(Graphics g, TreeListNode node, Rectangle row, int[] edges, ViewStyle style, bool focused)
		{
			Color backColor = style?.BackColor ?? (focused ? SystemColors.Highlight : BackColor);
			Color foreColor = !Enabled ? SystemColors.GrayText : style?.ForeColor ?? (focused ? SystemColors.HighlightText : ForeColor);
			using (Brush back = new SolidBrush(backColor))
				g.FillRectangle(back, row);
			if (OptionsView.ShowIndicator && focused)
			{
				int cy = row.Y + row.Height / 2;
				g.FillPolygon(SystemBrushes.ControlText, new[] { new Point(3, cy - 4), new Point(8, cy), new Point(3, cy + 4) });
			}
			for (int i = 0; i < Columns.Count; i++)
			{
				Rectangle cell = new Rectangle(edges[i], row.Y, edges[i + 1] - edges[i], row.Height);
				if (i == 0)
				{
					Rectangle box = ExpandBounds(node, row);
					if (node.Nodes.Count > 0)
					{
						Rectangle glyph = new Rectangle(box.X + 4, box.Y + box.Height / 2 - 4, 8, 8);
						g.FillRectangle(SystemBrushes.Window, glyph);
						g.DrawRectangle(SystemPens.ControlDark, glyph);
						g.DrawLine(SystemPens.ControlText, glyph.X + 2, glyph.Y + 4, glyph.Right - 2, glyph.Y + 4);
						if (!node.Expanded)
							g.DrawLine(SystemPens.ControlText, glyph.X + 4, glyph.Y + 2, glyph.X + 4, glyph.Bottom - 2);
					}
					Rectangle image = StateImageBounds(node, row);
					if (image.Width > 0 && node.StateImageIndex < _stateImageList.Images.Count)
						g.DrawImage(_stateImageList.Images[node.StateImageIndex], image.Location);
					cell = new Rectangle(image.Right + 2, cell.Y, Math.Max(0, cell.Right - image.Right - 2), cell.Height);
				}
				AppearanceObject appearance = new AppearanceObject(style?.Font ?? Font);
				CustomDrawNodeCellEventArgs args = new CustomDrawNodeCellEventArgs(g, cell, node, Columns[i], Convert.ToString(node.GetValue(Columns[i])), appearance);
				CustomDrawNodeCell?.Invoke(this, args);
				if (!args.Handled)
					using (Brush fore = new SolidBrush(foreColor))
					using (StringFormat format = appearance.GetStringFormat())
						g.DrawString(args.CellText, appearance.Font, fore, new Rectangle(cell.X + 2, cell.Y, Math.Max(0, cell.Width - 4), cell.Height), format);
			}
			if (OptionsView.ShowHorzLines)
				g.DrawLine(SystemPens.ControlLight, row.X, row.Bottom - 1, row.Right, row.Bottom - 1);
		}

		#endregion

		#region input

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left || e.Y < HeaderHeight)
				return;
			if (CanFocus)
				Focus();
			List<TreeListNode> rows = VisibleNodes();
			int r = TopRow + (e.Y - HeaderHeight) / RowHeight;
			if (r >= rows.Count)
				return;
			TreeListNode node = rows[r];
			Rectangle row = RowBounds(r);
			FocusedNode = node;
			if (node.Nodes.Count > 0 && ExpandBounds(node, row).Contains(e.Location))
				node.Expanded = !node.Expanded;
			else if (StateImageBounds(node, row).Contains(e.Location))
				StateImageClick?.Invoke(this, new NodeClickEventArgs(node));
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (_scrollBar.Visible)
				_scrollBar.Value = Math.Max(0, Math.Min(_scrollBar.Maximum - _scrollBar.LargeChange + 1, _scrollBar.Value - Math.Sign(e.Delta) * 3));
		}

		protected override bool IsInputKey(Keys keyData) =>
			keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData);

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			List<TreeListNode> rows = VisibleNodes();
			int r = rows.IndexOf(_focusedNode);
			if (e.KeyCode == Keys.Down && r + 1 < rows.Count)
				FocusedNode = rows[r + 1];
			else if (e.KeyCode == Keys.Up && r > 0)
				FocusedNode = rows[r - 1];
			else if ((e.KeyCode == Keys.Left || e.KeyCode == Keys.Right) && _focusedNode != null && _focusedNode.Nodes.Count > 0)
				_focusedNode.Expanded = e.KeyCode == Keys.Right;
		}

		#endregion
	}
}
