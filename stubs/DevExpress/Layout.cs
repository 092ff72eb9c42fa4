// Stand-in for the DevExpress WinForms controls (DevExpress.XtraLayout part), written from how the
// OneClickPrint GUI calls them (called members only): a layout control that places the controls
// of its root group's items at the items' rectangles.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraLayout.Utils
{
	/// <summary>Space around an item, given left, right, top, bottom.</summary>
	public struct Padding
	{
		public Padding(int left, int right, int top, int bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
		public int Left { get; }
		public int Right { get; }
		public int Top { get; }
		public int Bottom { get; }
	}
}

namespace DevExpress.XtraLayout
{
	using Padding = DevExpress.XtraLayout.Utils.Padding;

	public enum SizeConstraintsType { Default, Custom }

	/// <summary>A rectangle of the layout (Location, Size in the root group's coordinates), with
	/// Padding inside it and Spacing around it.</summary>
	public abstract class BaseLayoutItem : Component, ISupportInitialize
	{
		public string Name { get; set; }
		public string Text { get; set; }
		public Point Location { get; set; }
		public Size Size { get; set; }
		public Padding Padding { get; set; }
		public Padding Spacing { get; set; }
		public Size TextSize { get; set; }
		public bool TextVisible { get; set; } = true;
		public void BeginInit() { }
		public void EndInit() { }
	}

	public class EmptySpaceItem : BaseLayoutItem
	{
		public EmptySpaceItem() { TextVisible = false; }
	}

	/// <summary>Holds one control. With Custom size constraints a MinSize/MaxSize component above
	/// zero bounds the item; Text shows left of the control when TextVisible.</summary>
	public class LayoutControlItem : BaseLayoutItem
	{
		public Control Control { get; set; }
		public Size MinSize { get; set; }
		public Size MaxSize { get; set; }
		public SizeConstraintsType SizeConstraintsType { get; set; }
		public int TextToControlDistance { get; set; } = 5;
		public bool AllowHide { get; set; } = true;
	}

	public class LayoutGroupItemCollection : CollectionBase
	{
		public void AddRange(BaseLayoutItem[] items) { foreach (BaseLayoutItem item in items) List.Add(item); }
	}

	public class LayoutControlGroup : BaseLayoutItem
	{
		public LayoutGroupItemCollection Items { get; } = new LayoutGroupItemCollection();
	}

	/// <summary>Places the controls of Root's items at their designed rectangles. When the control
	/// is wider (narrower) than the items' extent, items reaching its right edge grow (shrink), or
	/// move along when their MaxSize fixes the width; at the bottom edge, items whose height is not
	/// fixed grow or shrink.</summary>
	public class LayoutControl : ContainerControl, ISupportInitialize
	{
		private LayoutControlGroup _root;

		public LayoutControl() { SetStyle(ControlStyles.ResizeRedraw, true); }

		public LayoutControlGroup Root { get => _root; set { _root = value; PerformLayout(); } }
		public bool AllowCustomizationMenu { get; set; } = true;

		public void BeginInit() { }
		public void EndInit() { PerformLayout(); }

		private Rectangle ItemBounds(BaseLayoutItem item)
		{
			Padding p = _root.Padding, s = item.Spacing, q = item.Padding;
			int right = 0, bottom = 0;
			foreach (BaseLayoutItem other in _root.Items)
			{
				right = Math.Max(right, other.Location.X + other.Size.Width);
				bottom = Math.Max(bottom, other.Location.Y + other.Size.Height);
			}
			int dx = ClientSize.Width - p.Left - p.Right - right, dy = ClientSize.Height - p.Top - p.Bottom - bottom;
			Rectangle r = new Rectangle(item.Location, item.Size);
			LayoutControlItem ci = item as LayoutControlItem;
			bool custom = ci != null && ci.SizeConstraintsType == SizeConstraintsType.Custom;
			if (r.Right >= right)
			{
				if (custom && ci.MaxSize.Width > 0) r.X += dx; else r.Width += dx;
			}
			if (r.Bottom >= bottom && !(custom && ci.MaxSize.Height > 0))
				r.Height += dy;
			if (custom)
			{
				if (ci.MaxSize.Width > 0) r.Width = Math.Min(r.Width, ci.MaxSize.Width);
				if (ci.MaxSize.Height > 0) r.Height = Math.Min(r.Height, ci.MaxSize.Height);
				r.Width = Math.Max(r.Width, ci.MinSize.Width);
				r.Height = Math.Max(r.Height, ci.MinSize.Height);
			}
			return new Rectangle(r.X + p.Left + s.Left + q.Left, r.Y + p.Top + s.Top + q.Top,
				Math.Max(0, r.Width - s.Left - s.Right - q.Left - q.Right), Math.Max(0, r.Height - s.Top - s.Bottom - q.Top - q.Bottom));
		}

		private static int TextWidth(LayoutControlItem item) => item.TextVisible ? item.TextSize.Width + item.TextToControlDistance : 0;

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			if (_root == null)
				return;
			foreach (BaseLayoutItem item in _root.Items)
			{
				if (item is LayoutControlItem ci && ci.Control != null)
				{
					Rectangle r = ItemBounds(ci);
					int text = TextWidth(ci);
					ci.Control.SetBounds(r.X + text, r.Y, Math.Max(0, r.Width - text), r.Height);
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_root == null)
				return;
			foreach (BaseLayoutItem item in _root.Items)
			{
				if (item is LayoutControlItem ci && ci.TextVisible && ci.Text != null)
				{
					Rectangle r = ItemBounds(ci);
					using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = StringAlignment.Center })
						e.Graphics.DrawString(ci.Text, Font, SystemBrushes.ControlText, new Rectangle(r.X, r.Y, ci.TextSize.Width, r.Height), format);
				}
			}
		}
	}
}
