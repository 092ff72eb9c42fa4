/*
 * Shows two tri-state check boxes, for colour printing and landscape orientation, for one print
 * item node, and raises ConfigurationChanged with a copy of the edited configuration whenever the
 * user toggles one. Initialize(PrintItemNode) must run before anything else, because
 * UpdateConfiguration and OnConfigurationChanged read _node and _currentConfiguration.
 * UpdateConfiguration turns the model into check states, and the click handlers flip the model and
 * then report it. The public entry points and click handlers lock on the instance. Because a
 * monitor is re-entrant, a handler that already holds the lock can still call
 * OnConfigurationChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CoDIA.Infrastructure.Localization;
using CoDIA.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using OneClickPrintCatalogService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using DevExpress.XtraEditors;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.GuiControls {
    public class CommonConfigurationControl : XtraUserControl,
                                              OneClickPrintCatalogService.IOneClickPrintItemControlAccess {
        private OneClickPrintConfiguration _currentConfiguration;
        private IResourceManager _ResourceManager = null;
        private PrintItemNode _node;
        private DevExpress.XtraEditors.CheckEdit _color;
        private DevExpress.XtraEditors.PanelControl panel1;
        private DevExpress.XtraEditors.CheckEdit _orientation;

        /// <summary>
        /// Both boxes allow the grayed state so that UpdateConfiguration can show Indeterminate
        /// when the sub-nodes disagree. Both start disabled.
        /// </summary>
        public CommonConfigurationControl() {
            InitializeComponent();
            // These names replace the ones InitializeComponent assigned, so they must be set after
            // it runs.
            this._color.Name = "OneClickPrintGUI.CommonConfigurationControl.ColorCheckBox";
            this._orientation.Name = "OneClickPrintGUI.CommonConfigurationControl.OrientationCheckBox";
            _color.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            _color.Properties.AllowGrayed = true;
            _color.Enabled = false;
            _color.Text = "Color";
            _orientation.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            _orientation.Properties.AllowGrayed = true;
            _orientation.Enabled = false;
            _orientation.Text = "Orientation";
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the check boxes exist before their
        /// captions are replaced with localized text.
        /// </summary>
        public CommonConfigurationControl(IResourceManager ResourceManager)
            : this() {
            _ResourceManager = ResourceManager;
            _color.Properties.Caption = _ResourceManager.GetString(new LocalizedString("OneClickPrint.Gui", "Label.DocSettingsColor", "d989e347-bd83-41de-9ced-71e2fb8b5970", "Color printout", "common printer settings", new object[0]));
            _orientation.Properties.Caption = _ResourceManager.GetString(new LocalizedString("OneClickPrint.Gui", "Label.DocSettingsLandscape", "f873c929-8a9e-486e-834c-aedc42308ba5", "Landscape", "common printer settings", new object[0]));
            this.Dock = DockStyle.Fill; 
        }


    
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CommonConfigurationControl));
            this._color = new DevExpress.XtraEditors.CheckEdit();
            this._orientation = new DevExpress.XtraEditors.CheckEdit();
            this.panel1 = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this._color.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._orientation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _color
            // 
            this._color.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._color.Location = new System.Drawing.Point(0, 0);
            this._color.Name = "_color";
            // 
            // _color.Properties
            // 
            this._color.Properties.PictureChecked = ((System.Drawing.Image)(resources.GetObject("_color.Properties.PictureChecked")));
            this._color.Properties.PictureGrayed = ((System.Drawing.Image)(resources.GetObject("_color.Properties.PictureGrayed")));
            this._color.Properties.PictureUnchecked = ((System.Drawing.Image)(resources.GetObject("_color.Properties.PictureUnchecked")));
            this._color.Size = new System.Drawing.Size(392, 19);
            this._color.TabIndex = 0;
            this._color.Click += new System.EventHandler(this._color_Click);
            // 
            // _orientation
            // 
            this._orientation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._orientation.Location = new System.Drawing.Point(0, 24);
            this._orientation.Name = "_orientation";
            // 
            // _orientation.Properties
            // 
            this._orientation.Properties.PictureChecked = ((System.Drawing.Image)(resources.GetObject("_orientation.Properties.PictureChecked")));
            this._orientation.Properties.PictureGrayed = ((System.Drawing.Image)(resources.GetObject("_orientation.Properties.PictureGrayed")));
            this._orientation.Properties.PictureUnchecked = ((System.Drawing.Image)(resources.GetObject("_orientation.Properties.PictureUnchecked")));
            this._orientation.Size = new System.Drawing.Size(392, 19);
            this._orientation.TabIndex = 1;
            this._orientation.Click += new System.EventHandler(this._orientation_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._color);
            this.panel1.Controls.Add(this._orientation);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(392, 152);
            this.panel1.TabIndex = 2;
            // 
            // CommonConfigurationControl
            // 
            this.Controls.Add(this.panel1);
            this.Name = "CommonConfigurationControl";
            this.Size = new System.Drawing.Size(392, 152);
            ((System.ComponentModel.ISupportInitialize)(this._color.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._orientation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        public event OneClickPrintCatalogService.ConfigurationChangedHandler ConfigurationChanged;

        /// <summary>
        /// Sends listeners the result of Clone rather than the live _currentConfiguration that the
        /// click handlers keep changing. It throws if it runs before Initialize, since _node is
        /// still null then.
        /// </summary>
        public void OnConfigurationChanged() {
            lock (this) {
                if (ConfigurationChanged != null)
                    ConfigurationChanged((OneClickPrintConfiguration) _currentConfiguration.Clone(),
                                         _node.PrintItem.PrintItemId);
            }
        }

        #region IOneClickPrintItemControlAccess Members

        /// <summary>
        /// Always throws, so callers must use the PrintItemNode overload, which also records the
        /// node.
        /// </summary>
        public void Initialize(OneClickPrintConfiguration configuration,
                               PrintItemIdentifier printItemId) {
            throw new Exception("Method  not support. Use instead Initialize(PrintItemNode node)");
        }

        public void Initialize(PrintItemNode node) {
            lock (this) {
                _node = node;
                _color.Enabled = true;
                _orientation.Enabled = true;
                UpdateConfiguration(node.Configuration);
            }
        }


        /// <summary>
        /// A box shows the configuration's value only when the node reports that its sub-nodes
        /// agree, and shows Indeterminate otherwise. For example, orientation Landscape gives
        /// Checked, and any other orientation gives Unchecked.
        /// </summary>
        public void UpdateConfiguration(OneClickPrintConfiguration configuration) {
            lock (this) {
                _currentConfiguration = configuration;
                if (_node.HasSubNodesEqualColor) {
                    _color.Checked = _currentConfiguration.HasColors;
                } else {
                    _color.CheckState = CheckState.Indeterminate;
                }
                if (_node.HasSubNodesEqualOrientation) {
                    if (_currentConfiguration.PrintPageOrientation ==
                        PrintPageOrientation.Landscape)
                        _orientation.CheckState = CheckState.Checked;
                    else
                        _orientation.CheckState = CheckState.Unchecked;
                } else {
                    _orientation.CheckState = CheckState.Indeterminate;
                }
            }
        }

        public void Shutdown() {
        }

        #endregion

        /// <summary>
        /// Flips the model value rather than reading the box, so a click from the Indeterminate
        /// state still toggles HasColors. For example, false becomes true, and then the event
        /// fires.
        /// </summary>
        private void _color_Click(object sender, EventArgs e) {
            lock (this) {
                _currentConfiguration.HasColors = !_currentConfiguration.HasColors;
                OnConfigurationChanged();
            }
        }

        /// <summary>
        /// Any orientation other than Landscape becomes Landscape, and Landscape becomes Portrait.
        /// </summary>
        private void _orientation_Click(object sender, EventArgs e) {
            lock (this) {
                if (_currentConfiguration.PrintPageOrientation ==
                    PrintPageOrientation.Landscape) {
                    _currentConfiguration.PrintPageOrientation =
                        PrintPageOrientation.Portrait;
                } else {
                    _currentConfiguration.PrintPageOrientation =
                        PrintPageOrientation.Landscape;
                }
                OnConfigurationChanged();
            }
        }


        private delegate void onSizeChangedDelegate(EventArgs e);

        /// <summary>
        /// Created once on first use and then reused for every resize.
        /// </summary>
        private onSizeChangedDelegate onSizeChangedMethod = null;

        /// <summary>
        /// Once the window handle exists, and outside the designer, the base resize handling is
        /// posted to the message queue with BeginInvoke and runs after the current call returns.
        /// Without a handle BeginInvoke cannot be used, so the base method is called directly.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e) {
            if (!DesignMode && this.IsHandleCreated) {
                if (onSizeChangedMethod == null) {
                    // A lambda, not a delegate over base.OnSizeChanged: Mono's DynamicInvoke calls
                    // such a delegate virtually, which would post this override again forever.
                    onSizeChangedMethod =
                        e2 => base.OnSizeChanged(e2);
                }
                this.BeginInvoke(onSizeChangedMethod, new Object[] { e });
            } else {
                base.OnSizeChanged(e);
            }
        }
    }
}
