/*
 * Carries out the work behind the transitions of the initialization state machine declared above:
 * answering OneClickPrintCatalogService requests through the provided service's client, running
 * sequences through CoRoutine, and turning print catalog manager events into state machine
 * signals. Two fields hold the shared session state. ProcessOpenCatalog stores the provider and
 * creates the handle. The reset and configuration sequences check incoming handles against it, and
 * the event handlers send notifications through that provider. Sequence_Initialize subscribes to
 * the manager's events and sets the initial statuses. Sequence_CloseCatalog later responds through
 * the same provider, clears the handle and unsubscribes the handlers again.
 */
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using OneClickPrintCatalogService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Managers;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineSignals;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.InitializationStateMachine
{
    /// <summary>
    /// Action layer class for StateMachine <see cref="StateMachineType.InitializationStateMachine"/>
    /// This class is generated automatically by 
    /// the CoDIA Developer Studio, the application to 
    /// design and implement CoDIA-based modules.
    /// You can make all kinds of changes to this file.
    /// This file will NOT be overwritten (regenerated) in future.
    /// </summary>
    internal class InitializationStateMachineActionLayer
    {
        #region Definitions

        /// <summary>
        /// module lifetime manager
        /// </summary>
        private ModuleLifetimeManager moduleLifetimeManager;
        /// <summary>
        /// Handle that identifies the print catalog as it is provided to the client
        /// </summary>
        private DeviceModelPrintCatalogHandle handle;
        /// <summary>
        /// One-Click printing catalog service provider
        /// </summary>
        private OneClickPrintCatalogProvidedService oneClickPrintCatalogProvidedService;

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new instance of the InitializationStateMachineActionLayer class.
        /// </summary>
        /// <param name="moduleLifetimeManager">The module lifetime manager.</param>
        public InitializationStateMachineActionLayer(ModuleLifetimeManager moduleLifetimeManager)
        {
            // Both session fields start out null; a null handle is the precondition
            // ProcessOpenCatalog checks, so a second open without an intervening close fails the
            // contract.
            this.moduleLifetimeManager = moduleLifetimeManager;
            handle = null;
            oneClickPrintCatalogProvidedService = null;
        }

        #endregion

        #region Signal processing methods

        /// <summary>
        /// Processes the transition with the following description:
        /// SP(OPS): {0:OpenCatalog.Response}/{0:OpenCatalog.Response(handle,Status)};
        /// </summary>
        /// <param name="signalContainer">The signalcontainer which has to be processed.</param>
        internal void ProcessOpenCatalog(SignalContainer signalContainer)
        {
            // A non-null handle means a catalog is already open; in the state machine above a
            // repeated OpenCatalog.Request in Running goes to SendStatusAlreadyOpenedError instead
            // of here.
            DbC.Require(this, handle == null, "Handle must be null because it is still not opened.");

            // The signal's sender becomes the provider used for every later response and
            // notification, so the event handlers and sequences depend on this assignment having
            // run first.
            OneClickPrintCatalogProvidedService provider = PrivateGetProvidedService(signalContainer);
            oneClickPrintCatalogProvidedService = provider;

            // A fresh handle object is created per open; later requests are valid only if they
            // carry this same object, which the reset and configuration sequences compare with ==.
            handle = new DeviceModelPrintCatalogHandle();
            // The client receives the success status together with the new handle under the
            // request's signal identifier, so the caller can match the response to its request.
            provider.Client.OpenCatalogResponse(
                signalContainer.SignalIdentifier,
                CoDIA.Infrastructure.Exceptions.CoDIAException.Success,
                handle);
            // Feeding OpenCatalog.Response back into the state machine triggers the Idle to
            // Running transition (with SaveEntryActionParameters), and Running starts in its
            // Initialization substate.
            moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
                StateMachineType.InitializationStateMachine,
                signalContainer.SignalIdentifier,
                this,
                Signals.OneClickPrintPort.OneClickPrintCatalogService.OpenCatalog.Response);
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Sequence 'CloseCatalog.
        /// This file has been overwritten by the Developer Studio during code generation,
        /// because the user declared all return types as DataType '<c>System.Void</c>'
        /// in the State-Machine-Diagram.
        /// </summary>
        /// <param name="context">The context this sequence runs in. The context stores the
        /// position information for control flow and some meta data about the sequence
        /// execution.</param>
        [SynchronousExecutionAllowed]
        private void Sequence_CloseCatalog_Impl_a57a878b(SequenceContext context, SignalContainer signalContainer)
        {
            // A negative position means the coroutine has not started this sequence, so it is
            // rejected before any state is touched.
            if (context.ExecutionPosition < 0) throw new ExecutionNotStartedException();
            // Marks the sequence as running on every entry, including resumptions after a yield.
            context.ExecutionState = SequenceContext.SequenceExecutionState.InProgress;

            SequenceContext subSeq = null;
            // On a resumption the sub-sequence context saved at WAIT_1 is on the context stack and
            // must be popped before the switch uses the position.
            if (context.ExecutionPosition != 0)
            {
                subSeq = (SequenceContext)context.PopObject();
            }
            // sequence calls state machine Print_Catalog via SequenceTransition 'ClosePrintCatalog'
            switch(context.ExecutionPosition)
            {
                // Position 1 is a resumption after the close-print-catalog sub-sequence; it falls
                // through to send ContinueSequenceExecution.
                case 1:
                    break;
                // Position 2 is a resumption after the ContinueSequenceExecution round trip, so
                // execution jumps straight to sending the response and cleaning up.
                case 2:
                    goto WAIT;
                default:
                    // Positions above 2 have no code to resume at, so running the sequence again
                    // after it has finished raises ExecutionFinishedException.
                    if (context.ExecutionPosition > 2) 
                    {
                        throw new ExecutionFinishedException();
                    }
                    // Position 0: the sub-sequence gets its own context built from this one, so
                    // its progress is tracked apart from this sequence's position.
                    subSeq = new SequenceContext(context);
                    // Starts closing the print catalog through the manager; this sequence then
                    // yields so the sub-sequence can run to completion first.
                    moduleLifetimeManager.PrintCatalogManager.Sequence_ClosePrintCatalog(subSeq);
                    context.Yield();
                    // When WaitForResponse reports waiting for step 1, control goes to WAIT_1,
                    // which saves the sub-sequence and the signal container so the next call
                    // resumes at position 1.
                    if (context.WaitForResponse(1)) goto WAIT_1;
                    // Otherwise the sequence continues in this call and the break leads into the
                    // ContinueSequenceExecution step.
                    context.BreakAfterYield = true;
                    break;
            }
            // Sends ContinueSequenceExecution with this sequence's request identifier; the Running
            // state maps that signal to ContinueSequenceExecution, which resumes the sequence
            // registered under that identifier.
            moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
                StateMachineType.InitializationStateMachine,
                context.RequestIdentifier,
                this,
                Signals.Module.ContinueSequenceExecution);
            context.Yield();
            // Waits for step 2, the resumption triggered by the signal sent just above; WAIT_1
            // again saves state before returning.
            if (context.WaitForResponse(2)) goto WAIT_1;
            context.BreakAfterYield = true;

            // Final step: the close response goes to the provider stored at open, since this
            // sequence gets no sender of its own.
            WAIT:
            oneClickPrintCatalogProvidedService.Client.CloseCatalogResponse(
                signalContainer.SignalIdentifier,
                CoDIAException.Success);
            // Clearing the handle restores the precondition of ProcessOpenCatalog, so a later
            // OpenCatalog.Request in Idle can open the catalog again.
            handle = null;

            // Removes the same three handlers Sequence_Initialize added, so no notifications are
            // sent for a closed catalog; a second open subscribes them afresh.
            moduleLifetimeManager.PrintCatalogManager.PrintCatalogChanged -= PrintCatalogManager_PrintCatalogChanged;
            moduleLifetimeManager.PrintCatalogManager.ConfigurationChanged -= PrintCatalogManager_ConfigurationChanged;
            moduleLifetimeManager.PrintCatalogManager.PrintItemStatusChanged -= PrintCatalogManager_PrintItemStatusChanged;

            // CloseCatalog.Succeeded moves the state machine from Running back to Idle.
            moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
                StateMachineType.InitializationStateMachine,
                0,
                this,
                Signals.SequenceSignals.CloseCatalog.Succeeded);
            // Marking the sequence Finished is what makes a later re-run hit the
            // ExecutionFinishedException branch above.
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
            return;

            // Saves the sub-sequence context on the stack and writes the signal container back
            // into the parameters, which the proxy reads again on each resumption.
            WAIT_1:
            context.PushObject(subSeq);
            ((object[])context.SequenceParameters)[0] = signalContainer;
        }

        /// <summary>
        /// Proxy implementation of Sequence_CloseCatalog
        /// </summary>
        /// <param name="context">sequence context</param>
        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_CloseCatalog_Proxy_a57a878b(SequenceContext context)
        {
            // The signal container is parameter 0 because Sequence_CloseCatalog passes it as the
            // only element of the parameter array.
            object[] parameters = context.SequenceParameters;
            Sequence_CloseCatalog_Impl_a57a878b(context, (SignalContainer) parameters[0]);
        }

        /// <summary>
        /// Function implementation of sequence: Sequence_CloseCatalog
        /// </summary>
        /// <param name="context">context object that contains information for sequence construction</param>
        /// <param name="signalContainer">The signalcontainer which has to be processed.</param>
        internal void Sequence_CloseCatalog(SequenceContext context, SignalContainer signalContainer)
        {
             // The proxy is what the coroutine calls on every start and resumption; it unpacks the
             // parameters and calls the implementation.
             SequenceFunction function = 
                  new SequenceFunction(Sequence_CloseCatalog_Proxy_a57a878b);

            // A null context starts a new run with a fresh SequenceContext.
            if (context == null) 
            {
                context = new SequenceContext();
            }
            // A disposed context belongs to a run that has already finished and cannot be resumed
            // or reused.
            if (context.IsDisposed()) 
            {
                throw new System.ObjectDisposedException("SequenceContext", 
                  "Sequence execution is already finished and SequenceContext object is disposed. " + 
                  "Re-create the SequenceContext object or set it to null to start sequence again.");
            }

            context.ContextInformation.SequenceFunction = function;
            // The signal container is packed into the parameter array that the proxy later unpacks
            // at index 0.
            CoRoutine.ExecuteSequence(context, 
                new object[] { signalContainer });
        }
        //----------------------------------------------------------------------

        /// <summary>
        /// Processes the transition with the following description:
        /// SP: Module.ContinueSequenceExecution/[Module.ContinueSequenceExecution(<<m:Signals.Module.ContinueSequenceExecution>>)]/Script<<
        /// <![CDATA[
        /// //resume waiting sequence
        /// CoRoutine.ContinueSequence(signalContainer.SignalIdentifier);
        /// >>
        /// ;
        /// </summary>
        /// <param name="signalContainer">The signalcontainer which has to be processed.</param>
        internal void ContinueSequenceExecution(SignalContainer signalContainer)
        {
			// Resumes the sequence waiting under the signal identifier; Sequence_CloseCatalog
			// sends its request identifier in this signal for that purpose.
			CoRoutine.ContinueSequence(signalContainer.SignalIdentifier);
        }

        /// <summary>
        /// Processes the transition with the following description:
        /// [OneClickPrintCatalogService.CloseCatalog.Request.IGNOREINVALIDHANDLE](h:OneClickPrintCatalogHandle)/{0:CloseCatalog.Response(Status.InvalidHandle)};
        /// [OneClickPrintCatalogService.ResetStatus.Request.IGNOREINVALIDHANDLE](h:OneClickPrintCatalogHandle)/{0:ResetStatus.Response(Status.InvalidHandle)};
        /// </summary>
        /// <param name="signalContainer">The signalcontainer which has to be processed.</param>
        internal void SendInvalidHandleError(SignalContainer signalContainer)
        {
            // Idle routes ResetStatus, CloseCatalog and ApplyConfiguration requests here because
            // no handle is open yet; each answer goes back to the sender of the request.
            OneClickPrintCatalogProvidedService provider = PrivateGetProvidedService(signalContainer);

            // The three checks are independent; a signal matches at most one, and a signal
            // matching none gets no response at all.
            if (signalContainer.StateMachineSignal == Signals.OneClickPrintPort.OneClickPrintCatalogService.CloseCatalog.Request)
            {
                provider.Client.CloseCatalogResponse(
                    signalContainer.SignalIdentifier,
                    new OneClickPrintCatalogService.InvalidHandleException());
            }

            if (signalContainer.StateMachineSignal == Signals.OneClickPrintPort.OneClickPrintCatalogService.ResetStatus.Request)
            {
                provider.Client.ResetStatusResponse(
                    signalContainer.SignalIdentifier,
                    new OneClickPrintCatalogService.InvalidHandleException());
            }

            // ApplyConfiguration requests in Idle are answered with InvalidHandleException as
            // well.
            if (signalContainer.StateMachineSignal == Signals.OneClickPrintPort.OneClickPrintCatalogService.ApplyConfiguration.Request)
            {
                provider.Client.ApplyConfigurationResponse(
                    signalContainer.SignalIdentifier,
                    new OneClickPrintCatalogService.InvalidHandleException());
            }
        }

        /// <summary>
        /// Processes the transition with the following description:
        /// SP: [OpenCatalog.Request.CATALOGALREADYOPENED]/{0:OpenCatalog.Response(Status.CatalogAlreadyOpened)}/Script:<<
        /// <![CDATA[
        /// this.oneClickPrintCatalogProvidedService.Client.OpenCatalogResponse(
        ///                signalContainer.SignalIdentifier,
        ///                new OneClickPrintCatalogService.CatalogAlreadyOpenedException(),
        ///                null);
        /// >>
        /// ;
        /// </summary>
        /// <param name="signalContainer">The signalcontainer which has to be processed.</param>
        internal void SendStatusAlreadyOpenedError(SignalContainer signalContainer)
        {
            // Running routes OpenCatalog.Request here, so the sender is answered with
            // CatalogAlreadyOpenedException and a null handle.
            OneClickPrintCatalogProvidedService provider = PrivateGetProvidedService(signalContainer);

            // The contract makes sure only an OpenCatalog.Request reaches this action, since the
            // response built below is an OpenCatalog response.
            DbC.Require(
                this,
                signalContainer.StateMachineSignal == Signals.OneClickPrintPort.OneClickPrintCatalogService.OpenCatalog.Request,
                "The singal is invalid in this state.");

            provider.Client.OpenCatalogResponse(
                signalContainer.SignalIdentifier,
                new OneClickPrintCatalogService.CatalogAlreadyOpenedException(),
                null);
        }

        /// <summary>
        /// Processes the transition with the following description:
        /// OneClickPrintCatalogService.StatusChanged.Notification.Send/{0:OneClickPrintCatalogService.StatusChanged.Notification.Send(h:OneClickPrintCatalogHandle,printItemId:PrintItemIdentifier,status:PrintStatus)};
        /// </summary>
        /// <param name="signalContainer">The signalcontainer which has to be processed.</param>
        internal void ProcessStatusChanged(SignalContainer signalContainer)
        {
            // The provider set by ProcessOpenCatalog must exist before a status notification can
            // be sent.
            DbC.RequireMemberNotNull(this, new object[]
            {
                oneClickPrintCatalogProvidedService
            });
            // The three arguments are the print item id, status and handle in exactly the order
            // PrintCatalogManager_PrintItemStatusChanged sends them with Module.ChangeStatus.
            DbC.Require(
                this,
                signalContainer.Arguments.Length == 3,
                "Invalid amount of signal arguments.");
            DbC.Require(
                this,
                signalContainer.Arguments[0] is PrintItemIdentifier,
                "Invalid type of signal arguments.");
            DbC.Require(
                this,
                signalContainer.Arguments[1] is OneClickPrintCatalogService.PrintStatus,
                "Invalid type of signal arguments.");
            DbC.Require(
                this,
                signalContainer.Arguments[2] is DeviceModelPrintCatalogHandle,
                "Invalid type of signal arguments.");

            // Casts are safe after the type checks above; each argument index maps to one type.
            PrintItemIdentifier printItemId = (PrintItemIdentifier) signalContainer.Arguments[0];
            OneClickPrintCatalogService.PrintStatus status = (OneClickPrintCatalogService.PrintStatus) signalContainer.Arguments[1];
            DeviceModelPrintCatalogHandle handle = (DeviceModelPrintCatalogHandle) signalContainer.Arguments[2];

            // The handle travels with the signal rather than being read from the field, so it is
            // the value the field held when the event was forwarded.
            DbC.Assert(
                this,
                handle != null,
                "Invalid handle found.");

            // The notification wraps the item id and status into one OneClickPrintStatus object.
            oneClickPrintCatalogProvidedService.Client.StatusChangedNotification(
                handle,
                new OneClickPrintCatalogService.OneClickPrintStatus(printItemId, status));
        }

        /// <summary>
        /// Processes the transition with the following description:
        /// SP: ResetStatus.Request/{0:ResetStatus.Response(Status)}/Seq:ProcessResetStatus;
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_ProcessResetStatus_Impl_af0cf1b7(SequenceContext context, SignalContainer signalContainer)
        {
            // A negative position means the coroutine has not started the sequence yet.
            if (context.ExecutionPosition < 0) throw new ExecutionNotStartedException();
            context.ExecutionState = SequenceContext.SequenceExecutionState.InProgress;

            OneClickPrintCatalogService.OneClickPrintCatalogHandle handle;
            PrintItemIdentifier printItemId;
            CoDIAException exception;
            bool isHandleValid;
            // This sequence has no yield point, so the pops only run on a resumption, which the
            // next check then rejects.
            if (context.ExecutionPosition != 0)
            {
                isHandleValid = (bool)context.PopObject();
                exception = (CoDIAException)context.PopObject();
                printItemId = (PrintItemIdentifier)context.PopObject();
                handle = (OneClickPrintCatalogService.OneClickPrintCatalogHandle)context.PopObject();
            }

            // Any position above 0 means the single step has already run, so a re-run raises
            // ExecutionFinishedException.
            if (context.ExecutionPosition > 0) throw new ExecutionFinishedException();

            DbC.RequireMemberNotNull(this, new object[]
            {
                oneClickPrintCatalogProvidedService
            });
            // A reset request carries exactly two arguments: the catalog handle, then the print
            // item id.
            DbC.Require(
                this,
                signalContainer.Arguments.Length == 2,
                "Invalid amount of signal arguments.");
            DbC.Require(
                this,
                signalContainer.Arguments[0] is OneClickPrintCatalogService.OneClickPrintCatalogHandle,
                "Invalid type of signal arguments.");
            DbC.Require(
                this,
                signalContainer.Arguments[1] is PrintItemIdentifier,
                "Invalid type of signal arguments.");

            // Casts follow the argument order checked above.
            handle = (OneClickPrintCatalogService.OneClickPrintCatalogHandle)
                signalContainer.Arguments[0];
            printItemId = (PrintItemIdentifier)signalContainer.Arguments[1];

            // Success is the default result; it is replaced only when the handle check fails.
            exception = CoDIA.Infrastructure.Exceptions.CoDIAException.Success;
            // Only the handle handed out by ProcessOpenCatalog is accepted; any other value,
            // including one from an earlier session, gets InvalidHandleException and no reset.
            isHandleValid = handle == this.handle;
            if (isHandleValid)
            {
                // The reset goes through the print catalog manager, whose status events reach the
                // client through PrintCatalogManager_PrintItemStatusChanged.
                moduleLifetimeManager.PrintCatalogManager.ResetStatus(printItemId);
            }
            else
            {
                exception = new OneClickPrintCatalogService.InvalidHandleException();
            }

            // The client gets exactly one response per request, carrying either Success or
            // InvalidHandleException.
            oneClickPrintCatalogProvidedService.Client.ResetStatusResponse(
                signalContainer.SignalIdentifier,
                exception);

            // ResetStatus.Succeeded is sent whether or not the handle was valid; in StatusChanged
            // it moves the machine back to InitialStatus.
            moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
                StateMachineType.InitializationStateMachine,
                0,
                this,
                Signals.SequenceSignals.ResetStatus.Succeeded);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// Proxy implementation of Sequence_ProcessResetStatus
        /// </summary>
        /// <param name="context">sequence context</param>
        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_ProcessResetStatus_Proxy_af0cf1b7(SequenceContext context)
        {
            object[] parameters = context.SequenceParameters;
            Sequence_ProcessResetStatus_Impl_af0cf1b7(context, (SignalContainer) parameters[0]);
        }

        /// <summary>
        /// Function implementation of sequence: Sequence_ProcessResetStatus
        /// </summary>
        /// <param name="context">context object that contains information for sequence construction</param>
        /// <param name="signalContainer">The signalcontainer which has to be processed.</param>
        internal void Sequence_ProcessResetStatus(SequenceContext context, SignalContainer signalContainer)
        {
             SequenceFunction function = 
                  new SequenceFunction(Sequence_ProcessResetStatus_Proxy_af0cf1b7);

            if (context == null) 
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed()) 
            {
                throw new System.ObjectDisposedException("SequenceContext", 
                  "Sequence execution is already finished and SequenceContext object is disposed. " + 
                  "Re-create the SequenceContext object or set it to null to start sequence again.");
            }

            context.ContextInformation.SequenceFunction = function;
            CoRoutine.ExecuteSequence(context, 
                new object[] { signalContainer });
        }

        /// <summary>
        /// Processes the transition with the following description:
        /// SP: [ApplyConfiguration]ApplyConfiguration.Request/{0:ApplyConfiguration.Response(Status)}/Seq:ProcessApplyConfiguration;
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_ProcessApplyConfiguration_Impl_52752062(SequenceContext context, SignalContainer signalContainer)
        {
            // A negative position means the coroutine has not started the sequence yet.
            if (context.ExecutionPosition < 0) throw new ExecutionNotStartedException();
            context.ExecutionState = SequenceContext.SequenceExecutionState.InProgress;

            OneClickPrintCatalogService.OneClickPrintCatalogHandle handle;
            PrintItemIdentifier printItemId;
            OneClickPrintConfiguration configuration;
            CoDIAException exception;
            bool isHandleValid;
            OneClickPrintCatalogService.OneClickPrintItem printItem;
            bool isRootPrintItem;
            bool isCoverPage;
            bool isSignaturePage;
            bool isPrintItemKnown;
            // The pops mirror the locals in reverse declaration order but only run on a
            // resumption, which the following check rejects.
            if (context.ExecutionPosition != 0)
            {
                isPrintItemKnown = (bool)context.PopObject();
                isSignaturePage = (bool)context.PopObject();
                isCoverPage = (bool)context.PopObject();
                isRootPrintItem = (bool)context.PopObject();
                printItem = (OneClickPrintCatalogService.OneClickPrintItem)context.PopObject();
                isHandleValid = (bool)context.PopObject();
                exception = (CoDIAException)context.PopObject();
                configuration = (OneClickPrintConfiguration)context.PopObject();
                printItemId = (PrintItemIdentifier)context.PopObject();
                handle = (OneClickPrintCatalogService.OneClickPrintCatalogHandle)context.PopObject();
            }

            // The sequence does all its work in one step, so any position above 0 raises
            // ExecutionFinishedException.
            if (context.ExecutionPosition > 0) throw new ExecutionFinishedException();

            //
            // apply configuration
            //
            DbC.RequireMemberNotNull(this, new object[]
            {
                oneClickPrintCatalogProvidedService
            });
            // A configuration request carries three arguments: the catalog handle, the print item
            // id and the new configuration, in that order.
            DbC.Require(
                this,
                signalContainer.Arguments.Length == 3,
                "Invalid amount of signal arguments.");
            DbC.Require(
                this,
                signalContainer.Arguments[0] is OneClickPrintCatalogService.OneClickPrintCatalogHandle,
                "Invalid type of signal arguments.");
            DbC.Require(
                this,
                signalContainer.Arguments[1] is PrintItemIdentifier,
                "Invalid type of signal arguments.");
            DbC.Require(
                this,
                signalContainer.Arguments[2] is OneClickPrintConfiguration,
                "Invalid type of signal arguments.");

            handle = (OneClickPrintCatalogService.OneClickPrintCatalogHandle)
                signalContainer.Arguments[0];
            printItemId = (PrintItemIdentifier)signalContainer.Arguments[1];
            configuration = (OneClickPrintConfiguration)signalContainer.Arguments[2];

            // Success stays the result unless the handle or the print item check fails.
            exception = CoDIA.Infrastructure.Exceptions.CoDIAException.Success;
            // As for reset, only the handle created by ProcessOpenCatalog is valid.
            isHandleValid = handle == this.handle;
            if (isHandleValid)
            {
                printItem = null;
                // The item id is compared against three candidates in order (root item, cover
                // page, signature page) and the first match supplies the item; only element 0 of
                // RootPrintItem is considered.
                isRootPrintItem = printItemId ==
                    moduleLifetimeManager.PrintCatalogManager.PrintCatalog
                    .RootPrintItem[0].PrintItemId;
                if (isRootPrintItem)
                {
                    printItem = moduleLifetimeManager.PrintCatalogManager.PrintCatalog
                        .RootPrintItem[0];
                }
                else
                {
                    // Only checked when the id is not the root item's.
                    isCoverPage = printItemId ==
                        moduleLifetimeManager.PrintCatalogManager.CoverPageItem
                        .PrintItemId;
                    if (isCoverPage)
                    {
                        printItem = moduleLifetimeManager.PrintCatalogManager
                            .CoverPageItem;
                    }
                    else
                    {
                        // The signature page is the last candidate; if it does not match either,
                        // printItem stays null.
                        isSignaturePage = printItemId ==
                            moduleLifetimeManager.PrintCatalogManager.SignaturePageItem
                            .PrintItemId;
                        if (isSignaturePage)
                        {
                            printItem = moduleLifetimeManager.PrintCatalogManager
                                .SignaturePageItem;
                        }
                    }
                }

                // For example an id matching none of the three leaves printItem null, so no
                // configuration is applied and the client gets InvalidConfigurationException.
                isPrintItemKnown = printItem != null;
                if (isPrintItemKnown)
                {
                    moduleLifetimeManager.PrintCatalogManager.ApplyConfiguration(printItem, configuration);
                }
                else
                {
                    // The exception text is the only hint to the client about why the
                    // configuration was refused.
                    exception = new OneClickPrintCatalogService.InvalidConfigurationException("Print item is unknown");
                }
            }
            else
            {
                // A foreign handle skips all lookups and reports InvalidHandleException.
                exception = new OneClickPrintCatalogService.InvalidHandleException();
            }

            // Unlike reset, this sequence sends no completion signal to the state machine; it only
            // answers the client.
            oneClickPrintCatalogProvidedService.Client.ApplyConfigurationResponse(
                signalContainer.SignalIdentifier,
                exception);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// Proxy implementation of Sequence_ProcessApplyConfiguration
        /// </summary>
        /// <param name="context">sequence context</param>
        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_ProcessApplyConfiguration_Proxy_52752062(SequenceContext context)
        {
            object[] parameters = context.SequenceParameters;
            Sequence_ProcessApplyConfiguration_Impl_52752062(context, (SignalContainer) parameters[0]);
        }

        /// <summary>
        /// Function implementation of sequence: Sequence_ProcessApplyConfiguration
        /// </summary>
        /// <param name="context">context object that contains information for sequence construction</param>
        /// <param name="signalContainer">The signalcontainer which has to be processed.</param>
        internal void Sequence_ProcessApplyConfiguration(SequenceContext context, SignalContainer signalContainer)
        {
             SequenceFunction function = 
                  new SequenceFunction(Sequence_ProcessApplyConfiguration_Proxy_52752062);

            if (context == null) 
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed()) 
            {
                throw new System.ObjectDisposedException("SequenceContext", 
                  "Sequence execution is already finished and SequenceContext object is disposed. " + 
                  "Re-create the SequenceContext object or set it to null to start sequence again.");
            }

            context.ContextInformation.SequenceFunction = function;
            CoRoutine.ExecuteSequence(context, 
                new object[] { signalContainer });
        }

        /// <summary>
        /// Processes the transition with the following description:
        /// SP:LastExecutedTask=>InitializeStatus;
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_Initialize_Impl_6b1ee803(SequenceContext context)
        {
            // A negative position means the coroutine has not started the sequence yet.
            if (context.ExecutionPosition < 0) throw new ExecutionNotStartedException();
            context.ExecutionState = SequenceContext.SequenceExecutionState.InProgress;

            // The sequence has no yield point, so any resumption after the first run is rejected.
            if (context.ExecutionPosition > 0) throw new ExecutionFinishedException();

            // register for OPM events
            moduleLifetimeManager.PrintCatalogManager.PrintCatalogChanged +=
                new PrintCatalogManager.PrintCatalogChangedHandler(
                PrintCatalogManager_PrintCatalogChanged);
            // The three subscriptions are made before InitializePrintCatalog, so events raised
            // while the catalog loads are already forwarded; Sequence_CloseCatalog removes them
            // again.
            moduleLifetimeManager.PrintCatalogManager.ConfigurationChanged +=
                new PrintCatalogManager.ConfigurationChangedHandler(
                PrintCatalogManager_ConfigurationChanged);
            moduleLifetimeManager.PrintCatalogManager.PrintItemStatusChanged +=
                new PrintCatalogManager.PrintItemStatusChangedHandler(
                PrintCatalogManager_PrintItemStatusChanged);

            // load & parse print catalog resource
            moduleLifetimeManager.PrintCatalogManager.InitializePrintCatalog();

            // initialize all status values
            PrivateChangeStatusForAllPrintItems(
                OneClickPrintCatalogService.PrintStatus.Undefined,
                false);

            // Two passes over the whole tree: the first sets every item to Undefined through
            // SetStatus, the second records Ready through SetInitializationResult.
            PrivateChangeStatusForAllPrintItems(
                OneClickPrintCatalogService.PrintStatus.Ready,
                true);

            // StatusInitialization.Succeeded moves the state machine from Initialization to
            // InitialStatus, where reset and configuration requests are processed instead of
            // enqueued.
            moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
                StateMachineType.InitializationStateMachine,
                0,
                this,
                Signals.SequenceSignals.StatusInitialization.Succeeded);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// Proxy implementation of Sequence_Initialize
        /// </summary>
        /// <param name="context">sequence context</param>
        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_Initialize_Proxy_6b1ee803(SequenceContext context)
        {
            // This sequence takes no parameters, so the array read here is not passed on.
            object[] parameters = context.SequenceParameters;
            Sequence_Initialize_Impl_6b1ee803(context);
        }

        /// <summary>
        /// Function implementation of sequence: Sequence_Initialize
        /// </summary>
        /// <param name="context">context object that contains information for sequence construction</param>
        internal void Sequence_Initialize(SequenceContext context)
        {
             SequenceFunction function = 
                  new SequenceFunction(Sequence_Initialize_Proxy_6b1ee803);

            if (context == null) 
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed()) 
            {
                throw new System.ObjectDisposedException("SequenceContext", 
                  "Sequence execution is already finished and SequenceContext object is disposed. " + 
                  "Re-create the SequenceContext object or set it to null to start sequence again.");
            }

            context.ContextInformation.SequenceFunction = function;
            // An empty parameter array is passed because the implementation takes only the
            // context.
            CoRoutine.ExecuteSequence(context, new object[0]);
        }
        #endregion

        #region Provided service event handlers

        /// <summary>
        /// Returns the provided service object whose event handler
        /// has been called with the specified event.
        /// </summary>
        /// <param name="signalContainer">The signalcontainer.</param>
        /// <returns>The logic service-object which got its signal.</returns>
        private OneClickPrintCatalogProvidedService PrivateGetProvidedService(
            SignalContainer signalContainer)
        {
            // The signal container must be present because its Sender decides which provider
            // answers.
            DbC.RequireParameterNotNull(this, signalContainer);

            // The as cast yields null for any other sender type, which the Ensure contract below
            // then rejects.
            OneClickPrintCatalogProvidedService provider =
              signalContainer.Sender as OneClickPrintCatalogProvidedService;
            DbC.Ensure(
                this,
                provider != null,
                "Invalid signal sender is found.");

            return provider;
        }

        #endregion

        /// <summary>
        /// handles a print catalog change
        /// </summary>
        /// <param name="printCatalog">new catalog</param>
        private void PrintCatalogManager_PrintCatalogChanged(
            OneClickPrintCatalogService.OneClickPrintCatalog printCatalog)
        {
            // Both the catalog and its root item array must be present before the change is passed
            // on.
            DbC.RequireParameterNotNull(this, printCatalog);
            DbC.RequireMemberNotNull(this, printCatalog.RootPrintItem);

            // Uses the stored handle, so the client can tell which opened catalog changed.
            oneClickPrintCatalogProvidedService.Client.PrintCatalogChangedNotification(
                handle,
                printCatalog);
        }

        /// <summary>
        /// handles a change of the configuration of a print document
        /// </summary>
        /// <param name="printItemId">print item id</param>
        /// <param name="configuration">The configuration</param>
        private void PrintCatalogManager_ConfigurationChanged(
            PrintItemIdentifier printItemId,
            OneClickPrintConfiguration configuration)
        {
            // The item id and configuration are both required; the configuration is cloned before
            // it is handed to the client.
            DbC.RequireParameterNotNull(this, printItemId);
            DbC.RequireMemberNotNull(this, configuration);

            // The clone gives the client its own configuration object instead of the manager's
            // instance.
            oneClickPrintCatalogProvidedService.Client.ConfigurationChangedNotification(
                handle,
                printItemId,
                configuration.Clone() as OneClickPrintConfiguration);
        }

        /// <summary>
        /// handles a change of the status of a print document
        /// </summary>
        /// <param name="printItemId">print item id</param>
        /// <param name="status">print status</param>
        private void PrintCatalogManager_PrintItemStatusChanged(
            PrintItemIdentifier printItemId,
            OneClickPrintCatalogService.PrintStatus status)
        {
            // Status changes are not sent to the client directly but routed through the state
            // machine as Module.ChangeStatus.
            DbC.RequireParameterNotNull(this, printItemId);

            // Argument order item id, status, handle must match ProcessStatusChanged;
            // Initialization enqueues this signal, InitialStatus moves to StatusChanged, and
            // StatusChanged processes it.
            moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
                StateMachineType.InitializationStateMachine,
                0,
                this,
                Signals.Module.ChangeStatus,
                printItemId,
                status,
                handle);
        }

        #region private methods

        /// <summary>
        /// Change the status for all print items.
        /// </summary>
        /// <param name="status">print status</param>
        /// <param name="setInitializationResult">Set initialization result or status</param>
        private void PrivateChangeStatusForAllPrintItems(
            OneClickPrintCatalogService.PrintStatus status,
            bool setInitializationResult)
        {
            // The catalog comes from the manager, so InitializePrintCatalog must have run before
            // this method.
            OneClickPrintCatalogService.OneClickPrintCatalog printCatalog =
                moduleLifetimeManager.PrintCatalogManager.PrintCatalog;
            DbC.RequireParameterNotNull(this, printCatalog);
            DbC.RequireMemberNotNull(this, printCatalog.RootPrintItem);
            // The catalog must have exactly one root item; the traversal starts from element 0.
            DbC.Require(this, printCatalog.RootPrintItem.Length == 1,
                        "One root print item expected.");
            DbC.RequireMemberNotNull(this, printCatalog.RootPrintItem[0]);
            // The root must have exactly two children, or the contract fails before any status is
            // changed.
            DbC.Require(this, printCatalog.RootPrintItem[0].Children.Length == 2,
                        "Root print item is expected to have 2 children.");

            // Recursion starts at the root, so every item in the tree gets the same status.
            PrivateChangeStatusForPrintItem(
                printCatalog.RootPrintItem[0],
                status,
                setInitializationResult);
        }

        /// <summary>
        /// Change the status for a specific print item (children of the passed print item are
        /// changed in a recursive way)
        /// </summary>
        /// <param name="printItem">print item</param>
        /// <param name="status">print status</param>
        /// <param name="setInitializationResult">Set initialization result or status</param>
        private void PrivateChangeStatusForPrintItem(
            OneClickPrintCatalogService.OneClickPrintItem printItem,
            OneClickPrintCatalogService.PrintStatus status,
            bool setInitializationResult)
        {
            // The flag picks between recording an initialization result and setting a plain
            // status, for this item and all its descendants.
            if (setInitializationResult)
            {
                moduleLifetimeManager.PrintCatalogManager.SetInitializationResult(
                    printItem.PrintItemId,
                    status);
            }
            else
            {
                moduleLifetimeManager.PrintCatalogManager.SetStatus(
                    printItem.PrintItemId,
                    status);
            }

            // Depth-first pre-order: each parent is updated before its children; an empty Children
            // array ends the recursion.
            foreach (OneClickPrintCatalogService.OneClickPrintItem childPrintItem in printItem.Children)
            {
                PrivateChangeStatusForPrintItem(
                    childPrintItem,
                    status,
                    setInitializationResult);
            }
        }

        #endregion
    }
}
