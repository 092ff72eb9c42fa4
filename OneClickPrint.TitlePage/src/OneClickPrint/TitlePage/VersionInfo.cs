/*
 * Marks the assembly CLS-compliant and holds an internal module version string.
 */
using System;
using CoDIA.System;
[assembly: CLSCompliant(true)]

namespace OneClickPrint.TitlePage
{
	internal class VersionInfo
	{
		internal const string ModuleVersion = "1.4.1.1800";
	}
}
