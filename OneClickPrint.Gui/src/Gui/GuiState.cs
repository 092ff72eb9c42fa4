/*
 * Names the states the print interface moves through, from Initializing to Closed.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui {
  public enum GuiState {
    Initializing = 0,
    Ready = 1,
    Printing = 2,
    ShutDown = 3,
    Closed = 4,
  }
}
