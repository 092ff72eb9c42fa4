/*
 * Holds the six localized header captions for print reports, one per Id value. The static
 * constructor sets Count from the enum and lists the raw resource strings in enum order. Each
 * instance resolves them once through the given IResourceManager, and the indexers return the
 * resolved text by Id or by integer position.
 */
using System;
using CoDIA.Infrastructure.Localization;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine
{
	internal sealed class KnownHeaderVariables
	{
		public enum Id
		{
			Device,
			Tag,
			Address,
			Bus,
			State,
			SerialNumber
		}

		public static readonly int Count;

		/// <summary>
		/// Indexed by (int)Id, so its order must match the enum declaration order.
		/// </summary>
		private static readonly LocalizedString[] RawStrings;

		private readonly string[] localizedStrings;

		public string this[Id id] => localizedStrings[(int)id];

		/// <summary>
		/// An integer outside 0 to Count - 1 throws IndexOutOfRangeException.
		/// </summary>
		public string this[int id] => localizedStrings[id];

		static KnownHeaderVariables()
		{
			Count = Enum.GetValues(typeof(Id)).Length;
			RawStrings = new LocalizedString[]
			{
				new LocalizedString("DeviceModelAdapter", "CaptionOfColumnDevice", "24bbc455-c889-463c-858a-7143e5acb28a", "Device", "Caption of column 'Device'         in print report"),
				new LocalizedString("DeviceModelAdapter", "CaptionOfColumnTag", "312d9b0f-212a-474d-aa7f-db027c4b999e", "Tag", "Caption of column 'Tag'            in print report"),
				new LocalizedString("DeviceModelAdapter", "CaptionOfColumnAddress", "14f7370f-d2c8-4bbf-af7c-83e11d709917", "Address", "Caption of column 'Address'        in print report"),
				new LocalizedString("DeviceModelAdapter", "CaptionOfColumnBus", "40221827-25b2-4db2-ac93-c7f4e33dde7e", "Bus", "Caption of column 'Device'         in print report"),
				new LocalizedString("DeviceModelAdapter", "CaptionOfColumnState", "77ffcc07-6716-46e7-b045-0038e7fc7804", "State", "Caption of column 'State'          in print report"),
				new LocalizedString("DeviceModelAdapter", "CaptionOfColumnSerialNumber", "3c5e3202-7012-467e-912f-1c43edc9fd90", "Serial Number", "Caption of column 'Serial Number'  in print report")
			};
		}

		public KnownHeaderVariables(IResourceManager resourceManager)
		{
			// Fixed at six entries, one per Id. Adding an enum member needs a matching RawStrings
			// entry and slot here, because Count comes from the enum and AddHeaderParameters loops
			// up to it.
			localizedStrings = new string[6]
			{
				ResolveString(resourceManager, Id.Device),
				ResolveString(resourceManager, Id.Tag),
				ResolveString(resourceManager, Id.Address),
				ResolveString(resourceManager, Id.Bus),
				ResolveString(resourceManager, Id.State),
				ResolveString(resourceManager, Id.SerialNumber)
			};
		}

		private static string ResolveString(IResourceManager resourceManager, Id id)
		{
			LocalizedString resourceString = RawStrings[(int)id];
			string result = resourceManager.GetString(resourceString);
			return result;
		}
	}
}
