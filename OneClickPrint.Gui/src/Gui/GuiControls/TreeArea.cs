/*
 * Shows the document parts in a tree with two columns, one for the part and one for its state,
 * inside a captioned group box. The tree is only enabled while the GUI state is Ready. Callers
 * reach the tree through TreeControl and call InitializeLocalization to replace the design-time
 * captions with localized text.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.GuiControls {
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using DevExpress.XtraTreeList.Columns;
    using DevExpress.XtraEditors;

    public class TreeArea : OcpUserControl {
        private CatalogTreeControl treeView1;
        private TreeListColumn treeListColumn1;
        private TreeListColumn treeListColumn2;
        private DevExpress.XtraEditors.GroupControl groupBox1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public TreeArea() {
            InitializeComponent();
            // The two columns are created in InitializeComponent but are only attached to the tree
            // here, after the designer setup has finished.
            treeView1.Columns.AddRange(new TreeListColumn[] {
                    this.treeListColumn1,
                    this.treeListColumn2});
        }

        /// <summary>
        /// Every state other than Ready disables the tree, which stops user input while work is
        /// running.
        /// </summary>
        public override void UpdateAppearance(GuiState state) {
            if (state == GuiState.Ready) {
                treeView1.Enabled = true;
            } else {
                treeView1.Enabled = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.treeView1 = new CatalogTreeControl();
            this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.treeListColumn2 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.groupBox1 = new DevExpress.XtraEditors.GroupControl();
            ((System.ComponentModel.ISupportInitialize)(this.treeView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.Location = new System.Drawing.Point(2, 20);
            this.treeView1.Name = "treeView1";
            this.treeView1.OptionsBehavior.Editable = false;
            this.treeView1.OptionsView.ShowHorzLines = false;
            this.treeView1.OptionsView.ShowIndicator = false;
            this.treeView1.Size = new System.Drawing.Size(146, 128);
            this.treeView1.Styles.AddReplace("Preview", new DevExpress.Utils.ViewStyle("Preview", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, true, false, DevExpress.Utils.HorzAlignment.Near, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Window, System.Drawing.Color.Blue));
            this.treeView1.Styles.AddReplace("FooterPanel", new DevExpress.Utils.ViewStyle("FooterPanel", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Far, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Control, System.Drawing.SystemColors.ControlText));
            this.treeView1.Styles.AddReplace("GroupButton", new DevExpress.Utils.ViewStyle("GroupButton", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled, false, false, false, DevExpress.Utils.HorzAlignment.Center, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.ControlText, System.Drawing.SystemColors.Control));
            this.treeView1.Styles.AddReplace("FixedLine", new DevExpress.Utils.ViewStyle("FixedLine", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor | DevExpress.Utils.StyleOptions.UseDrawEndEllipsis | DevExpress.Utils.StyleOptions.UseDrawFocusRect | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseHorzAlignment | DevExpress.Utils.StyleOptions.UseImage | DevExpress.Utils.StyleOptions.UseVertAlignment | DevExpress.Utils.StyleOptions.UseWordWrap, false, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.ControlDarkDark, System.Drawing.SystemColors.ControlText));
            this.treeView1.Styles.AddReplace("EvenRow", new DevExpress.Utils.ViewStyle("EvenRow", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.None, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.Color.LightSkyBlue, System.Drawing.SystemColors.WindowText));
            this.treeView1.Styles.AddReplace("TreeLine", new DevExpress.Utils.ViewStyle("TreeLine", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Center, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Window, System.Drawing.SystemColors.ControlDark));
            this.treeView1.Styles.AddReplace("HeaderPanel", new DevExpress.Utils.ViewStyle("HeaderPanel", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Near, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Control, System.Drawing.SystemColors.ControlText));
            this.treeView1.Styles.AddReplace("HideSelectionRow", new DevExpress.Utils.ViewStyle("HideSelectionRow", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.InactiveCaption, System.Drawing.SystemColors.InactiveCaptionText));
            this.treeView1.Styles.AddReplace("GroupFooter", new DevExpress.Utils.ViewStyle("GroupFooter", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Far, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Control, System.Drawing.SystemColors.ControlText));
            this.treeView1.Styles.AddReplace("HorzLine", new DevExpress.Utils.ViewStyle("HorzLine", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled, false, false, false, DevExpress.Utils.HorzAlignment.Center, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Control, System.Drawing.SystemColors.Control));
            this.treeView1.Styles.AddReplace("Empty", new DevExpress.Utils.ViewStyle("Empty", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Window, System.Drawing.SystemColors.Window));
            this.treeView1.Styles.AddReplace("VertLine", new DevExpress.Utils.ViewStyle("VertLine", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled, false, false, false, DevExpress.Utils.HorzAlignment.Center, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Control, System.Drawing.SystemColors.Control));
            this.treeView1.Styles.AddReplace("FocusedCell", new DevExpress.Utils.ViewStyle("FocusedCell", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText));
            this.treeView1.Styles.AddReplace("OddRow", new DevExpress.Utils.ViewStyle("OddRow", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.None, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.Color.LightSalmon, System.Drawing.SystemColors.WindowText));
            this.treeView1.Styles.AddReplace("SelectedRow", new DevExpress.Utils.ViewStyle("SelectedRow", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Highlight, System.Drawing.SystemColors.HighlightText));
            this.treeView1.Styles.AddReplace("FocusedRow", new DevExpress.Utils.ViewStyle("FocusedRow", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Highlight, System.Drawing.SystemColors.HighlightText));
            this.treeView1.Styles.AddReplace("Row", new DevExpress.Utils.ViewStyle("Row", "CatalogTreeControl", new System.Drawing.Font("Tahoma", 8.25F), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText));
            this.treeView1.TabIndex = 0;
            // 
            // treeListColumn1
            // 
            this.treeListColumn1.Caption = "part";
            this.treeListColumn1.FieldName = "part";
            this.treeListColumn1.MinWidth = 27;
            this.treeListColumn1.Name = "treeListColumn1";
            this.treeListColumn1.VisibleIndex = 0;
            this.treeListColumn1.Width = 92;
            // 
            // treeListColumn2
            // 
            this.treeListColumn2.Caption = "state";
            this.treeListColumn2.FieldName = "state";
            this.treeListColumn2.Name = "treeListColumn2";
            this.treeListColumn2.VisibleIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.treeView1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(150, 150);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.Text = "groupBox1";
            // 
            // TreeArea
            // 
            this.Controls.Add(this.groupBox1);
            this.Name = "TreeArea";
            ((System.ComponentModel.ISupportInitialize)(this.treeView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        public CatalogTreeControl TreeControl {
            get { return this.treeView1; }
        }

        /// <summary>
        /// Replaces the group box text and both column captions, then passes the same resource
        /// manager to the tree so it can localize its own text. Until this is called, the
        /// design-time captions remain, such as "groupBox1".
        /// </summary>
        public void InitializeLocalization(CoDIA.Infrastructure.Localization.IResourceManager ResourceManager) {
            groupBox1.Text = ResourceManager.GetString(new CoDIA.Infrastructure.Localization.LocalizedString("OneClickPrint.Gui", "Label.DocumentRoot", "0bac9976-2e43-41af-bed9-f1920a17d52b", "Documents", "Label in the GUI", new object[0]));
            treeListColumn1.Caption = ResourceManager.GetString(new CoDIA.Infrastructure.Localization.LocalizedString("OneClickPrint.Gui", "Label.TreeView.FirstColumn", "1e9c0706-04a2-48a8-b667-96f2446d39de", "part", "Label in the tree. Caption of the column with the document parts.", new object[0]));
            treeListColumn2.Caption = ResourceManager.GetString(new CoDIA.Infrastructure.Localization.LocalizedString("OneClickPrint.Gui", "Label.TreeView.SecondColumn", "a9fbd380-0c51-43f0-99da-ba00aa53c187", "state", "Label in the tree. Caption of the column with the document state.", new object[0]));
            this.treeView1.InitializeLocalization(ResourceManager);

        }
 
    }
}
