// Stand-in for the DevExpress WinForms controls (DevExpress.XtraEditors part), written from how
// the OneClickPrint GUI calls them (called members only): user control, button, panel, group,
// label, check, text and progress controls and the split container, each a thin WinForms control.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
	public enum BorderStyles { Default, NoBorder }

	public enum CheckStyles { Standard, Radio }
}

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>Settings of an editor; the designer code brackets them with BeginInit/EndInit.</summary>
	public class RepositoryItem : ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
	}

	public class RepositoryItemTextEdit : RepositoryItem { }

	public class RepositoryItemCheckEdit : RepositoryItem
	{
		private readonly CheckEdit _owner;
		internal RepositoryItemCheckEdit(CheckEdit owner) { _owner = owner; }
		/// <summary>Kept only: the box is always drawn as a check box.</summary>
		public CheckStyles CheckStyle { get; set; }
		/// <summary>Lets a click cycle through the grayed (indeterminate) state too.</summary>
		public bool AllowGrayed { get => _owner.ThreeState; set => _owner.ThreeState = value; }
		/// <summary>The text beside the box; the same as the editor's Text.</summary>
		public string Caption { get => _owner.Text; set => _owner.Text = value; }
		/// <summary>Kept only: a picture style would draw them, the radio and standard styles do not.</summary>
		public Image PictureChecked { get; set; }
		public Image PictureGrayed { get; set; }
		public Image PictureUnchecked { get; set; }
	}

	public class RepositoryItemProgressBar : RepositoryItem
	{
		private readonly ProgressBarControl _owner;
		private int _minimum, _maximum = 100;
		internal RepositoryItemProgressBar(ProgressBarControl owner) { _owner = owner; }
		public int Minimum { get => _minimum; set { _minimum = value; _owner.Position = _owner.Position; } }
		public int Maximum { get => _maximum; set { _maximum = value; _owner.Position = _owner.Position; } }
	}
}

namespace DevExpress.XtraEditors
{
	public class XtraUserControl : UserControl { }

	public class SimpleButton : Button { }

	public class TextEdit : TextBox
	{
		public RepositoryItemTextEdit Properties { get; } = new RepositoryItemTextEdit();
	}

	/// <summary>A check box; a click moves unchecked to checked, checked to indeterminate (with
	/// AllowGrayed) or unchecked, indeterminate to unchecked, and then raises Click.</summary>
	public class CheckEdit : CheckBox
	{
		public CheckEdit() { Properties = new RepositoryItemCheckEdit(this); AutoCheck = false; }
		public RepositoryItemCheckEdit Properties { get; }

		protected override void OnClick(EventArgs e)
		{
			CheckState = CheckState == CheckState.Unchecked ? CheckState.Checked
				: CheckState == CheckState.Checked && ThreeState ? CheckState.Indeterminate : CheckState.Unchecked;
			base.OnClick(e);
		}
	}

	/// <summary>A label whose appearance text options set the alignment of its text.</summary>
	public class LabelControl : Label
	{
		public LabelControl()
		{
			Appearance = new AppearanceObject();
			Appearance.Changed += (s, e) => ApplyAppearance();
		}

		public AppearanceObject Appearance { get; }

		private void ApplyAppearance()
		{
			if (!Appearance.Options.UseTextOptions)
				return;
			int col = Appearance.TextOptions.HAlignment == HorzAlignment.Center ? 1 : Appearance.TextOptions.HAlignment == HorzAlignment.Far ? 2 : 0;
			int row = Appearance.TextOptions.VAlignment == VertAlignment.Center ? 1 : 0;
			TextAlign = (ContentAlignment)(1 << (row * 4 + col));
			ImageAlign = Appearance.ImageAlign;
		}
	}

	/// <summary>A bar filled to Position within Properties.Minimum..Maximum, with the percentage
	/// written over it. Positions outside the range are clamped.</summary>
	public class ProgressBarControl : Control
	{
		private int _position;

		public ProgressBarControl()
		{
			Properties = new RepositoryItemProgressBar(this);
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		public RepositoryItemProgressBar Properties { get; }

		public int Position
		{
			get => _position;
			set { _position = Math.Max(Properties.Minimum, Math.Min(Properties.Maximum, value)); Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
			e.Graphics.FillRectangle(SystemBrushes.Window, r);
			int range = Properties.Maximum - Properties.Minimum;
			int percent = range > 0 ? (int)((long)(_position - Properties.Minimum) * 100 / range) : 0;
			if (range > 0)
				e.Graphics.FillRectangle(SystemBrushes.Highlight, 1, 1, (int)((long)(r.Width - 1) * (_position - Properties.Minimum) / range), r.Height - 1);
			e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
			using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
				e.Graphics.DrawString(percent + "%", Font, SystemBrushes.ControlText, r, format);
		}
	}

	/// <summary>A panel with a thin border unless BorderStyle is NoBorder.</summary>
	public class PanelControl : Panel, ISupportInitialize
	{
		private BorderStyles _borderStyle;

		public PanelControl() { base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle; }

		public new BorderStyles BorderStyle
		{
			get => _borderStyle;
			set { _borderStyle = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
		}

		public void BeginInit() { }
		public void EndInit() { }
	}

	/// <summary>A panel with its Text drawn as a caption bar across the top; children are laid
	/// out below the caption.</summary>
	public class GroupControl : PanelControl
	{
		public GroupControl()
		{
			SetStyle(ControlStyles.ResizeRedraw, true);
			BorderStyle = BorderStyles.NoBorder;
		}

		private int CaptionHeight => Font.Height + 6;

		public override Rectangle DisplayRectangle
		{
			get { Rectangle r = ClientRectangle; return new Rectangle(r.X + 2, r.Y + CaptionHeight, Math.Max(0, r.Width - 4), Math.Max(0, r.Height - CaptionHeight - 2)); }
		}

		protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle caption = new Rectangle(0, 0, Width - 1, CaptionHeight);
			e.Graphics.FillRectangle(SystemBrushes.ControlLight, caption);
			e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
			e.Graphics.DrawLine(SystemPens.ControlDark, 0, CaptionHeight, Width, CaptionHeight);
			using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter })
				e.Graphics.DrawString(Text, Font, Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText, new Rectangle(4, 0, Width - 8, CaptionHeight), format);
		}
	}

	public enum SplitFixedPanel { Panel1, Panel2 }

	/// <summary>One side of a split container; MinSize is the least width (or height) it keeps.</summary>
	public class SplitGroupPanel : PanelControl
	{
		public SplitGroupPanel() { BorderStyle = BorderStyles.Default; }
		public int MinSize { get; set; }
	}

	/// <summary>Two panels side by side (Horizontal) or one above the other, with a splitter bar
	/// between them that the mouse drags. SplitterPosition is the size of the fixed panel, kept
	/// within both panels' MinSize. Not a Panel itself.</summary>
	public class SplitContainerControl : ContainerControl, ISupportInitialize
	{
		private const int SplitterWidth = 5;
		private bool _horizontal = true;
		private SplitFixedPanel _fixedPanel = SplitFixedPanel.Panel1;
		private int _splitterPosition = 100;
		private int _dragOffset = -1;

		public SplitContainerControl()
		{
			Panel1 = new SplitGroupPanel();
			Panel2 = new SplitGroupPanel();
			Controls.Add(Panel1);
			Controls.Add(Panel2);
		}

		public SplitGroupPanel Panel1 { get; }
		public SplitGroupPanel Panel2 { get; }
		public bool Horizontal { get => _horizontal; set { _horizontal = value; PerformLayout(); } }
		public SplitFixedPanel FixedPanel { get => _fixedPanel; set { _fixedPanel = value; PerformLayout(); } }
		public int SplitterPosition { get => _splitterPosition; set { _splitterPosition = value; PerformLayout(); } }

		public void BeginInit() { }
		public void EndInit() { }

		private int Extent => _horizontal ? ClientSize.Width : ClientSize.Height;

		/// <summary>The size Panel1 gets: the position (or the rest, when Panel2 is fixed) held
		/// between the two panels' MinSize.</summary>
		private int Panel1Size()
		{
			int available = Math.Max(0, Extent - SplitterWidth);
			int size = _fixedPanel == SplitFixedPanel.Panel1 ? _splitterPosition : available - _splitterPosition;
			size = Math.Min(size, available - Panel2.MinSize);
			return Math.Max(0, Math.Max(size, Math.Min(Panel1.MinSize, available)));
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			int size1 = Panel1Size(), rest = Math.Max(0, Extent - size1 - SplitterWidth);
			if (_horizontal)
			{
				Panel1.SetBounds(0, 0, size1, ClientSize.Height);
				Panel2.SetBounds(size1 + SplitterWidth, 0, rest, ClientSize.Height);
			}
			else
			{
				Panel1.SetBounds(0, 0, ClientSize.Width, size1);
				Panel2.SetBounds(0, size1 + SplitterWidth, ClientSize.Width, rest);
			}
			base.OnLayout(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Cursor = _horizontal ? Cursors.VSplit : Cursors.HSplit;
			if (_dragOffset < 0)
				return;
			int at = (_horizontal ? e.X : e.Y) - _dragOffset;
			SplitterPosition = _fixedPanel == SplitFixedPanel.Panel1 ? at : Extent - SplitterWidth - at;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
				_dragOffset = (_horizontal ? e.X : e.Y) - Panel1Size();
		}

		protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); _dragOffset = -1; }
	}
}
