/*
 * Shows the fields of a cover-page configuration (user, company, address, phone, fax, e-mail, note
 * and logo path) in DevExpress text editors and writes the user's edits back into it. Initialize
 * stores the print item identifier and hands the configuration to UpdateConfiguration, which fills
 * the editors from a CoverPageConfiguration or clears them for any other value.
 * OnConfigurationChanged, which Shutdown also calls, copies the editor texts into the held
 * configuration and raises ConfigurationChanged. The logo button opens a file dialog and accepts a
 * path only if it loads as an image of at most 10 MB; otherwise the rejection text goes to
 * titlePageInvalidMessage.
 */
using System;
using System.Drawing;
using System.Data;
using DevExpress.XtraEditors;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui;
using CoDIA.Infrastructure.Localization;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.TitlePage;


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Gui
{
    /// <summary>
    /// Title page configuration.
    /// </summary>
    public class TitlePageConfigControl : DevExpress.XtraEditors.XtraUserControl, IOneClickPrintItemControlAccess
    {

		#region configurationChanged handling
		/// <summary>
		/// Raised only from OnConfigurationChanged, with the updated configuration and the
		/// identifier stored by Initialize.
		/// </summary>
		public event ConfigurationChangedHandler ConfigurationChanged;
		public void OnConfigurationChanged()
		{
			// This code is protected by the object changelock
			lock(this)
			{
				// With no subscriber, or no cover-page configuration loaded, nothing is written
				// back and the editor contents are not kept anywhere.
				if (ConfigurationChanged != null && _currentConfiguration != null)
				{
					// The editor texts are written into the object held in _currentConfiguration,
					// not into a new one.
					_currentConfiguration.User = _user.Text;
					_currentConfiguration.Company = _company.Text;
					_currentConfiguration.Street = _street.Text;
                    _currentConfiguration.Postal = _postal.Text;
                    _currentConfiguration.City = _city.Text;
					_currentConfiguration.Country = _country.Text;
					_currentConfiguration.Phone = _phone.Text;
					_currentConfiguration.Fax = _fax.Text;
					_currentConfiguration.Email = _email.Text;
					_currentConfiguration.Note = _note.Text;
                    _currentConfiguration.Logopath = _logopath.Text;
   
					// The identifier is whatever Initialize stored, so Initialize must run before
					// this is useful.
					ConfigurationChanged(_currentConfiguration, _printItemId);
				}
			}
		}

		public void Initialize(OneClickPrintConfiguration configuration, PrintItemIdentifier printItemId)
		{
			// This code is protected by the object changelock
			lock(this)
			{
				_printItemId = printItemId;
				// The lock taken here is entered again inside UpdateConfiguration. This works
				// because a Monitor lock can be re-entered on the same thread.
				UpdateConfiguration(configuration);
			}
		}

		public void UpdateConfiguration(OneClickPrintConfiguration configuration)
		{
			// This code is protected by the object changelock
			lock(this)
			{
				// A null configuration or one of another type fails this test and clears the form.
				if (configuration is CoverPageConfiguration)
				{
					_currentConfiguration = (CoverPageConfiguration)configuration;
					// Fill GUI
					_user.Text = _currentConfiguration.User;
					_company.Text = _currentConfiguration.Company;
					_street.Text = _currentConfiguration.Street;
                    _postal.Text = _currentConfiguration.Postal;
                    _city.Text = _currentConfiguration.City;
					_country.Text = _currentConfiguration.Country;
					_phone.Text = _currentConfiguration.Phone;
					_fax.Text = _currentConfiguration.Fax;
					_email.Text = _currentConfiguration.Email;
					_note.Text = _currentConfiguration.Note;
                    _logopath.Text = _currentConfiguration.Logopath;
                }
				else
				{
					// Dropping the reference makes OnConfigurationChanged skip the write-back
					// until a cover-page configuration is loaded again.
					_currentConfiguration = null;
					// Clear GUI
					_user.Text = string.Empty;
					_company.Text = string.Empty;
					_street.Text = string.Empty;
                    _postal.Text = string.Empty;
                    _city.Text = string.Empty;
					_country.Text = string.Empty;
					_phone.Text = string.Empty;
					_fax.Text = string.Empty;
					_email.Text = string.Empty;
					_note.Text = string.Empty;
                    _logopath.Text = string.Empty;
                }
			}
		}

		/// <summary> Should the Configuration or PreviewData Controls be changed, this function will be called.
		/// It will apply all changes that have beenmade in the GUI to the configurationstructure.
		/// </summary>
		public void Shutdown()
		{
			// Shutdown uses the same path as an explicit change, so the last edits are flushed
			// before the control is left.
			OnConfigurationChanged ();
		}
        #endregion
        private DevExpress.XtraEditors.TextEdit _user;
		private DevExpress.XtraEditors.LabelControl _userLbl;
		private DevExpress.XtraEditors.LabelControl _companyLbl;
		private DevExpress.XtraEditors.TextEdit _company;
		private DevExpress.XtraEditors.LabelControl _streetLbl;
		private DevExpress.XtraEditors.TextEdit _street;
		private DevExpress.XtraEditors.LabelControl _postalLbl;
		private DevExpress.XtraEditors.TextEdit _postal;
		private DevExpress.XtraEditors.LabelControl _cityLbl;
		private DevExpress.XtraEditors.TextEdit _city;
		private DevExpress.XtraEditors.LabelControl _countryLbl;
		private DevExpress.XtraEditors.TextEdit _country;
		private DevExpress.XtraEditors.LabelControl _phoneLbl;
		private DevExpress.XtraEditors.TextEdit _phone;
		private DevExpress.XtraEditors.LabelControl _faxLbl;
		private DevExpress.XtraEditors.TextEdit _fax;
		private DevExpress.XtraEditors.LabelControl _emailLbl;
		private DevExpress.XtraEditors.TextEdit _email;
		private DevExpress.XtraEditors.LabelControl _noteLbl;
		private DevExpress.XtraEditors.TextEdit _note;
		private DevExpress.XtraEditors.LabelControl _logopathLbl;
		private DevExpress.XtraEditors.TextEdit _logopath;
		private DevExpress.XtraEditors.SimpleButton _logopathBtn;

        private ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.PrintItemIdentifier _printItemId;
        /// <summary>
        /// Receives the rejection texts from SelectImage. It is protected, so derived classes can
        /// reach it.
        /// </summary>
        protected ITitlePageInvalidMessage titlePageInvalidMessage;
        /// <summary>
        /// Holds a configuration only while one of type CoverPageConfiguration is loaded, otherwise
        /// null.
        /// </summary>
        private CoverPageConfiguration _currentConfiguration;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes. SelectImage compares with &lt;=, so a file of
        /// exactly this size is accepted.
        /// </summary>
        readonly long MaxSize10MB = 10 * 1024 * 1024;

        public TitlePageConfigControl()
        {
            // Created before InitializeComponent, so the message sink exists before any button
            // handler is wired.
            titlePageInvalidMessage = new TitlePageInvalidMessage();
            InitializeComponent();

        }

        /// <summary>
        /// Lays out right-aligned labels at x 88 and editors at x 216 in rows 32 px apart, with the
        /// picture and note rows shifted left. The property setup sits between BeginInit/EndInit
        /// and SuspendLayout/ResumeLayout so no layout pass runs halfway through. The English label
        /// texts set here are replaced by InitializeLocalization.
        /// </summary>
        private void InitializeComponent()
        {
            this._user = new DevExpress.XtraEditors.TextEdit();
            this._userLbl = new DevExpress.XtraEditors.LabelControl();
            this._companyLbl = new DevExpress.XtraEditors.LabelControl();
            this._company = new DevExpress.XtraEditors.TextEdit();
            this._streetLbl = new DevExpress.XtraEditors.LabelControl();
            this._street = new DevExpress.XtraEditors.TextEdit();
            this._postalLbl = new DevExpress.XtraEditors.LabelControl();
            this._postal = new DevExpress.XtraEditors.TextEdit();
            this._cityLbl = new DevExpress.XtraEditors.LabelControl();
            this._city = new DevExpress.XtraEditors.TextEdit();
            this._countryLbl = new DevExpress.XtraEditors.LabelControl();
            this._country = new DevExpress.XtraEditors.TextEdit();
            this._phoneLbl = new DevExpress.XtraEditors.LabelControl();
            this._phone = new DevExpress.XtraEditors.TextEdit();
            this._faxLbl = new DevExpress.XtraEditors.LabelControl();
            this._fax = new DevExpress.XtraEditors.TextEdit();
            this._emailLbl = new DevExpress.XtraEditors.LabelControl();
            this._email = new DevExpress.XtraEditors.TextEdit();
            this._logopathLbl = new DevExpress.XtraEditors.LabelControl();
            this._logopath = new DevExpress.XtraEditors.TextEdit();
            this._noteLbl = new DevExpress.XtraEditors.LabelControl();
            this._note = new DevExpress.XtraEditors.TextEdit();
            this._logopathBtn = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this._user.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._company.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._street.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._postal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._city.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._country.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._phone.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._fax.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._email.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._logopath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._note.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // _user
            // 
            this._user.Location = new System.Drawing.Point(216, 8);
            this._user.Name = "_user";
            this._user.Size = new System.Drawing.Size(160, 20);
            this._user.TabIndex = 0;

            this._userLbl.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._userLbl.Appearance.Options.UseTextOptions = true;
            this._userLbl.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this._userLbl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this._userLbl.Location = new System.Drawing.Point(88, 8);
            this._userLbl.Name = "_userLbl";
            this._userLbl.Size = new System.Drawing.Size(120, 24);
            this._userLbl.TabIndex = 1;
            this._userLbl.Text = "User name";
            // 
            // _companyLbl
            // 
            this._companyLbl.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._companyLbl.Appearance.Options.UseTextOptions = true;
            this._companyLbl.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this._companyLbl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this._companyLbl.Location = new System.Drawing.Point(88, 40);
            this._companyLbl.Name = "_companyLbl";
            this._companyLbl.Size = new System.Drawing.Size(120, 24);
            this._companyLbl.TabIndex = 3;
            this._companyLbl.Text = "Company";
            // 
            // _company
            // 
            this._company.Location = new System.Drawing.Point(216, 40);
            this._company.Name = "_company";
            this._company.Size = new System.Drawing.Size(160, 20);
            this._company.TabIndex = 2;
            // 
            // _streetLbl
            // 
            this._streetLbl.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._streetLbl.Appearance.Options.UseTextOptions = true;
            this._streetLbl.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this._streetLbl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this._streetLbl.Location = new System.Drawing.Point(88, 72);
            this._streetLbl.Name = "_streetLbl";
            this._streetLbl.Size = new System.Drawing.Size(120, 24);
            this._streetLbl.TabIndex = 5;
            this._streetLbl.Text = "Street";
            // 
            // _street
            // 
            this._street.Location = new System.Drawing.Point(216, 72);
            this._street.Name = "_street";
            this._street.Size = new System.Drawing.Size(160, 20);
            this._street.TabIndex = 4;
            // 
            // _postalLbl
            // 
            this._postalLbl.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._postalLbl.Appearance.Options.UseTextOptions = true;
            this._postalLbl.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this._postalLbl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this._postalLbl.Location = new System.Drawing.Point(88, 104);
            this._postalLbl.Name = "_postalLbl";
            this._postalLbl.Size = new System.Drawing.Size(120, 24);
            this._postalLbl.TabIndex = 7;
            this._postalLbl.Text = "Zip";
            // 
            // _postal
            // 
            this._postal.Location = new System.Drawing.Point(216, 104);
            this._postal.Name = "_postal";
            this._postal.Size = new System.Drawing.Size(48, 20);
            this._postal.TabIndex = 6;
            // 
            // _cityLbl
            // 
            this._cityLbl.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._cityLbl.Appearance.Options.UseTextOptions = true;
            this._cityLbl.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this._cityLbl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this._cityLbl.Location = new System.Drawing.Point(88, 136);
            this._cityLbl.Name = "_cityLbl";
            this._cityLbl.Size = new System.Drawing.Size(120, 24);
            this._cityLbl.TabIndex = 9;
            this._cityLbl.Text = "City";
            // 
            // _city
            // 
            this._city.Location = new System.Drawing.Point(216, 136);
            this._city.Name = "_city";
            this._city.Size = new System.Drawing.Size(160, 20);
            this._city.TabIndex = 8;
            // 
            // _countryLbl
            // 
            this._countryLbl.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._countryLbl.Appearance.Options.UseTextOptions = true;
            this._countryLbl.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this._countryLbl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this._countryLbl.Location = new System.Drawing.Point(88, 168);
            this._countryLbl.Name = "_countryLbl";
            this._countryLbl.Size = new System.Drawing.Size(120, 24);
            this._countryLbl.TabIndex = 11;
            this._countryLbl.Text = "Country";
            // 
            // _country
            // 
            this._country.Location = new System.Drawing.Point(216, 168);
            this._country.Name = "_country";
            this._country.Size = new System.Drawing.Size(160, 20);
            this._country.TabIndex = 10;
            // 
            // _phoneLbl
            // 
            this._phoneLbl.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._phoneLbl.Appearance.Options.UseTextOptions = true;
            this._phoneLbl.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this._phoneLbl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this._phoneLbl.Location = new System.Drawing.Point(88, 200);
            this._phoneLbl.Name = "_phoneLbl";
            this._phoneLbl.Size = new System.Drawing.Size(120, 24);
            this._phoneLbl.TabIndex = 13;
            this._phoneLbl.Text = "Tel";
            // 
            // _phone
            // 
            this._phone.Location = new System.Drawing.Point(216, 200);
            this._phone.Name = "_phone";
            this._phone.Size = new System.Drawing.Size(160, 20);
            this._phone.TabIndex = 12;
            // 
            // _faxLbl
            // 
            this._faxLbl.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._faxLbl.Appearance.Options.UseTextOptions = true;
            this._faxLbl.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this._faxLbl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this._faxLbl.Location = new System.Drawing.Point(88, 232);
            this._faxLbl.Name = "_faxLbl";
            this._faxLbl.Size = new System.Drawing.Size(120, 24);
            this._faxLbl.TabIndex = 15;
            this._faxLbl.Text = "Fax";
            // 
            // _fax
            // 
            this._fax.Location = new System.Drawing.Point(216, 232);
            this._fax.Name = "_fax";
            this._fax.Size = new System.Drawing.Size(160, 20);
            this._fax.TabIndex = 14;
            // 
            // _emailLbl
            // 
            this._emailLbl.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._emailLbl.Appearance.Options.UseTextOptions = true;
            this._emailLbl.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this._emailLbl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this._emailLbl.Location = new System.Drawing.Point(88, 264);
            this._emailLbl.Name = "_emailLbl";
            this._emailLbl.Size = new System.Drawing.Size(120, 24);
            this._emailLbl.TabIndex = 17;
            this._emailLbl.Text = "E-Mail";
            // 
            // _email
            // 
            this._email.Location = new System.Drawing.Point(216, 264);
            this._email.Name = "_email";
            this._email.Size = new System.Drawing.Size(160, 20);
            this._email.TabIndex = 16;
            // 
            // _logopathLbl
            // 
            this._logopathLbl.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._logopathLbl.Appearance.Options.UseTextOptions = true;
            this._logopathLbl.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this._logopathLbl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this._logopathLbl.Location = new System.Drawing.Point(16, 296);
            this._logopathLbl.Name = "_logopathLbl";
            this._logopathLbl.Size = new System.Drawing.Size(72, 24);
            this._logopathLbl.TabIndex = 19;
            this._logopathLbl.Text = "Picture";
            // 
            // _logopath
            // 
            this._logopath.Location = new System.Drawing.Point(96, 296);
            this._logopath.Name = "_logopath";
            this._logopath.Size = new System.Drawing.Size(248, 20);
            this._logopath.TabIndex = 18;
            // 
            // _noteLbl
            // 
            this._noteLbl.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._noteLbl.Appearance.Options.UseTextOptions = true;
            this._noteLbl.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this._noteLbl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this._noteLbl.Location = new System.Drawing.Point(16, 328);
            this._noteLbl.Name = "_noteLbl";
            this._noteLbl.Size = new System.Drawing.Size(72, 24);
            this._noteLbl.TabIndex = 21;
            this._noteLbl.Text = "Notes";
            // 
            // _note
            // 
            this._note.Location = new System.Drawing.Point(96, 328);
            this._note.Name = "_note";
            this._note.Size = new System.Drawing.Size(280, 20);
            this._note.TabIndex = 20;
            // 
            // _logopathBtn
            // 
            this._logopathBtn.Location = new System.Drawing.Point(352, 296);
            this._logopathBtn.Name = "_logopathBtn";
            this._logopathBtn.Size = new System.Drawing.Size(24, 23);
            this._logopathBtn.TabIndex = 22;
            this._logopathBtn.Text = "...";
            this._logopathBtn.Click += new System.EventHandler(this.LogopathBtnClicked);
            // 
            // TitlePageConfigControl
            // 
            this.AutoScroll = true;
            this.Controls.Add(this._logopathBtn);
            this.Controls.Add(this._noteLbl);
            this.Controls.Add(this._note);
            this.Controls.Add(this._logopathLbl);
            this.Controls.Add(this._logopath);
            this.Controls.Add(this._emailLbl);
            this.Controls.Add(this._email);
            this.Controls.Add(this._faxLbl);
            this.Controls.Add(this._fax);
            this.Controls.Add(this._phoneLbl);
            this.Controls.Add(this._phone);
            this.Controls.Add(this._countryLbl);
            this.Controls.Add(this._country);
            this.Controls.Add(this._cityLbl);
            this.Controls.Add(this._city);
            this.Controls.Add(this._postalLbl);
            this.Controls.Add(this._postal);
            this.Controls.Add(this._streetLbl);
            this.Controls.Add(this._street);
            this.Controls.Add(this._companyLbl);
            this.Controls.Add(this._company);
            this.Controls.Add(this._userLbl);
            this.Controls.Add(this._user);
            this.Name = "TitlePageConfigControl";
            this.Size = new System.Drawing.Size(408, 368);
            ((System.ComponentModel.ISupportInitialize)(this._user.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._company.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._street.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._postal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._city.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._country.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._phone.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._fax.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._email.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._logopath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._note.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #region local event handling
        private void LogopathBtnClicked(object sender, System.EventArgs e)
        {
            // Goes through the virtual factory so a derived class can supply another dialog
            // wrapper.
            IOpenFileDialogWrapper openfd = CreateOpenFileDialog();
            openfd.CheckFileExists = true;
            openfd.Title = "Select a picture file.";

            System.Windows.Forms.DialogResult dres = openfd.ShowDialog();
            // Any result other than OK leaves the current logo path unchanged.
            if (dres == System.Windows.Forms.DialogResult.OK)
            {
                SelectImage(openfd.FileName);
            }
        }

        /// <summary>
        /// Checks in two steps: first that the file decodes as an image, then its length. For
        /// example, a 12 MB file (12,582,912 bytes) passes the first check but fails the second. On
        /// either failure the editor keeps its old value, and showMessage is passed on to the
        /// message sink.
        /// </summary>
        private void SelectImage(string filePath, bool showMessage = true)
        {
            if (IsValidImage(filePath))
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
                long sizeInBytes = fi.Length;
                if (sizeInBytes <= MaxSize10MB)
                {
                    // Only the editor changes here. The configuration receives the path at the
                    // next OnConfigurationChanged.
                    _logopath.Text = filePath;
                }
                else
                {
                    titlePageInvalidMessage.ShowInvalidImageMessage("The selected image file is too big. Please select a smaller image.", showMessage);
                }
            }
            else
            {
                titlePageInvalidMessage.ShowInvalidImageMessage("Invalid image file selected.",showMessage);
            }

        }

        /// <summary>
        /// Decodes the whole file with Image.FromFile. Any exception, such as a missing file or an
        /// unsupported format, gives false.
        /// </summary>
        public bool IsValidImage(string filePath)
        {
            bool isValid = false;
            try
            {
                // The using block disposes the image at once, which releases the lock
                // Image.FromFile keeps on the file.
                using (System.Drawing.Image.FromFile(filePath))
                {
                    isValid = true;
                }
            }
            catch (Exception)
            {
               //Since we know its happening and we handle it and return answer... just do nothing to shut the exception
            }
            return isValid;
        }


        #endregion

		/// <summary>
		/// Virtual, so a derived class can replace the dialog wrapper that LogopathBtnClicked uses.
		/// </summary>
		public virtual IOpenFileDialogWrapper CreateOpenFileDialog()
		{
			return new OpenFileDialogWrapper();
		}

        /// <summary>
        /// Initialize GUI texts.
        /// </summary>
        public void InitializeLocalization(CoDIA.Infrastructure.Localization.IResourceManager resourceManager)
        {
            // Overwrites the default English label texts with the strings from the resource
            // manager. The editors themselves are not affected.
            _userLbl.Text = LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.UserName);
            _companyLbl.Text = LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.Company);
            _streetLbl.Text = LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.AddressStreet);
            _postalLbl.Text = LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.AddressZip);
            _cityLbl.Text = LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.AddressCity);
            _countryLbl.Text = LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.AddressCountry);
			_phoneLbl.Text = LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.AddressTel);
            _faxLbl.Text = LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.AddressFax);
            _emailLbl.Text = LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.AddressEmail);
            _logopathLbl.Text = LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.Picture);
            _noteLbl.Text = LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.Notes);
        }

    }
}
