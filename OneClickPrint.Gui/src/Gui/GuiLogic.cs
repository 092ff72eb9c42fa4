/*
 * Drives the one-click-print window. It connects a tree of print items and two settings panels to
 * a catalog server and two function execution servers, and moves the window through the states
 * Initializing, Ready, Printing, ShutDown and Closed. Start runs Sequence_Initialize, which
 * invokes the Initialize function, opens the catalog and then releases a coroutine mutex that the
 * constructor took. Sequence_Shutdown, which the port starts on deactivation, waits on that mutex
 * first, so it runs only after initialization. User actions (save, cancel, toggling or editing an
 * item) start resumable sequences that switch to the CoDIA thread and send requests. Server events
 * come back through handlers that filter by the stored function and catalog handles and by
 * _currentState, then post GUI updates through ExecuteInGui; these shared fields and the parked
 * request ids decide which sequence is resumed.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.GuiControls;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.UserInterface;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Gui;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.Implementation.Clients.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.FunctionExecutionService;
using CoDIA.Services.Implementation.Clients.Application.UserInteraction.FunctionExecutionService;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Localization; 	

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui
{
	using CoDIA.BasicDataTypes;

	/// <summary>
	/// Gets its GUI controls from the presentation area and its service clients and servers from
	/// the constructor. Work happens in event handlers and in resumable sequences, and each
	/// sequence has three parts: a starter that builds a SequenceContext, a proxy that unpacks the
	/// argument array, and an Impl that resumes at context.ExecutionPosition.
	/// </summary>
	internal class GuiLogic
	{
    /// <summary>
    /// Title for the save dialog; it stays empty until InitializeLocalization fills it from the
    /// resource manager.
    /// </summary>
    private string _SaveFileDialogTitle;

		/// <summary>
		/// Set while a CancelRequest is outstanding, so a second Sequence_Cancel finishes at once.
		/// It is cleared by the cancel response or by Sequence_FunctionFinished.
		/// </summary>
		private bool                                _canceling                    = false;
		/// <summary>
		/// Set once port_OnDisposed has detached the client events, so a second dispose
		/// notification does nothing.
		/// </summary>
		private bool                                _disposed                     = false;
    /// <summary>
    /// The constructor takes this mutex and Sequence_Initialize releases it when it ends.
    /// Sequence_Shutdown waits on it before anything else and releases it on each of its exits.
    /// </summary>
    private CoRoutineMutex                      _MutexInitShutdown;
    /// <summary>
    /// True once the Initialize function has returned a handle; Shutdown then invokes Close and
    /// waits for that function to finish.
    /// </summary>
    private bool                                _FunctionInitializeHasBeenCalled = false;
    /// <summary>
    /// Each sequence sets its own flag when it ends. Initialize checks the Shutdown flag and skips
    /// all its work if it is set; Shutdown checks the Initialize flag and returns at once if it is
    /// not set.
    /// </summary>
    private bool                                _AlreadyPerformedSequence_Shutdown;
    private bool                                _AlreadyPerformedSequence_Initialize;
    /// <summary>
    /// Set after OpenCatalogRequest has succeeded; Shutdown sends CloseCatalogRequest only when
    /// this is true.
    /// </summary>
    private bool                                _CatalogIsOpen = false;
    /// <summary>
    /// After opening the catalog, Initialize waits on this event until
    /// _functionClientOCP_FunctionFinished signals that the Initialize function has finished.
    /// </summary>
    private SequenceWaitEvent                   _waitForInitializeFunctionFinished = new SequenceWaitEvent();
    /// <summary>
    /// Covers a finish notification that arrives before Initialize reaches its wait, so the wait is
    /// skipped rather than missed.
    /// </summary>
    private bool                                _FunctionFinishedNotificationForInitializeReceived = false;

		/// <summary>
		/// Provides the thread switch (Sequence_SwitchToCoDIAThread), the pending deactivation
		/// request id and the dispose notification.
		/// </summary>
		private DtmUserInterfacePort                _controlPort;

		// Gui elements
		private MyPresentationArea                  _mainGui;
		private CatalogTreeControl                  _treeControl;
		/// <summary>
		/// The Common panel gets a CommonConfigurationControl for any focused item. The Extended
		/// panel gets a title page control only when the item names a configuration control class.
		/// </summary>
		private DocumentSettings                    _docSettingsCommon;
		private DocumentSettings                    _docSettingsExtended;
		
		// Client-/Server-Objects interface 
		private OneClickPrintCatalogClient          _catalogClient;
		private IOneClickPrintCatalogServer         _catalogServer;
		/// <summary>
		/// The OCP pair runs Initialize and Close; the FM pair runs SavePDF and CancelRequest. Both
		/// clients report finish and progress to the same handlers, which tell functions apart by
		/// comparing against _functionHandle, the handle of the last function started.
		/// </summary>
		private FunctionExecutionClient             _functionClientOCP;
		private IFunctionExecutionServer            _functionExecutionServerOCP;
		private FunctionExecutionClient             _functionClientFM;
		private IFunctionExecutionServer            _functionExecutionServerFM;

		// Function instance handle
		private FunctionInstanceHandle              _functionHandle;
		
		// Catalog instance handle
		private OneClickPrintCatalogHandle          _catalogHandle;

		// delegates
		private ConfigurationChangedHandler         _commonConfigurationChanged;
		/// <summary>
		/// Kept in fields so that FocusedTreeNodeChanged unsubscribes the same handler instances it
		/// subscribed.
		/// </summary>
		private ConfigurationChangedHandler         _extendedConfigurationChanged;

		// Current state of the GUI
		private GuiState                            _currentState;

		// Waiting for CoDIADomain Request Id
		private int                                 _waitForClosedContextId;
		/// <summary>
		/// Request id of an Initialize sequence parked because a shutdown was already pending;
		/// Shutdown resumes it when it finds the window still Initializing. _waitForClosedContextId
		/// holds the Shutdown sequence's own request id, which SetState and
		/// FunctionClientFunctionFinished resume. _waitingForShutDown marks that this resume is
		/// expected.
		/// </summary>
		private int                                 _waitForInitializedSequenceId;

		// For updating the tree structure
		private OneClickPrintItem                   _currentRoot;

		// Wait for closing...
		bool                                        _waitingForShutDown;

		#region delegate declarations

		/// <summary>
		/// Typed delegates let methods be passed to SynchronizeInvoke.BeginInvoke, which takes a
		/// Delegate and an argument array.
		/// </summary>
		delegate void SetMainProgressMethod(int percent);
		delegate void SetSubProgressMethod(OneClickPrintProgressInformation progress);
		delegate void ItemStatusChangedMethod(OneClickPrintStatus status);
		delegate void SetStateMethod(GuiState newState);
		delegate void ItemConfigChangedMethod(PrintItemIdentifier printItemId, OneClickPrintConfiguration configuration);
		delegate void NoParamMethod();
		delegate void UpdateConfigurationMethod(OneClickPrintConfiguration configuration);

		#endregion delegate declarations

		#region delegates

		/// <summary>
		/// Bound once in the constructor to tree and presentation-area methods. The two
		/// UpdateConfiguration delegates are rebound in FocusedTreeNodeChanged to whichever
		/// controls are currently shown.
		/// </summary>
		ItemConfigChangedMethod       _treeItemConfigChangedMethod;
		UpdateConfigurationMethod     _updateConfigurationMethodCommon;
		UpdateConfigurationMethod     _updateConfigurationMethodExtended;
		ItemStatusChangedMethod       _itemStatusChangedMethod;
		SetMainProgressMethod         _setMainProgressMethod;
		SetSubProgressMethod          _setSubProgressMethod;
		SetStateMethod                _setState;
		NoParamMethod                 _updateTreeStructure;

		#endregion delegates

		/// <summary>
		/// Every dependency must be non-null. The constructor wires the events, takes the
		/// init/shutdown mutex and sets Initializing; nothing is requested from the servers until
		/// Start is called.
		/// </summary>
		public GuiLogic(
			MyPresentationArea mainGui,
			OneClickPrintCatalogClient catalogClient, IOneClickPrintCatalogServer catalogServer,
			FunctionExecutionClient functionExecutionClientOCP, IFunctionExecutionServer functionExecutionServerOCP,
			FunctionExecutionClient functionExecutionClientFM, IFunctionExecutionServer functionExecutionServerFM,
			DtmUserInterfacePort port)
		{
			DbC.RequireParameterNotNull(this, mainGui);
			DbC.RequireParameterNotNull(this, port);
			DbC.RequireParameterNotNull(this, catalogClient);
			DbC.RequireParameterNotNull(this, catalogServer);
			DbC.RequireParameterNotNull(this, functionExecutionClientOCP);
			DbC.RequireParameterNotNull(this, functionExecutionServerOCP);
			DbC.RequireParameterNotNull(this, functionExecutionClientFM);
			DbC.RequireParameterNotNull(this, functionExecutionServerFM);

			_mainGui                  = mainGui;
			_controlPort              = port;
			_catalogClient            = catalogClient;
			_catalogServer            = catalogServer;
			_functionClientOCP         = functionExecutionClientOCP;
			_functionExecutionServerOCP = functionExecutionServerOCP;
			_functionClientFM          = functionExecutionClientFM;
			_functionExecutionServerFM = functionExecutionServerFM;
			_functionHandle           = null;
			_setState                 = new SetStateMethod(SetState);
			_updateTreeStructure      = new NoParamMethod(UpdateTreeStructure);
			
			_commonConfigurationChanged   = new ConfigurationChangedHandler(CommonConfigurationChanged);
			_extendedConfigurationChanged = new ConfigurationChangedHandler(ExtendedConfigurationChanged);
			
			// Both ids start undefined; a defined value means a sequence is parked and expects
			// ContinueSequence.
			_waitForClosedContextId      = CoRoutine.UndefinedRequestIdentifier;
			_waitForInitializedSequenceId = CoRoutine.UndefinedRequestIdentifier;
			_waitingForShutDown          = false;
      _MutexInitShutdown = new CoRoutineMutex("Initialization-OCP-GUI");
      // WaitOne returns true when the caller has to wait, which is why Shutdown yields on true.
      // False means the mutex was taken at once, and the assert requires exactly that here.
      bool waitSucceeded = _MutexInitShutdown.WaitOne(CoRoutine.UndefinedRequestIdentifier);
      DbC.Assert(this, waitSucceeded == false, "Could not gather _MutexInitShutdown in constructor of GuiLogic");

			// Get GUI elements
			_treeControl             = _mainGui.TreeControl;
			_docSettingsCommon       = _mainGui.DocumentSettingsCommon;
			_docSettingsExtended     = _mainGui.DocumentSettingsExtended;
			// English defaults, replaced by localized captions in InitializeLocalization.
			_docSettingsCommon.Caption   = "Common document settings";
			_docSettingsExtended.Caption = "Extended document settings";
			
			// Prepare delegates
			_itemStatusChangedMethod      = new ItemStatusChangedMethod(_treeControl.ItemStatusChanged);
			_setMainProgressMethod        = new SetMainProgressMethod(_mainGui.SetMainProgress);
			_setSubProgressMethod         = new SetSubProgressMethod(_mainGui.SetSubProgress);
			_treeItemConfigChangedMethod  = new ItemConfigChangedMethod(_treeControl.ItemConfigChanged);
			
			// Register events of the GUI elements
			_treeControl.StateImageClick        += new NodeClickEventHandler(TreeControlStateImageClicked);
			_treeControl.FocusedNodeChanged     += new FocusedNodeChangedEventHandler(FocusedTreeNodeChanged);
			_mainGui.ActionArea.SaveBtn.Click   += new System.EventHandler(SaveBtnClicked);
			_mainGui.ActionArea.CancelBtn.Click += new System.EventHandler(CancelBtnClicked);
			
			// Register events for the port
			_controlPort.PortDeactivation = new DtmUserInterfacePort.PortDeactivationCoRoutineHandler (Sequence_Shutdown);
			// The same two handlers serve both function clients. During Initialize the OCP client
			// also gets a one-shot finish handler.
			_functionClientFM.FunctionFinished   += new FunctionExecutionClient.FunctionFinishedEventHandler(FunctionClientFunctionFinished);
			_functionClientFM.Progress           += new FunctionExecutionClient.ProgressEventHandler(FunctionClientProgress);
			_functionClientOCP.FunctionFinished   += new FunctionExecutionClient.FunctionFinishedEventHandler(FunctionClientFunctionFinished);
			_functionClientOCP.Progress           += new FunctionExecutionClient.ProgressEventHandler(FunctionClientProgress);
			
			// Register events for the client interface
			_catalogClient.PrintCatalogChanged      += new OneClickPrintCatalogClient.PrintCatalogChangedEventHandler(CatalogClientPrintCatalogChanged);
			_catalogClient.StatusChanged            += new OneClickPrintCatalogClient.StatusChangedEventHandler(CatalogClientStatusChanged);
			_catalogClient.Progress                 += new OneClickPrintCatalogClient.ProgressEventHandler(CatalogClientProgress);
			_catalogClient.ConfigurationChanged     += new OneClickPrintCatalogClient.ConfigurationChangedEventHandler(CatalogClientConfigurationChanged);
			
			// Initialize the GUI states
			SetState(GuiState.Initializing);
      _SaveFileDialogTitle = string.Empty;

      // When the port is disposed, port_OnDisposed detaches the service-client handlers.
      port.OnDisposed += new CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.OnDisposedHandler(port_OnDisposed);
      _AlreadyPerformedSequence_Shutdown = false;
      _AlreadyPerformedSequence_Initialize = false;
		}

    /// <summary>
    /// Detaches every handler the constructor added to the function and catalog clients, then
    /// detaches itself. A new delegate built from the same instance and method compares equal, so
    /// -= removes the original subscription.
    /// </summary>
    private void port_OnDisposed(int blackBox)
    {
      if (!_disposed)
      {
        // Remove registered events for the client interface
        _functionClientOCP.FunctionFinished -= new FunctionExecutionClient.FunctionFinishedEventHandler(FunctionClientFunctionFinished);
        _functionClientOCP.Progress -= new FunctionExecutionClient.ProgressEventHandler(FunctionClientProgress);
        _functionClientFM.FunctionFinished -= new FunctionExecutionClient.FunctionFinishedEventHandler(FunctionClientFunctionFinished);
        _functionClientFM.Progress -= new FunctionExecutionClient.ProgressEventHandler(FunctionClientProgress);


        _catalogClient.PrintCatalogChanged -= new OneClickPrintCatalogClient.PrintCatalogChangedEventHandler(CatalogClientPrintCatalogChanged);
        _catalogClient.StatusChanged -= new OneClickPrintCatalogClient.StatusChangedEventHandler(CatalogClientStatusChanged);
        _catalogClient.Progress -= new OneClickPrintCatalogClient.ProgressEventHandler(CatalogClientProgress);
        _catalogClient.ConfigurationChanged -= new OneClickPrintCatalogClient.ConfigurationChangedEventHandler(CatalogClientConfigurationChanged);
        _disposed = true;
        _controlPort.OnDisposed -= new CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.OnDisposedHandler(port_OnDisposed);
      }
    }

		/// <summary>
		/// Localization runs first so that the captions and the dialog title are in place. Passing
		/// null starts Initialize as a new top-level sequence.
		/// </summary>
		public void Start()
		{
			InitializeLocalization();
			Sequence_Initialize(null);
		}

		private void InitializeLocalization()
		{
			IResourceManager resourceManager = _mainGui.DtmBridge.ResourceManager;
			_docSettingsCommon.Caption    = resourceManager.GetString(new LocalizedString("OneClickPrint.Gui", "Label.TitleGlobalSettings", "e236cfb2-3348-43bc-8efc-ea5dc33732c3", "Common document settings", "Label in the GUI", new object[0]));
			_docSettingsExtended.Caption  = resourceManager.GetString(new LocalizedString("OneClickPrint.Gui", "Label.TitlePrivateControl", "3b8e6bc5-534b-4545-bef5-4f91a74fcd7c", "Extended document settings", "Label in the GUI", new object[0]));
      // The dialog title is read once here; SaveBtnClicked only uses the stored string.
      _SaveFileDialogTitle = LocalizableStrings.GetString(resourceManager, LocalizableStrings.Id.DialogTitle);
		}
		/// <summary>
		/// You don't NEED the gui, but in most cases you will probably want to update the GUI. 
		/// However the Gui might be closed at the moment, which causes asynchronous calls to crash. 
		/// Therefore asynchronous calls into the GUI have to go through this function. 
		/// </summary>
		private void ExecuteInGui(string debugInfo, Delegate method, params object[] parameter)
		{
			// A call is posted only when the window handle exists and the state is not Closed.
			// Otherwise it is dropped with just a warning, so callers never learn whether it ran.
			if (_mainGui.IsHandleCreated == true)
			{
				if (_currentState != GuiState.Closed)
				{
					if (parameter != null)
					{
						// BeginInvoke queues the call on the GUI thread and returns without
						// waiting for it.
						_mainGui.DtmBridge.DtmUserInterface.SynchronizeInvoke.BeginInvoke(method, parameter);
					}
					else
					{
						// A null array is replaced by an empty one. With params, a call without
						// extra arguments already passes an empty array.
						_mainGui.DtmBridge.DtmUserInterface.SynchronizeInvoke.BeginInvoke(method, new object[] { });
					}
				}
				else
				{
					Log.Warn(this, "Cannot execute a method in GuiState.Closed: " + debugInfo);
				}
			}
			else
			{
				Log.Warn(this, "Cannot execute a method without GUI handle: " + debugInfo);
			}
		}

		

		#region State Control
		
		 
    /// <summary>
    /// Handle a state change
    /// </summary>
    /// <param name="newState">The state to switch to</param>
		private void SetState(GuiState newState)
		{
			_currentState = newState;
			
			if (_currentState != GuiState.Closed)
			{
				// Closed is the only state that does not update the appearance.
				_mainGui.UpdateAppearance(_currentState);
			}
			
			// Reaching Ready while a shutdown is parked resumes the Shutdown sequence. After
			// initialization ends it continues from position 3; after a cancelled print it
			// continues from position 4.
			if ((_currentState == GuiState.Ready) && _waitingForShutDown)
			{				
				DbC.Assert(this, _waitForClosedContextId != CoRoutine.UndefinedRequestIdentifier, "_waitForClosedContextId should not be undefined");
				CoRoutine.ContinueSequence(_waitForClosedContextId);
			}
		}

		#endregion State Control

		#region Update GUI

		/// <summary>
		/// Update the tree structure of the gui (this is required after a new initialization)
		/// </summary>
		private void UpdateTreeStructure()
		{
      // CatalogClientPrintCatalogChanged sets _currentRoot before it posts this method.
      DbC.RequireMemberNotNull(this, _currentRoot);

			_treeControl.UpdateTreeStructure(_currentRoot);

			// Calls the focus handler by hand with the tree's current focus, so both settings
			// panels are rebuilt for the new tree. The old node is passed as null because the
			// handler reads only the new one.
			this.FocusedTreeNodeChanged(this,
				new FocusedNodeChangedEventArgs(null, _treeControl.FocusedNode));
		}

		#endregion Update GUI

		#region Print Sequences
				
		/// <summary>
		///Save the current document to the given path
		/// </summary>
		private void SavePdf(string path)
		{
			// Printing is set first, so catalog-change events are ignored from here on while
			// function and catalog progress are shown.
			SetState(GuiState.Printing);
			// Update current selected node
			if (_docSettingsExtended.ConfigurationControl != null)
			{
				// The title page control is asked to report its current values before the save
				// starts.
				IOneClickPrintItemControlAccess control = _docSettingsExtended.ConfigurationControl as IOneClickPrintItemControlAccess;
			
				DbC.Assert(this, control != null, "SavePdf: configuration control doesn't implement IOneClickPrintItemControlAccess");
			
				control.OnConfigurationChanged();
			}
			
			// SavePdf returns as soon as the sequence has started. The state returns to Ready in
			// FunctionClientFunctionFinished when SavePDF finishes.
			Sequence_Save(null, path);
		}
		
		/// <summary>
		/// Initialize the catalog,... 
		/// </summary>
    private void Sequence_Initialize(SequenceContext context)
    {
      // Every starter follows this pattern. A null context starts a fresh sequence, and a disposed
      // context cannot be reused. The proxy is registered as the function to run, and the
      // arguments travel in an object array that the proxy unpacks on every start and resume.
      if (context == null) context = new SequenceContext();
      if (context.IsDisposed()) throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
      context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_Initialize_Proxy_9e1e594f);
      object[] parameters = new object[] { };
	  	CoRoutine.ExecuteSequence(context, parameters);
    }
	
		/// <summary>
		/// Each wait calls WaitForResponse(n) with the position to resume at. If it returns true,
		/// break leaves the do-while and the locals are pushed onto the context; on resume they are
		/// popped at the top. Positions: 1 thread switch done, 2 released by Shutdown, 3 Initialize
		/// function answered, 4 catalog opened, 5 Initialize function finished, 6 nested Shutdown
		/// done.
		/// </summary>
		[SynchronousExecutionAllowed]
		private void Sequence_Initialize_Impl_9e1e594f(SequenceContext context)
		{
			bool alreadyShutDown = default(bool);
			bool shutdownPending = default(bool);
			bool notWaitingForShutDown = default(bool);
			bool initializeSucceeded = default(bool);
			FunctionExecutionClientData.InvokeFunctionResponse functionResponse = default(FunctionExecutionClientData.InvokeFunctionResponse);
			OneClickPrintCatalogClientData.OpenCatalogResponse catalogResponse = default(OneClickPrintCatalogClientData.OpenCatalogResponse);
			bool mustWaitForFunctionFinished = default(bool);
			bool deactivationPending = default(bool);
			int position = context.ExecutionPosition;
			if (position < 0) throw new ExecutionNotStartedException();
			context.ExecutionState = SequenceContext.SequenceExecutionState.Active;
			if (position != 0)
			{
				// Popped in the reverse of the push order used at the end of the method.
				deactivationPending = (bool)context.PopObject(); mustWaitForFunctionFinished = (bool)context.PopObject(); catalogResponse = (OneClickPrintCatalogClientData.OpenCatalogResponse)context.PopObject(); functionResponse = (FunctionExecutionClientData.InvokeFunctionResponse)context.PopObject(); initializeSucceeded = (bool)context.PopObject(); notWaitingForShutDown = (bool)context.PopObject(); shutdownPending = (bool)context.PopObject(); alreadyShutDown = (bool)context.PopObject(); 
			}
			// Only six resume positions exist; a higher one means the sequence has already run to
			// its end.
			if (position > 6) throw new ExecutionFinishedException();

			do
			{
				if (position <= 1)
				{
					if (position == 0)
					{
						// All later steps run on the CoDIA thread. The child sequence reports its
						// result in context.ExecutionResult.
						_controlPort.Sequence_SwitchToCoDIAThread(context.NewChild());
						context.Yield();
						if (context.WaitForResponse(1)) break;
						context.BreakAfterYield = true;
					}

					DbC.Assert(this, context.ExecutionResult.IsSuccessful(), "Sequence_Initialize: switch to CoDIA thread failed");
					// A shutdown that ran before this point wins: initialization only marks itself
					// done and frees the mutex, starting no function.
					alreadyShutDown = _AlreadyPerformedSequence_Shutdown;
					if (alreadyShutDown)
					{
						_AlreadyPerformedSequence_Initialize = true;
						_MutexInitShutdown.ReleaseMutex();
						context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
						return;
					}

					// A defined _waitForClosedContextId means a Shutdown sequence has passed its
					// mutex wait and registered itself.
					shutdownPending = _waitForClosedContextId != CoRoutine.UndefinedRequestIdentifier;
					if (shutdownPending)
					{
						// If Shutdown is not yet waiting for initialization, this sequence parks
						// under _waitForInitializedSequenceId until Shutdown resumes it. In both
						// cases it then resumes Shutdown at position 2 without starting any
						// function.
						notWaitingForShutDown = !_waitingForShutDown;
						if (notWaitingForShutDown)
						{
							_waitForInitializedSequenceId = context.RequestIdentifier;
							context.Yield();
							if (context.WaitForResponse(2)) break;
							context.BreakAfterYield = true;
						}
						position = 2;
					}
					else
					{
						// The one-shot handler is attached before the request, so a finish
						// notification that comes early is not lost.
						_functionClientOCP.FunctionFinished += new FunctionExecutionClient.FunctionFinishedEventHandler(_functionClientOCP_FunctionFinished);
						// Passing this sequence's request id lets the server response resume it at
						// position 3.
						_functionExecutionServerOCP.InvokeFunctionRequest(context.RequestIdentifier, new FunctionIdentifier("Initialize", 0, null ,null));
						context.Yield();
						if (context.WaitForResponse(3)) break;
						context.BreakAfterYield = true;
						position = 3;
					}
				}

				if (position == 2)
				{
					// Hands control back to the parked Shutdown sequence. Execution then falls
					// through to the final block, which releases the mutex.
					CoRoutine.ContinueSequence(_waitForClosedContextId);
				}

				if (position == 3)
				{
					// On failure no function handle is stored, the state goes straight to Ready
					// and the catalog is never opened. The final block still releases the mutex.
					initializeSucceeded = context.ExecutionResult.IsSuccessful();
					if (initializeSucceeded)
					{
						functionResponse = context.ExecutionResult.Result as FunctionExecutionClientData.InvokeFunctionResponse;
						DbC.Assert(this, functionResponse != null, "Sequence_Initialize: InvokeFunctionResponse shouldn't be a null reference");
						// Storing the handle lets progress and finish events for this function
						// pass the handle filter.
						_functionHandle = functionResponse.FunctionHandle;
						_FunctionInitializeHasBeenCalled = true;
						_catalogServer.OpenCatalogRequest(context.RequestIdentifier);
						context.Yield();
						if (context.WaitForResponse(4)) break;
						context.BreakAfterYield = true;
						position = 4;
					}
					else
					{
						Log.Error(this, "Cannot initialize OCP GUI with function \"Initialize\"", context.ExecutionResult.Result.ResponseCode);
						SetState(GuiState.Ready);
					}
				}

				if (position == 4)
				{
					DbC.Assert(this, context.ExecutionResult.IsSuccessful(), "Sequence_Initialize: OpenCatalogRequest not successful");
					catalogResponse = context.ExecutionResult.Result as OneClickPrintCatalogClientData.OpenCatalogResponse;
					DbC.Assert(this, catalogResponse != null, "Sequence_Initialize: catalogResponse shouldn't be a null reference");
					// From here the catalog events are accepted, since the handlers filter them by
					// this handle.
					_catalogHandle = catalogResponse.Handle;
					_CatalogIsOpen = true;
					DbC.Ensure(this, _functionHandle != null, "Sequence_Initialize: _functionHandle shouldn't be a null reference");
					DbC.Ensure(this, _catalogHandle != null, "Sequence_Initialize: _functionHandle shouldn't be a null reference");
					// Skips the wait when _functionClientOCP_FunctionFinished already fired while
					// the catalog was opening.
					mustWaitForFunctionFinished = !_FunctionFinishedNotificationForInitializeReceived;
					if (mustWaitForFunctionFinished)
					{
						_waitForInitializeFunctionFinished.Sequence_WaitOneMultithread(context.NewChild());
						context.Yield();
						if (context.WaitForResponse(5)) break;
						context.BreakAfterYield = true;
					}
				}

				if (position <= 5)
				{
					// Reached from positions 2 to 5. The mutex the constructor took is released
					// here, which lets a waiting Shutdown proceed.
					_AlreadyPerformedSequence_Initialize = true;
					_MutexInitShutdown.ReleaseMutex();
					// A deactivation that arrived during initialization is carried out here as a
					// nested Shutdown, which resumes the deactivating request when it is done.
					deactivationPending = _controlPort.WaitPortDeactivateRequestId != CoRoutine.UndefinedRequestIdentifier;
					if (deactivationPending)
					{
						Sequence_Shutdown(context.NewChild(), _controlPort.WaitPortDeactivateRequestId);
						context.Yield();
						if (context.WaitForResponse(6)) break;
						context.BreakAfterYield = true;
					}
				}

				context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
				return;
			} while (false);

			// Pushed in this order and popped in reverse at the top on resume.
			context.PushObject(alreadyShutDown);
			context.PushObject(shutdownPending);
			context.PushObject(notWaitingForShutDown);
			context.PushObject(initializeSucceeded);
			context.PushObject(functionResponse);
			context.PushObject(catalogResponse);
			context.PushObject(mustWaitForFunctionFinished);
			context.PushObject(deactivationPending);
		}
		/// <summary>
		/// Unpacks the argument array and runs the body; Initialize takes no arguments.
		/// </summary>
		[SequenceImplementationFound(SequenceSynchronizationType.Multithread)]
		[SynchronousExecutionAllowed]
		private void Sequence_Initialize_Proxy_9e1e594f(SequenceContext context)
		{
			object[] argument = (object[])context.SequenceParameters;
			Sequence_Initialize_Impl_9e1e594f(context);
		}
	
		/// <summary>
		/// Shutdown the gui,...
		/// </summary>
		/// <param name="callingSequenceRequestId">Request id of the sequence that initiated the shutdown (will be continued after shutdown)</param>
    private void Sequence_Shutdown(SequenceContext context, int callingSequenceRequestId)
    {
      // The request id is boxed into the argument array. Before suspending, the Impl writes it
      // back so the proxy can pass it again on resume.
      if (context == null) context = new SequenceContext();
      if (context.IsDisposed()) throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
      context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_Shutdown_Proxy_226e8523);
      object[] parameters = new object[] { callingSequenceRequestId };
	  	CoRoutine.ExecuteSequence(context, parameters);
    }
	
		/// <summary>
		/// Resume positions: 1 mutex acquired, 2 on the CoDIA thread, 3 initialization ended, 4
		/// cancelled print ended, 5 Close function answered, 6 catalog closed, 7 Close function
		/// finished. Positions 3 and 4 are resumed from SetState; position 7 is resumed from
		/// FunctionClientFunctionFinished.
		/// </summary>
		[SynchronousExecutionAllowed]
		private void Sequence_Shutdown_Impl_226e8523(SequenceContext context, int callingSequenceRequestId)
		{
			bool mustWaitForMutex = default(bool);
			bool notInitialized = default(bool);
			bool notWaitingForShutDown = default(bool);
			GuiState stateAtShutdown = default(GuiState);
			bool initializationWaiting = default(bool);
			bool functionInitialized = default(bool);
			FunctionExecutionClientData.InvokeFunctionResponse closeResponse = default(FunctionExecutionClientData.InvokeFunctionResponse);
			bool catalogOpen = default(bool);
			bool waitForFunctionClosed = default(bool);
			int position = context.ExecutionPosition;
			if (position < 0) throw new ExecutionNotStartedException();
			context.ExecutionState = SequenceContext.SequenceExecutionState.Active;
			if (position != 0)
			{
				waitForFunctionClosed = (bool)context.PopObject(); catalogOpen = (bool)context.PopObject(); closeResponse = (FunctionExecutionClientData.InvokeFunctionResponse)context.PopObject(); functionInitialized = (bool)context.PopObject(); initializationWaiting = (bool)context.PopObject(); stateAtShutdown = (GuiState)context.PopObject(); notWaitingForShutDown = (bool)context.PopObject(); notInitialized = (bool)context.PopObject(); mustWaitForMutex = (bool)context.PopObject(); 
			}
			if (position > 7) throw new ExecutionFinishedException();

			do
			{
				if (position <= 1)
				{
					if (position == 0)
					{
						// When WaitOne returns true the sequence suspends and resumes at position
						// 1.
						mustWaitForMutex = _MutexInitShutdown.WaitOne(context.RequestIdentifier);
						if (mustWaitForMutex)
						{
							context.Yield();
							if (context.WaitForResponse(1)) break;
							context.BreakAfterYield = true;
						}
					}

					// Without a completed initialization there is nothing to close, so the caller
					// is resumed at once and the mutex is released.
					notInitialized = !_AlreadyPerformedSequence_Initialize;
					if (notInitialized)
					{
						_AlreadyPerformedSequence_Shutdown = true;
						DbC.Assert(this, callingSequenceRequestId != CoRoutine.UndefinedRequestIdentifier, "callingSequenceRequestId should not be undefined");
						CoRoutine.ContinueSequence(callingSequenceRequestId);
						_MutexInitShutdown.ReleaseMutex();
						context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
						return;
					}

					// A shutdown is already under way. This sequence only marks completion and
					// frees the mutex; it does not resume its own caller.
					notWaitingForShutDown = !_waitingForShutDown;
					if (!notWaitingForShutDown)
					{
						_AlreadyPerformedSequence_Shutdown = true;
						_MutexInitShutdown.ReleaseMutex();
						context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
						return;
					}

					// Registered before the thread switch, so Initialize, SetState and
					// FunctionClientFunctionFinished can find and resume this sequence.
					_waitForClosedContextId = context.RequestIdentifier;
					_controlPort.Sequence_SwitchToCoDIAThread(context.NewChild());
					context.Yield();
					if (context.WaitForResponse(2)) break;
					context.BreakAfterYield = true;
					position = 2;
				}

				if (position == 2)
				{
					DbC.Assert(this, context.ExecutionResult.IsSuccessful(), "Sequence_Shutdown: switch to CoDIA thread failed");
					// Initializing and Printing have to run to their end first; in Ready the
					// sequence goes straight on to closing.
					stateAtShutdown = _currentState;
					if (stateAtShutdown == GuiState.Initializing)
					{
						// With _waitingForShutDown set, SetState(Ready) resumes this sequence.
						_waitingForShutDown = true;
						initializationWaiting = _waitForInitializedSequenceId != CoRoutine.UndefinedRequestIdentifier;
						if (initializationWaiting)
						{
							// The released Initialize in turn resumes this sequence, which then
							// continues at position 3.
							CoRoutine.ContinueSequence(_waitForInitializedSequenceId);
						}

						context.Yield();
						if (context.WaitForResponse(3)) break;
						context.BreakAfterYield = true;
					}
					else if (stateAtShutdown == GuiState.Printing)
					{
						_waitingForShutDown = true;
						// Cancel runs as its own sequence. This one resumes at position 4 when the
						// print function's finish switches the state to Ready.
						Sequence_Cancel(null);
						context.Yield();
						if (context.WaitForResponse(4)) break;
						context.BreakAfterYield = true;
						position = 4;
					}
				}

				if (position == 4)
				{
					DbC.Assert(this, context.ExecutionResult.IsSuccessful(), "Sequence_Shutdown: Sequence_Cancel call failed");
				}

				if (position <= 4)
				{
					// From ShutDown on, progress events are ignored and only the finish of the
					// current function is acted upon.
					SetState(GuiState.ShutDown);
					functionInitialized = _FunctionInitializeHasBeenCalled;
					if (functionInitialized)
					{
						// Close is sent only if Initialize produced a handle. Otherwise the
						// shutdown markers are cleared here, because the sequence will not wait
						// for a finish event.
						_functionExecutionServerOCP.InvokeFunctionRequest(context.RequestIdentifier, new FunctionIdentifier("Close", 0, null ,null));
						context.Yield();
						if (context.WaitForResponse(5)) break;
						context.BreakAfterYield = true;
						position = 5;
					}
					else
					{
						_waitingForShutDown = false;
						_waitForClosedContextId = CoRoutine.UndefinedRequestIdentifier;
					}
				}

				if (position == 5)
				{
					DbC.Assert(this, context.ExecutionResult.IsSuccessful(), "Sequence_Shutdown: InvokeFunctionRequest(Close) not successful");
					closeResponse = context.ExecutionResult.Result as FunctionExecutionClientData.InvokeFunctionResponse;
					DbC.Assert(this, closeResponse != null, "Sequence_Shutdown: InvokeFunctionResponse shouldn't be a null reference");
					// With the Close function's handle stored, FunctionClientFunctionFinished
					// resumes this sequence only when that function finishes.
					_functionHandle = closeResponse.FunctionHandle;
				}

				if (position <= 5)
				{
					catalogOpen = _CatalogIsOpen;
					if (catalogOpen)
					{
						// Closes the catalog opened during Initialize; the answer resumes the
						// sequence at position 6.
						_catalogServer.CloseCatalogRequest(context.RequestIdentifier, _catalogHandle);
						context.Yield();
						if (context.WaitForResponse(6)) break;
						context.BreakAfterYield = true;
						position = 6;
					}
				}

				if (position == 6)
				{
					DbC.Assert(this, context.ExecutionResult.IsSuccessful(), "Sequence_Shutdown: CloseCatalogRequest not successful");
				}

				if (position <= 6)
				{
					// After Close was invoked, the sequence waits at position 7 for the function's
					// finish. FunctionClientFunctionFinished delivers it through
					// _waitForClosedContextId.
					waitForFunctionClosed = _FunctionInitializeHasBeenCalled;
					if (waitForFunctionClosed)
					{
						context.Yield();
						if (context.WaitForResponse(7)) break;
						context.BreakAfterYield = true;
					}
				}

				// In Closed, ExecuteInGui posts nothing more. Then the deactivating caller resumes
				// and the mutex is freed.
				SetState(GuiState.Closed);
				DbC.Assert(this, callingSequenceRequestId != CoRoutine.UndefinedRequestIdentifier, "callingSequenceRequestId should not be undefined");
				CoRoutine.ContinueSequence(callingSequenceRequestId);
				_AlreadyPerformedSequence_Shutdown = true;
				_MutexInitShutdown.ReleaseMutex();
				context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
				return;
			} while (false);

			context.PushObject(mustWaitForMutex);
			context.PushObject(notInitialized);
			context.PushObject(notWaitingForShutDown);
			context.PushObject(stateAtShutdown);
			context.PushObject(initializationWaiting);
			context.PushObject(functionInitialized);
			context.PushObject(closeResponse);
			context.PushObject(catalogOpen);
			context.PushObject(waitForFunctionClosed);
			((object[])context.SequenceParameters)[0] = callingSequenceRequestId;
		}
		[SequenceImplementationFound(SequenceSynchronizationType.Multithread)]
		[SynchronousExecutionAllowed]
		private void Sequence_Shutdown_Proxy_226e8523(SequenceContext context)
		{
			object[] argument = (object[])context.SequenceParameters;
			// Unpacks the calling request id and passes it to the body.
			Sequence_Shutdown_Impl_226e8523(context, (int)argument[0]);
		}
	
    private void Sequence_Save(SequenceContext context, string path)
    {
      if (context == null) context = new SequenceContext();
      if (context.IsDisposed()) throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
      context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_Save_Proxy_4aa1e310);
      // The target path is the single argument; the Impl writes it back before suspending so
      // resumes get it again.
      object[] parameters = new object[] { path };
	  	CoRoutine.ExecuteSequence(context, parameters);
    }
	
		/// <summary>
		/// Three steps, each resumed at the next position. It switches to the CoDIA thread, resets
		/// the status of every item in the current tree, then invokes SavePDF on the FM server with
		/// the chosen path.
		/// </summary>
		private void Sequence_Save_Impl_4aa1e310(SequenceContext context, string path)
		{
			SavePDFParameters saveParameters = default(SavePDFParameters);
			FunctionExecutionClientData.InvokeFunctionResponse saveResponse = default(FunctionExecutionClientData.InvokeFunctionResponse);
			int position = context.ExecutionPosition;
			if (position < 0) throw new ExecutionNotStartedException();
			context.ExecutionState = SequenceContext.SequenceExecutionState.Active;
			if (position != 0)
			{
				saveResponse = (FunctionExecutionClientData.InvokeFunctionResponse)context.PopObject(); saveParameters = (SavePDFParameters)context.PopObject(); 
			}
			if (position > 3) throw new ExecutionFinishedException();

			do
			{
				if (position == 0)
				{
					_controlPort.Sequence_SwitchToCoDIAThread(context.NewChild());
					context.Yield();
					if (context.WaitForResponse(1)) break;
					context.BreakAfterYield = true;
				}

				if (position <= 1)
				{
					DbC.Assert(this, context.ExecutionResult.IsSuccessful(), "Sequence_Save: switch to CoDIA thread failed");
					// Runs as a child sequence, so this one resumes at position 2 only after all
					// reset requests are answered.
					Sequence_ResetStatus(context.NewChild());
					context.Yield();
					if (context.WaitForResponse(2)) break;
					context.BreakAfterYield = true;
				}

				if (position <= 2)
				{
					saveParameters = new SavePDFParameters(path);
					// The request id resumes this sequence at position 3 with the server's
					// response.
					_functionExecutionServerFM.InvokeFunctionRequest(context.RequestIdentifier, new FunctionIdentifier("SavePDF", 0, null ,null), saveParameters);
					context.Yield();
					if (context.WaitForResponse(3)) break;
					context.BreakAfterYield = true;
				}

				DbC.Assert(this, context.ExecutionResult.IsSuccessful(), "Sequence_Save: InvokeFunctionRequest(SavePDF) not successful");
				saveResponse = context.ExecutionResult.Result as FunctionExecutionClientData.InvokeFunctionResponse;
				DbC.Assert(this, saveResponse != null, "Sequence_Save: InvokeFunctionResponse shouldn't be a null reference");
				// The SavePDF handle becomes the one that progress, finish and cancel refer to.
				// The state returns to Ready only when its finish event arrives.
				_functionHandle = saveResponse.FunctionHandle;
				DbC.Ensure(this, _functionHandle != null, "Sequence_Save: _functionHandle shouldn't be a null reference");
				context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
				return;
			} while (false);

			context.PushObject(saveParameters);
			context.PushObject(saveResponse);
			((object[])context.SequenceParameters)[0] = path;
		}
	
		[SequenceImplementationFound(SequenceSynchronizationType.Multithread)]
		private void Sequence_Save_Proxy_4aa1e310(SequenceContext context)
		{
			object[] argument = (object[])context.SequenceParameters;
			Sequence_Save_Impl_4aa1e310(context, (string)argument[0]);
		}
	
    private void Sequence_ResetStatus(SequenceContext context)
    {
      if (context == null) context = new SequenceContext();
      if (context.IsDisposed()) throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
      context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_ResetStatus_Proxy_1b7e3f1d);
      object[] parameters = new object[] { };
	  	CoRoutine.ExecuteSequence(context, parameters);
    }
	
		/// <summary>
		/// Sends one ResetStatusRequest per id in pre-order and waits for each answer before
		/// sending the next. On resume the saved index is advanced past the id just answered.
		/// Example: a root with two leaf children gives three ids, so the sequence suspends three
		/// times.
		/// </summary>
		[SynchronousExecutionAllowed]
		private void Sequence_ResetStatus_Impl_1b7e3f1d(SequenceContext context)
		{
			PrintItemIdentifier[] ids = default(PrintItemIdentifier[]);
			int index = default(int);
			bool hasMoreIds = default(bool);
			int position = context.ExecutionPosition;
			if (position < 0) throw new ExecutionNotStartedException();
			context.ExecutionState = SequenceContext.SequenceExecutionState.Active;
			if (position != 0)
			{
				hasMoreIds = (bool)context.PopObject(); index = (int)context.PopObject(); ids = (PrintItemIdentifier[])context.PopObject(); 
			}
			if (position > 1) throw new ExecutionFinishedException();

			if (position == 0)
			{
				// GetIds returns at least the root's id. It needs _currentRoot, which is set only
				// once a catalog change has arrived.
				ids = GetIds(_currentRoot);
				index = 0;
			}
			else
			{
				index++;
			}

			hasMoreIds = index < ids.Length;
			while (hasMoreIds)
			{
				_catalogServer.ResetStatusRequest(context.RequestIdentifier, _catalogHandle, ids[index]);
				context.Yield();
				if (context.WaitForResponse(1))
				{
					context.PushObject(ids);
					context.PushObject(index);
					context.PushObject(hasMoreIds);
					return;
				}
				context.BreakAfterYield = true;

				index++;
				hasMoreIds = index < ids.Length;
			}

			context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
		}
	
		[SequenceImplementationFound]
		[SynchronousExecutionAllowed]
		private void Sequence_ResetStatus_Proxy_1b7e3f1d(SequenceContext context)
		{
			object[] argument = (object[])context.SequenceParameters;
			Sequence_ResetStatus_Impl_1b7e3f1d(context);
		}
	
		
		/// <summary>
		/// Searches recursively for id's
		/// </summary>
		private PrintItemIdentifier[] GetIds(OneClickPrintItem item)
		{
			// Collects ids in pre-order. Example: for root R with child A (whose child is A1) and
			// child B, the result is [R, A, A1, B]. Each child's array is appended by copying both
			// parts into a new array of the combined length.
			DbC.RequireParameterNotNull(this, item);

			PrintItemIdentifier[] identifier = new PrintItemIdentifier[]{ item.PrintItemId };
			
			foreach (OneClickPrintItem child in item.Children)
			{
				PrintItemIdentifier[] helper = this.GetIds(child);
				
				PrintItemIdentifier[] temp = identifier;
				
				identifier = new PrintItemIdentifier[temp.Length + helper.Length];
				
				temp.CopyTo(identifier, 0);
				helper.CopyTo(identifier, temp.Length);
			}

			return identifier;
		}
		#endregion Print Sequences
		/// <summary>
		/// Cancels the running function
		/// </summary>
    private void Sequence_Cancel(SequenceContext context)
    {
      if (context == null) context = new SequenceContext();
      if (context.IsDisposed()) throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
      context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_Cancel_Proxy_03a9993e);
      object[] parameters = new object[] { };
	  	CoRoutine.ExecuteSequence(context, parameters);
    }
	
		/// <summary>
		/// Resume positions: 1 on the CoDIA thread, 2 CancelRequest answered. The request targets
		/// _functionHandle on the FM server.
		/// </summary>
		private void Sequence_Cancel_Impl_03a9993e(SequenceContext context)
		{
			bool notCanceling = default(bool);
			bool cancelFailed = default(bool);
			int position = context.ExecutionPosition;
			if (position < 0) throw new ExecutionNotStartedException();
			context.ExecutionState = SequenceContext.SequenceExecutionState.Active;
			if (position != 0)
			{
				cancelFailed = (bool)context.PopObject(); notCanceling = (bool)context.PopObject(); 
			}
			if (position > 2) throw new ExecutionFinishedException();

			do
			{
				if (position <= 1)
				{
					if (position == 0)
					{
						_controlPort.Sequence_SwitchToCoDIAThread(context.NewChild());
						context.Yield();
						if (context.WaitForResponse(1)) break;
						context.BreakAfterYield = true;
					}

					DbC.Assert(this, context.ExecutionResult.IsSuccessful(), "Sequence_Cancel: switch to CoDIA thread failed");
					// If a cancel is already outstanding, this sequence ends at once without
					// sending a second request.
					notCanceling = !_canceling;
					if (!notCanceling)
					{
						context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
						return;
					}

					_canceling = true;
					_functionExecutionServerFM.CancelRequest(context.RequestIdentifier, _functionHandle);
					context.Yield();
					if (context.WaitForResponse(2)) break;
					context.BreakAfterYield = true;
				}

				// A failed cancel is only logged. _canceling is cleared either way, so a later
				// cancel can be sent.
				cancelFailed = !context.ExecutionResult.IsSuccessful();
				if (cancelFailed)
				{
					Log.Error(this, "Sequence_Cancel: CancelRequest not successful.", context.ExecutionResult.Result.ResponseCode);
				}
			
				_canceling = false;
			
				context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
				return;
			} while (false);

			context.PushObject(notCanceling);
			context.PushObject(cancelFailed);
		}
	
		[SequenceImplementationFound(SequenceSynchronizationType.Multithread)]
		private void Sequence_Cancel_Proxy_03a9993e(SequenceContext context)
		{
			object[] argument = (object[])context.SequenceParameters;
			Sequence_Cancel_Impl_03a9993e(context);
		}
	
    private void Sequence_FunctionFinished(SequenceContext context)
    {
      if (context == null) context = new SequenceContext();
      if (context.IsDisposed()) throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
      context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_FunctionFinished_Proxy_762ac99b);
      object[] parameters = new object[] { };
	  	CoRoutine.ExecuteSequence(context, parameters);
    }
	
		/// <summary>
		/// Clears _canceling on the CoDIA thread after any function finish, so a pending cancel
		/// flag never outlives the function it targeted.
		/// </summary>
		private void Sequence_FunctionFinished_Impl_762ac99b(SequenceContext context)
		{
			bool wasCanceling = default(bool);
			int position = context.ExecutionPosition;
			if (position < 0) throw new ExecutionNotStartedException();
			context.ExecutionState = SequenceContext.SequenceExecutionState.Active;
			if (position != 0) wasCanceling = (bool)context.PopObject();
			if (position > 1) throw new ExecutionFinishedException();

			if (position == 0)
			{
				_controlPort.Sequence_SwitchToCoDIAThread(context.NewChild());
				context.Yield();
				if (context.WaitForResponse(1))
				{
					context.PushObject(wasCanceling);
					return;
				}
				context.BreakAfterYield = true;
			}

			DbC.Assert(this, context.ExecutionResult.IsSuccessful(), "Sequence_FunctionFinished: switch to CoDIA thread failed");
			wasCanceling = _canceling;
			if (wasCanceling)
			{
				_canceling = false;
			}
			
			context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
		}
	
		[SequenceImplementationFound(SequenceSynchronizationType.Multithread)]
		private void Sequence_FunctionFinished_Proxy_762ac99b(SequenceContext context)
		{
			object[] argument = (object[])context.SequenceParameters;
			Sequence_FunctionFinished_Impl_762ac99b(context);
		}
	
		/// <summary>
		/// Propagates the configuration change to the catalog
		/// </summary>
		/// <param name="id">Print item id</param>
		/// <param name="config">Configuration</param>
    private void Sequence_ConfigChanged(SequenceContext context, PrintItemIdentifier id, OneClickPrintConfiguration config)
    {
      if (context == null) context = new SequenceContext();
      if (context.IsDisposed()) throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
      context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_ConfigChanged_Proxy_a8e76fca);
      object[] parameters = new object[] { id, config };
	  	CoRoutine.ExecuteSequence(context, parameters);
    }
	
		/// <summary>
		/// Sends one item's new configuration to the catalog. A rejection is only logged as a
		/// warning, and nothing in the GUI is rolled back here.
		/// </summary>
		private void Sequence_ConfigChanged_Impl_a8e76fca(SequenceContext context, PrintItemIdentifier id, OneClickPrintConfiguration config)
		{
			bool applyFailed = default(bool);
			int position = context.ExecutionPosition;
			if (position < 0) throw new ExecutionNotStartedException();
			context.ExecutionState = SequenceContext.SequenceExecutionState.Active;
			if (position != 0) applyFailed = (bool)context.PopObject();
			if (position > 2) throw new ExecutionFinishedException();

			do
			{
				if (position <= 1)
				{
					if (position == 0)
					{
						_controlPort.Sequence_SwitchToCoDIAThread(context.NewChild());
						context.Yield();
						if (context.WaitForResponse(1)) break;
						context.BreakAfterYield = true;
					}

					DbC.Assert(this, context.ExecutionResult.IsSuccessful(), "Sequence_ConfigChanged: switch to CoDIA thread failed");
					_catalogServer.ApplyConfigurationRequest(context.RequestIdentifier, _catalogHandle, id, config);
					context.Yield();
					if (context.WaitForResponse(2)) break;
					context.BreakAfterYield = true;
				}

				applyFailed = !context.ExecutionResult.IsSuccessful();
				if (applyFailed)
				{
					Log.Warn(this, "Sequence_ConfigChanged: ApplyConfigurationRequest not successful", context.ExecutionResult.Result.ResponseCode);
				}
				
				context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
				return;
			} while (false);

			context.PushObject(applyFailed);
			((object[])context.SequenceParameters)[0] = id;
			((object[])context.SequenceParameters)[1] = config;
		}
	
		[SequenceImplementationFound(SequenceSynchronizationType.Multithread)]
		private void Sequence_ConfigChanged_Proxy_a8e76fca(SequenceContext context)
		{
			object[] argument = (object[])context.SequenceParameters;
			Sequence_ConfigChanged_Impl_a8e76fca(context, (PrintItemIdentifier)argument[0], (OneClickPrintConfiguration)argument[1]);
		}
	
		#region Gui event handlers

		/// <summary>
		/// A function is finished
		/// </summary>
		/// <param name="result">Return value of the function</param>
		/// <param name="functionHandle">Handle of the finished function (to identify it)</param>
		/// <param name="functionResult">Result of the function (not needed)</param>
		private void FunctionClientFunctionFinished(CoDIAException result, FunctionInstanceHandle functionHandle, FunctionResult functionResult)
		{
			// Finish events from both function clients land here, and only the function in
			// _functionHandle counts. While Initializing or Printing its finish switches to Ready,
			// which may resume a parked shutdown; while ShutDown it resumes the Shutdown sequence
			// with the result.
			DbC.RequireParameterNotNull(this, functionHandle);
			DbC.RequireMemberNotNull(this, _functionHandle);

			switch (_currentState) 
			{
                case GuiState.Initializing:	
					if (_functionHandle.Equals(functionHandle))
					{
						SetState(GuiState.Ready);
					}
					
					break;
				case GuiState.Ready:		
					break;
				case GuiState.Printing:	
					if (_functionHandle.Equals(functionHandle))
					{
						SetState(GuiState.Ready);
					}
					
					break;
				case GuiState.ShutDown:	
					if (_functionHandle.Equals(functionHandle))
					{
						DbC.Assert(this, (_waitForClosedContextId != CoRoutine.UndefinedRequestIdentifier), "_waitForClosedContextId should not be undefined");
						CoRoutine.ContinueSequence(_waitForClosedContextId, result);
					}
				
					break;
				case GuiState.Closed:		
					break;
				default:
					DbC.Fail(this, "Unknown GuiState: " + _currentState.ToString());
					break;
			}

			// Runs for every finish, whether or not the handle matches, and in every state.
			Sequence_FunctionFinished(null);
		}
				
		/// <summary>
		/// Print catalog changed
		/// </summary>
		/// <param name="handle">Catalog handle</param>
		/// <param name="catalog">New catalog</param>
		private void CatalogClientPrintCatalogChanged(OneClickPrintCatalogHandle handle, OneClickPrintCatalog catalog)
		{
			DbC.RequireParameterNotNull(this, catalog);
			DbC.RequireParameterNotNull(this, catalog.RootPrintItem);
			DbC.RequireMemberNotNull(this, _catalogHandle);

			// A new catalog is taken only while Initializing or Ready. During printing or later it
			// is logged and dropped, and the tree stays as it was.
			switch (_currentState) 
			{
                case GuiState.Initializing:
				case GuiState.Ready:		
					if (_catalogHandle.Equals(handle))
					{
						// Only the first entry of RootPrintItem becomes the tree root.
						// _currentRoot is set before posting, so UpdateTreeStructure and
						// Sequence_ResetStatus see the new root.
						_currentRoot = (OneClickPrintItem) (catalog.RootPrintItem[0]);
					
						ExecuteInGui("UpdateTreeStructure", _updateTreeStructure);
					}
					
					break;
				case GuiState.Printing:		
				case GuiState.ShutDown:		
				case GuiState.Closed:		
					Log.Error(this, "Ignore PrintCatalogChange in state " + _currentState.ToString());
					break;
				default:
					DbC.Fail(this, "Unknown GuiState: " + _currentState.ToString());
					break;
			}
		}

		/// <summary>
		/// Status of a print item changed
		/// </summary>
		/// <param name="handle">Catalog handle</param>
		/// <param name="status">New Status</param>
		private void CatalogClientStatusChanged(OneClickPrintCatalogHandle handle, OneClickPrintStatus status)
		{
			DbC.RequireParameterNotNull(this, handle);
			DbC.RequireMemberNotNull(this, _catalogHandle);

			// Status changes are shown in every state except Closed, including during shutdown.
			switch (_currentState) 
			{
				case GuiState.Initializing:	
				case GuiState.Ready:		
				case GuiState.Printing:	
				case GuiState.ShutDown:
					if (_catalogHandle.Equals(handle))
					{
						DbC.RequireMemberNotNull(this, _itemStatusChangedMethod);

						ExecuteInGui("ItemStatusChangedMethod", _itemStatusChangedMethod, status);
					}
					
					break;
				case GuiState.Closed:
					break;
				default:
					DbC.Fail(this, "Unknown GuiState: " + _currentState.ToString());
					break;
			}
		}

		/// <summary>
		/// Progress within a function
		/// </summary>
		/// <param name="handle">Function handle</param>
		/// <param name="text">Progress text</param>
		/// <param name="percent">Progress percentage</param>
		private void FunctionClientProgress(FunctionInstanceHandle handle, LocalizedStringValue text, uint percent)
		{
			DbC.RequireParameterNotNull(this, handle);
			DbC.RequireMemberNotNull(this, _functionHandle);

			// Function progress drives the main progress bar only while Initializing or Printing.
			// The unsigned percent is cast to int for SetMainProgress.
			switch (_currentState) 
			{
                case GuiState.Initializing:
				case GuiState.Printing:
				if (_functionHandle.Equals(handle))
				{
					ExecuteInGui("SetMainProgressMethod", _setMainProgressMethod, (int) percent);
				}
					
				break;
				case GuiState.Ready:		
				case GuiState.ShutDown:		
				case GuiState.Closed:		
					break;
				default:
					DbC.Fail(this, "Unknown GuiState: " + _currentState.ToString());
					break;
			}
		}

		/// <summary>
		/// Progress within the catalog
		/// </summary>
		/// <param name="handle">Catalog handle</param>
		/// <param name="progressInformation">Progress information</param>
		private void CatalogClientProgress(OneClickPrintCatalogHandle handle, OneClickPrintProgressInformation progressInformation)
		{
			DbC.RequireParameterNotNull(this, handle);
			DbC.RequireMemberNotNull(this, _catalogHandle);

			// Catalog progress drives the sub progress display in the same two states.
			switch (_currentState) 
			{
                case GuiState.Initializing:
				case GuiState.Printing:	
					if (_catalogHandle.Equals(handle))
					{
						ExecuteInGui("SetSubProgressMethod", _setSubProgressMethod, progressInformation);
					}
					
					break;
				case GuiState.Ready:		
				case GuiState.ShutDown:		
				case GuiState.Closed:		
					break;
				default:
					DbC.Fail(this, "Unknown GuiState: " + _currentState.ToString());
					break;
			}
		}

		/// <summary>
		/// Configuration was changed from outside of the gui
		/// </summary>
		/// <param name="handle">Catalog handle</param>
		/// <param name="printItemId">Print item which has changd</param>
		/// <param name="configuration">New configuration</param>
		private void CatalogClientConfigurationChanged(OneClickPrintCatalogHandle handle, PrintItemIdentifier printItemId, OneClickPrintConfiguration configuration)
		{
			DbC.RequireParameterNotNull(this, handle);
			DbC.RequireParameterNotNull(this, printItemId);
			DbC.RequireParameterNotNull(this, configuration);
			DbC.RequireMemberNotNull(this, _catalogHandle);

			// There is no state check here; ExecuteInGui alone drops the updates once the window
			// is Closed. The tree always gets the new configuration, and each settings panel gets
			// it only if it currently shows the changed item.
			if (_catalogHandle.Equals(handle))
			{
				ExecuteInGui(
					"TreeItemConfigChangedMethod", 
					_treeItemConfigChangedMethod, printItemId, configuration);

				if ((_docSettingsCommon.PrintItemNode != null) &&
					(_docSettingsCommon.PrintItemNode.PrintItem.PrintItemId.Equals(printItemId)))
				{
					ExecuteInGui(
						"UpdateConfigurationMethodCommon" , 
						_updateConfigurationMethodCommon, configuration);
				}

				if ((_docSettingsExtended.PrintItemNode != null) &&
					(_docSettingsExtended.PrintItemNode.PrintItem.PrintItemId.Equals(printItemId)))
				{
					ExecuteInGui(
						"UpdateConfigurationMethodExtended", 
						_updateConfigurationMethodExtended, configuration);
				}
			}
		}
	
		/// <summary>
		/// The corresponding toggle button was clicked
		/// </summary>
		private void TreeControlStateImageClicked(object sender, NodeClickEventArgs e)
		{
			// Every clicked node must be a PrintItemNode; the cast has no check.
			OneClickPrintItem item = ((PrintItemNode)e.Node).PrintItem; 
		
			// Disabled items ignore clicks. The configuration is cloned and its IsSelected is
			// flipped, so item.Configuration is not changed here and the new value goes to the
			// catalog.
			if (item.Configuration.IsEnabled)
			{
				OneClickPrintConfiguration configBackup = (OneClickPrintConfiguration)item.Configuration;

				OneClickPrintConfiguration config = 
					(OneClickPrintConfiguration)configBackup.Clone();

				config.IsSelected = !config.IsSelected;

				Sequence_ConfigChanged(null, item.PrintItemId, config);
			}
		}

		/// <summary>
		/// A tree node was selected
		/// </summary>
		private void FocusedTreeNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			// A null focus or a node that is not a PrintItemNode leaves both panels empty.
			PrintItemNode node = e.Node as PrintItemNode;

			if (_docSettingsCommon.ConfigurationControl != null)
			{
				IOneClickPrintItemControlAccess control = (IOneClickPrintItemControlAccess)_docSettingsCommon.ConfigurationControl;
				
				// The old control is shut down and unsubscribed before a new one is built, so only
				// the control on screen reports changes.
				control.Shutdown();
				control.ConfigurationChanged -= _commonConfigurationChanged;
				
				_docSettingsCommon.ConfigurationControl = null;
				_docSettingsCommon.PrintItemNode = null;								
			}

			if ((node != null) && (node.PrintItem != null))
			{
				// Each focus change builds a new control. Its UpdateConfiguration becomes the
				// target for outside configuration changes to this item.
				CommonConfigurationControl configControl = new CommonConfigurationControl(_mainGui.DtmBridge.ResourceManager);

				configControl.ConfigurationChanged += _commonConfigurationChanged;
				
				configControl.Initialize(node);

				_docSettingsCommon.ConfigurationControl = configControl;
				_docSettingsCommon.PrintItemNode = node;
				_updateConfigurationMethodCommon = 
					new UpdateConfigurationMethod(configControl.UpdateConfiguration);
			}
			
			if (_docSettingsExtended.ConfigurationControl != null)
			{
				IOneClickPrintItemControlAccess control = (IOneClickPrintItemControlAccess)_docSettingsExtended.ConfigurationControl;
				
				control.Shutdown();
				control.ConfigurationChanged -= _extendedConfigurationChanged;
				
				_docSettingsExtended.ConfigurationControl = null;
				_docSettingsExtended.PrintItemNode = null;
			}

			if ((node != null) && (node.PrintItem != null))
			{
				// The extended panel is filled only when the item names a configuration control
				// class. The name is only tested; a title page control is the type created in
				// every case.
				if ((node.PrintItem.Configuration.PrintItemConfigurationControlInfo != null) &&
					(node.PrintItem.Configuration.PrintItemConfigurationControlInfo.ClassName != null) &&
					(node.PrintItem.Configuration.PrintItemConfigurationControlInfo.ClassName != string.Empty))
				{
					TitlePageConfigControl configControl = new TitlePageConfigControl();

					configControl.ConfigurationChanged += _extendedConfigurationChanged;
				
					configControl.Initialize(
						node.PrintItem.Configuration, 
						node.PrintItem.PrintItemId);
					configControl.InitializeLocalization( _mainGui.DtmBridge.ResourceManager);

					_docSettingsExtended.ConfigurationControl = configControl;
					_docSettingsExtended.PrintItemNode = node;

					_updateConfigurationMethodExtended = 
						new UpdateConfigurationMethod(configControl.UpdateConfiguration);
				}
			}
		}
		
		/// <summary>
		/// Save button was pressed
		/// </summary>
		private void SaveBtnClicked(object sender, System.EventArgs e)
		{
			// The dialog is disposed when the block ends. Only OK leads to a save; Cancel or
			// closing the dialog does nothing.
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.AddExtension  = true;
				dialog.CheckPathExists = true; 
				dialog.Filter        = "PDF documents(*.pdf)|*.pdf";
				dialog.FilterIndex   = 0;
				dialog.Title         = _SaveFileDialogTitle;

				DialogResult result = dialog.ShowDialog();

				if (result == DialogResult.OK)
				{
					SavePdf(dialog.FileName);
				}
			}
		}

		/// <summary>
		/// Cancel button was pressed
		/// </summary>
		private void CancelBtnClicked(object sender, System.EventArgs e)
		{
			// Disabled at once so repeated clicks do not start more cancels. Sequence_Cancel also
			// skips a second request while one is outstanding.
			_mainGui.ActionArea.CancelBtn.Enabled = false;
			Sequence_Cancel(null);
		}

		#endregion Gui event handlers

		#region Config control events

		/// <summary>
		/// An option on the common document settings is changed
		/// </summary>
		/// <param name="configuration">New configuration</param>
		private void CommonConfigurationChanged(OneClickPrintConfiguration configuration, PrintItemIdentifier printItemId)
		{
			// The change goes to the catalog. The tree is updated in
			// CatalogClientConfigurationChanged, not here.
			Sequence_ConfigChanged(null, printItemId, configuration);
		}
		
		/// <summary>
		/// An option on the extended document settings is changed
		/// </summary>
		/// <param name="configuration">New configuration</param>
		private void ExtendedConfigurationChanged(OneClickPrintConfiguration configuration, PrintItemIdentifier printItemId)
		{
			// Handles the extended panel the same way as the common one.
			Sequence_ConfigChanged(null, printItemId, configuration);
		}

		#endregion Config control events
  
    /// <summary>
    /// Subscribed just before the Initialize function is invoked and removed on its first call,
    /// whichever OCP function finished. It records the finish and wakes the Initialize sequence if
    /// it is waiting at position 5.
    /// </summary>
    private void _functionClientOCP_FunctionFinished(CoDIAException result, FunctionInstanceHandle functionHandle, FunctionResult functionResult)
    {
      _functionClientOCP.FunctionFinished -= new FunctionExecutionClient.FunctionFinishedEventHandler(_functionClientOCP_FunctionFinished);
      _FunctionFinishedNotificationForInitializeReceived = true;
      _waitForInitializeFunctionFinished.ContinueWaitingSequences();
    }
}
}
