/*
 * Carries out the actions of the print state machine for printing one title page, either the cover
 * page or the signature page. The prepare sequence resolves the requested catalog item, starts a
 * DatasetPrintEngine for its template and answers the client. Page printing, print-state checks
 * and finishing then run as state-machine signals between these methods. printPage, handle, the
 * provided service, the print engine and printItem are shared between calls: the prepare sequence
 * sets them and FinishPrinting clears all but printPage. Cancel requests are recorded in a
 * UserActionsManager and turn later page and state checks into PrintCanceledException.
 */
using System;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.PrintStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Managers;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Localization;
using CoDIA.Infrastructure.Logging;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.PrintStateMachine
{
	/// <summary>
	/// Provides <see cref="CoRoutine">CoRoutines</see> for <see cref="PrintStateMachine"/>.
	/// </summary>
	internal class PrintStateMachineActionLayer
	{
		/// <summary>
		/// Which template the current run prints; No means the identifier was not recognised, and
		/// it makes next-page printing fail.
		/// </summary>
		private enum PrintPage
		{
			CoverPage,
			SignaturePage,
			No,
		}

		/// <summary>
		/// Set only by the prepare sequence; FinishPrinting does not reset it, so it keeps its last
		/// value until the next prepare.
		/// </summary>
		private PrintPage printPage;
		private ModuleLifetimeManager moduleLifetimeManager;
		/// <summary>
		/// Created by the prepare sequence and handed to the client; ProcessPrintNextPage compares
		/// incoming handles against it with !=.
		/// </summary>
		private TitlePagePrintHandle handle;
		/// <summary>
		/// Sender of the prepare request, kept so FinishPrinting can notify that client after the
		/// fields are cleared.
		/// </summary>
		private OneClickPrintProvidedService oneClickPrintProvidedService;
		private DatasetPrintEngine datasetPrintEngine;
		private OneClickPrintItem printItem;
		/// <summary>
		/// Created once in the constructor and never replaced here, so whatever cancel state it
		/// records is checked by every later page and state check on this instance.
		/// </summary>
		private UserActionsManager userActionsManager;
		private IResourceManager resourceManager;

		/// <summary>
		/// Initializes an instance of <see cref="PrintStateMachineActionLayer"/> class.
		/// </summary>
		internal PrintStateMachineActionLayer(ModuleLifetimeManager moduleLifetimeManager, IResourceManager resourceManager)
		{
			this.moduleLifetimeManager = moduleLifetimeManager;
			this.resourceManager = resourceManager;
			this.userActionsManager = new UserActionsManager();

			this.handle = null;
			this.oneClickPrintProvidedService = null;
			this.datasetPrintEngine = null;
			this.printItem = null;
			this.printPage = PrintPage.No;
		}

		/// <summary>
		/// Answers a request that arrives while printing is running; only PreparePrint and
		/// PrintNextPage requests get a reply, and any other signal is ignored. The PreparePrint
		/// reply carries a null handle.
		/// </summary>
		internal void SendPrintingBusyError(SignalContainer signalContainer)
		{
			OneClickPrintProvidedService service = PrivateGetProvidedService(signalContainer);
			if (signalContainer.StateMachineSignal == StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PreparePrint.Request) {
				service.Client.PreparePrintResponse(
				signalContainer.SignalIdentifier,
				new PrintingBusyException(),
				null);
			}
			if (signalContainer.StateMachineSignal == StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request) {
				service.Client.PrintNextPageResponse(
					signalContainer.SignalIdentifier,
					new PrintingBusyException());
			}
		}

		/// <summary>
		/// Answers Cancel or PrintNextPage requests that arrive before any print was prepared;
		/// other signals get no reply.
		/// </summary>
		internal void SendPrintNotStartedError(SignalContainer signalContainer)
		{
			OneClickPrintProvidedService service = PrivateGetProvidedService(signalContainer);
			if (signalContainer.StateMachineSignal == StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.Cancel.Request) {
				service.Client.CancelResponse(
					signalContainer.SignalIdentifier,
					new PrintNotStartedException());
			}
			if (signalContainer.StateMachineSignal == StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request) {
				service.Client.PrintNextPageResponse(
					signalContainer.SignalIdentifier,
					new PrintNotStartedException());
			}
		}

		/// <summary>
		/// Records the cancel in the user-actions manager and still answers the client with an
		/// error saying cancelling is not allowed. The recorded cancel later makes
		/// ProcessPrintNextPage and CheckPrintState report PrintCanceledException.
		/// </summary>
		internal void ProcessCancel(SignalContainer signalContainer)
		{
			OneClickPrintProvidedService service = PrivateGetProvidedService(signalContainer);
			userActionsManager.Cancel();
			service.Client.CancelResponse(
				signalContainer.SignalIdentifier,
				new CoDIAException("Title page printing is not allowed to cancel"));
		}

		/// <summary>
		/// Starts the prepare step as a coroutine sequence: a null context gets a new one, a
		/// disposed one is rejected, and the signal container travels as the sole sequence
		/// parameter for the proxy to unpack.
		/// </summary>
		internal void Sequence_PrepareTitlePage(SequenceContext context, SignalContainer signalContainer)
		{
			SequenceFunction sequenceFunction = new SequenceFunction(Sequence_PrepareTitlePage_Proxy);
			if (context == null) {
				context = new SequenceContext();
			}
			if (context.IsDisposed()) {
				throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
			}
			context.ContextInformation.SequenceFunction = sequenceFunction;
			CoRoutine.ExecuteSequence(context, new object[] { signalContainer });
		}

		[SequenceImplementationFound]
		[SynchronousExecutionAllowed]
		private void Sequence_PrepareTitlePage_Proxy(SequenceContext context)
		{
			// Unpacks the signal container that Sequence_PrepareTitlePage placed at index 0.
			var parameters = context.SequenceParameters;
			Sequence_PrepareTitlePage_Impl(context, (SignalContainer)parameters[0]);
		}

		[SynchronousExecutionAllowed]
		private void Sequence_PrepareTitlePage_Impl(SequenceContext context, SignalContainer signalContainer)
		{
			// The sequence has a single step at position 0: a negative position means it never
			// started, and a positive one means it already ran.
			if (context.ExecutionPosition < 0) { throw new ExecutionNotStartedException(); }
			context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;
			if (context.ExecutionPosition > 0) { throw new ExecutionFinishedException(); }

			CoDIAException exception;
			PrintItemIdentifier identifier;
			OneClickPrintItem printPageItem;
			bool isCoverPage;
			bool isSignaturePage;

			// Throws through DbC if the sender is not a OneClickPrintProvidedService; the result
			// is stored for FinishPrinting.
			oneClickPrintProvidedService = PrivateGetProvidedService(signalContainer);
			DbC.Require(this, signalContainer.Arguments.Length == 1, "Invalid amount of signal parameters.");
			// A null identifier passes this check and is then handled by the cover-page and
			// signature-page tests.
			DbC.Require(this, signalContainer.Arguments[0] == null || signalContainer.Arguments[0] is PrintItemIdentifier, "Invalid type of signal parameter.");
			identifier = signalContainer.Arguments[0] as PrintItemIdentifier;
			printPageItem = null;
			// The cover-page test runs first; the signature-page test is reached only when it
			// fails.
			isCoverPage = moduleLifetimeManager.PrintCatalogManager.IsCoverPage(identifier);
			if (isCoverPage) {
				printPage = PrintPage.CoverPage;
				printPageItem = moduleLifetimeManager.PrintCatalogManager.CoverPageItem;
				printItem = printPageItem;
				moduleLifetimeManager.PrintCatalogManager.SetStatus(printPageItem.PrintItemId, PrintStatus.InProgress);
			}
			else {
				isSignaturePage = moduleLifetimeManager.PrintCatalogManager.IsSignaturePage(identifier);
				if (isSignaturePage) {
					printPage = PrintPage.SignaturePage;
					printPageItem = moduleLifetimeManager.PrintCatalogManager.SignaturePageItem;
					printItem = printPageItem;
					moduleLifetimeManager.PrintCatalogManager.SetStatus(printPageItem.PrintItemId, PrintStatus.InProgress);
				}
				else {
					// An unknown identifier marks no item, and the default branch of the switch
					// below turns this into a PrintInitializationFailedException.
					printPage = PrintPage.No;
					Log.Error(this, "Prepare printing cannot be started. Unknown item identifier.");
				}
			}
			// The first root item is marked in progress even when the identifier was unknown.
			moduleLifetimeManager.PrintCatalogManager.SetStatus(moduleLifetimeManager.PrintCatalogManager.PrintCatalog.RootPrintItem[0].PrintItemId, PrintStatus.InProgress);

			// A new engine is created on every prepare, including the unknown-identifier case;
			// FinishPrinting disposes it.
			datasetPrintEngine = new DatasetPrintEngine(resourceManager);
			switch (this.printPage)
			{
			case (PrintPage.CoverPage):
					exception = CoDIAException.Success;
					moduleLifetimeManager.PrintCatalogManager.SetStatus(printPageItem.PrintItemId, PrintStatus.Printing);
					// The second StartPrint argument is true for the cover page and false for the
					// signature page in the case below.
					if (!datasetPrintEngine.StartPrint(printPageItem, true))
					{
						exception = new PrintInitializationFailedException("The cover page template cannot be loaded");
					}
					break;
			case (PrintPage.SignaturePage):
					exception = CoDIAException.Success;
					moduleLifetimeManager.PrintCatalogManager.SetStatus(printPageItem.PrintItemId, PrintStatus.Printing);
					if (!datasetPrintEngine.StartPrint(printPageItem, false))
					{
						exception = new PrintInitializationFailedException("The signature page template cannot be loaded");
					}
					break;
			default:
					exception = new PrintInitializationFailedException("Unknown print item identifier");
					break;
			}
			// The root item moves to Printing regardless of whether the template loaded.
			moduleLifetimeManager.PrintCatalogManager.SetStatus(moduleLifetimeManager.PrintCatalogManager.PrintCatalog.RootPrintItem[0].PrintItemId, PrintStatus.Printing);
			// A fresh handle on each prepare; the same object is sent in the response and the
			// notification, and ProcessPrintNextPage later matches against it.
			handle = new TitlePagePrintHandle();
			oneClickPrintProvidedService.Client.PreparePrintResponse(signalContainer.SignalIdentifier, exception, handle);
			oneClickPrintProvidedService.Client.PrintPreparingFinishedNotification(handle, exception);
			// On success the state machine is told the parameters were read; on failure it gets a
			// PrintFinishedNotification with the handle and exception, the two arguments
			// FinishPrinting checks for.
			if (exception.IsSuccess()) {
				moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
					StateMachineType.PrintStateMachine,
					0,
					this,
					StateMachineSignals.Signals.SequenceSignals.ReadParameters.Succeeded);
			}
			else {
				moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
					StateMachineType.PrintStateMachine,
					0,
					this,
					StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification,
					new object[] {handle, exception});
			}
			// Reached only when nothing above threw; an exception leaves the state at Executing.
			context.ExecutionState = SequenceContext.SequenceExecutionState.Ready;
		}

		/// <summary>
		/// Expects arguments (handle, exception) and throws through DbC otherwise.
		/// </summary>
		internal void FinishPrinting(SignalContainer signalContainer)
		{
			DbC.RequireParameterNotNull(this, signalContainer);
			DbC.Require(this, signalContainer.Arguments.Length == 2, "Invalid amount of signal parameters.");
			DbC.Require(this, signalContainer.Arguments[0] is OneClickPrintHandle, "Invalid type of signal parameter.");
			DbC.Require(this, signalContainer.Arguments[1] is CoDIAException, "Invalid type of signal parameter.");

			var printHandle = signalContainer.Arguments[0] as OneClickPrintHandle;
			var exception = signalContainer.Arguments[1] as CoDIAException;
			// The service and item are copied to locals before the fields are cleared, because the
			// status update and client notification below still need them.
			var oneClickPrintService = oneClickPrintProvidedService;
			var printItemForProcessing = printItem;
			// Clearing the field here means the state-machine signal at the end carries a null
			// handle, while the client notification uses the handle taken from the arguments.
			handle = null;
			if (datasetPrintEngine != null) {
				datasetPrintEngine.Dispose();
				datasetPrintEngine = null;
			}
			oneClickPrintProvidedService = null;
			printItem = null;
			// Success marks the item and the first root item Printed, anything else marks both
			// Error; PrivateSetPrintItemStatus skips a null item.
			if (exception.IsSuccess()) {
				PrivateSetPrintItemStatus(printItemForProcessing, PrintStatus.Printed);
				PrivateSetPrintItemStatus(moduleLifetimeManager.PrintCatalogManager.PrintCatalog.RootPrintItem[0], PrintStatus.Printed);
			}
			else {
				PrivateSetPrintItemStatus(printItemForProcessing, PrintStatus.Error);
				PrivateSetPrintItemStatus(moduleLifetimeManager.PrintCatalogManager.PrintCatalog.RootPrintItem[0], PrintStatus.Error);
			}

			oneClickPrintService.Client.PrintFinishedNotification(printHandle, exception);
			moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
					StateMachineType.PrintStateMachine,
					0,
					this,
					StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification,
					new object[] {handle, exception});
		}

		/// <summary>
		/// The client reply reflects only the handle check, because it is sent before the
		/// null-page, no-page and cancel checks. Each later check overwrites the exception, so
		/// cancel wins. Example: matching handle, null page and a recorded cancel give a success
		/// reply, then a PagePrintedNotification with PrintCanceledException.
		/// </summary>
		internal void ProcessPrintNextPage(SignalContainer signalContainer)
		{
			CoDIAException exception = CoDIAException.Success;

			OneClickPrintProvidedService service = PrivateGetProvidedService(signalContainer);
			DbC.Require(this, signalContainer.Arguments.Length == 2, "Invalid amount of signal parameters.");
			DbC.Require(this, signalContainer.Arguments[0] == null || signalContainer.Arguments[0] is OneClickPrintHandle, "Invalid type of signal parameter.");
			DbC.Require(this, signalContainer.Arguments[1] == null || signalContainer.Arguments[1] is OneClickPrintPage, "Invalid type of signal parameter.");
			OneClickPrintHandle oneClickPrintHandle = signalContainer.Arguments[0] as OneClickPrintHandle;
			OneClickPrintPage oneClickPrintPage = signalContainer.Arguments[1] as OneClickPrintPage;

			// The first IsSuccess test is always true here, since exception still holds Success.
			if (exception.IsSuccess() && handle != oneClickPrintHandle) {
				Log.Error(this, "Cannot print the next page. Handle is invalid.");
				exception = new InvalidHandleException();
			}
			service.Client.PrintNextPageResponse(signalContainer.SignalIdentifier, exception);

			if (exception.IsSuccess() && oneClickPrintPage == null) {
				exception = new CannotPrintPageException(
					"Invalid value for OneClickPrintPage parameter found.");
			}
			// Overrides any earlier error, including InvalidHandleException.
			if (printPage == PrintPage.No) {
				exception = new CannotPrintPageException(
					"Next page is not available.");
			}
			if (this.userActionsManager.IsCanceled) {
				exception = new PrintCanceledException();
			}
			if (exception.IsSuccess()) {
				switch (printPage)
				{
				case (PrintPage.CoverPage):
				case (PrintPage.SignaturePage):
						DbC.RequireParameterNotNull(this, datasetPrintEngine);
						// Prints the next page into the print context carried by the supplied
						// page.
						datasetPrintEngine.PrintNextPage(oneClickPrintPage.Page.PrintContext);
						break;
				default:
						exception = new CannotPrintPageException("No page for printing is selected.");
						Log.Error(this, "No page for printing is selected.");
						break;
				}
			}
			else {
				Log.Error(this, "Cannot print page.", exception);
			}

			// The handle, exception and this object are the three arguments CheckPrintState
			// requires. The state machine is signalled before the client is notified.
			OneClickPrintSequenceInformation sequenceInformation =
				new OneClickPrintSequenceInformation(false);
			moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
				StateMachineType.PrintStateMachine,
				0,
				this,
				StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PagePrintedNotification,
				new object[] {oneClickPrintHandle, exception, sequenceInformation});
			service.Client.PagePrintedNotification(oneClickPrintHandle, exception, sequenceInformation);
		}

		/// <summary>
		/// Decides whether a print run must end: a recorded cancel replaces the exception, any
		/// error ends it, and success ends it only when HasNextPage is false.
		/// InvalidHandleException never ends it, so a call with a wrong handle does not finish the
		/// run that owns the real handle. Example: success with HasNextPage true sends nothing.
		/// </summary>
		internal void CheckPrintState(SignalContainer signalContainer)
		{
			bool needsToEndPrint = false;
			DbC.Require(this, signalContainer.Arguments.Length == 3, "Invalid amount of signal parameters.");
			DbC.Require(this, signalContainer.Arguments[0] == null || signalContainer.Arguments[0] is OneClickPrintHandle, "Invalid type of signal parameter.");
			DbC.Require(this, signalContainer.Arguments[1] is CoDIAException, "Invalid type of signal parameter.");
			DbC.Require(this, signalContainer.Arguments[2] is OneClickPrintSequenceInformation, "Invalid type of signal parameter.");
			OneClickPrintHandle oneClickPrintHandle = signalContainer.Arguments[0] as OneClickPrintHandle;
			CoDIAException exception = signalContainer.Arguments[1] as CoDIAException;
			OneClickPrintSequenceInformation sequenceInformation = signalContainer.Arguments[2] as OneClickPrintSequenceInformation;

			if (this.userActionsManager.IsCanceled) {
				exception = new PrintCanceledException();
			}
			if (exception.IsSuccess()) {
				if (!sequenceInformation.HasNextPage) {
					needsToEndPrint = true;
				}
			}
			else {
				needsToEndPrint = true;
			}
			if (needsToEndPrint && !(exception is InvalidHandleException)) {
				moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
					StateMachineType.PrintStateMachine,
					0,
					this,
					StateMachineSignals.Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification,
					new object[] {oneClickPrintHandle, exception});
			}
		}

		/// <summary>
		/// Casts the signal sender to the provided service; DbC.Ensure fails when the sender is of
		/// another type.
		/// </summary>
		private OneClickPrintProvidedService PrivateGetProvidedService(SignalContainer signalContainer)
		{
			DbC.RequireParameterNotNull(this, signalContainer);
			OneClickPrintProvidedService service = signalContainer.Sender as OneClickPrintProvidedService;
			DbC.Ensure(this, service != null, "Invalid signal sender is found.");
			return service;
		}

		/// <summary>
		/// Does nothing while the print catalog is not initialized or when the item is null.
		/// </summary>
		private void PrivateSetPrintItemStatus(OneClickPrintItem item, PrintStatus status)
		{
			if (moduleLifetimeManager.PrintCatalogManager.IsInitialized) {
				if (item != null) {
					moduleLifetimeManager.PrintCatalogManager.SetStatus(item.PrintItemId, status);
				}
			}
		}
	}
}
