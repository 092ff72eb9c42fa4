using global::System;
using global::System.Reflection;

[assembly: AssemblyCompany(ThisAssembly.Company)]
[assembly: AssemblyProduct(ThisAssembly.Product)]
[assembly: AssemblyTitle(ThisAssembly.Title)]
[assembly: AssemblyDescription(ThisAssembly.Description)]
[assembly: AssemblyCopyright("Copyright © "+ ThisAssembly.Company)]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

class ThisAssembly
{
  internal const string Company = "ZenbeFen GmbH";

  internal const string Product = "One click print GUI.";

  internal const string Title = "OneClickPrintGui.dll";

  internal const string Description = "OneClickPrintGui.dll";

  /// <summary>
  /// Reuses Title, so changing Title also changes the alias.
  /// </summary>
  internal const string DefaultAlias = Title;
}
