/*
 * Carries out the actions of the print state machine for one print job at a time: preparing the
 * job, printing pages on request, handling cancel and finishing. A PreparePrint request runs
 * Sequence_ReadParameters, a resumable sequence that replies with a new handle, checks the
 * requested print item, sets editing access mode, reads the online state and then reads the EDD
 * parameter menu into a DatasetPrintEngine. Each PrintNextPage request prints one page through
 * that engine, and CheckPrintState decides from the outcome whether to signal the end of the job.
 * FinishPrinting disposes the engine and clears the handle, provided service, print item,
 * next-page flag and user actions for the next job. Progress between steps goes back into the
 * state machine as signals through the module's StateMachineConnector.
 */
using System;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Managers;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.StateMachineSignals;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using CoDIA.BasicDataTypes;
using CoDIA.Extension.DataTypes;
using CoDIA.Extension.Services;
using CoDIA.Extension.Services.Implementation.Providers.StateMachine.StateMachineConfiguration;
using CoDIA.Extension.Services.Infrastructure.StateMachine.StateMachineConfiguration;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services;
using CoDIA.Services.Application.DataAccess;
using CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService;
using DataAccessClientData = CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService.DataAccessClientData;
using CoDIA.Services.Infrastructure.ApplicationService;
using CoDIA.Services.Infrastructure.ServiceManagement;
using CoDIA.Services.Infrastructure.TransactionManagementService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.PrintStateMachine
{
	internal class PrintStateMachineActionLayer
	{
		private readonly ModuleLifetimeManager moduleLifetimeManager;
		private readonly UserActionsManager userActionsManager;
		/// <summary>
		/// Handle of the running job: created when the job is prepared, compared with the handle in
		/// each PrintNextPage request, and set to null by FinishPrinting.
		/// </summary>
		private DeviceModelPrintHandle handle;
		private OneClickPrintProvidedService oneClickPrintProvidedService;
		private DatasetPrintEngine datasetPrintEngine;
		/// <summary>
		/// True only while the engine has another page to print: set after StartPrint succeeds and
		/// by the out parameter of each PrintNextPage call. A page request is refused while it is
		/// false.
		/// </summary>
		private bool isNextPageAvailable;
		/// <summary>
		/// Root print item of the catalog for the running job; set only when CheckAndInitPrintItem
		/// accepts the requested identifier.
		/// </summary>
		private OneClickPrintItem printItem;
		private ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Managers.ProgressHelper progressHelper;
		/// <summary>
		/// Filled by Sequence_ReadParametersCount and handed to each ProgressHelper; if the count
		/// cannot be read it keeps its previous value, which is 0 until a first read succeeds.
		/// </summary>
		private int parametersCount;
        private IApplicationServer applicationServer;
        private String moduleName;

		internal PrintStateMachineActionLayer(ModuleLifetimeManager moduleLifetimeManager)
		{
			this.moduleLifetimeManager = moduleLifetimeManager;
			// One UserActionsManager serves every job: the cancel handlers mark it, the EDD reader
			// and page printing consult it, and FinishPrinting resets it.
			userActionsManager = new UserActionsManager();
			handle = null;
			oneClickPrintProvidedService = null;
			isNextPageAvailable = false;
			datasetPrintEngine = null;
			printItem = null;
			parametersCount = 0;
		}

		/// <summary>
		/// Supplies the values passed to each new ProgressHelper; until this is called both are
		/// null.
		/// </summary>
		public void SetApplicationServer(IApplicationServer applicationServer, string moduleName)
		{
			this.applicationServer = applicationServer;
			this.moduleName = moduleName;
		}

		/// <summary>
		/// Rejects a PreparePrint or PrintNextPage request with PrintingBusyException; any other
		/// signal gets no reply from this method.
		/// </summary>
		internal void SendPrintingBusyError(SignalContainer signalContainer)
		{
            OneClickPrintProvidedService providedService = GetProvidedService( signalContainer );

            if ( signalContainer.StateMachineSignal == Signals.OneClickPrintPort.OneClickPrintService.PreparePrint.Request )
            {
                providedService.Client
                    .PreparePrintResponse( signalContainer.SignalIdentifier, new PrintingBusyException(), null );
            }

            if ( signalContainer.StateMachineSignal == Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request )
            {
                providedService.Client
                     .PrintNextPageResponse( signalContainer.SignalIdentifier, new PrintingBusyException() );
            }
		}

        /// <summary>
        /// Rejects a Cancel or PrintNextPage request with PrintNotStartedException; any other
        /// signal is ignored.
        /// </summary>
        internal void SendPrintNotStartedError( SignalContainer signalContainer )
        {
            OneClickPrintProvidedService providedService = GetProvidedService( signalContainer );

            if ( signalContainer.StateMachineSignal == Signals.OneClickPrintPort.OneClickPrintService.Cancel.Request )
            {
                providedService.Client
                    .CancelResponse( signalContainer.SignalIdentifier, new PrintNotStartedException() );
            }

            if ( signalContainer.StateMachineSignal == Signals.OneClickPrintPort.OneClickPrintService.PrintNextPage.Request )
            {
                providedService.Client
                     .PrintNextPageResponse( signalContainer.SignalIdentifier, new PrintNotStartedException() );
            }
        }

		/// <summary>
		/// Marks the job canceled and confirms at once; unlike the two variants below it sends no
		/// signal, so ending the job is left to code that later checks IsCanceled.
		/// </summary>
		internal void ProcessCancel(SignalContainer signalContainer)
		{
            OneClickPrintProvidedService providedService = GetProvidedService(signalContainer);
            userActionsManager.Cancel();
            providedService.Client
                .CancelResponse(signalContainer.SignalIdentifier, CoDIAException.Success);
		}

		internal void ProcessCancel_PrintInitializationFinished(SignalContainer signalContainer)
		{
            OneClickPrintProvidedService providedService = GetProvidedService(signalContainer);

			userActionsManager.Cancel();

			providedService.Client
				.CancelResponse(signalContainer.SignalIdentifier, CoDIAException.Success);

			// The signal arguments match what FinishPrinting checks for: the job handle and a
			// non-success exception, which makes it mark the item as PrintingError.
			PrintCanceledException exception = new PrintCanceledException("Printing canceled after prepared printing");
			moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.PrintStateMachine, 0, this, Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification, new object[] {handle, exception });
		}

		internal void ProcessCancel_Printing(SignalContainer signalContainer)
		{
            OneClickPrintProvidedService providedService = GetProvidedService(signalContainer);

			userActionsManager.Cancel();

			providedService.Client
				.CancelResponse(signalContainer.SignalIdentifier, CoDIAException.Success);

			// Same as the variant above; only the message differs, so the client can tell whether
			// the cancel came during preparation or during page printing.
			PrintCanceledException exception = new PrintCanceledException("Printing canceled during printing");
			moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.PrintStateMachine, 0, this, Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification, new object[] {handle, exception });
		}

		/// <summary>
		/// Prepares a job as a resumable sequence: each block guarded by ExecutionPosition runs
		/// once, and when WaitForResponse reports a pending reply the method returns and is entered
		/// again with the reply in context.ExecutionResult. The outcome goes to the client as
		/// PrintPreparingFinishedNotification and to the state machine as either
		/// ReadParameters.Succeeded or PrintFinishedNotification with the error.
		/// </summary>
		[SynchronousExecutionAllowed]
		internal void Sequence_ReadParameters(SequenceContext context, SignalContainer signalContainer)
		{
			if (context == null)
			{
				context = new SequenceContext();
			}

			// A negative position marks the first call: the method registers itself, with the
			// captured signal, as the sequence function and lets CoRoutine drive it from there.
			if (context.ExecutionPosition < 0)
			{
				context.ContextInformation.SequenceFunction = c => Sequence_ReadParameters(c, signalContainer);
				CoRoutine.ExecuteSequence(context, new object[0]);
				return;
			}

			bool isOnline = false;
			// Recomputed on every entry from the captured signal, so the field is set again after
			// each resume.
			oneClickPrintProvidedService = GetProvidedService(signalContainer);
			DbC.Require(this, signalContainer.Arguments.Length == 1, "Invalid amount of signal parameters.");
			DbC.Require(this, signalContainer.Arguments[0] == null || signalContainer.Arguments[0] is PrintItemIdentifier, "Invalid type of signal parameter.");
			PrintItemIdentifier printItemIdentifier = signalContainer.Arguments[0] as PrintItemIdentifier;


			// Reset to success on each entry; a resumed call takes its status from
			// ExecutionResult, not from the print item check done at position 0.
			CoDIAException returnValue = CoDIAException.Success;
			if (context.ExecutionPosition == 0)
			{
			handle = new DeviceModelPrintHandle();
			// The client receives the handle and a success reply before the print item is checked;
			// any failure from here on reaches it only through PrintPreparingFinishedNotification.
			oneClickPrintProvidedService.Client.PreparePrintResponse(signalContainer.SignalIdentifier, CoDIAException.Success, handle);

			returnValue = this.CheckAndInitPrintItem(printItemIdentifier);
			// Runs even when the check failed; printItem is then left unset and SetPrintItemStatus
			// skips a null item.
			this.SetPrintItemStatus(printItem, PrintStatus.PrintingInProgress);
			}
			bool allFine = returnValue.IsSuccess();

			if (allFine && context.ExecutionPosition <= 1)
			{
				if (context.ExecutionPosition < 1)
				{
				// Editing access mode is requested before any parameter is read; a failure is
				// wrapped in PrintInitializationFailedException with the original code as inner
				// cause.
				moduleLifetimeManager.DataAccessRequiredService.DataAccessServer.SetAccessModeRequest(context.RequestIdentifier, DataAccessMode.Editing);
				context.Yield();
				if (context.WaitForResponse(1))
				{
					context.BreakAfterYield = true;
					return;
				}
				}

				returnValue = context.ExecutionResult.Result.ResponseCode;

				bool failedSetAccessMode = !returnValue.IsSuccess();
				if(failedSetAccessMode)
				{
					returnValue = new PrintInitializationFailedException("Cannot set access mode using DataAccessService.", returnValue);
				}

			}

			allFine = returnValue.IsSuccess();

			if(allFine && context.ExecutionPosition <= 2)
			{
				if (context.ExecutionPosition < 2)
				{
				SequenceContext childContext1 = new SequenceContext(context);
				// Reads CommunicationEnabled in a child sequence; its boolean result decides below
				// whether the online or the offline parameter menu is read.
				Sequence_ReadOnlineState(childContext1);
				context.Yield();
				if (context.WaitForResponse(2))
				{
					context.BreakAfterYield = true;
					return;
				}
				}

				returnValue = context.ExecutionResult.Result.ResponseCode;
				bool cannotReadOnlineState = !returnValue.IsSuccess();
				if(cannotReadOnlineState)
				{
					returnValue = new PrintInitializationFailedException("Cannot read CommunicationEnabled well-known variable.", returnValue);
				}

				else
				{
					isOnline = (bool)context.ExecutionResult.Result.ToBoolean();
				}
			}

			allFine = returnValue.IsSuccess();

			if(allFine)
			{
				if (context.ExecutionPosition < 3)
				{
                SequenceContext childContext = new SequenceContext(context);
                // The print item's configured orientation is passed on so the engine is started in
                // landscape when the item asks for it.
                Sequence_ReadDeviceModelParameters(childContext, isOnline, printItem.Configuration.PrintPageOrientation);
				context.Yield();
				if (context.WaitForResponse(3))
				{
					context.BreakAfterYield = true;
					return;
				}
				}

                returnValue = context.ExecutionResult.Result.ResponseCode;
                // A PrintCanceledException is kept as is, so a cancel during preparation reaches
                // the client as a cancel, not as an initialization failure. Example: a
                // ReadingCanceledException from the reader becomes PrintCanceledException in
                // Sequence_GetEDDMenuObjects and passes here unwrapped.
                bool cannotReadEddDatasets = !returnValue.IsSuccess() &&
                    !(returnValue is PrintCanceledException);

                if ( cannotReadEddDatasets )
                {
                    returnValue = new PrintInitializationFailedException( "Cannot read device model parameters.", returnValue );
                }
			}

			allFine = returnValue.IsSuccess();
			// On success the state machine is signaled before the client is notified; on failure
			// the order is reversed, and the error goes to the state machine together with the
			// handle, the two arguments FinishPrinting expects.
			if(allFine)
			{
				moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.PrintStateMachine, 0, this, Signals.SequenceSignals.ReadParameters.Succeeded, new object[] {});
				oneClickPrintProvidedService.Client.PrintPreparingFinishedNotification(handle, returnValue);
			}
			else
			{
				oneClickPrintProvidedService.Client.PrintPreparingFinishedNotification(handle, returnValue);
				moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.PrintStateMachine, 0, this, Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification, new object[] {handle, returnValue });
			}
		}

		/// <summary>
		/// Ends the current job: releases the engine, clears per-job state, records Printed or
		/// PrintingError in the catalog, notifies the client and then signals the state machine.
		/// </summary>
		internal void FinishPrinting(SignalContainer signalContainer)
		{
			DbC.RequireParameterNotNull(this, signalContainer);
			DbC.Require(this, signalContainer.Arguments.Length == 2, "Invalid amount of signal parameters.");
			DbC.Require(this, signalContainer.Arguments[0] is OneClickPrintHandle, "Invalid type of signal parameter.");
			DbC.Require(this, signalContainer.Arguments[1] is CoDIAException, "Invalid type of signal parameter.");

            OneClickPrintHandle handle = signalContainer.Arguments[0] as OneClickPrintHandle;
            CoDIAException exception = signalContainer.Arguments[1] as CoDIAException;

            // The provided service and print item are copied to locals first because their fields
            // are cleared below, yet both are still needed for the status update and the client
            // notification.
            OneClickPrintProvidedService providedService = this.oneClickPrintProvidedService;
            OneClickPrintItem printItem = this.printItem;

            this.handle = null;
			if (datasetPrintEngine != null)
			{
				// The engine stays null when preparation failed before it was created, hence the
				// check.
				datasetPrintEngine.Dispose();
				datasetPrintEngine = null;
			}
			isNextPageAvailable = false;
			oneClickPrintProvidedService = null;
			this.printItem = null;
			userActionsManager.Reset();
			if (exception.IsSuccess())
			{
				this.SetPrintItemStatus(printItem, PrintStatus.Printed);
			}
			else
			{
				this.SetPrintItemStatus(printItem, PrintStatus.PrintingError);
			}

			providedService.Client.PrintFinishedNotification(handle, exception);
			// This signal carries no arguments, unlike the PrintFinishedNotification signals that
			// lead into this method with a handle and an exception.
			moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.PrintStateMachine, 0, this, Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification, new object[] {});
		}

		/// <summary>
		/// Handles one page request: only a handle mismatch is reported in the immediate response;
		/// other problems and the page outcome go out afterwards through PagePrintedNotification,
		/// first to the state machine with the three arguments CheckPrintState expects, then to the
		/// client.
		/// </summary>
		internal void ProcessPrintNextPage(SignalContainer signalContainer)
		{
			CoDIAException returnValue = CoDIAException.Success;
			OneClickPrintProvidedService providedService = GetProvidedService(signalContainer);

			DbC.Require(this, signalContainer.Arguments.Length == 2, "Invalid amount of signal parameters.");
			DbC.Require(this, signalContainer.Arguments[0] == null || signalContainer.Arguments[0] is OneClickPrintHandle, "Invalid type of signal parameter.");
			DbC.Require(this, signalContainer.Arguments[1] == null || signalContainer.Arguments[1] is OneClickPrintPage, "Invalid type of signal parameter.");

			OneClickPrintHandle handle = signalContainer.Arguments[0] as OneClickPrintHandle;
			OneClickPrintPage printPage = signalContainer.Arguments[1] as OneClickPrintPage;

			// Fails when no job has been prepared, since printItem is set only by a successful
			// CheckAndInitPrintItem.
			DbC.RequireParameterNotNull(this, printItem);

			SetPrintItemStatus(printItem, PrintStatus.PrintingInProgress);

			if (returnValue.IsSuccess() && (ServiceParameterBase)this.handle != (ServiceParameterBase)handle)
			{
				returnValue = new InvalidHandleException();
			}

			// The response is sent before the page checks below, so its code reflects only the
			// handle comparison.
			providedService.Client.PrintNextPageResponse(signalContainer.SignalIdentifier, returnValue);

			// Later checks overwrite earlier results: the not-available and cancel checks run
			// whatever came before. Example: a wrong handle while no page is available yields
			// CannotPrintPageException, and a canceled job yields PrintCanceledException even with
			// a null page.
			if (returnValue.IsSuccess() && (ServiceParameterBase)printPage == null)
			{
				returnValue = new CannotPrintPageException("Invalid value for OneClickPrintPage parameter found.");
			}

			if(!isNextPageAvailable)
			{
				returnValue = new CannotPrintPageException("Next page is not available.");
			}

			if (userActionsManager.IsCanceled)
			{
				returnValue = new PrintCanceledException();
			}

			// Cleared before printing so that any path that skips the engine, or a throw from it,
			// leaves no next page; the engine sets it again through its out parameter.
			isNextPageAvailable = false;

			if (returnValue.IsSuccess())
			{
				try
				{
					// The engine draws onto the page's print context and reports whether another
					// page follows.
					datasetPrintEngine.PrintNextPage(printPage.Page.PrintContext, out isNextPageAvailable);
				}
				catch (Exception e)
				{
					returnValue = new CannotPrintPageException("Unexpected error in print engine.", e);
					isNextPageAvailable = false;
				}
			}

			// The sequence information carries the updated next-page flag, so a successful last
			// page makes CheckPrintState end the job.
			OneClickPrintSequenceInformation sequenceInformation = new OneClickPrintSequenceInformation(isNextPageAvailable);
			moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.PrintStateMachine, 0, this, Signals.OneClickPrintPort.OneClickPrintService.PagePrintedNotification, new object[] {handle, returnValue, sequenceInformation});
			providedService.Client.PagePrintedNotification(handle, returnValue, sequenceInformation);
		}

		/// <summary>
		/// Decides whether the job ends after a page: a cancel turns the result into
		/// PrintCanceledException, any error ends the job, and success ends it only when no page
		/// follows. Example: success with HasNextPage true sends nothing; success with HasNextPage
		/// false, or any error, sends PrintFinishedNotification.
		/// </summary>
		internal void CheckPrintState(SignalContainer signalContainer)
		{
			bool shouldFinish = false;
			DbC.Require(this, signalContainer.Arguments.Length == 3, "Invalid amount of signal parameters.");
			DbC.Require(this, signalContainer.Arguments[0] == null || signalContainer.Arguments[0] is OneClickPrintHandle, "Invalid type of signal parameter.");
			DbC.Require(this, signalContainer.Arguments[1] is CoDIAException, "Invalid type of signal parameter.");
			DbC.Require(this, signalContainer.Arguments[2] is OneClickPrintSequenceInformation, "Invalid type of signal parameter.");

			OneClickPrintHandle handle = signalContainer.Arguments[0] as OneClickPrintHandle;
			CoDIAException exception = signalContainer.Arguments[1] as CoDIAException;
			OneClickPrintSequenceInformation info = signalContainer.Arguments[2] as OneClickPrintSequenceInformation;

			if (userActionsManager.IsCanceled)
			{
				exception = new PrintCanceledException();
			}

			if(exception.IsSuccess())
			{
				if (!info.HasNextPage)
				{
					shouldFinish = true;
				}
			}
			else
			{
				shouldFinish = true;
			}
			// An InvalidHandleException never ends the job, so a request carrying another handle
			// leaves the running job in place.
			if (shouldFinish && !(exception is InvalidHandleException))
			{
				moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.PrintStateMachine, 0, this, Signals.OneClickPrintPort.OneClickPrintService.PrintFinishedNotification, new object[] {handle, exception });
			}
		}

		/// <summary>
		/// Asserts that only one OneClickPrintService clients is present and returns this client. 
		/// </summary>
		/// <param name="signalContainer">Signal container to validate the signal sender.</param>
		/// <returns>OneClickPrintProvidedService object with single provided service.</returns>
		private OneClickPrintProvidedService GetProvidedService(SignalContainer signalContainer)
		{
			DbC.RequireParameterNotNull(this, signalContainer);
			OneClickPrintProvidedService oneClickPrintProvidedService = signalContainer.Sender as OneClickPrintProvidedService;
			DbC.Ensure(this, oneClickPrintProvidedService != null, "Invalid signal sender is found.");
			return oneClickPrintProvidedService;
		}

		/// <summary>
		/// Status updates are skipped while the print catalog is not initialized or the item is
		/// null, so callers may pass an unset printItem.
		/// </summary>
		private void SetPrintItemStatus(OneClickPrintItem item, PrintStatus status)
		{
			if (!moduleLifetimeManager.PrintCatalogManager.IsInitialized)
			{
				return;
			}
			if ((ServiceParameterBase)item != null)
			{
				moduleLifetimeManager.PrintCatalogManager.SetStatus(item, status);
			}
		}

		/// <summary>
		/// Reads the CommunicationEnabled data object and returns it as the sequence's boolean
		/// result; on a read or conversion failure the result is false and the response code
		/// carries the error.
		/// </summary>
		private void Sequence_ReadOnlineState(SequenceContext context)
		{
			if (context.ExecutionPosition < 0)
			{
				context.ContextInformation.SequenceFunction = Sequence_ReadOnlineState;
				CoRoutine.ExecuteSequence(context, new object[0]);
				return;
			}
			bool returnValue = false;
			CoDIAException exception =CoDIAException.Success;

			if (context.ExecutionPosition == 0)
			{
			DataReference[] references = new DataReference[]
				{
					new DataReference(new DataObjectReferenceValue("CommunicationInformation.CommunicationEnabled"))
				};

			moduleLifetimeManager.DataAccessRequiredService.DataAccessServer.ReadDataObjectsRequest(context.RequestIdentifier, references);
			context.Yield();
			if (context.WaitForResponse(1))
			{
				context.BreakAfterYield = true;
				return;
			}
			}

			exception = context.ExecutionResult.Result.ResponseCode;
			bool allFine = exception.IsSuccess();

			if(allFine)
			{
				DataAccessClientData.ReadDataObjectsResponse dataResponse = 
					DataAccessClientData.ReadDataObjectsResponse.FromResult(context.ExecutionResult);

				try
				{
					// Convert.ToBoolean accepts bool, numeric and "True"/"False" string values and
					// gives false for null; other values throw and are turned into a
					// CoDIAException below.
					returnValue = 
						Convert.ToBoolean(((DataContainer)dataResponse.DataObjects[0]).Value.BoxedValue);
				}
				catch(Exception ex)
				{
					exception  =
						new CoDIAException("Cannot convert CommunicationEnabled well-known variable value to boolean type.", ex);
				}
			}

			context.SetSequenceResult(exception, new object[] { returnValue });

			context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
		}

		[SynchronousExecutionAllowed]
		private void Sequence_ReadDeviceModelParameters(SequenceContext context, bool isOnline, PrintPageOrientation pageOrientaion)
		{
			if (context.ExecutionPosition < 0)
			{
				context.ContextInformation.SequenceFunction = c => Sequence_ReadDeviceModelParameters(c, isOnline, pageOrientaion);
				CoRoutine.ExecuteSequence(context, new object[0]);
				return;
			}

			EDDMenuDataItem onlineParametersDataset = null;
			EDDMenuDataItem offlineParametersDataset = null;

			CoDIAException exception = context.ExecutionResult.Result.ResponseCode;

			if (isOnline)
			{
				if (context.ExecutionPosition == 0)
				{
                SequenceContext childContext = context.NewChild();
                this.Sequence_GetEDDMenuObjects(childContext, moduleLifetimeManager.ConfigurationManager.OnlineParametersMenu);
				context.Yield();
				if (context.WaitForResponse(1))
				{
					context.BreakAfterYield = true;
					return;
				}
				}
				exception = context.ExecutionResult.Result.ResponseCode;
				bool allFinedReadingEDDMenu = exception.IsSuccess();
				if(allFinedReadingEDDMenu)
				{
					onlineParametersDataset = context.ExecutionResult.Result.ToObject() as EDDMenuDataItem;
				}
			}

			else
			{
				if (context.ExecutionPosition == 0)
				{
                SequenceContext childContext = context.NewChild();
                this.Sequence_GetEDDMenuObjects(childContext, moduleLifetimeManager.ConfigurationManager.OfflineParametersMenu);
				context.Yield();
				if (context.WaitForResponse(2))
				{
					context.BreakAfterYield = true;
					return;
				}
				}
				exception = context.ExecutionResult.Result.ResponseCode;
				bool allFinedReadingEDDMenu = exception.IsSuccess();
				if(allFinedReadingEDDMenu)
				{
					offlineParametersDataset = context.ExecutionResult.Result.ToObject() as EDDMenuDataItem;
				}
			}

			bool allFineReadingParameters = exception.IsSuccess();

			if(allFineReadingParameters)
			{
				EDDMenuDataItem[] eddMenus;
				if(isOnline)
				{
					eddMenus= new EDDMenuDataItem[]{onlineParametersDataset};
				}
				else
				{
					eddMenus = new EDDMenuDataItem[]{offlineParametersDataset};
				}

				// A new engine is created for each prepared job and kept in datasetPrintEngine
				// until FinishPrinting disposes it, even if StartPrint below fails.
				datasetPrintEngine = new DatasetPrintEngine(moduleLifetimeManager.ResourceManager);
				try
				{
					// Only Landscape sets the landscape flag; every other orientation value passes
					// false.
					bool r = datasetPrintEngine.StartPrint(eddMenus, pageOrientaion == PrintPageOrientation.Landscape);

					bool cannotInitializeEngine = !r;
					if(cannotInitializeEngine)
					{
						exception = new CoDIAException("Cannot start dataset print engine. Internal error found.", exception);
					}
				}
				catch(Exception exc)
				{
					Exception internalException = exc;
					exception = new CoDIAException("Cannot start dataset print engine. Exception in dataset print engine", internalException);
				}

				// A successful start makes the first page request valid; any failure leaves
				// isNextPageAvailable false, so page requests are refused.
				isNextPageAvailable = exception.IsSuccess();
			}

			context.SetSequenceResult(exception);
			context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
			return;
		}

		[SynchronousExecutionAllowed]
		private void Sequence_GetEDDMenuObjects(SequenceContext context, DataObjectReferenceValue menuRoot)
		{
			if (context.ExecutionPosition < 0)
			{
				context.ContextInformation.SequenceFunction = c => Sequence_GetEDDMenuObjects(c, menuRoot);
				CoRoutine.ExecuteSequence(context, new object[0]);
				return;
			}
            EDDMenuDataItem menuItem = null;

			CoDIAException exception = null;

				if (context.ExecutionPosition < 2)
				{
				if (context.ExecutionPosition < 1)
				{
				SequenceContext countContext = context.NewChild();
				Sequence_ReadParametersCount(countContext, menuRoot);
				context.Yield();
				if (context.WaitForResponse(1))
				{
					context.BreakAfterYield = true;
					return;
				}
				}

				// parametersCount is the field just filled by Sequence_ReadParametersCount; if
				// that read failed, the value left from an earlier job, or 0, is used.
				progressHelper = new ProgressHelper(applicationServer, moduleName, parametersCount, 
				    this.moduleLifetimeManager.OneClickPrintCatalogClient,
				    this.moduleLifetimeManager.DeviceModelPrintCatalogHandle);

				// The reader receives userActionsManager, the same object the cancel handlers
				// mark; a transaction server is passed only when the module has a transaction
				// management service.
				EDDDatasetReader.EDDDatasetReader eddDatasetReader = new EDDDatasetReader.EDDDatasetReader (
					moduleLifetimeManager.ResourceManager,
					moduleLifetimeManager.DataAccessRequiredService.DataAccessServer,
                    moduleLifetimeManager.TransactionManagementRequiredService != null?
                        moduleLifetimeManager.TransactionManagementRequiredService.TransactionManagementServer:
                        null,
					this.userActionsManager,
					progressHelper,
					moduleLifetimeManager.ConfigurationManager.UnitInch8,
					moduleLifetimeManager.ConfigurationManager.UnitInch16);

				//prepare EDDDatasetReader
				eddDatasetReader.Initialize(moduleLifetimeManager.ConnectionStateObserver);

                // Parameter block transfer is set up only when its configuration exists; otherwise
                // the reader works without it.
                bool useParameterBlockDataTransfer = moduleLifetimeManager.ConfigurationManager.ParameterBlockDataTransferConfiguration != null;

                if ( useParameterBlockDataTransfer )
                {
				    eddDatasetReader.InitializeParameterBlockDataTransfer(
					    moduleLifetimeManager.ConfigurationManager.ParameterBlockDataTransferConfiguration,
					    moduleLifetimeManager.ParameterBlockDataTransferRequiredService.ParameterBlockDataTransferServer,
					    moduleLifetimeManager.ParameterBlockDataTransferRequiredService.ParameterBlockDataTransferClient);
                }

				//schedule reading of datasets
                SequenceContext childContext = new SequenceContext(context);
                eddDatasetReader.Sequence_ReadDataset ( childContext, new DataObjectReferenceValue( menuRoot ) );

				context.Yield();
				if (context.WaitForResponse(2))
				{
					context.BreakAfterYield = true;
					return;
				}
				}

				exception = context.ExecutionResult.Result.ResponseCode;
				bool isSuccess = exception.IsSuccess();

				if (isSuccess)
				{

					// Read the EDD datasets for Device model parameters
					DataItemInformation[] eddDeviceModelMenu = context.ExecutionResult.Result.ToObject() as DataItemInformation[];
					// Exactly one root item of type EDDMenuDataItem is required from the reader.
					DbC.Require(this, eddDeviceModelMenu.Length == 1, "Invlaid amount of root EDD menus. Expected only one.");
					DbC.Require(this, eddDeviceModelMenu[0] is EDDMenuDataItem, "Invlaid type of the root EDD menu.");
					menuItem = eddDeviceModelMenu[0] as EDDMenuDataItem;
					bool isItemNotEmpty = menuItem != null; 
					if (isItemNotEmpty)
					{
						menuItem.RemoveEmptyMenus();
					}
				}
				else
				{
					// A reader cancel is mapped to PrintCanceledException so
					// Sequence_ReadParameters can tell it apart from a read error and pass it
					// through unwrapped.
					bool isCannceledReadEDD = exception is ReadingCanceledException;
					if(isCannceledReadEDD)
					{
						exception = new PrintCanceledException();
					}
				}

				context.SetSequenceResult( exception, new object[] { menuItem } );

				context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
		}

		/// <summary>
		/// Accepts only the identifier of the first root item in the print catalog; any other
		/// identifier, or an uninitialized catalog, returns PrintInitializationFailedException and
		/// leaves printItem unchanged.
		/// </summary>
		private CoDIAException CheckAndInitPrintItem(PrintItemIdentifier printItemIdentifier)
		{
			CoDIAException returnValue = CoDIAException.Success;

			if (!moduleLifetimeManager.PrintCatalogManager.IsInitialized ||
				(ServiceParameterBase)printItemIdentifier != moduleLifetimeManager.PrintCatalogManager.PrintCatalog.RootPrintItem[0].PrintItemId)
			{
				returnValue = new PrintInitializationFailedException("The print cannot be started. Unknown print item is found.");
			}
			else
			{
				printItem = moduleLifetimeManager.PrintCatalogManager.PrintCatalog.RootPrintItem[0];
			}

			return returnValue;
		}

        /// <summary>
        /// Determines amount of parameters which are going to be read in this print sequence
        /// </summary>
        /// <param name="context">Sequence context</param>
        [SynchronousExecutionAllowed]
        private void Sequence_ReadParametersCount(SequenceContext context, DataObjectReferenceValue menuRoot)
        {
            if (context.ExecutionPosition < 0)
            {
                context.ContextInformation.SequenceFunction = c => Sequence_ReadParametersCount(c, menuRoot);
                CoRoutine.ExecuteSequence(context, new object[0]);
                return;
            }
            if (context.ExecutionPosition == 0)
            {
            // The count comes from the #ParameterCount data object below the menu root.
            DataReference [] parameterRefs = new DataReference[]
            {
                new DataReference(
                    new DataObjectReferenceValue(
                        menuRoot,
                        "#ParameterCount"
                    )
                )
            };

            moduleLifetimeManager.DataAccessRequiredService.DataAccessServer.ReadDataObjectsRequest(context.RequestIdentifier, parameterRefs);
            context.Yield();
            if (context.WaitForResponse(1))
            {
                context.BreakAfterYield = true;
                return;
            }
            }

            // A failed read is only logged; the sequence still finishes and the caller goes on
            // with whatever parametersCount held before.
            if (!context.ExecutionResult.IsSuccessful())
            {
                Log.Warn(this, string.Format("Error reading {0}", menuRoot));
            }
            else
            {
                DataAccessClientData.ReadDataObjectsResponse dataObjectResponse =
                    DataAccessClientData.ReadDataObjectsResponse.FromResult(context.ExecutionResult);

                if (dataObjectResponse.DataObjects != null && dataObjectResponse.DataObjects.Length == 1)
                {
                    ObjectValue parametersCount = ((DataContainer)dataObjectResponse.DataObjects[0]).Value as ObjectValue;
                    if ((ServiceParameterBase)parametersCount != null)
                    {
                        try
                        {
                            // The cast unboxes, so a value that is not a boxed int throws here and
                            // is logged, leaving the field unchanged.
                            this.parametersCount = (int)parametersCount.Value;
                        }
                        catch (Exception exception)
                        {
                            Log.Error(this, "Cannot count the parameters", exception);
                        }
                    }
                }
            }

            // No sequence result is set; the caller uses only the side effect on parametersCount.
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }
    }
}
