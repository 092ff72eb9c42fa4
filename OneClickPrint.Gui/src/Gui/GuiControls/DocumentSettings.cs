/*
 * Group box panel that shows the configuration control of the chosen print item, under a caption
 * that callers set. When no configuration control is set, a placeholder panel fills the box, and
 * the ConfigurationControl setter swaps between the two. The setter also disposes the control it
 * replaces. UpdateAppearance enables the whole panel only in the Ready state.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.GuiControls
{
	#region Class: public DocumentSettings
	/// <summary>
	///		DocumentSettingsControl representing a GroupControl
	///		that will hold some controls for defining the appearance
	///		of documents.
	/// </summary>
	public class DocumentSettings : DevExpress.XtraEditors.XtraUserControl
	{
		///////////////////////////////////////////////////////////////////////
		// private fields

		#region private fields

		/// <summary>
		/// the group control which contains the name and the user control at the bottom
		/// </summary>
		private DevExpress.XtraEditors.GroupControl groupBox1;

		/// <summary>
		/// control to fill the group control if there is no user control specified
		/// </summary>
		private DevExpress.XtraEditors.PanelControl emptyPanel;

		/// <summary>
		/// user control with the content of the selected node
		/// </summary>
		private DevExpress.XtraEditors.XtraUserControl _configurationControl;
		
		/// <summary>
		/// Holds the container component
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Holds the refence to the node that the content is displayed for.
		/// </summary>
		private PrintItemNode _printItemNode;
		#endregion

		///////////////////////////////////////////////////////////////////////
		// public methods

		#region public methods

		/// <summary>
		///		Creates a default instance of the class.
		///	</summary>
		public DocumentSettings()
		{
			// InitializeComponent must run first, because the placeholder is added to groupBox1,
			// which is created there.
			InitializeComponent();
			emptyPanel = new DevExpress.XtraEditors.PanelControl();
			groupBox1.Controls.Add(emptyPanel);
			emptyPanel.Dock = DockStyle.Fill;
		}


		/// <summary>
		///		Dispose
		///	</summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The placeholder is disposed explicitly here because it is not in
				// groupBox1.Controls while a configuration control is shown, so disposing the box
				// would not reach it.
				if (emptyPanel != null) 
				{
					emptyPanel.Dispose();
					emptyPanel = null;
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		///		Initializes the control - UI components are initialized. 	
		///	</summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new DevExpress.XtraEditors.GroupControl();
			((System.ComponentModel.ISupportInitialize)(this.groupBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(150, 150);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.Text = "groupBox1";
			// 
			// DocumentSettings
			// 
			this.Controls.Add(this.groupBox1);
			this.Name = "DocumentSettings";
			((System.ComponentModel.ISupportInitialize)(this.groupBox1)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		///		Updates the user interface according to the new gui state.
		///	</summary>
		/// <param name="state">
		///		The new gui state
		///	</param>
		public void UpdateAppearance(GuiState state)
		{
			// Initializing, ShutDown and Printing disable the panel and, with it, all its
			// children. Ready enables it. Closed leaves Enabled unchanged, and any other value
			// fails the contract.
			switch (state) 
			{
				case GuiState.Initializing:
				case GuiState.ShutDown:
					// disable all controls
					Enabled = false;
					break;

				case GuiState.Ready:
					// enable all controls
					Enabled = true;
					break;

				case GuiState.Printing:
					// disable all controls
					Enabled = false;
					break;
				case GuiState.Closed:
					break;
				default:
					DbC.Fail(this, "Unknown GuiState: " + state.ToString());
					break;
			}
		}

		/// <summary>
		///		sets the custom control to the user control, disposes the old one and adds the new control
		/// </summary>
		public DevExpress.XtraEditors.XtraUserControl ConfigurationControl
		{
			get	
			{
				return _configurationControl;
			}
			set 
			{
				// Layout stays suspended until the clear and the add are both done.
				groupBox1.SuspendLayout();
				// clear control
				if (_configurationControl != null && (_configurationControl != value)) 
				{
					// The old control is disposed only when a different one replaces it. Setting
					// the same control again keeps it alive and just re-adds it below.
					_configurationControl.Dispose();
				}
				_configurationControl = value;
				// Clear detaches whatever is shown, either the old control or the placeholder,
				// without disposing it. That is why the placeholder can be added back in the else
				// branch.
				groupBox1.Controls.Clear();
				if (_configurationControl != null) 
				{
					// The interface check runs only after the field has been assigned and the box
					// has been cleared.
					DbC.Require(this, _configurationControl is ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.IOneClickPrintItemControlAccess,
						"Passed value must implement IOneClickPrintItemControlAccess.");

					// add new user control
					groupBox1.Controls.Add(_configurationControl);
					_configurationControl.Dock = DockStyle.Fill;
				} 
				else 
				{
					// add new empty control
					groupBox1.Controls.Add(emptyPanel);
					emptyPanel.Dock = DockStyle.Fill;
				}

				groupBox1.ResumeLayout();
			}

		}

		/// <summary>
		/// sets and returns the contained PrintItemNode node to avoid unnecessary casts
		/// </summary>
		public PrintItemNode PrintItemNode
		{
			get 
			{
				return _printItemNode;
			}
			set 
			{
				_printItemNode = value;
			}
		}

		/// <summary>
		/// sets the groupbox caption of the print item name
		/// </summary>
		public string Caption 
		{
			set 
			{
				// Requires a non-null caption.
				DbC.RequireParameterNotNull(this, value);
				groupBox1.Text = value;
			}
		}
		#endregion // public methods
	}
	#endregion // Class: public DocumentSettings
}
