/*
 * Bar of three buttons, Print, Cancel and Save, that other code reaches through public fields.
 * InitializeLocalization replaces the designer texts with localized ones. UpdateAppearance enables
 * the buttons according to the current GUI state.
 */
using System.Windows.Forms;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Localization;


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.GuiControls
{
	#region Class: ActionArea

	///	<summary>
	///		UserControl holding all buttons
	///	</summary>
	internal class ActionArea : OcpUserControl
	{
		/// <summary>
		/// The Name values of these public fields are replaced at the end of InitializeComponent.
		/// The tab order is Print, Save, Cancel (TabIndex 0, 1, 2), while from left to right the
		/// buttons sit as Print, Cancel, Save at x = 8, 120 and 232.
		/// </summary>
		public DevExpress.XtraEditors.SimpleButton PrintBtn;
		public DevExpress.XtraEditors.SimpleButton CancelBtn;
		public DevExpress.XtraEditors.SimpleButton SaveBtn;
			
		/// <summary>
		///		Holds the container component
		/// </summary>
		private System.ComponentModel.Container components = null;

		///////////////////////////////////////////////////////////////////////
		// public methods

		#region public methods

		/// <summary>
		///		Creates a default instance of the class.
		///	</summary>
		public ActionArea()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

				
		/// <summary>
		///		Initializes the control - UI components are initialized. 	
		///	</summary>
		private void InitializeComponent()
		{
			this.PrintBtn = new DevExpress.XtraEditors.SimpleButton();
			this.CancelBtn = new DevExpress.XtraEditors.SimpleButton();
			this.SaveBtn = new DevExpress.XtraEditors.SimpleButton();
			this.SuspendLayout();
			// 
			// PrintBtn
			// 
			this.PrintBtn.Location = new System.Drawing.Point(8, 8);
			this.PrintBtn.Name = "PrintBtn";
			this.PrintBtn.Size = new System.Drawing.Size(96, 22);
			this.PrintBtn.TabIndex = 0;
			this.PrintBtn.Text = "Print";
			// 
			// CancelBtn
			// 
			this.CancelBtn.Location = new System.Drawing.Point(120, 8);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(96, 22);
			this.CancelBtn.TabIndex = 2;
			this.CancelBtn.Text = "Cancel";
			// 
			// SaveBtn
			// 
			this.SaveBtn.Location = new System.Drawing.Point(232, 8);
			this.SaveBtn.Name = "SaveBtn";
			this.SaveBtn.Size = new System.Drawing.Size(96, 22);
			this.SaveBtn.TabIndex = 1;
			this.SaveBtn.Text = "Save ...";
			// 
			// ActionArea
			// 
			this.Controls.Add(this.PrintBtn);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.SaveBtn);
			this.Name = "ActionArea";
			this.Size = new System.Drawing.Size(344, 40);
			this.ResumeLayout(false);
			PrintBtn.Name = "OneClickPrintGUI.ActionArea.PrintButton";
			CancelBtn.Name = "OneClickPrintGUI.ActionArea.CancelButton";
			SaveBtn.Name = "OneClickPrintGUI.ActionArea.SaveButton";
		}


		/// <summary>
		///		Initialize localization.
		/// </summary>
		/// <param name="ResourceManager">
		///		Localization resource manager to use for localization of the control.
		///	</param>
		public void InitializeLocalization(IResourceManager ResourceManager)
		{
			// Print button
			PrintBtn.Text = ResourceManager.GetString( 
				new LocalizedString("OneClickPrint.Gui","Label.ButtonPrint",
					"1508c28c-ee15-48de-a4de-8dc30d621648","Print",
					"Label on the button for printing.") );

			// Cancel Button
			CancelBtn.Text = ResourceManager.GetString(
				new LocalizedString("OneClickPrint.Gui","Label.ButtonCancel",
					"5250d740-ee16-4c7b-a5fa-0ed0c02972c6","Cancel",
					"Label on the button for canceling printing."));

			// Save button
			SaveBtn.Text = ResourceManager.GetString(
				new LocalizedString("OneClickPrint.Gui","Label.ButtonSaveAs",
					"3b717cb6-6a74-4362-a873-c32b187928a2","Save as ...",
					"Label on the button for the saving a document as PDF."));




		}


		/// <summary>
		///		Updates the user interface according to the new gui state.
		///	</summary>
		/// <param name="state">
		///		The new gui state
		///	</param>
		public override void UpdateAppearance(GuiState state)
		{
			// Initializing and ShutDown disable all three buttons. Ready enables only Save, and
			// Printing enables only Cancel. Closed leaves every button unchanged, and an unknown
			// value fails the contract.
			switch (state) 
			{
				case GuiState.Initializing:
				case GuiState.ShutDown:
					// initializing printing engines
					CancelBtn.Enabled = false;
					PrintBtn.Enabled = false;
					SaveBtn.Enabled = false;
					break;

				case GuiState.Ready:
					// Ready for user input, printing engine initialized
					CancelBtn.Enabled = false;
					PrintBtn.Enabled = false;
					SaveBtn.Enabled = true;
					break;

				case GuiState.Printing:
					// printing is currently going on, determine exactly 
					// what is going on
					CancelBtn.Enabled = true;
					PrintBtn.Enabled = false;
					SaveBtn.Enabled = false;
					break;
				case GuiState.Closed:
					break;
				default:
					DbC.Fail(this, "Unknown GuiState: " + state.ToString());
					break;
			}
		}

		#endregion // public methods

		#region protected methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes the container, if there is one, before the base class disposes the control.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion // protected methods
	}

	#endregion
}
