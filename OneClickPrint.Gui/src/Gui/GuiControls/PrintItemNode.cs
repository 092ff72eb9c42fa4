/*
 * Tree node that carries one OneClickPrintItem, its current PrintStatus and the owning tree's
 * columns. It writes the item's localized name, its status text and its selection image into
 * itself. SetPrintItem must run before the other members, since FindNode, Configuration, the
 * equality properties and UpdateAppearance all dereference the item. Updatestatus refreshes only
 * the text columns and UpdateConfiguration only the state image, each by calling UpdateAppearance
 * with a scope flag. FindNode and the two HasSubNodesEqual properties walk the subtree recursively
 * and cast every child to PrintItemNode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Localization;
using CoDIA.Infrastructure.Logging;
using CoDIA.BasicDataTypes;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;



namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.GuiControls
{
	#region Class: public PrintItemNode

	/// <summary>
	/// specialized node with additional information
	/// </summary>
	public sealed class PrintItemNode : TreeListNode
	{
		#region UpdateScope flag enum type

		/// <summary>
		///		Used to specify to which extend a node needs to be updated.
		/// </summary>
		[Flags]
			internal enum UpdateScope
		{
			/// <summary>
			/// Bit values, so scopes can be combined: Image | Text is 3 and updates both.
			/// </summary>
			Image = 0x1,
			Text  = 0x2
		}

		#endregion // UpdateScope flag enum type

		#region fields
		/// <summary>
		/// Holds the resource manager used for localization.
		/// </summary>
		private CoDIA.Infrastructure.Localization.IResourceManager _ResourceManager;

		/// <summary>
		/// Status whose text is shown in column 1. It is set by SetPrintItem and by Updatestatus.
		/// </summary>
		public ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.PrintStatus PrintState;

		/// <summary>
		/// the configuration <see cref="OneClickPrintItem"/> this node represents 
		/// </summary>
		private ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.OneClickPrintItem _printItem;

		/// <summary>
		/// collection of columns used for updating information displayed in this node
		/// </summary>
		private TreeListColumnCollection _columns;
		#endregion

		#region public methods 

		/// <summary>
		///		Default constructor
		/// </summary>
		/// <param name="id"></param>
		/// <param name="owner"></param>
		public PrintItemNode(int id, TreeListNodes owner): base(id, owner) 
		{
			// A new node has no item and no columns. Every member that reads them needs
			// SetPrintItem to have run first.
			_printItem = null;
			_columns = null;
			PrintState = PrintStatus.Unknown;
		}

		/// <summary>
		///		Initialize localization.
		/// </summary>
		/// <param name="ResourceManager">
		///		Localization resource manager to use for localization of the control.
		///	</param>
		public void InitializeLocalization(IResourceManager ResourceManager)
		{
			// check parameters
			DbC.RequireParameterNotNull(this, 
				ResourceManager, 
				"ResourceManager cannot be null");

			// set resource manager
			_ResourceManager = ResourceManager;
		}

		/// <summary>
		/// sets the print item with all additional information
		/// </summary>
		/// <param name="printItem"></param>
		public void SetPrintItem(ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.OneClickPrintItem printItem, ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.PrintStatus state, TreeListColumnCollection columnCollection)
		{
			// All three values are stored before the appearance update, which requires both the
			// item and the columns to be set.
			_printItem = printItem;
			_columns = columnCollection;
			PrintState = state;

			// update the nodes appearance with the new information
			UpdateAppearance(UpdateScope.Image | UpdateScope.Text);
		}

		/// <summary>
		///		Returns the item that this node represents.
		/// </summary>
		public ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.OneClickPrintItem PrintItem
		{
			get 
			{
				return _printItem;
			}
		}

		/// <summary>
		///		Find a subnode based on a <see cref="PrintItemIdentifier"/> instance.
		/// </summary>
		/// <param name="identifier"></param>
		/// <returns></returns>
		public PrintItemNode FindNode(ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.PrintItemIdentifier identifier) 
		{
			PrintItemNode node = null;
			// Pre-order depth-first search: this node is tested before its children, and the first
			// match returns. With duplicate identifiers, the node that comes first in pre-order is
			// the one found.
			if (_printItem.PrintItemId.Equals(identifier)) 
			{
				node = this;
			} 
			else 
			{
				for (int i = 0; i < Nodes.Count; i++)
				{
					node = ((PrintItemNode)Nodes[i]).FindNode(identifier);
					if (node != null) 
					{
						break;
					}
				}
			}
			return node;
		}

		/// <summary>
		///		Updates the PrintItemNodes apperance according to the status update
		/// </summary>
		/// <param name="status"></param>
		public void Updatestatus(ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.OneClickPrintStatus status) 
		{
			// Only the text is refreshed, because the state image depends on the configuration,
			// not on the status.
			PrintState = status.Status;
			UpdateAppearance(UpdateScope.Text);
		}

		/// <summary>
		///		Updates the PrintItemNodes apperance according to the configuration update
		/// </summary>
		/// <param name="configuration"></param>
		public void UpdateConfiguration(ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintConfiguration configuration) 
		{
			// The configuration is written into the item object itself. Only the state image is
			// then refreshed, because the name and status text do not depend on it.
			_printItem.Configuration = configuration;
			UpdateAppearance(UpdateScope.Image);
		}

		/// <summary>
		///		Returns or sets the item's configuration.
		/// </summary>
		public ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintConfiguration Configuration
		{
			get 
			{
				return _printItem.Configuration;
			}
			set 
			{
				_printItem.Configuration = value;
			}
		}

		/// <summary>
		///		Checks if all subnodes of this node have the same item color setting
		/// </summary>
		public bool HasSubNodesEqualColor
		{
			get 
			{
				// Two passes. First, the direct children must match this node's HasColors. Then
				// each child's own subtree must pass the same test. A leaf returns true. Example:
				// root true, child true, grandchild false. The root's first pass succeeds, but the
				// child's check finds the mismatch, so the root returns false. True therefore
				// means every node in the subtree has the root's value.
				bool allNodesEqual = true;
				// check ourself
				for (int i = 0; i < Nodes.Count; i++)
				{
					if (_printItem.Configuration.HasColors != ((PrintItemNode) Nodes[i]).PrintItem.Configuration.HasColors) 
					{
						allNodesEqual = false;
						break;
					}
				}

				// check children by recursion if still equal
				if (allNodesEqual)
				{
					for (int i = 0; i < Nodes.Count; i++)
					{
						if (!((PrintItemNode)Nodes[i]).HasSubNodesEqualColor) 
						{
							allNodesEqual = false;
							break;
						}
					}
				}

				return allNodesEqual;
			}
		}

		/// <summary>
		///		Checks if all subnodes of this node have the same item orientation setting
		/// </summary>
		public bool HasSubNodesEqualOrientation
		{
			get 
			{
				// Same two-pass check as HasSubNodesEqualColor, but comparing PrintPageOrientation
				// with !=.
				bool allNodesEqual = true;
				// check ourself
				for (int i = 0; i < Nodes.Count; i++)
				{
					if (_printItem.Configuration.PrintPageOrientation != ((PrintItemNode) Nodes[i]).PrintItem.Configuration.PrintPageOrientation) 
					{
						allNodesEqual = false;
						break;
					}
				}

				// check children by recursion if still equal
				if (allNodesEqual)
				{
					for (int i = 0; i < Nodes.Count; i++)
					{
						if (!((PrintItemNode)Nodes[i]).HasSubNodesEqualOrientation) 
						{
							allNodesEqual = false;
							break;
						}
					}
				}

				return allNodesEqual;
			}
		}

		#endregion // public methods

		#region private methods
		/// <summary>
		///		Returns the localized text of a <see cref="LocalizedString"/>.
		/// </summary>
		/// <param name="text"> </param>
		/// <returns>
		///		The localized text, or the default text if no resource manager
		///		or resource namespace is available.
		///	</returns>
		private string GetLocalizedText(LocalizedString text)
		{
			// check parameters
			DbC.RequireParameterNotNull(this, 
				text, "Text cannot be null");

			// Starts with the default text. That text is returned, and an error is logged, when
			// there is no resource manager or the string has a null or empty namespace.
			string result = text.DefaultText;

			if (_ResourceManager != null &&
				text.ResourceNamespace != null &&
				text.ResourceNamespace != string.Empty) 
			{
				// localize text
				result = _ResourceManager.GetString(text);
			} 
			else 
			{
				Log.Error(this, "Cannot access ResourceManager by extracting localized string " + result);
			}

			return result;
		}

		internal Color GetStatusColor(PrintStatus status) 
		{
			Color result;
			// Yellow for the in-progress states, OrangeRed for both error states and LightGreen
			// for success. Every other status, including Initialized, NotAvailable and
			// PrintingCanceled, falls through to White.
			switch (status) 
			{
				case PrintStatus.Initialization:
				case PrintStatus.PreparePrinting:
				case PrintStatus.Printing:
					result = Color.Yellow;
					break;
				case PrintStatus.Error:
				case PrintStatus.ErrorPrinting:
					result = Color.OrangeRed;
					break;
				case PrintStatus.PrintingSuccessful:
					result = Color.LightGreen;
					break;
				case PrintStatus.Closed:
				case PrintStatus.Unknown:
				default:
					// no color
					result = Color.White;
					break;
			}
			return result;
		}

		private string GetStatusText(PrintStatus status) 
		{
			// Each listed status gets its own label through GetLocalizedText, so without a
			// resource manager the label's default text is shown instead.
			string result = "";
			switch (status) 
			{
				case PrintStatus.Closed:
					result = GetLocalizedText( 
						new LocalizedString("OneClickPrint.Gui","Label.ModuleStatusClosed",
						"34f11d59-d3dd-4704-836d-76081a3ac0eb","Closed",
						"Module status shown in the tree view"));
					break;
				case PrintStatus.Initialization:
					result = GetLocalizedText( 
						new LocalizedString("OneClickPrint.Gui","Label.ModuleStatusInitialization",
						"091be3e6-95ac-4ec4-abd8-5537855146a1","Initialization",
						"Module status shown in the tree view"));
					break;
				case PrintStatus.Error:
					result = GetLocalizedText( 
						new LocalizedString("OneClickPrint.Gui","Label.ModuleStatusError",
						"d497b244-1cd4-431c-8216-49ba657ade1e","Initialization failed",
						"Module status shown in the tree view"));
					break;
				case PrintStatus.Initialized:
					result = GetLocalizedText( 
						new LocalizedString("OneClickPrint.Gui","Label.ModuleStatusInitialized",
						"5a122975-8ea8-4c3f-a80e-fa4759b45ff9","Initialized",
						"Module status shown in the tree view"));
					break;
				case PrintStatus.NotAvailable:
					result = GetLocalizedText( 
						new LocalizedString("OneClickPrint.Gui","Label.ModuleStatusNotAvailable",
						"7e2831c2-80ce-4836-8e9a-97b82df3e0d9","Not available",
						"Module status shown in the tree view"));
					break;
				case PrintStatus.PreparePrinting:
					result = GetLocalizedText( 
						new LocalizedString("OneClickPrint.Gui","Label.ModuleStatusPreparePrinting",
						"c0b08a67-b550-4d74-8d73-91a7e9920eee","Prepare printing",
						"Module status shown in the tree view"));
					break;
				case PrintStatus.Printing:
					result = GetLocalizedText( 
						new LocalizedString("OneClickPrint.Gui","Label.ModuleStatusPrinting",
						"1e4c390c-6e03-41aa-94f4-6c3956ffe0c7","Printing",
						"Module status shown in the tree view"));
					break;
				case PrintStatus.PrintingCanceled:
					result = GetLocalizedText( 
						new LocalizedString("OneClickPrint.Gui","Label.ModuleStatusPrintingCanceled",
						"bcbe5828-2a92-4be7-9555-f2758421cda2","Printing canceled",
						"Module status shown in the tree view"));
					break;
				case PrintStatus.ErrorPrinting:
					result = GetLocalizedText( 
						new LocalizedString("OneClickPrint.Gui","Label.ModuleStatusPrintingFinishedWithError",
						"7b947653-f964-4b22-8b38-f305cf122831","Printing finished with error",
						"Module status shown in the tree view"));
					break;
				case PrintStatus.PrintingSuccessful:
					result = GetLocalizedText( 
						new LocalizedString("OneClickPrint.Gui","Label.ModuleStatusPrintingFinished",
						"fe56244b-d411-4450-bdfe-0b8a087a82ea","Printing finished",
						"Module status shown in the tree view"));
					break;
				case PrintStatus.Unknown:
					result = GetLocalizedText( 
						new LocalizedString("OneClickPrint.Gui","Label.ModuleStatusUnknown",
						"74acf69f-4640-48d3-9d36-41f32a7f8fd6","Unknown",
						"Module status shown in the tree view"));
					break;
				default:
					// this case should not be possible!
					DbC.Fail(this, "unknown PrintStatus: " + status.ToString());
					break;
			}
			return result;
		}
		/// <summary>
		///		Updates the given part of the node's views (namely control <see cref="Image"/>
		///		or <see cref="Text"/>).
		/// </summary>
		/// <param name="scope">
		///		Combination of flag enum <see cref="UpdateScope"/> enumeration members
		///		specifying which of the scopes has to be updated.
		///	</param>
		private void UpdateAppearance(UpdateScope scope) 
		{
			// Requires both the item and the columns. At least two columns are needed, because the
			// text scope writes into columns 0 and 1.
			DbC.RequireMemberNotNull(this, _printItem, _columns);
			DbC.Assert(this, _columns.Count >= 2,
				"There are less than two tree columns available.");
			
			// Column 0 gets the item's localized name and column 1 the status text. The tree's
			// draw handler paints the background of column 1 separately.
			if ((scope & UpdateScope.Text) == UpdateScope.Text) 
			{
				SetValue(_columns[0], GetLocalizedText(_printItem.Name));
				SetValue(this._columns[1], GetStatusText(PrintState));
			}

			// otherwise: callee asks for updating image
			if ((scope & UpdateScope.Image) == UpdateScope.Image) 
			{
				// State image 1 marks a selected item and 0 an unselected one. The indices point
				// into the StateImageList of the owning tree.
				if (_printItem.Configuration.IsSelected)
				{
					StateImageIndex = 1;
				} 
				else 
				{
					StateImageIndex = 0;
				}
			}
		}

		#endregion // private methods 
	}
	#endregion // Class: public PrintItemNode
}
