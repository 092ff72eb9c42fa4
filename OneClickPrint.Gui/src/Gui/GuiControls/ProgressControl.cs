/*
 * Shows two progress bars, one for the overall run and one for the current step, each with a
 * caption. The constructor fixes both bars to a range of 0 to 100, so SetMainProgress and
 * SetSubProgress set percentages. UpdateAppearance resets and shows the bars for Initializing and
 * Printing, and hides them for Ready and ShutDown. InitializeLocalization stores the resource
 * manager that SetSubProgress later uses to translate step messages, so it must run before any
 * step message arrives.
 */
using System.Security.Permissions;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Localization;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using OneClickPrintService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.GuiControls {
	/// <summary>
	/// Summary description for ProgressControl.
	/// </summary>
	class PrinterAndProgressArea : OcpUserControl {
    /// <summary>
    /// This stays null until InitializeLocalization runs, and SetSubProgress checks it only when it
    /// has a message to translate.
    /// </summary>
    private IResourceManager _ResourceManager;
		private LabelControl _mainProgressLbl;
    private LabelControl _subProgressLbl;
    private ProgressBarControl _mainProgressBar;
    private ProgressBarControl _subProgressBar;

    private System.ComponentModel.Container components = null;

    public PrinterAndProgressArea() {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      // With a range of 0 to 100, a position of 45 fills just under half of the bar.
      _mainProgressBar.Properties.Minimum = 0;
      _mainProgressBar.Properties.Maximum = 100;
      _subProgressBar.Properties.Minimum = 0;
      _subProgressBar.Properties.Maximum = 100;
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      _mainProgressBar = new ProgressBarControl();
      _subProgressBar = new ProgressBarControl();
      _mainProgressLbl = new LabelControl();
      _subProgressLbl = new LabelControl();
      ((System.ComponentModel.ISupportInitialize)(this._mainProgressBar.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._subProgressBar.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // _mainProgressBar
      // 
      this._mainProgressBar.Location = new System.Drawing.Point(16, 32);
      this._mainProgressBar.Name = "_mainProgressBar";
      this._mainProgressBar.Size = new System.Drawing.Size(304, 18);
      this._mainProgressBar.TabIndex = 0;
      // 
      // _subProgressBar
      // 
      this._subProgressBar.Location = new System.Drawing.Point(16, 80);
      this._subProgressBar.Name = "_subProgressBar";
      this._subProgressBar.Size = new System.Drawing.Size(304, 18);
      this._subProgressBar.TabIndex = 1;
      // 
      // _mainProgressLbl
      // 
      this._mainProgressLbl.Location = new System.Drawing.Point(24, 16);
      this._mainProgressLbl.Name = "_mainProgressLbl";
      this._mainProgressLbl.Size = new System.Drawing.Size(304, 14);
      this._mainProgressLbl.TabIndex = 2;
      this._mainProgressLbl.Text = "Main progress";
      // 
      // _subProgressLbl
      // 
      this._subProgressLbl.Location = new System.Drawing.Point(24, 64);
      this._subProgressLbl.Name = "_subProgressLbl";
      this._subProgressLbl.Size = new System.Drawing.Size(304, 14);
      this._subProgressLbl.TabIndex = 3;
      this._subProgressLbl.Text = "sub progress";
      // 
      // ProgressControl
      // 
      this.Controls.Add(this._subProgressLbl);
      this.Controls.Add(this._mainProgressLbl);
      this.Controls.Add(this._subProgressBar);
      this.Controls.Add(this._mainProgressBar);
      this.Name = "ProgressControl";
      this.Size = new System.Drawing.Size(336, 128);
      ((System.ComponentModel.ISupportInitialize)(this._mainProgressBar.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._subProgressBar.Properties)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion
    
    public void InitializeLocalization(IResourceManager ResourceManager) {
      _ResourceManager = ResourceManager;
      // Only the overall caption is translated here. The step caption gets "-" from
      // UpdateAppearance and then whatever text SetSubProgress translates.
      _mainProgressLbl.Text = ResourceManager.GetString(new LocalizedString("OneClickPrint.Gui", "Label.AllOverProgress", "997cf3d8-b2c7-4d5f-8388-50fe6922b894", "Overall progress", "Caption above the main progress bar"));
    }

    /// <summary>
    /// Resetting both positions to 0 on Initializing and Printing means a new run never starts with
    /// the bars left over from the previous one.
    /// </summary>
    public override void UpdateAppearance(GuiState state) {
      switch (state) {
        case GuiState.Initializing:
        case GuiState.Printing:
          // Layout is suspended while four controls change so that the control lays itself out
          // once, when ResumeLayout runs.
          this.SuspendLayout();
          _mainProgressBar.Visible = true;
          _mainProgressBar.Position = 0;
          _mainProgressLbl.Visible = true;

          _subProgressBar.Visible = true;
          _subProgressBar.Position = 0;
          _subProgressLbl.Visible = true;
          _subProgressLbl.Text = "-";
          this.ResumeLayout();
          break;
        case GuiState.Ready:
        case GuiState.ShutDown:
          this.SuspendLayout();
          _mainProgressBar.Visible = false;
          _mainProgressLbl.Visible = false;
          _subProgressBar.Visible = false;
          _subProgressLbl.Visible = false;
          this.ResumeLayout();
          break;
        // Closed leaves visibility and values as they are.
        case GuiState.Closed:
          break;
        default:
          // Only a value outside the five named states reaches this branch, such as a GuiState
          // cast from the integer 5.
          DbC.Fail(this, "Unknown GuiState: " + state.ToString());
          break;
      }
    }

    public void SetMainProgress(int percent) {
      _mainProgressBar.Position = percent;
    }

    public void SetSubProgress(OneClickPrintService.OneClickPrintProgressInformation progress) {
      this.SuspendLayout();
      // The bar moves on every call, so an update that carries only a value still advances the
      // step bar.
      _subProgressBar.Position = (int)progress.ProgressValue;
      // A null message keeps the caption that was shown before.
      if (progress.ProgressMessage != null) {
        // The resource manager is required only when a message needs translating, so updates that
        // carry only a value still work before InitializeLocalization.
        DbC.RequireParameterNotNull(this, _ResourceManager, "Resource manager not initialized for OCP ProgressControl");
        _subProgressLbl.Text = _ResourceManager.GetString(progress.ProgressMessage);
      }
      this.ResumeLayout();
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      // Only the components container is released here, and child controls are left to
      // base.Dispose.
      if ( disposing ) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
	}
}
