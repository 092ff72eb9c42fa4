/*
 * Builds a fixed array of OcpEntry objects from the module configuration's "Entries" value, which
 * is a ';'-separated list of names. Each name goes to an OcpEntryBuilder created from the same
 * configuration, and only the entries it returns non-null are kept. The array is then exposed by
 * count and by index.
 */
using System;
using System.Collections;

using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers
{
	public sealed class ConfigurationManager
	{
		private readonly OcpEntry[] entries;

		public ConfigurationManager(Hashtable moduleConfiguration)
		{
            ArrayList temporaryEntries = new ArrayList();
            OcpEntryBuilder builder = new OcpEntryBuilder(moduleConfiguration);

            if (!moduleConfiguration.ContainsKey("Entries"))
            {
                DbC.Fail(this, "OCP Manager: missing mandatory configuration attribute 'Entries'. It should contain list of top entries separated with ';'! Example \"TitlePage;DeviceParameters;HistoROM;Compare\"");
            }

            string entriesRawDef = moduleConfiguration["Entries"] as string;
            // For example "TitlePage;DeviceParameters" gives two names, which are built in that
            // order, and the array keeps that order.
            string[] entriesDef = entriesRawDef.Split(';');
            for (int i = 0; i < entriesDef.Length; i++)
            {
                string entryString = entriesDef[i];
                OcpEntry testEntry = builder.BuildNew(entryString);
                // A name for which the builder returns null is dropped, so EntriesCount can be
                // smaller than the number of names.
                if (testEntry != null)
                {
                    temporaryEntries.Add(testEntry);
                }
            }

			this.entries = new OcpEntry[temporaryEntries.Count];
			temporaryEntries.CopyTo(this.entries);
		}


		internal int EntriesCount
		{
			get { return this.entries.Length; }
		}


		internal OcpEntry this [int i]
		{
			get { return this.entries[i]; }
		}
	}
}
