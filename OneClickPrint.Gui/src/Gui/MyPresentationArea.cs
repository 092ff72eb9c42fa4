/*
 * Hosts the one-click-print panel: a catalog tree, two document-settings panes, a printer and
 * progress area and an action bar, arranged in nested split containers and a layout control. The
 * host first calls Initialize, which registers the control with an interaction manager. The
 * manager then delivers an initialize-data-control message, which supplies the DTM bridge, builds
 * and starts a GuiLogic over the bridge's control port, and localizes the sub-areas. GuiLogic then
 * drives the view through UpdateAppearance and the progress setters, and UpdateAppearance moves
 * itself onto the UI thread. WndProc also takes over plain resize requests and resizes the single
 * child later, with redrawing paused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using CoDIA;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;
using CoDIA.Tools.ResourceManager;

using DevExpress.XtraLayout;

using ZenbeFen.Components.CoDIABased.Basic.Interfaces;
using ZenbeFen.Frameworks.GenericUI.Core;
using ZenbeFen.Frameworks.GenericUI.DtmBridge;
using ZenbeFen.Frameworks.GenericUI.DtmBridge.CoDIA;
using ZenbeFen.Frameworks.GenericUI.Logic.CoDIABased.Basic;
using ZenbeFen.Frameworks.GenericUI.Presentation;
using ZenbeFen.Frameworks.GenericUI.Presentation.Controls;
using ZenbeFen.Frameworks.GenericUI.Presentation.Messages;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.UserInterface;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.GuiControls;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using OneClickPrintService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui
{
    /// <summary>
    /// CoDIA-based, DtmBridge-enabled UserControl with GUI which has abillity to:
    /// - generate "virtual print layout document" from "list of graphic files" specified by user
    /// - preview "virtual print layput document" in preview area
    /// - specify printer and number of copies
    /// - remove unnecessary document pages from "virtual print layout document"
    /// - send "virtual print layout document to printing system"
    /// 
    /// Logic of GUI controls is encupsulated into class GuiLogic
    /// </summary>

    internal class MyPresentationArea : UserControl, IGuiControl, IGuiInteractionClient, IDisposedProperty
    {
        #region Overrided Windows messages
        // constants are described in WINUSER.H
        [StructLayout(LayoutKind.Sequential)]
        private struct WINDOWPOS
        {
            /// <summary>
            /// Fields follow the Win32 WINDOWPOS order, and sequential layout lets WndProc read a
            /// WM_WINDOWPOSCHANGING LParam directly as this struct through a pointer.
            /// </summary>
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }

        const int WM_WINDOWPOSCHANGING = 0x00000046;
        const int WM_SETREDRAW = 0x0000000B;
        const int SWP_NOACTIVATE = 0x0010;
        const int SWP_NOZORDER = 0x0004;
        const int SWP_NOSIZE = 0x0001;
        const int SWP_NOMOVE = 0x0002;

        /// <summary>
        /// This overload and the SendMessage(IGuiMessage) member share a name but take different
        /// parameters, so both resolve without a clash.
        /// </summary>
        [ DllImport("User32.dll", CharSet=CharSet.Auto)]
        public static extern int SendMessage(HandleRef hWnd, int msg, int wParam, int lParam);

        [ DllImport("User32.dll", ExactSpelling=true, CharSet=CharSet.Auto)]
        public static extern bool SetWindowPos( HandleRef hWnd, HandleRef hWndInsertAfter, int x, int y,int cx, int cy, int flags);

        /// <summary>
        /// WndProc uses this delegate to run ResizeChild later, through BeginInvoke.
        /// </summary>
        private delegate void ResizeChildDelegate(WINDOWPOS wpos);

        /// <summary>
        /// UpdateAppearance uses this delegate to queue itself for the UI thread when it is called
        /// from another thread.
        /// </summary>
        private delegate void dlgUpdateAppearance(GuiState state);
        #endregion

        #region Data members
        /// <summary>
        /// Set only by Initialize; SendMessage requires it, so Initialize must run first.
        /// </summary>
        private IGuiInteractionManager _InteractionManager;

        /// <summary>
        /// Stays null until the initialize-data-control message arrives, and UpdateAppearance uses
        /// it when called off the UI thread, so that message must come before any cross-thread
        /// appearance update.
        /// </summary>
        private CodiaDtmBridge _DtmBridge;

        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl2;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl3;

        private LayoutControl layoutControl1;
        private LayoutControlGroup layoutControlGroup1;
        private LayoutControlItem layoutControlItem2;

        private LayoutControlItem layoutControlItem3;
        private LayoutControlItem layoutControlItem1;

        private TreeArea _treeArea;
        private PrinterAndProgressArea _printerAndProgressArea;
        private ActionArea _actionArea;
        private EmptySpaceItem emptySpaceItem1;
        private DocumentSettings _docSettingsCommon;
        private DocumentSettings _docSettingsExtended;

        /// <summary>
        /// Created anew each time InitializePresentation runs, which replaces any earlier instance.
        /// </summary>
        private GuiLogic _guiLogic = null;

        private System.ComponentModel.Container components = null;
        #endregion

        #region Constructors/destructor
        public MyPresentationArea()
        {
            InitializeComponent();

            splitContainerControl1.SplitterPosition = 0; // initial not preview splitter position

            _InteractionManager = null;
            _DtmBridge = null;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                _guiLogic = null; // stop listening to activity
            }

            base.Dispose(disposing);
        }
        #endregion


        #region Component Designer generated code

        /// <summary>
        /// splitContainerControl1 splits top from bottom. The top holds the tree on the left and,
        /// on the right, the common settings above the extended ones. The bottom holds the layout:
        /// printer and progress across the first row, 874 wide and 170 high, with 529 of empty
        /// space plus the 345-wide action area below it (529 + 345 = 874). The
        /// BeginInit/SuspendLayout calls are paired with the EndInit/ResumeLayout calls at the end.
        /// </summary>
        private void InitializeComponent()
        {
            splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            splitContainerControl2 = new DevExpress.XtraEditors.SplitContainerControl();
            _treeArea = new TreeArea();
            splitContainerControl3 = new DevExpress.XtraEditors.SplitContainerControl();
            _docSettingsCommon = new DocumentSettings();
            _docSettingsExtended = new DocumentSettings();
            layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            _printerAndProgressArea = new PrinterAndProgressArea();
            _actionArea = new ActionArea();
            layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem3 = new LayoutControlItem();
            layoutControlItem1 = new LayoutControlItem();
            emptySpaceItem1 = new EmptySpaceItem();
            layoutControlItem2 = new LayoutControlItem();

            ((System.ComponentModel.ISupportInitialize)(splitContainerControl1)).BeginInit();
            splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(splitContainerControl2)).BeginInit();
            splitContainerControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(splitContainerControl3)).BeginInit();
            splitContainerControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(layoutControl1)).BeginInit();
            layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem2)).BeginInit();

            this.SuspendLayout();

            // 
            // splitContainerControl1
            // 
            splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainerControl1.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.Panel2;
            splitContainerControl1.Horizontal = false;
            splitContainerControl1.Location = new System.Drawing.Point(0, 0);
            splitContainerControl1.Name = "splitContainerControl1";
            // 
            // splitContainerControl1.Panel1
            // 
            splitContainerControl1.Panel1.Controls.Add(this.splitContainerControl2);
            splitContainerControl1.Panel1.Text = "splitContainerControl1_Panel1";
            // 
            // splitContainerControl.Panel2
            // 
            splitContainerControl1.Panel2.Controls.Add(this.layoutControl1);
            splitContainerControl1.Panel2.MinSize = 220;
            splitContainerControl1.Panel2.Text = "splitContainerControl1_Panel2";
            splitContainerControl1.Size = new System.Drawing.Size(880, 608);
            splitContainerControl1.SplitterPosition = 294;
            splitContainerControl1.TabIndex = 0;
            splitContainerControl1.Text = "splitContainerControl1";
            // 
            // splitContainerControl2
            // 
            splitContainerControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainerControl2.Location = new System.Drawing.Point(0, 0);
            splitContainerControl2.Name = "splitContainerControl2";
            // 
            // splitContainerControl2.Panel1
            // 
            splitContainerControl2.Panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder; // because of svundle
            splitContainerControl2.Panel1.Controls.Add(this._treeArea);
            splitContainerControl2.Panel1.Text = "splitContainerControl2_Panel1";
            // 
            // splitContainerControl2.Panel2
            // 
            splitContainerControl2.Panel2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder; // I dont like svundles
            splitContainerControl2.Panel2.Controls.Add(this.splitContainerControl3);
            splitContainerControl2.Panel2.Text = @"splitContainerControl2_Panel2";
            splitContainerControl2.Size = new System.Drawing.Size(876, 304);
            splitContainerControl2.SplitterPosition = 306;
            splitContainerControl2.TabIndex = 0;
            splitContainerControl2.Text = @"splitContainerControl2";
            // 
            // _treeArea
            // 
            _treeArea.Dock = System.Windows.Forms.DockStyle.Fill;
            _treeArea.Location = new System.Drawing.Point(0, 0);
            _treeArea.Name = "_treeArea";
            _treeArea.Size = new System.Drawing.Size(306, 304);
            _treeArea.TabIndex = 0;
            // 
            // splitContainerControl3
            // 
            splitContainerControl3.Dock = DockStyle.Fill;
            splitContainerControl3.Horizontal = false;
            splitContainerControl3.Location = new System.Drawing.Point(0, 0);
            splitContainerControl3.Name = "splitContainerControl3";
            // 
            // splitContainerControl3.Panel1
            // 
            splitContainerControl3.Panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder; // because of svundle
            splitContainerControl3.Panel1.Controls.Add(this._docSettingsCommon);
            splitContainerControl3.Panel1.MinSize = 73;
            splitContainerControl3.Panel1.Text = "splitContainerControl3_Panel1";
            // 
            // splitContainerControl3.Panel2
            // 
            splitContainerControl3.Panel2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder; // because of svundle
            splitContainerControl3.Panel2.Controls.Add(this._docSettingsExtended);
            splitContainerControl3.Panel2.Text = "splitContainerControl3_Panel2";
            splitContainerControl3.Size = new System.Drawing.Size(564, 304);
            splitContainerControl3.SplitterPosition = 73;
            splitContainerControl3.TabIndex = 0;
            splitContainerControl3.Text = "splitContainerControl3";
            // 
            // _docSettingsCommon
            // 
            _docSettingsCommon.ConfigurationControl = null;
            _docSettingsCommon.Dock = DockStyle.Fill;
            _docSettingsCommon.Location = new Point(0, 0);
            _docSettingsCommon.Name = "_docSettingsCommon";
            _docSettingsCommon.Size = new Size(564, 73);
            _docSettingsCommon.TabIndex = 0;
            _docSettingsCommon.PrintItemNode = null;
            //
            // _docSettingsExtended
            //
            _docSettingsExtended.ConfigurationControl = null;
            _docSettingsExtended.Dock = DockStyle.Fill;
            _docSettingsExtended.Location = new Point(0, 0);
            _docSettingsExtended.Name = "_docSettingsExtended";
            _docSettingsExtended.Size = new System.Drawing.Size(564, 225);
            _docSettingsExtended.TabIndex = 0;
            _docSettingsExtended.PrintItemNode = null;
            // 
            // layoutControl1
            // 
            layoutControl1.AllowCustomizationMenu = false;
            layoutControl1.Controls.Add(this._printerAndProgressArea);
            layoutControl1.Controls.Add(this._actionArea);
            layoutControl1.Dock = DockStyle.Fill;
            layoutControl1.Location = new System.Drawing.Point(0, 0);
            layoutControl1.Name = "layoutControl1";
            layoutControl1.Root = layoutControlGroup1;
            layoutControl1.Size = new System.Drawing.Size(876, 290);
            layoutControl1.TabIndex = 0;
            layoutControl1.Text = "layoutControl1";
            // 
            // _printerAndProgressArea
            // 
            _printerAndProgressArea.Location = new Point(7, 7);
            _printerAndProgressArea.Name = "_printerAndProgressArea";
            _printerAndProgressArea.Size = new Size(863, 159);
            _printerAndProgressArea.TabIndex = 6;
            // 
            // _actionArea
            // 
            _actionArea.Location = new Point(531, 172);
            _actionArea.Name = "_actionArea";
            _actionArea.Size = new Size(344, 40);
            _actionArea.TabIndex = 5;
            //
            // layoutControlGroup1
            // 
            layoutControlGroup1.Items.AddRange( new BaseLayoutItem[] { layoutControlItem3, layoutControlItem1, emptySpaceItem1 } );
            layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            layoutControlGroup1.Name = "layoutControlGroup1";
            layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlGroup1.Size = new System.Drawing.Size(876, 290);
            layoutControlGroup1.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlGroup1.Text = "layoutControlGroup1";
            layoutControlGroup1.TextVisible = false;
            //
            // layoutControlItem3
            //
            layoutControlItem3.Control = _actionArea;
            layoutControlItem3.Location = new System.Drawing.Point(529, 170);
            layoutControlItem3.MaxSize = new System.Drawing.Size(345, 41);
            layoutControlItem3.MinSize = new System.Drawing.Size(345, 41);
            layoutControlItem3.Name = "layoutControlItem3";
            layoutControlItem3.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlItem3.Size = new System.Drawing.Size(345, 118);
            layoutControlItem3.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutControlItem3.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlItem3.Text = "layoutControlItem3";
            layoutControlItem3.TextSize = new Size(0, 0);
            layoutControlItem3.TextToControlDistance = 0;
            layoutControlItem3.TextVisible = false;
            //
            // layoutControlItem1
            //
            layoutControlItem1.Control = _printerAndProgressArea;
            layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            layoutControlItem1.MaxSize = new Size(0, 170);
            layoutControlItem1.MinSize = new Size(451, 170);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            layoutControlItem1.Size = new System.Drawing.Size(874, 170);
            layoutControlItem1.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutControlItem1.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlItem1.Text = "layoutControlItem1";
            layoutControlItem1.TextSize = new Size(0, 0);
            layoutControlItem1.TextToControlDistance = 0;
            layoutControlItem1.TextVisible = false;
            //
            // emptySpaceItem1
            //
            emptySpaceItem1.Location = new Point(0, 170);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            emptySpaceItem1.Size = new Size(529, 118);
            emptySpaceItem1.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            emptySpaceItem1.Text = "emptySpaceItem1";
            emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            //
            // layoutControlItem2
            // 
            layoutControlItem2.AllowHide = false;
            layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            layoutControlItem2.Size = new System.Drawing.Size(0, 0);
            layoutControlItem2.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlItem2.Text = "layoutControlItem2";
            layoutControlItem2.TextSize = new System.Drawing.Size(50, 20);
            layoutControlItem2.TextVisible = true;
            //
            //
            // MyPresentationArea
            //
            this.Controls.Add(splitContainerControl1);

            this.Name = "MyPresentationArea";
            this.Size = new System.Drawing.Size(880, 608);

            ((System.ComponentModel.ISupportInitialize)(splitContainerControl1)).EndInit();
            splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(splitContainerControl2)).EndInit();
            splitContainerControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(splitContainerControl3)).EndInit();
            splitContainerControl3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(layoutControl1)).EndInit();
            layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem2)).EndInit();

            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// members called from GuiService object
        /// 
        /// Logic flow: GuiService --> IGuiInteractionManager --> messages...
        /// 
        /// Please DO USE the logic interface rather than calling any presentation 
        /// entity method.
        /// 
        /// GuiService object does not BLOCK calling thread!
        /// </summary>

        #region Members called from GuiService object (IGuiInteractionClient implementation)

        /// <summary>
        /// IGuiInteractionClient Member
        /// Used by GuiService object (IGuiInteractionManager actually)
        /// For multicasting intentions of this presentation area
        /// </summary>
        /// <param name="message"></param>
        public void SendMessage(IGuiMessage message)
        {
        	// Only the manager is passed on; it handles the multicast to the other clients.
        	DbC.RequireParameterNotNull( this, message );
        	DbC.RequireMemberNotNull( this, _InteractionManager );

            _InteractionManager.SendMessage(message);
        }

        /// <summary>
        /// IGuiInteractionClient Member
        /// Used by GuiService object (IGuiInteractionManager actually)
        /// For reseiving messages
        /// </summary>
        /// <param name="message"></param>
        public void ReceiveMessage(IGuiMessage message)
        {
        	// Drops null messages and those this control sent itself, so its own multicasts aren't
        	// handled again; only the initialize-data-control message is acted on, and any other
        	// message is ignored.
        	if( ( message != null ) && ( message.Source != this ) )
            {
                if (message is IGuiInitializeDataControlMessage)
                    OnGuiInitializeDataControlMessage(message as IGuiInitializeDataControlMessage);
            }
        }

        /// <summary>
        /// IGuiInteractionClient Member, should be called after instantiation
        /// Used by GuiService object (IGuiInteractionManager actually)
        /// To register this client at specified manager
        /// </summary>
        /// <param name="manager"></param>
        public void Initialize(IGuiInteractionManager manager)
        {
            // Storing the manager before RegisterClient means it is already available if
            // registration calls straight back into this client.
            DbC.RequireParameterNotNull( this, manager );

            this._InteractionManager = manager;

            // registers at iteraction manager & send a message of new created client
            _InteractionManager.RegisterClient(this);
        }
        #endregion

        #region Logic may want to know about presentation constituents

        public CatalogTreeControl TreeControl { get { return _treeArea.TreeControl; } }
        public DocumentSettings DocumentSettingsCommon { get { return _docSettingsCommon; } }
        public DocumentSettings DocumentSettingsExtended { get { return _docSettingsExtended; } }

        public ActionArea ActionArea { get { return _actionArea; } }

        public CodiaDtmBridge DtmBridge { get { return _DtmBridge; } }
        #endregion


        #region Members called from GuiLogic object

        /// <summary>
        /// Used by GuiLogic object
        /// GUI appearance presentation
        /// </summary>
        public void UpdateAppearance(GuiState state)
        {
            // A disposed control does nothing except log. Off the UI thread, the call is queued
            // through the bridge's SynchronizeInvoke and returns at once; the queued call
            // re-enters on the UI thread and takes the else branch.
            if (!this.IsDisposed)
            {
                // dealing with thread affinity 
                if (this.InvokeRequired)
                    _DtmBridge.DtmUserInterface.SynchronizeInvoke.BeginInvoke(new dlgUpdateAppearance(UpdateAppearance), new object[] { state });
                else
                {
                    // Without a window handle the update is logged and dropped, not retried.
                    if (this.IsHandleCreated)
                    {
                        var newState = state;

                        // For GuiState.Closed no sub-area is updated, so they keep their last
                        // appearance.
                        if (newState != GuiState.Closed)
                        {
                            _actionArea.UpdateAppearance(newState);
                            _docSettingsCommon.UpdateAppearance(newState);
                            _docSettingsExtended.UpdateAppearance(newState);
                            _printerAndProgressArea.UpdateAppearance(newState);
                            _treeArea.UpdateAppearance(newState);
                        }
                    }
                    else
                        Log.Error(this, "UpdateAppearance skip execution -- no Handle");
                }
            }
            else
                Log.Error(this, "UpdateAppearance but it is Disposed");
        }

        /// <summary>
        /// Used by GuiLogic object
        /// Progress Bar presentation
        /// </summary> 
        /// <remarks>Normally a main progress is set by corresponding message</remarks>
        public void SetMainProgress(int percent)
        {
            // Unlike UpdateAppearance, this does no thread marshalling; it forwards directly to
            // the progress area.
            _printerAndProgressArea.SetMainProgress(percent);
        }

        /// <summary>
        /// Used by GuiLogic object
        /// Progress Bar presentation
        /// </summary> 
        /// <remarks>Normally a sub progress is set by corresponding message</remarks>
        public void SetSubProgress(OneClickPrintService.OneClickPrintProgressInformation progress)
        {
            _printerAndProgressArea.SetSubProgress(progress);
        }
        #endregion


        /// <summary>
        /// Reseivs when client is initialized and new client need to be initialized
        /// 
        /// Logic flow: GuiInteractionManager --> IGuiInitializeDataControlMessage --> ClientDataContrl.OnGuiInitializeDataControlMessage 
        /// </summary>
        /// <param name="msg"></param>
        void OnGuiInitializeDataControlMessage(IGuiInitializeDataControlMessage msg)
        {
            // The bridge must be a CodiaDtmBridge, because the "as" cast leaves null otherwise and
            // the null check in InitializePresentation then fails.
            DbC.RequireParameterNotNull(this, msg);

            _DtmBridge = msg.DtmBridge as CodiaDtmBridge;   // считываем DtmBridge из полученного сообщения(каждый DtmBridge содержит ccылку на DAM, и указатели на DtmUi, DtmCo, DtmNco, и т.д)

            // initialize the data control
            // using dtm.ControlPort.CatalogClient, etc.
            // and start GUI-Core logic
            InitializePresentation();

            // Localization runs after the logic has started, using the bridge's resource manager;
            // the two settings panes are not localized here.
            _treeArea.InitializeLocalization(_DtmBridge.ResourceManager);
            _printerAndProgressArea.InitializeLocalization(_DtmBridge.ResourceManager);
            _actionArea.InitializeLocalization(_DtmBridge.ResourceManager);
        }

        /// <summary>
        /// Enables communication between GUI and Core
        /// 
        /// Uses DtmBridge to receive the control port clients & servers and
        /// the function execution service to start logic
        /// </summary>
        void InitializePresentation()
        {
        	// The port is cast directly, so a control port of another type throws instead of
        	// returning null.
        	DbC.RequireMemberNotNull( this, DtmBridge );

            UserInterface.DtmUserInterfacePort port= ( UserInterface.DtmUserInterfacePort )DtmBridge.ControlPort;

            _guiLogic = new GuiLogic(this, port.CatalogClient, port.CatalogServer,
            														port.FunctionExecutionClient, port.FunctionExecutionServer,
            														DtmBridge.ServiceManager.FunctionExecutionService.Client, 
            														DtmBridge.ServiceManager.FunctionExecutionService.Server, 
                                                                    port);
            // The logic starts only once all port and service endpoints are in place.
            _guiLogic.Start();
        }

        #region Overrided methods
        /// <summary>
        /// Runs ResizeChild on a copy of the window position record, which stays valid after the
        /// message has returned.
        /// </summary>
        private unsafe void ResizeChild(WINDOWPOS wpos)
        {
            ResizeChild(&wpos);
        }

        /// <summary>
        /// Pauses redraw on the child, moves it to 0,0 with the proposed size, then resumes redraw
        /// and invalidates the whole tree. For example, a proposed 900×640 while the control is
        /// 880×608 gives the child 900×640. This is done only when the sole child is a Panel.
        /// </summary>
        unsafe private void ResizeChild(WINDOWPOS* wpos)
        {

            if( this.Controls.Count == 1 &&
                this.Controls[ 0 ] is Panel )
            {
                Control child = this.Controls[ 0 ] as Panel;

                SendMessage(new HandleRef(child, child.Handle), WM_SETREDRAW, 0, 0);

                SetWindowPos(new HandleRef(child, child.Handle),
                    new HandleRef(null, ( IntPtr ) ( 0 )),
                    0, 0, wpos->cx, wpos->cy, SWP_NOZORDER | SWP_NOACTIVATE);

                SendMessage(new HandleRef(child, child.Handle), WM_SETREDRAW, 1, 0);
                Invalidate(true);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Only WM_WINDOWPOSCHANGING is inspected; every other message goes to the base
            // handler.
            if ( m.Msg == WM_WINDOWPOSCHANGING )
            {
                unsafe
                {
                    WINDOWPOS* DLGRECT = ( WINDOWPOS* ) ( void* ) m.LParam;
                    // Both NOZORDER and NOACTIVATE must be set, and no flag outside move, size,
                    // z-order or activate may be set. For example, NOZORDER|NOACTIVATE|NOMOVE
                    // passes, while NOACTIVATE alone fails the first test.
                    if ( ( ( DLGRECT->flags & ( SWP_NOZORDER | SWP_NOACTIVATE ) ) == ( SWP_NOZORDER | SWP_NOACTIVATE ) ) && ( ( DLGRECT->flags & ~( SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_NOACTIVATE ) ) == 0 ) )
                    {
                        // A size equal to the current one is not a resize, so it goes to the base
                        // handler.
                        if ( ( DLGRECT->cx != this.Width ) || ( DLGRECT->cy != this.Height ) )
                        {
                            // For a resize, the child update is queued and the message is
                            // swallowed, so the base handler does not see it.
                            this.BeginInvoke(new ResizeChildDelegate( this.ResizeChild ), *DLGRECT );
                            return;
                        }
                    }
                }
            }
            // Messages that don't match the resize pattern get default handling.
            base.WndProc(ref m);
        }
        #endregion

        #region IGuiControl Members
        /// <summary>
        /// The IGuiControl members below only forward to the matching Control members, events
        /// included.
        /// </summary>
        string IGuiControl.Name
        {
            get { return Name; }
            set { Name = value; }
        }

        event EventHandler IGuiControl.Click
        {
            add { Click += value; }
            remove { Click -= value; }
        }

        bool IGuiControl.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        event EventHandler IGuiControl.EnabledChanged
        {
            add { EnabledChanged += value; }
            remove { EnabledChanged -= value; }
        }

        bool IGuiControl.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        event EventHandler IGuiControl.VisibleChanged
        {
            add { VisibleChanged += value; }
            remove { VisibleChanged -= value; }
        }

        #endregion

        #region IDisposedProperty members

        /// <summary>
        /// Exposes Control.IsDisposed through the interface.
        /// </summary>
        bool IDisposedProperty.IsDisposed { get { return IsDisposed; } }
        #endregion
    }

}
