/*
 * Holds title-page contact details as strings (logo path, user, company, address, phone, fax,
 * email, note) and moves them between a CoverPageConfiguration object and a fixed key under the
 * current user's Windows registry. LoadFromRegistry reads the key into the properties and then
 * copies the properties into the given configuration, so the configuration receives the previous
 * values whenever reading fails. SaveToRegistry works the other way round: it copies the
 * configuration into the properties first and then writes each property to the key, creating the
 * key if needed. Both methods swallow every exception, so callers get no failure signal from the
 * registry.
 */
using Microsoft.Win32;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Managers
{
    class TitlePageDataManager
    {
        #region Attributes
        //*************************************************************

        private const string RegistryKey = "Software\\Landezo+Dradalio\\Printing\\TitlePage";

        /// <summary>
        /// Each string field backs the property of the same role and corresponds to the registry
        /// value whose name is that field's name in lower case.
        /// </summary>
        private string logopath;

        private string user;
        private string company;
        private string street;
        private string postal;
        private string city;
        private string country;
        private string phone;
        private string fax;
        private string email;
        private string note;

        #endregion // Attributes

        #region Constructors
        //*************************************************************

        public TitlePageDataManager()
        {
            // Because every property starts as an empty string, LoadFromRegistry on a fresh
            // instance hands empty strings, not null, to the configuration when the key cannot be
            // opened.
            this.Logopath = string.Empty;

            this.User = string.Empty;
            this.Company = string.Empty;
            this.Street = string.Empty;
            this.Postal = string.Empty;
            this.City = string.Empty;
            this.Country = string.Empty;
            this.Phone = string.Empty;
            this.Fax = string.Empty;
            this.Email = string.Empty;
            this.Note = string.Empty;
        }

        #endregion // Constructors

        #region Properties and Indexers
        //*************************************************************

        public string Logopath
        {
            get
            {
                return this.logopath;
            }
            set
            {
                this.logopath = value;
            }
        }

        public string User
        {
            get
            {
                return this.user;
            }
            set
            {
                this.user = value;
            }
        }

        public string Company
        {
            get
            {
                return this.company;
            }
            set
            {
                this.company = value;
            }
        }

        public string Street
        {
            get
            {
                return this.street;
            }
            set
            {
                this.street = value;
            }
        }

        public string Postal
        {
            get
            {
                return this.postal;
            }
            set
            {
                this.postal = value;
            }
        }

        public string City
        {
            get
            {
                return this.city;
            }
            set
            {
                this.city = value;
            }
        }

        public string Country
        {
            get
            {
                return this.country;
            }
            set
            {
                this.country = value;
            }
        }

        public string Phone
        {
            get
            {
                return this.phone;
            }
            set
            {
                this.phone = value;
            }
        }

        public string Fax
        {
            get
            {
                return this.fax;
            }
            set
            {
                this.fax = value;
            }
        }

        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                this.email = value;
            }
        }

        public string Note
        {
            get
            {
                return this.note;
            }
            set
            {
                this.note = value;
            }
        }

        #endregion // Properties and Indexers

        #region Methods
        //*************************************************************

        public void LoadFromRegistry(ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.TitlePage.CoverPageConfiguration config)
        {
            RegistryKey regCU;

            try
            {
                // OpenSubKey opens the key read-only and returns null when the key does not exist.
                // The next GetValue call then throws, the catch runs, and every property keeps its
                // earlier value.
                regCU = Registry.CurrentUser.OpenSubKey(RegistryKey);

                // GetValue returns null for a value name that is absent, so the property becomes
                // null rather than keeping its earlier value. A value stored as a non-string type
                // makes the cast throw, so the properties read so far stay updated and the rest
                // keep their earlier values.
                this.Logopath = (string)regCU.GetValue("logopath");

                this.User = (string)regCU.GetValue("user");
                this.Company = (string)regCU.GetValue("company");
                this.Street = (string)regCU.GetValue("street");
                this.Postal = (string)regCU.GetValue("postal");
                this.City = (string)regCU.GetValue("city");
                this.Country = (string)regCU.GetValue("country");
                this.Phone = (string)regCU.GetValue("phone");
                this.Fax = (string)regCU.GetValue("fax");
                this.Email = (string)regCU.GetValue("email");
                this.Note = (string)regCU.GetValue("note");

                regCU.Close();
            }
            catch
            {
                //If an error happens while reading the registry, the current values are kept.
            }

            // This copy runs after the try block, so it happens whether or not the read succeeded.
            // If config is null, this line throws outside the catch.
            config.Logopath = this.Logopath;
            config.User = this.User;
            config.Company = this.Company;
            config.Street = this.Street;
            config.Postal = this.Postal;
            config.City = this.City;
            config.Country = this.Country;
            config.Phone = this.Phone;
            config.Fax = this.Fax;
            config.Email = this.Email;
            config.Note = this.Note;
        }

        public void SaveToRegistry(ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.TitlePage.CoverPageConfiguration config)
        {
            // The properties are updated from the configuration before any registry access, so
            // they reflect config even when the write below fails.
            this.Logopath = config.Logopath;

            this.User = config.User;
            this.Company = config.Company;
            this.Street = config.Street;
            this.Postal = config.Postal;
            this.City = config.City;
            this.Country = config.Country;
            this.Phone = config.Phone;
            this.Fax = config.Fax;
            this.Email = config.Email;
            this.Note = config.Note;

            // Set to null first so that the finally block can tell whether CreateSubKey returned a
            // key.
            RegistryKey regCU = null;
            try
            {
                // CreateSubKey opens the key for writing, first creating it and any missing parent
                // keys under the current user.
                regCU = Registry.CurrentUser.CreateSubKey(RegistryKey);
                // SetValue stores each string as a registry string value. A null property makes
                // SetValue throw and the catch swallows it, so the values before it stay written
                // and the ones after it are not written.
                regCU.SetValue("logopath", this.Logopath);

                regCU.SetValue("user", this.User);
                regCU.SetValue("company", this.Company);
                regCU.SetValue("street", this.Street);
                regCU.SetValue("postal", this.Postal);
                regCU.SetValue("city", this.City);
                regCU.SetValue("country", this.Country);
                regCU.SetValue("phone", this.Phone);
                regCU.SetValue("fax", this.Fax);
                regCU.SetValue("email", this.Email);
                regCU.SetValue("note", this.Note);

                regCU.Close();
            }
            catch
            {
                //If an error happens during the creation of a registry item, this method is not able to continue.
            }
            finally
            {
                // Closes the key when an exception skipped the Close call inside the try block.
                if (regCU != null)
                {
                    regCU.Close();
                }
            }
        }

        #endregion // Methods
    }
}
