using System.Collections;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Localization;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers
{
  /// <summary>
  /// Used for creating <see cref="OcpEntry"/> at module initialiozation WHEN
  /// all information of the entry can be extracted from it's attribute name.
  /// </summary>
  internal sealed class OcpEntryBuilder
  {
    private readonly Hashtable moduleConfiguration;

    /// <summary>
    /// Creates builder for <see cref="OcpEntry"/>
    /// </summary>
    /// <param name="moduleConfiguration"> The module configuration container.</param>
    public OcpEntryBuilder(Hashtable moduleConfiguration)
    {
      this.moduleConfiguration = moduleConfiguration;
    }

    /// <summary>
    /// Creates an <see cref="OcpEntry"/> from all the attributes found in the module configuration
    /// for the currently processed entry.
    /// </summary>
    /// <param name="name">Name of the entry.</param>
    /// <returns>An OcpEntry or null if one of the mandatory attributes is missing.</returns>
    public OcpEntry BuildNew(string name)
    {
      OcpEntry result = null;
      string attributeName = "PortAliasNames";
      string fullAttributeName = BuildFullAttributeName(name, attributeName);
      if (!moduleConfiguration.ContainsKey(fullAttributeName))
      {
        return result;
      }
      string portAlias = moduleConfiguration[fullAttributeName] as string;

      attributeName = "Label";
      fullAttributeName = BuildFullAttributeName(name, attributeName);
      if (!moduleConfiguration.ContainsKey(fullAttributeName))
      {
        DbC.Fail(this, string.Format("In entry '{0}' missing mandatory attribule '{1}', check module attribute '{2}'", name, attributeName, fullAttributeName));
        return result;
      }
      LocalizedString label = moduleConfiguration[fullAttributeName] as LocalizedString;

      attributeName = "Help";
      fullAttributeName = BuildFullAttributeName(name, attributeName);
      if (!moduleConfiguration.ContainsKey(fullAttributeName))
      {
        DbC.Fail(this, string.Format("In entry '{0}' missing mandatory attribule '{1}', check module attribute '{2}'", name, attributeName, fullAttributeName));
        return result;
      }
      LocalizedString help = moduleConfiguration[fullAttributeName] as LocalizedString;

      result = new OcpEntry(name, portAlias, label, help);
      return result;
    }

    private static string BuildFullAttributeName(string entryName, string attributeName)
    {
      string result = string.Format("OCP.{0}.{1}", entryName, attributeName);
      return result;
    }
  }
}
