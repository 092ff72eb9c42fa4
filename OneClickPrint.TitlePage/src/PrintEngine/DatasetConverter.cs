/*
 * Builds the DataSet from which a Crystal Report prints either a title cover page or a signature
 * page. The constructor picks one of two layouts and fills a single row of localized label texts
 * through the resource manager. For the cover page it also creates an empty data table, which
 * AddPrintDataCoverPage fills with one row per call from a CoverPageConfiguration. Callers then
 * read the Dataset property, which hands out a copy, and finally call Dispose, which releases the
 * owned DataSet and leaves the field null, so no other member may be used afterwards.
 */
using System;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Localization;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using System.Data;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine {
    /// <summary>
    /// Manages and converts the printed data in a
    /// Dataset format so that it can be printed with Crystal Report.
    /// </summary>
    public partial class DatasetConverter : IDisposable {

        /// <summary>
        /// Dataset for printing.
        /// </summary>
        private DataSet dataSet = null;

        /// <summary>
        /// The local store where the language specific text is stored.
        /// </summary>
        private IResourceManager resourceManager = null;

        /// <summary>
        /// True if resources has been already released.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Defines table names for crystal report.
        /// </summary>
        private struct TableNames {
            /// <summary>
            /// Defines the table of cover page labels.
            /// </summary>
            public const string CoverPageLabels = "crystal";

            /// <summary>
            /// Defines the table of cover page data.
            /// </summary>
            public const string CoverPageData = "title";

            /// <summary>
            /// Defines the table of signature page labels.
            /// </summary>
            public const string SignaturePageLabels = "crystal";


        }
        /// <summary>
        /// Contains constructor and methods to create a DataSet for cover page.
        /// </summary>
        /// <param name="resourceManager">The local store where the language specific text is stored.</param>
        /// <param name="isCoverPage">True to create the cover page DataSet, false for the signature page.</param>
        public DatasetConverter(IResourceManager resourceManager, bool isCoverPage) {
            // The resource manager must be stored before either initializer runs, since both read
            // their label texts from it while building the label row.
            this.resourceManager = resourceManager;
            // Example: true yields two tables: "crystal" with eight label columns and one filled
            // row, and "title" with eleven data columns and no rows. False yields only "crystal"
            // with four label columns and one filled row.
            if (isCoverPage) {
                PrivateInitDatasetCoverPage();
            } else {
                PrivateInitDatasetSignaturePage();
            }
        }

        /// <summary>
        /// Gets a copy of the DataSet to print.
        /// </summary>
        public DataSet Dataset {
            get {
                // DataSet.Copy copies both schema and rows, so the caller gets an independent set.
                // Rows added through AddPrintDataCoverPage after this call do not appear in a copy
                // taken earlier, so fetch the copy once all data is added.
                return dataSet.Copy();
            }
        }

        /// <summary>
        /// Frees resources used by the converter.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Adds the cover page data from the configuration to the DataSet.
        /// </summary>
        /// <param name="item">Defines the parameters from the configuration.</param>
        public void AddPrintDataCoverPage(OneClickPrintItem item) {
            // The as cast gives null when the item's Configuration is not a
            // CoverPageConfiguration. The full global:: name is needed because inside this
            // namespace a bare TitlePage would resolve to this project's own TitlePage namespace.
            global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.TitlePage.CoverPageConfiguration configuration = item.Configuration as global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.TitlePage.CoverPageConfiguration;
            // The contract check sees the cast result, not item, so a configuration of another
            // type is treated the same as a missing one.
            DbC.RequireParameterNotNull(this, configuration);
            // Only the cover-page layout creates the "title" table. On a converter built for the
            // signature page, this lookup returns null and NewRow cannot be called, so call this
            // method only on cover-page converters.
            DataTable dataTable = dataSet.Tables[TableNames.CoverPageData];

            // NewRow gives a row with the table's eleven string columns. Every column is assigned
            // below by name, so the assignment order need not match the order in which the columns
            // were created.
            DataRow row = dataTable.NewRow();
            row[CoverPage.Data.City] = configuration.City;
            row[CoverPage.Data.Company] = configuration.Company;
            row[CoverPage.Data.Country] = configuration.Country;
            row[CoverPage.Data.Email] = configuration.Email;
            row[CoverPage.Data.Fax] = configuration.Fax;
            row[CoverPage.Data.Logopath] = configuration.Logopath;
            row[CoverPage.Data.Note] = configuration.Note;
            row[CoverPage.Data.Phone] = configuration.Phone;
            row[CoverPage.Data.Postal] = configuration.Postal;
            row[CoverPage.Data.Street] = configuration.Street;
            row[CoverPage.Data.User] = configuration.User;

            // Each call appends one more row, so calling this twice gives the report two data rows
            // in the "title" table.
            dataTable.Rows.Add(row);
        }

        /// <summary>
        /// Frees resources used by the converter.
        /// </summary>
        /// <param name="disposing">Indicates, if we are running in a finalizer.</param>
        private void Dispose(bool disposing) {
            // Locking on the instance serializes concurrent Dispose calls, so the DataSet is
            // disposed at most once.
            lock (this) {
                // Only a call with disposing true and the flag still false releases the DataSet. A
                // repeated call skips this block, and a call with disposing false only marks the
                // object.
                if (disposing && !disposed) {
                    dataSet.Dispose();
                    // After this, Dataset and AddPrintDataCoverPage both dereference a null field,
                    // so neither may be called once the converter is disposed.
                    dataSet = null;
                }
                // This is set outside the if, so a call with disposing false still records the
                // object as disposed.
                disposed = true;
            }
        }

        /// <summary>
        /// Creates a DataSet for the signature page.
        /// </summary>
        private void PrivateInitDatasetSignaturePage() {
            dataSet = new DataSet();
            // The signature table shares the name "crystal" with the cover-page label table; this
            // causes no clash because one instance builds only one of the two layouts.
            DataTable dataTable = dataSet.Tables.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.TableNames.SignaturePageLabels);
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.SignaturePage.Labels.Devicechecked, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.SignaturePage.Labels.Deviceparam, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.SignaturePage.Labels.Devicereleased, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.SignaturePage.Labels.Signature, typeof(string));
            DataRow row = dataTable.NewRow();
            // Each label cell is filled from the resource manager at construction time, so the
            // printed texts follow the language that manager provides when the converter is
            // created.
            row[global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.SignaturePage.Labels.Devicechecked] = resourceManager.GetString("TitlePage", "devicechecked", "a6653539-f2d3-4969-9e39-fda907ca1bba", "Device parametrization checked", "Text is printed on the signature page");
            row[global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.SignaturePage.Labels.Deviceparam] = resourceManager.GetString("TitlePage", "deviceparam", "5e1228fa-78f0-4036-9ed6-ccbcb32a706e", "Device parametrized", "Text is printed on the signature page");
            row[global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.SignaturePage.Labels.Devicereleased] = resourceManager.GetString("TitlePage", "devicereleased", "da235026-2145-413b-b8b1-b1e5f85c75bc", "Device parametrization released", "Text is printed on the signature page");
            row[global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.SignaturePage.Labels.Signature] = resourceManager.GetString("TitlePage", "signature", "3cee36a5-9ec3-4c4f-a4fc-aab719758d10", "Name, Date, Signature", "Text is printed on the signature page");
            // The row is added only after all four cells are set. It is the only row this table
            // gets, since no method adds rows to the signature table later.
            dataTable.Rows.Add(row);
        }

        /// <summary>
        /// Creates a DataSet for the cover page.
        /// </summary>
        private void PrivateInitDatasetCoverPage() {
            dataSet = new DataSet();
            // The labels table is built first and the data table second, both inside this one
            // fresh DataSet.
            DataTable dataTable = dataSet.Tables.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.TableNames.CoverPageLabels);
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.Doctitle, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.Userinfo, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.User, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.Address, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.Phone, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.Fax, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.Email, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.Note, typeof(string));

            // The label row holds one localized text per label column, eight in all, each read
            // through LocalizableStrings with the stored resource manager.
            DataRow row = dataTable.NewRow();
            row[global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.Doctitle] =
            LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.DocTitle);
            row[global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.Userinfo] =
            LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.UserInfo);
            row[global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.User] =
            LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.User);
            row[global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.Address] =
            LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.Address);
            row[global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.Phone] =
            LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.Phone);
            row[global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.Fax] =
            LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.Fax);
            row[global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.Email] =
            LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.Mail);
            row[global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Labels.Note] =
            LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.Note);

            // The variable is reused for the data table next, so the label row must be added to
            // its own table first.
            dataTable.Rows.Add(row);
            // The data table gets columns only; its rows come later from AddPrintDataCoverPage. A
            // converter that is never filled therefore yields a cover-page DataSet with an empty
            // "title" table.
            dataTable = dataSet.Tables.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.TableNames.CoverPageData);
            // All eleven data columns are strings whose names match those written in
            // AddPrintDataCoverPage. A column renamed here but not there makes that assignment
            // fail for the name.
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Data.City, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Data.Company, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Data.Country, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Data.Email, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Data.Fax, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Data.Logopath, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Data.Note, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Data.Phone, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Data.Postal, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Data.Street, typeof(string));
            dataTable.Columns.Add(global::ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.DatasetConverter.CoverPage.Data.User, typeof(string));
        }
    }
}
