namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
	/// <summary>
	/// Structur describing a single relation between two columns of different tables.
	/// </summary>
	struct TableRelation
	{
		/// <summary>
		/// The name of a key in the parent table.
		/// </summary>
		public string ParentRef;

		/// <summary>
		/// The name of a key in the child table. 
		/// </summary>
		public string ForeignKey;

		/// <summary>
		/// The table to make a relation to the parent table.
		/// </summary>
		public string TableName;
	}
}
