/*
 * Builds an in-memory DataSet of print data from an EDD menu tree. The constructor creates five
 * string-only tables and fills a single HeaderLabels row with localized captions. AddPrintData
 * then walks one root menu's printable children through AddMenuRecursive, which writes RootMenu,
 * Menu, Parameter or HeaderParameter rows linked by generated GUID ids. Callers pass the same
 * strRootMenuId across calls so several menus can hang under one RootMenu row. Readers get a copy
 * through Dataset, and Dispose releases the internal DataSet.
 */
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader;
using CoDIA.Infrastructure.Localization;
using CoDIA.Infrastructure.Logging;
using System;
using System.Data;
using System.Linq;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine
{
	public class EDDDatasetConverter : IDisposable
	{
		private const string NotActiveText = "inactive";

		private const string ActiveText = "active";

		private readonly IResourceManager resourceManager;

		/// <summary>
		/// Built once in the constructor and set to null by Dispose; every Add method writes into
		/// it.
		/// </summary>
		private DataSet dataSet;

		private KnownHeaderVariables knownHeaderVariables;

		/// <summary>
		/// Written into the Active column of every Parameter row, for variables and strings alike.
		/// </summary>
		private readonly string activeText = "active";

		private bool disposed;

		/// <summary>
		/// Returns DataSet.Copy, so callers receive schema and rows as an independent snapshot that
		/// later Add calls do not change.
		/// </summary>
		public DataSet Dataset
		{
			get
			{
				return dataSet.Copy();
			}
		}

		public EDDDatasetConverter(IResourceManager resourceManager)
		{
			this.resourceManager = resourceManager;
			InitDataset();
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Adds one root menu's subtree and stops at the first failure. It returns false when the
		/// root has no children, when no RootMenu row can be created, or when a printable child
		/// menu fails. strRootMenuId is in/out state: when it is empty and this is not a header
		/// menu, a new RootMenu row is added and its GUID is written back. A later call with the
		/// same variable then attaches to that root instead of creating another.
		/// </summary>
		public bool AddPrintData(EDDMenuDataItem rootMenu, bool isHeaderMenu, ref string strRootMenuId)
		{
			bool result;
			if (!isHeaderMenu && strRootMenuId == string.Empty)
			{
				result = AddRootMenu(rootMenu, ref strRootMenuId);
			}
			else
			{
				result = true;
			}
			if (!result)
			{
				return false;
			}
			if (rootMenu.ChildDataItems != null && rootMenu.ChildDataItems.Length != 0)
			{
				if (Log.IsEnabledFor.Trace(this))
				{
					LogNotPrintableMenuItems(rootMenu);
				}
				DataItemInformation[] childDataItems = rootMenu.ChildDataItems;
				for (int i = 0; i < childDataItems.Length; i++)
				{
					DataItemInformation dataItem = childDataItems[i];
					// Children the root marks as not printable are skipped. Only EDDMenuDataItem
					// children are followed; other item kinds directly under the root are not
					// written.
					if (!rootMenu.IsItemPrintable(i))
					{
						continue;
					}
					EDDMenuDataItem eDDMenuDataItem = dataItem as EDDMenuDataItem;
					if (eDDMenuDataItem != null && !AddMenuRecursive(strRootMenuId, eDDMenuDataItem, string.Empty, isHeaderMenu))
					{
						result = false;
						break;
					}
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		private void Dispose(bool disposing)
		{
			// The disposed flag makes any later Dispose call leave the already-null dataSet alone.
			lock (this)
			{
				if (disposing && !disposed)
				{
					dataSet.Dispose();
					dataSet = null;
				}
				disposed = true;
			}
		}

		/// <summary>
		/// HeaderParameter columns are named after the KnownHeaderVariables.Id names (Device, Tag,
		/// Address, Bus, State, SerialNumber). HeaderLabels has the same columns but holds one row
		/// with the localized caption for each, so a report can pair a value with its label by
		/// column name.
		/// </summary>
		private void InitDataset()
		{
			dataSet = new DataSet();
			knownHeaderVariables = new KnownHeaderVariables(resourceManager);
			DataTable dataTable = dataSet.Tables.Add("RootMenu");
			dataTable.Columns.Add("Id", typeof(string));
			dataTable.Columns.Add("Text", typeof(string));
			dataTable = dataSet.Tables.Add("Menu");


			dataTable.Columns.Add("Id", typeof(string));
			dataTable.Columns.Add("ParentId", typeof(string));
			dataTable.Columns.Add("Text", typeof(string));
			dataTable.Columns.Add("FullPath", typeof(string));
			dataTable = dataSet.Tables.Add("Parameter");
			dataTable.Columns.Add("Id", typeof(string));
			dataTable.Columns.Add("MenuId", typeof(string));
			dataTable.Columns.Add("Text", typeof(string));
			dataTable.Columns.Add("Value", typeof(string));
			dataTable.Columns.Add("Unit", typeof(string));
			dataTable.Columns.Add("Active", typeof(string));
			dataTable = dataSet.Tables.Add("HeaderParameter");
			dataTable.Columns.Add("Id", typeof(string));
			dataTable.Columns.Add("MenuId", typeof(string));
			dataTable.Columns.Add(KnownHeaderVariables.Id.Device.ToString(), typeof(string));
			dataTable.Columns.Add(KnownHeaderVariables.Id.Tag.ToString(), typeof(string));
			dataTable.Columns.Add(KnownHeaderVariables.Id.Address.ToString(), typeof(string));
			dataTable.Columns.Add(KnownHeaderVariables.Id.Bus.ToString(), typeof(string));
			dataTable.Columns.Add(KnownHeaderVariables.Id.State.ToString(), typeof(string));
			dataTable.Columns.Add(KnownHeaderVariables.Id.SerialNumber.ToString(), typeof(string));
			dataTable = dataSet.Tables.Add("HeaderLabels");
			dataTable.Columns.Add(KnownHeaderVariables.Id.Device.ToString(), typeof(string));
			dataTable.Columns.Add(KnownHeaderVariables.Id.Tag.ToString(), typeof(string));
			dataTable.Columns.Add(KnownHeaderVariables.Id.Address.ToString(), typeof(string));
			dataTable.Columns.Add(KnownHeaderVariables.Id.Bus.ToString(), typeof(string));
			dataTable.Columns.Add(KnownHeaderVariables.Id.State.ToString(), typeof(string));
			dataTable.Columns.Add(KnownHeaderVariables.Id.SerialNumber.ToString(), typeof(string));
			DataRow dataRow = dataTable.NewRow();
			dataRow[KnownHeaderVariables.Id.Device.ToString()] = knownHeaderVariables[KnownHeaderVariables.Id.Device];
			dataRow[KnownHeaderVariables.Id.Tag.ToString()] = knownHeaderVariables[KnownHeaderVariables.Id.Tag];
			dataRow[KnownHeaderVariables.Id.Address.ToString()] = knownHeaderVariables[KnownHeaderVariables.Id.Address];
			dataRow[KnownHeaderVariables.Id.Bus.ToString()] = knownHeaderVariables[KnownHeaderVariables.Id.Bus];
			dataRow[KnownHeaderVariables.Id.State.ToString()] = knownHeaderVariables[KnownHeaderVariables.Id.State];
			dataRow[KnownHeaderVariables.Id.SerialNumber.ToString()] = knownHeaderVariables[KnownHeaderVariables.Id.SerialNumber];
			dataTable.Rows.Add(dataRow);
		}

		/// <summary>
		/// The top-level call passes an empty fullMenuPath, so the path is just the label; a child
		/// labelled Output under path Setup gets "Setup / Output". The root menu's own label is
		/// never part of the path.
		/// </summary>
		private bool AddMenuRecursive(string parentMenuId, EDDMenuDataItem menu, string fullMenuPath, bool isHeaderMenu)
		{
			if (fullMenuPath != string.Empty)
			{
				fullMenuPath = fullMenuPath + " / " + menu.Label;
			}
			else
			{
				fullMenuPath = menu.Label;
			}
			bool result;
			string id;
			// In header mode no Menu row is written; the incoming id is reused, and all children
			// go into a single HeaderParameter row.
			if (!isHeaderMenu)
			{
				result = AddMenu(parentMenuId, fullMenuPath, menu, out id);
			}
			else
			{
				id = parentMenuId;
				result = true;
			}
			// A menu without children ends the recursion here.
			if (!result || menu.ChildDataItems.Length == 0)
			{
				return true;
			}
			if (!isHeaderMenu)
			{
				DataItemInformation[] childDataItems = menu.ChildDataItems;
				for (int i = 0; i < childDataItems.Length; i++)
				{
					DataItemInformation dataItemInformation = childDataItems[i];
					if (!menu.IsItemPrintable(i))
					{
						continue;
					}
					EDDMenuDataItem eDDMenuDataItem = dataItemInformation as EDDMenuDataItem;
					if (eDDMenuDataItem != null && eDDMenuDataItem.IsPrintable && menu.IsItemPrintable(i))
					{
						// Nested menus receive the parentMenuId this call got, not this menu's id,
						// so their ParentId equals the id passed down from AddPrintData.
						result = AddMenuRecursive(parentMenuId, eDDMenuDataItem, fullMenuPath, isHeaderMenu);
					}
					EDDVariableDataItem eDDVariableDataItem = dataItemInformation as EDDVariableDataItem;
					if (eDDVariableDataItem != null)
					{
						if (eDDVariableDataItem.IsPrintable)
						{
							// Uses the id from AddMenu, which is empty when the menu had no
							// variable child and therefore got no Menu row.
							result = AddParameter(id, eDDVariableDataItem, out var _);
						}
						else
						{
							// Non-printable variables and strings count as success, so the loop
							// goes on.
							result = true;
						}
					}
					StringDataItem stringDataItem = dataItemInformation as StringDataItem;
					if (stringDataItem != null)
					{
						if (stringDataItem.IsPrintable)
						{
							result = AddString(id, stringDataItem, out var _);
						}
						else
						{
							result = true;
						}
					}
					// The first failing child stops the loop, and that false is returned.
					if (!result)
					{
						break;
					}
				}
			}
			else
			{
				result = AddHeaderParameters(id, menu.ChildDataItems, out var _);
			}
			return result;
		}

		/// <summary>
		/// The new GUID reaches the caller's id only after the table lookup succeeds; on failure id
		/// keeps its incoming value.
		/// </summary>
		private bool AddRootMenu(EDDMenuDataItem menu, ref string id)
		{
			DataTable dataTable = dataSet.Tables["RootMenu"];
			if (dataTable == null)
			{
				return false;
			}
			id = Guid.NewGuid().ToString();
			DataRow dataRow = dataTable.NewRow();
			dataRow["Text"] = menu.Label;
			dataRow["Id"] = id;
			dataTable.Rows.Add(dataRow);
			return true;
		}

		/// <summary>
		/// Only menus with at least one direct EDDVariableDataItem child get a Menu row. Other
		/// menus return true with id left empty, so their string children are stored with an empty
		/// MenuId.
		/// </summary>
		private bool AddMenu(string parentMenuId, string fullMenuPath, EDDMenuDataItem menu, out string id)
		{
			id = string.Empty;
			string label = menu.Label;
			bool success = false;
			if (HasParameters(menu))
			{
				DataTable dataTable = dataSet.Tables["Menu"];
				if (dataTable == null)
				{
					return false;
				}
				id = Guid.NewGuid().ToString();
				DataRow dataRow = dataTable.NewRow();
				dataRow["Text"] = label;
				dataRow["Id"] = id;
				dataRow["ParentId"] = parentMenuId;
				dataRow["FullPath"] = fullMenuPath;
				// Any exception from Rows.Add is swallowed and reported only as a false return;
				// AddParameter, AddString and AddHeaderParameters follow the same pattern.
				try
				{
					dataTable.Rows.Add(dataRow);
					success = true;
				}
				catch
				{
				}
			}
			else
			{
				success = true;
			}
			return success;
		}

		private bool HasParameters(DataItemInformation menu)
		{
			// StringDataItem or nested menu children alone do not count.
			return menu.ChildDataItems.OfType<EDDVariableDataItem>().Any();
		}

		private bool AddParameter(string parentMenuId, EDDVariableDataItem parameter, out string id)
		{
			string label = parameter.Label;
			string stringValue = parameter.StringValue;
			string unit = parameter.Unit;
			id = string.Empty;
			DataTable dataTable = dataSet.Tables["Parameter"];
			if (dataTable == null)
			{
				return false;
			}
			bool result = false;
			id = Guid.NewGuid().ToString();
			DataRow dataRow = dataTable.NewRow();
			dataRow["Text"] = label;
			dataRow["Unit"] = unit;
			dataRow["Value"] = stringValue;
			dataRow["Id"] = id;
			dataRow["MenuId"] = parentMenuId;
			dataRow["Active"] = activeText;
			try
			{
				dataTable.Rows.Add(dataRow);
				result = true;
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Stores a text item as a Parameter row, with the text in Text and empty Value and Unit,
		/// so strings and variables print from the same table.
		/// </summary>
		private bool AddString(string parentMenuId, StringDataItem stringData, out string id)
		{
			string text = stringData.Text;
			id = string.Empty;
			DataTable dataTable = dataSet.Tables["Parameter"];
			if (dataTable == null)
			{
				return false;
			}
			id = Guid.NewGuid().ToString();
			DataRow dataRow = dataTable.NewRow();
			dataRow["Text"] = text;
			dataRow["Unit"] = string.Empty;
			dataRow["Value"] = string.Empty;
			dataRow["Id"] = id;
			dataRow["MenuId"] = parentMenuId;
			dataRow["Active"] = activeText;
			bool result = false;
			try
			{
				dataTable.Rows.Add(dataRow);
				result = true;
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Children map to columns by position: child i fills the column named by
		/// KnownHeaderVariables.Id i. With four children, only Device through Bus are set, and
		/// State and SerialNumber stay DBNull. Children past the sixth are ignored. Each child used
		/// must be an EDDVariableDataItem, or the cast throws InvalidCastException.
		/// </summary>
		private bool AddHeaderParameters(string parentMenuId, System.Collections.Generic.IList<DataItemInformation> parameters, out string id)
		{
			id = string.Empty;
			DataTable dataTable = dataSet.Tables["HeaderParameter"];
			if (dataTable == null)
			{
				return false;
			}
			bool result = false;
			id = Guid.NewGuid().ToString();
			DataRow dataRow = dataTable.NewRow();
			for (int i = 0; i < KnownHeaderVariables.Count; i++)
			{
				if (parameters.Count > i)
				{
					string stringValue = ((EDDVariableDataItem)parameters[i]).StringValue;
					dataRow[((KnownHeaderVariables.Id)i).ToString()] = stringValue;
				}
			}
			dataRow["Id"] = id;
			dataRow["MenuId"] = parentMenuId;
			try
			{
				dataTable.Rows.Add(dataRow);
				result = true;
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Counts the children the menu marks as not printable; AddPrintData calls it only when
		/// trace logging is enabled.
		/// </summary>
		private void LogNotPrintableMenuItems(EDDMenuDataItem menu)
		{
			DataItemInformation[] childDataItems = menu.ChildDataItems;
			int num = 0;
			for (int i = 0; i < childDataItems.Length; i++)
			{
				if (!menu.IsItemPrintable(i))
				{
					num++;
				}
			}
			if (num == 0)
			{
				return;
			}
		}
	}
}
