/*
 * Keeps a fixed table of eight title-page labels and resolves any one of them through a resource
 * manager that the caller passes in. The static constructor builds each LocalizedString once. Each
 * Id member's numeric value is also its index in the array. GetString reads the entry at position
 * (int)id and returns whatever IResourceManager.GetString gives for it. The class is sealed and
 * its only instance constructor is private, so callers use it through its static members.
 */
using System;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Reporting;
using CoDIA.Infrastructure.Localization;
using CoDIA;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage
{
    /// <summary>
    /// Represents information of localizable string and its identifier.
    /// </summary>
    internal sealed class LocalizableStrings
    {
        #region Static Constructor

        /// <summary>
        /// LocalizableStrings constructor.
        /// </summary>
        static LocalizableStrings()
        {
            // The array length must match the number of Id members. With eight slots, indices 0 to
            // 7 are valid. A ninth Id with value 8 would make its assignment below throw
            // IndexOutOfRangeException unless this size grows too.
            strings = new LocalizedString[8];

            // Every entry passes "TitlePage" as its first argument and differs only in the other
            // four. The target slot comes from casting an Id member, so the order of these
            // statements does not affect which label an Id resolves to.
            strings[(int)Id.DocTitle] = new LocalizedString(
                "TitlePage",
                "doctitle",
                "ac9b86b2-2b73-464e-b069-a88c19777428",
                "Documentation",
                "Label on the cover page");

            strings[(int)Id.UserInfo] = new LocalizedString(
                "TitlePage",
                "userinfo",
                "bfee7a5a-cfe8-47e5-92e3-47c961e71632",
                "User Information",
                "Label on the cover page");

            strings[(int)Id.User] = new LocalizedString(
                "TitlePage",
                "username",
                "2da4f757-8395-4362-aae1-b47c0b449857",
                "User Name",
                "text, printed on the cover page");

            strings[(int)Id.Address] = new LocalizedString(
                "TitlePage",
                "address",
                "717b47cb-9312-4940-ac77-83e486efd5f3",
                "Address",
                "Label on the cover page");

            strings[(int)Id.Phone] = new LocalizedString(
                "TitlePage",
                "phone",
                "4c4f4c30-6abe-4399-b5a1-e2d8e9d1c84b",
                "Tel",
                "Label on the cover page");

            strings[(int)Id.Fax] = new LocalizedString(
                "TitlePage",
                "fax",
                "dec45b60-32b7-4a6b-b4d7-bbe27f74c156",
                "Fax",
                "Label on the cover page");

            strings[(int)Id.Mail] = new LocalizedString(
                "TitlePage",
                "email",
                "99525331-55bb-4b2d-9c33-44578ce03ca6",
                "E-Mail",
                "Label on the cover page");

            strings[(int)Id.Note] = new LocalizedString(
                "TitlePage",
                "note",
                "c2aed540-237f-4d5a-82f1-607acf94462a",
                "Notes",
                "Label on the cover page");
        }

        #endregion

        #region Private Constructor
        private LocalizableStrings()
        {
        }
        #endregion

        /// <summary>
        /// String IDs.
        /// </summary>
        public enum Id
        {
            /// <summary>
            /// These explicit values are the array indices used by the static constructor and by
            /// GetString. They must stay contiguous from 0 and below the array length.
            /// </summary>
            DocTitle = 0,
            UserInfo = 1,
            User = 2,
            Address = 3,
            Phone = 4,
            Fax = 5,
            Mail = 6,
            Note = 7,
        }

        #region Public Methods

        /// <summary>
        /// Gets the string with specifed Id from LocalizableStrings object.
        /// </summary>
        /// <param name="resManager">Localizer.</param>
        /// <param name="id">String Id.</param>
        /// <returns>The string with specified identifier.</returns>
        public static string GetString(IResourceManager resManager, Id id)
        {
            // The index has no range check. An Id value outside 0 to 7, such as (Id)8, throws
            // IndexOutOfRangeException at this line.
            LocalizedString locstr = strings[(int)id];
            // The actual lookup happens entirely in resManager. Its result is returned unchanged,
            // and resManager itself is not checked for null.
            string result = resManager.GetString(locstr);

            return result;
        }
        #endregion

        #region Private Variables

        /// <summary>
        /// Array of localizable strings.
        /// </summary>
        private static LocalizedString[] strings;


        #endregion
    }
}
