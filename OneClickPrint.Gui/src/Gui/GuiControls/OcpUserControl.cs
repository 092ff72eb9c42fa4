/*
 * Base of the print interface's areas: a user control that shows itself according to the GUI
 * state it is given.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.GuiControls {
  public abstract class OcpUserControl : DevExpress.XtraEditors.XtraUserControl {
    public abstract void UpdateAppearance(GuiState state);
  }
}
