/*
 * Gathers the table and column names of the print data set as constants, so all code that reads or
 * builds those tables uses the same spelling.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine
{
    struct TableNames
    {
        public const string TableRootMenu = "RootMenu";
        /// <summary>
        /// Several tables share the column name Id, so a column name alone does not tell which
        /// table it belongs to.
        /// </summary>
        public const string ColumnRootMenuId = "Id";
        public const string ColumnRootMenuText = "Text";

        public const string TableMenu = "Menu";
        public const string ColumnMenuId = "Id";
        public const string ColumnMenuText = "Text";
        public const string ColumnMenuFullPath = "FullPath";
        public const string ColumnMenuParentId = "ParentId";

        public const string TableParameter = "Parameter";
        public const string TableHeaderParameter = "HeaderParameter";
        public const string TableHeaderLabels = "HeaderLabels";
        public const string ColumnParameterId = "Id";
        /// <summary>
        /// Column of a parameter row that holds the Id of the menu it is listed under.
        /// </summary>
        public const string ColumnParameterMenuId = "MenuId";
        public const string ColumnParameterText = "Text";
        public const string ColumnParameterActive = "Active";
        public const string ColumnParameterUnit = "Unit";
        public const string ColumnParameterValue = "Value";

        public const string ColumnHeaderParameterId = "Id";
        public const string ColumnHeaderParameterMenuId = "MenuId";
    }
}
