/*
 * Exposes one WinForms OpenFileDialog through IOpenFileDialogWrapper, with each property reading
 * or writing that dialog directly.
 */
using System.Windows.Forms;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Gui
{
  public class OpenFileDialogWrapper : IOpenFileDialogWrapper
  {
    /// <summary>
    /// One dialog is created per wrapper and reused, so settings and FileName carry over between
    /// ShowDialog calls.
    /// </summary>
    private readonly OpenFileDialog openFileDialog = new OpenFileDialog();

    #region IOpenFileDialogWrapper Members

    public bool CheckFileExists
    {
      get
      {
        return openFileDialog.CheckFileExists;
       }
        set
      {
        openFileDialog.CheckFileExists = value;
      }
    }

    public string Title
    {
      get
      {
        return openFileDialog.Title;
      }
      set
      {
        openFileDialog.Title = value;
      }
    }

    public string FileName
    {
      get
      {
        return openFileDialog.FileName;
      }
      set
      {
        openFileDialog.FileName = value;
      }
    }

    /// <summary>
    /// Blocks until the user closes the dialog, then FileName holds the selection.
    /// </summary>
    public DialogResult ShowDialog()
    {
      return openFileDialog.ShowDialog();
    }

    #endregion
  }
}
