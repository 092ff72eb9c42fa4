/*
 * Holds the fixed names of the communication ports the print interface uses, one string constant
 * for each port.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.UserInterface {
  internal struct PortAlias {
    public const string DataAccessPort = "GuiDataPort";
    public const string MessagingPort = "MessagingPort";
    public const string FunctionExecutionPort = "FunctionExecutionPort";
    public const string OneClickPrintPort = "OneClickPrintPort";
  }
}
