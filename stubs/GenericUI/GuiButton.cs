// Stand-in for ZenbeFen GenericUI's DevExpress-based button (Presentation.DxControls.Controls.GuiButton): a WinForms
// button with the members the PrintControl uses: tool tip, image alignment, best fit and its element in the host's arrangement.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using ZenbeFen.Frameworks.GenericUI.Presentation;

namespace ZenbeFen.Frameworks.GenericUI.Presentation.DxControls.Controls
{
    public class GuiButton : Button
    {
        private ToolTip toolTip;
        private string toolTipText;
        private HorzAlignment imageAlignment;

        public GuiButton() { ArrangedElementImpl = new ArrangedElement(this); }

        /// <summary>The element that stands for this control in the host's layout.</summary>
        public ArrangedElement ArrangedElementImpl { get; private set; }

        public string ToolTip
        {
            get { return toolTipText; }
            set
            {
                toolTipText = value;
                if (toolTip == null) toolTip = new ToolTip();
                toolTip.SetToolTip(this, value);
            }
        }

        public HorzAlignment ImageAlignment
        {
            get { return imageAlignment; }
            set
            {
                imageAlignment = value;
                ImageAlign = value == HorzAlignment.Near ? ContentAlignment.MiddleLeft : value == HorzAlignment.Center ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleRight;
                TextImageRelation = value == HorzAlignment.Near ? TextImageRelation.ImageBeforeText : value == HorzAlignment.Center ? TextImageRelation.Overlay : TextImageRelation.TextBeforeImage;
            }
        }

        /// <summary>The size that shows the text and the image whole.</summary>
        public Size CalcBestFit(Graphics graphics)
        {
            Size text = TextRenderer.MeasureText(graphics, Text, Font);
            Size image = Image == null ? Size.Empty : Image.Size;
            bool beside = Image != null && TextImageRelation != TextImageRelation.Overlay;
            return new Size((beside ? text.Width + image.Width + 4 : System.Math.Max(text.Width, image.Width)) + Padding.Horizontal + 16,
                System.Math.Max(text.Height, image.Height) + Padding.Vertical + 10);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && toolTip != null) toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
