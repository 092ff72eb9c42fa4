/*
 * Holds the texts for the PDF save dialog title and the cover sheet editor labels, each built as a
 * LocalizedString from a key, an identifier string, a default text and a note. GetString casts an
 * Id to an array index and asks the given resource manager for the translation of that entry, so
 * the enum order and the array order must match.
 */
using CoDIA.Infrastructure.Localization;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Gui
{
    /// <summary>
    /// The localizable texts of the print interface's dialogs and of the cover sheet editor.
    /// </summary>
    internal static class LocalizableStrings
    {
        /// <summary>
        /// String IDs; each is the index of its text.
        /// </summary>
        public enum Id
        {
            /// <summary>
            /// Each value is used directly as an index into strings, so the numbering must stay
            /// contiguous from 0 and follow the order of the array entries.
            /// </summary>
            DialogTitle = 0,
            UserName = 1,
            Company = 2,
            AddressStreet = 3,
            AddressZip = 4,
            AddressCity = 5,
            AddressCountry = 6,
            AddressTel = 7,
            AddressFax = 8,
            AddressEmail = 9,
            Picture = 10,
            Notes = 11,
        }

        /// <summary>
        /// Position is the lookup key: Id.AddressZip = 4 selects the fifth entry, whose default
        /// text is "Zip".
        /// </summary>
        private static readonly LocalizedString[] strings =
        {
            Text("Label.DialogTitle", "a55534f5-6050-43e0-88b5-6041b182bab4", "Save the documentation as PDF", "Title of the save dialog"),
            Text("Label.UserName", "7f4db246-6019-4c8e-a97e-7c6e55a820e9", "User name", "Cover sheet editor"),
            Text("Label.Company", "6c1b92a3-5462-4e4b-af01-6fbd221ae1c1", "Company", "Cover sheet editor"),
            Text("Label.AddressStreet", "47e6d706-6e55-43d8-903c-03be32ddf99f", "Street", "Cover sheet editor"),
            Text("Label.AddressZip", "5cfdea91-e077-4261-8385-b40821f7408c", "Zip", "Cover sheet editor"),
            Text("Label.AddressCity", "359369ee-3ff1-4a67-8ce9-323e0351f826", "City", "Cover sheet editor"),
            Text("Label.AddressCountry", "167664dd-35f8-40b8-af51-a842c23619a8", "Country", "Cover sheet editor"),
            Text("Label.AddressTel", "58a60d86-a628-475c-b38a-ee8ef0a6c7df", "Tel", "Cover sheet editor"),
            Text("Label.AddressFax", "adf82713-20e8-49d8-ae34-14efb7064c63", "Fax", "Cover sheet editor"),
            Text("Label.AddressEmail", "03f0b72d-d40e-468c-ab79-a92f8ff30cd6", "E-Mail", "Cover sheet editor"),
            Text("Label.Picture", "57cb81c5-f2df-4f9a-a757-366bac3676fe", "Picture", "Cover sheet editor"),
            Text("Label.Notes", "96f2b98e-d1f0-4638-9df4-4a33c9b85501", "Notes", "Cover sheet editor"),
        };

        private static LocalizedString Text(string id, string uuid, string defaultText, string comment)
        {
            // Every entry gets the same first argument, "OneClickPrint.Gui"; only the key,
            // identifier, default text and note differ per entry.
            return new LocalizedString("OneClickPrint.Gui", id, uuid, defaultText, comment);
        }

        /// <summary>
        /// Gets the text with the given Id, translated by the resource manager.
        /// </summary>
        public static string GetString(IResourceManager resourceManager, Id id)
        {
            // An Id outside 0..11, such as a cast integer, throws IndexOutOfRangeException at the
            // array access before the resource manager is called.
            return resourceManager.GetString(strings[(int)id]);
        }
    }
}
