/*
 * Holds one OneClickPrint option: its name, the port alias it refers to, and its localized label
 * and help text. All four values are set once in the constructor and exposed through read-only
 * properties.
 */
using CoDIA.Infrastructure.Localization;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers
{
  /// <summary>
  /// Contains an entry of a single entry (option) of the OneClickPrint utility.
  /// </summary>
  internal sealed class OcpEntry
  {
    private readonly string name;
    private readonly string portAliasName;
    private readonly LocalizedString label;
    private readonly LocalizedString help;

    public OcpEntry(string name, string portAlias, LocalizedString label, LocalizedString help)
    {
      // The portAlias argument is stored under a differently named field. None of the four values
      // is checked for null.
      portAliasName = portAlias;
      this.name = name;
      this.label = label;
      this.help = help;
    }

    public string Name
    {
      get { return name; }
    }

    public string PortAliasName
    {
      get { return portAliasName; }
    }

    public LocalizedString Label
    {
      get { return label; }
    }

    public LocalizedString Help
    {
      get { return help; }
    }
  }
}
