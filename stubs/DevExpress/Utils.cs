// Stand-in for the DevExpress WinForms controls (DevExpress.Utils part), written from how the
// OneClickPrint GUI calls them (called members only): the alignment enums, the old-style
// ViewStyle the tree list's Styles take, and the appearance object of labels and drawn cells.
using System;
using System.Drawing;

namespace DevExpress.Utils
{
	public enum HorzAlignment { Default, Near, Center, Far }

	public enum VertAlignment { Default, Center }

	[Flags]
	public enum StyleOptions
	{
		None = 0, StyleEnabled = 1, UseBackColor = 2, UseDrawEndEllipsis = 4, UseDrawFocusRect = 8, UseFont = 16,
		UseForeColor = 32, UseHorzAlignment = 64, UseImage = 128, UseVertAlignment = 256, UseWordWrap = 512
	}

	/// <summary>A named look a tree list paints a part of itself with: of what it is given, the tree list
	/// draws with the font and the colours, and only while the options enable the style.</summary>
	public class ViewStyle
	{
		public ViewStyle(string name, string parentName, Font font, string text, StyleOptions options, bool flag1, bool flag2, bool flag3,
			HorzAlignment hAlignment, VertAlignment vAlignment, Image image, Color backColor, Color foreColor)
		{
			Font = font; Options = options; BackColor = backColor; ForeColor = foreColor;
		}
		public Font Font { get; }
		public StyleOptions Options { get; }
		public Color BackColor { get; }
		public Color ForeColor { get; }
		public bool Enabled => (Options & StyleOptions.StyleEnabled) != 0;
	}

	public class AppearanceOptions
	{
		private bool _useTextOptions;
		internal event EventHandler Changed;
		public bool UseTextOptions { get => _useTextOptions; set { _useTextOptions = value; Changed?.Invoke(this, EventArgs.Empty); } }
	}

	public class TextOptions
	{
		private HorzAlignment _h;
		private VertAlignment _v;
		internal event EventHandler Changed;
		public HorzAlignment HAlignment { get => _h; set { _h = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public VertAlignment VAlignment { get => _v; set { _v = value; Changed?.Invoke(this, EventArgs.Empty); } }
	}

	/// <summary>Font, alignment and image alignment of a label or a drawn cell.</summary>
	public class AppearanceObject
	{
		private Font _font;
		private ContentAlignment _imageAlign = ContentAlignment.MiddleLeft;
		internal event EventHandler Changed;

		public AppearanceObject() : this(null) { }
		internal AppearanceObject(Font font)
		{
			_font = font;
			Options.Changed += (s, e) => Changed?.Invoke(this, e);
			TextOptions.Changed += (s, e) => Changed?.Invoke(this, e);
		}

		public Font Font { get => _font ?? System.Windows.Forms.Control.DefaultFont; set { _font = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public ContentAlignment ImageAlign { get => _imageAlign; set { _imageAlign = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public AppearanceOptions Options { get; } = new AppearanceOptions();
		public TextOptions TextOptions { get; } = new TextOptions();

		/// <summary>The text layout the appearance asks for: one line, ellipsis, vertically centred
		/// unless the text options say otherwise.</summary>
		public StringFormat GetStringFormat()
		{
			StringFormat format = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter, LineAlignment = StringAlignment.Center };
			switch (TextOptions.HAlignment)
			{
				case HorzAlignment.Center: format.Alignment = StringAlignment.Center; break;
				case HorzAlignment.Far: format.Alignment = StringAlignment.Far; break;
				default: format.Alignment = StringAlignment.Near; break;
			}
			return format;
		}
	}
}
