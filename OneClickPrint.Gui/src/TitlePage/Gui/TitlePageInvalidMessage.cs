/*
 * Tells the user that the picked title-page image is refused: in a message box, or only in the
 * log when no message box is wished for.
 */
using System.Windows.Forms;
using CoDIA.Infrastructure.Logging;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Gui {
  public class TitlePageInvalidMessage : ITitlePageInvalidMessage {
    public void ShowInvalidImageMessage(string invalidMessage, bool showMessage = true) {
      Log.Warn(this, invalidMessage);
      if (showMessage)
        MessageBox.Show(invalidMessage, "Title page", MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }
  }
}
