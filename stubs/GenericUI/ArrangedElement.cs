// Stand-in for ZenbeFen GenericUI's arranged element (a control's place in the host's layout): suspends the layout of
// the control's container while the control changes, and keeps the minimum size the layout gives it.
using System.Drawing;
using System.Windows.Forms;

namespace ZenbeFen.Frameworks.GenericUI.Presentation
{
    public class ArrangedElement
    {
        private readonly Control control;
        private Control suspended;
        private int depth;

        public ArrangedElement(Control control) { this.control = control; }

        public void SuspendLayout()
        {
            if (depth++ == 0 && (suspended = control.Parent) != null) suspended.SuspendLayout();
        }

        public void ResumeLayout()
        {
            if (depth == 0 || --depth > 0) return;
            if (suspended != null) suspended.ResumeLayout(true);
            suspended = null;
        }

        public Size MinimumSize { get { return control.MinimumSize; } set { control.MinimumSize = value; } }
    }
}
