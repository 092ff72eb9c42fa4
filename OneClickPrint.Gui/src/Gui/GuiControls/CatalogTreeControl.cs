/*
 * Shows the print catalog as a tree list whose nodes are all PrintItemNode objects, built
 * recursively from a root OneClickPrintItem by UpdateTreeStructure. A Hashtable keyed by print
 * item identifier keeps each item's last PrintStatus. It outlives Nodes.Clear, so a rebuilt tree
 * still shows the statuses already reported. ItemStatusChanged and ItemConfigChanged search the
 * roots depth-first for the matching node and pass the change to it. The custom draw handler
 * paints the status column in the colour the node returns for the stored status.
 * InitializeLocalization must run before UpdateTreeStructure, because every new node is handed the
 * stored resource manager.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Localization;
using CoDIA.Infrastructure.Logging;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.GuiControls
{
	#region Class: public CatalogTreeControl

	/// <summary>
	///		Representation of a catalog in a tree structure
	/// </summary>
	/// <example>
	///		DEVELOPER did exist
	///  		------------------------
	///				(select)
	///			
	///  			DEVELOPER Today
	///      	----------------
	///  				(select)
	///
	///     			Case: Single Case
	///  				------------------
	///  					(select)
	/// </example>
	public class CatalogTreeControl : TreeList 
	{
		#region fields

		/// <summary>
		/// Holds the <see cref="CoDIA.Infrastructure.Localization.IResourceManager"/> to use for initialization of the control.
		/// </summary>
		private IResourceManager _ResourceManager;

		/// <summary>
		/// hashtable to hold the print states and not to lose them when updating 
		/// the tree and when reusing a node
		/// </summary>
		private Hashtable _printStates;
		#endregion // fields

		///////////////////////////////////////////////////////////////////////
		// public methods
		#region public methods 

		/// <summary>
		///		Default constructor
		///	</summary>
		public CatalogTreeControl() : base() 
		{
			// The state image list supplies the images a node picks through StateImageIndex:
			// PrintItemNode sets index 1 for a selected item and 0 for an unselected one. Magenta
			// pixels in the images are drawn transparent.
			ImageList imageList = new ImageList();
			imageList.ColorDepth = ColorDepth.Depth8Bit;
			imageList.ImageSize = new Size(16, 16);
			imageList.TransparentColor = Color.Magenta;
			Type resType = typeof (TreeArea);
			// The image stream is read from an embedded resource set in the assembly that contains
			// TreeArea, so the images travel with that assembly.
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager("ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.GuiControls.TreeImages", resType.Assembly);
			imageList.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			StateImageList = imageList;
			// The table must exist before any node is appended or drawn, because both
			// AppendNodeDeep and the draw handler read it.
			_printStates = new Hashtable();
			// Every cell is drawn through this handler, which requires _printStates to already
			// hold an entry for each node's item.
			CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(CatalogTreeControl_CustomDrawNodeCell);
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
		///		Updates the tree view according to the given root item
		/// </summary>
		/// <param name="root"></param>
		public void UpdateTreeStructure(ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.OneClickPrintItem root) 
		{
			// Clearing removes the nodes but not _printStates. When the same identifier reappears,
			// AppendNodeDeep gives it the status it last had.
			Nodes.Clear();

			AppendNodeDeep( root, null);

			ExpandAll();
		}


		/// <summary>
		/// Expands all nodes of the tree
		/// </summary>
		public override void ExpandAll() 
		{
			// Only root nodes are visited here, because TreeListNode.ExpandAll already expands
			// each root's whole subtree.
			foreach(TreeListNode node in Nodes) 
			{
				node.ExpandAll();
			}
		}


		/// <summary>
		///		Handles the status changes of printing items.
		/// </summary>
		/// <param name="status"></param>
		public void ItemStatusChanged(ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.OneClickPrintStatus status)
		{
			PrintItemNode node = null;
			// Depth-first search, one root at a time. node is overwritten for each root, so it is
			// still null after the loop only when no root holds the identifier, including when the
			// tree is empty.
			for (int i = 0; i < Nodes.Count; i++)
			{
				node = ((PrintItemNode)Nodes[i]).FindNode(status.PrintItemIdentifier);
				if (node != null) 
				{
					break;
				}
			}
			if (node != null) 
			{
				// The table is updated before the node changes its text, so the background colour
				// from the table and the status text written by Updatestatus describe the same
				// status.
				if (_printStates.ContainsKey(node.PrintItem.PrintItemId)) 
				{
					// the nod is already in the hashtable -> update value
					_printStates[node.PrintItem.PrintItemId] = status.Status;

				} 
				else 
				{
					// the node ist not in the hashtable -> add it
					_printStates.Add(node.PrintItem.PrintItemId, status.Status);
				}
				node.Updatestatus(status);
			} 
			else 
			{
				// An unknown identifier changes nothing; neither the table nor any node is
				// touched, and only a warning is logged.
				Log.Warn(this, string.Format(
					"Cannot find node for status update! PrintItemIdentifier={0} Status={1}", 
					status?.PrintItemIdentifier, status?.Status));
			}
		}


		/// <summary>
		/// handles the configuration changes of printing items.
		/// </summary>
		/// <param name="printItemId"></param>
		/// <param name="configuration"></param>
		public void ItemConfigChanged(ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.PrintItemIdentifier printItemId, ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintConfiguration configuration) 
		{
			PrintItemNode node = null;
			for (int i = 0; i < Nodes.Count; i++)
			{
				node = ((PrintItemNode)Nodes[i]).FindNode(printItemId);
				if (node != null) 
				{
					break;
				}
			}
			// An identifier that is not in the tree is ignored without any log entry, unlike a
			// status update.
			if (node != null) 
			{
				node.UpdateConfiguration(configuration);
			}
		}

		#endregion // public methods 


		#region protected methods 

		/// <summary>
		///	overrides method of the base class and returns the root instance
		/// </summary>
		/// <param name="nodeID"></param>
		/// <param name="owner"></param>
		/// <returns></returns>
		protected override DevExpress.XtraTreeList.Nodes.TreeListNode CreateNode(int nodeID, DevExpress.XtraTreeList.Nodes.TreeListNodes owner)
		{
			// Makes AppendNode produce PrintItemNode objects. Every cast of a node to
			// PrintItemNode in this control and in PrintItemNode relies on this.
			return new PrintItemNode(nodeID, owner);
		}

		#endregion // protected methods 

		#region private methods 

		/// <summary>
		///		Recursively appends nodes to the node tree
		/// </summary>
		/// <param name="item"></param>
		/// <param name="parent"></param>
		/// <returns></returns>
		private PrintItemNode AppendNodeDeep(ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.OneClickPrintItem item, TreeListNode parent) 
		{
			// create node for the item
			PrintItemNode node = (PrintItemNode)AppendNode(null, parent);

			// initialize Localization
			node.InitializeLocalization(_ResourceManager);

			// set print item
			ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.PrintStatus state = PrintStatus.Unknown;
			// An item seen for the first time is stored as Unknown, which keeps the draw handler's
			// requirement met for every node. Items with the same identifier share one entry, so
			// they always show the same status.
			if (_printStates.ContainsKey(item.PrintItemId)) 
			{
				// the node is already in the hashtable -> read value
				state = (PrintStatus) _printStates[item.PrintItemId];
				
			} 
			else 
			{
				// the node ist not in the hashtable -> add it
				_printStates.Add(item.PrintItemId, state);
			}
			node.SetPrintItem(item, state, Columns);

			// recursion for children
			foreach (OneClickPrintItem childItem in item.Children) 
			{
				// Null children are skipped and get no node.
				if (childItem != null)
				{
					AppendNodeDeep(childItem, node);
				}
			}
			return node;
		}

		#endregion  // private methods 

		private void CatalogTreeControl_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e) 
		{
			// The contract checks fail for a node that is not a PrintItemNode or whose identifier
			// was never put into the table.
			DbC.Require(this, e.Node is PrintItemNode, "PrintItemNode expected");
			PrintItemIdentifier printItemId = (e.Node as PrintItemNode).PrintItem.PrintItemId;
			DbC.Require(this, _printStates.ContainsKey(printItemId), "id is not in the print status list");
			PrintStatus state = (PrintStatus)_printStates[printItemId];
			// only color the second column containing the node status text
			if (e.Column.AbsoluteIndex == 1) 
			{
				// Only column index 1, the status text, is drawn here. It is filled with the
				// status colour and the cell text is drawn in black, and Handled stops the default
				// drawing of that cell. All other columns keep the default drawing.
				Brush back = new SolidBrush((e.Node as PrintItemNode).GetStatusColor(state));
				Brush fore = new SolidBrush(Color.Black);
				e.Handled = true;
				e.Graphics.FillRectangle( back, e.Bounds);
				e.Graphics.DrawString(e.CellText, e.Appearance.Font, fore, e.Bounds, e.Appearance.GetStringFormat());
				back.Dispose();
				fore.Dispose();
				e.Handled = true;
			}
		}

	}
	#endregion // Class: public CatalogTreeControl
}
