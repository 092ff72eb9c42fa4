/*
 * Runs the print and save-to-PDF workflows as resumable sequences on the CoRoutine infrastructure.
 * The sequences drive the print engine, the print catalog, the progress manager and the per-module
 * required services, all reached through a ModuleLifetimeManager. Sequence_SavePDF wraps
 * Sequence_Print. Sequence_Print walks every module's items and, for each item that should print,
 * runs Sequence_PreparePrinting and then Sequence_PrintItem as child sequences. Each
 * implementation method switches over step numbers and can suspend while a request or notification
 * is pending, then resume with its locals restored from the context. Cancellation is coordinated
 * through cancelState, the current module, item and handle fields and waitCancelId, which Cancel
 * and the running sequences read and update in turn.
 */
using System;
using System.IO;

using CoDIA.Infrastructure.StateMachines;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;
using SanfordStateMachine;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using OneClickPrintCatalogService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.PrintStateMachine
{
    #region class PrintStateMachineActionLayer
    /// <summary>
    /// This is the action layer that holds all the actions of 
    /// the PrintStateMachine.
    /// </summary>
    public class PrintStateMachineActionLayer
    {
        // ===========================================
        #region Fields

        private readonly ModuleLifetimeManager moduleLifetimeManager;
        /// <summary>
        /// Cancellation progress shared by all sequences. It is No normally and Canceling while a
        /// cancel request is in flight. It becomes Canceled once a cancel took effect, or
        /// CancelNextItem when the module rejected the cancel; the next check in the print loop
        /// then turns CancelNextItem into Canceled.
        /// </summary>
        private CancelState cancelState;
        /// <summary>
        /// Index of the module whose items are being printed, or -1 outside a print.
        /// Sequence_CancelPrinting uses it to pick the module service that receives the cancel
        /// request.
        /// </summary>
        private int printingModule;
        /// <summary>
        /// Item being prepared or printed. Sequence_Print sets it before preparing and clears it
        /// when a module finishes. A null value tells Sequence_CancelPrinting that no item is
        /// active.
        /// </summary>
        private OneClickPrintCatalogService.OneClickPrintItem printingItem;
        /// <summary>
        /// Handle returned by the module's PreparePrintRequest. Page printing and cancel requests
        /// both need it, and it stays null until a prepare succeeds.
        /// </summary>
        private OneClickPrintHandle printingHandle;
        /// <summary>
        /// Request identifier of the single sequence waiting for an in-flight cancel to finish.
        /// Only one waiter is kept. Whoever completes the cancel resumes it and resets this field
        /// to UndefinedRequestIdentifier.
        /// </summary>
        private int waitCancelId = CoRoutine.UndefinedRequestIdentifier;

        #endregion

        // ===========================================
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public PrintStateMachineActionLayer(ModuleLifetimeManager moduleLifetimeManager)
        {
            // The manager is the only route to the print engine, the catalog and the module
            // services, so a null one is rejected at construction. The other fields start at their
            // idle values: no cancel, no module (-1), no item and no handle.
            DbC.RequireParameterNotNull(this, moduleLifetimeManager);
            this.moduleLifetimeManager = moduleLifetimeManager;
            this.cancelState = CancelState.No;
            this.printingModule = -1;
            this.printingItem = null;
            this.printingHandle = null;
        }

        #endregion

        // ===========================================
        #region Public methods

        /// <summary>
        /// Cancel
        /// </summary>
        public void Cancel()
        {
            // Starts the cancel sequence with a null context so it gets a fresh one. It therefore
            // runs next to a suspended print sequence and affects it only through the shared
            // fields.
            this.Sequence_CancelPrinting(null);
        }

        #endregion

        // ===========================================
        #region Private methods

        private void WaitUntilCanceled(int requestId)
        {
            // Only records the identifier. The caller then yields and stays suspended until
            // Sequence_CancelPrinting or Sequence_PreparePrinting calls ContinueSequence with it.
            // A second waiter overwrites the first.
            this.waitCancelId = requestId;
        }
        #endregion


        // ==============================================
        #region PrintStateMachineActionLayer generated methods

        #region SignalContainer class

        /// <summary>
        ///	Returns with the call information.
        /// If the arguments is not valid it returns with none.
        /// </summary>
        private SignalContainer GetSignalContainer(object[] args)
        {
            // Signal-driven sequences receive a one-element array holding the SignalContainer.
            // Every contract check here must pass before the cast, so a wrong length, null or
            // other type is rejected instead of returned.
            DbC.RequireParameterNotNull(this, args);
            DbC.Require(this, args.Length == 1, "Wrong arguments array length.");
            DbC.RequireParameterNotNull(this, args[0]);
            DbC.Require(this, args[0] is SignalContainer, "Wrong type of call runtime information parameter.");
            return args[0] as SignalContainer;
        }

        #endregion


            #region Sequence SavePDF for state Saving to PDF

        /// <summary>
        /// Position 0 validates the request, starts PDF output and runs the print sequence as a
        /// child. Position 1 resumes after that child and completes or cancels the PDF. Every path
        /// answers the original signal exactly once through ContinueSequence with its signal
        /// identifier.
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_SavePDF_Impl_9a9f3e42(SequenceContext context, object[] args)
        {
            // StepFinish is only jumped to within a single run. The guard below allows resuming at
            // positions 0 and 1 only.
            const Int32 StepFinish = 2;

            // Locals are declared up front because they must survive suspension. They are pushed
            // onto the context at the end of the method and popped back on resume.
            SignalContainer signalContainer_ = default(SignalContainer);
            ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.FunctionExecutionService.SavePDFParameters savePDFParameters_ = default(ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.FunctionExecutionService.SavePDFParameters);
            FileInfo fileInfo_ = default(FileInfo);
            Boolean boo_0 = default(Boolean);
            Int32 int_0 = default(int);
            Boolean boo_1 = default(Boolean);
            Boolean boo_2 = default(Boolean);
            Boolean boo_3 = default(Boolean);
            String str_ = default(String);
            Boolean boo_4 = default(Boolean);
            Int32 step = default(int);
            Boolean suspended = false;

            // A negative position means the context was never started through
            // CoRoutine.ExecuteSequence.
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;

            // On resume, values are popped in the reverse of the push order at the bottom of the
            // method. Both lists must change together whenever a local is added or removed.
            if (context.ExecutionPosition != 0)
            {
                boo_4 = (Boolean)context.PopObject();
                str_ = (String)context.PopObject();
                boo_3 = (Boolean)context.PopObject();
                boo_2 = (Boolean)context.PopObject();
                boo_1 = (Boolean)context.PopObject();
                int_0 = (Int32)context.PopObject();
                boo_0 = (Boolean)context.PopObject();
                fileInfo_ = (FileInfo)context.PopObject();
                savePDFParameters_ = (ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.FunctionExecutionService.SavePDFParameters)context.PopObject();
                signalContainer_ = (SignalContainer)context.PopObject();
            }

            // Any position above the last resume point means this context has already run to
            // completion.
            step = context.ExecutionPosition;
            if (step > 1)
            {
                throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();
            }

            while (!suspended)
            {
                switch (step)
                {
                    // execution position 0
                    case 0:

                        // preparing parameters
                        signalContainer_ = this.GetSignalContainer(args);
                        DbC.RequireParameterNotNull(this, signalContainer_.Arguments);
                        DbC.Require(this, signalContainer_.Arguments.Length == 1, "Expected: one argument. Received: " + signalContainer_.Arguments.Length);
                        // The single argument must be SavePDFParameters. The as-cast yields null
                        // for any other type, and the next contract check rejects that.
                        savePDFParameters_ = signalContainer_.Arguments[0] as ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.FunctionExecutionService.SavePDFParameters;
                        DbC.RequireParameterNotNull(this, savePDFParameters_);

                        // file ellenorzes: letezik e es nem readonly
                        fileInfo_ = new FileInfo(savePDFParameters_.PDFFile);
                        // Only an existing read-only file blocks saving. A path that does not
                        // exist yet gives Exists false, so boo_0 is false and saving proceeds.
                        boo_0 = fileInfo_.Exists && (fileInfo_.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
                        if (boo_0)
                        {
                            // The caller is answered with the error first, then the catalog root
                            // is marked Error and the sequence jumps to StepFinish without
                            // printing.
                            CoRoutine.ContinueSequence(signalContainer_.SignalIdentifier, new CannotExecuteFunctionException("The selected file is read-only: " + savePDFParameters_.PDFFile));
                            this.moduleLifetimeManager.PrintCatalogManager.ChangeStatus(
                                 this.moduleLifetimeManager.PrintCatalogManager.Catalog.RootPrintItem[0].PrintItemId,
                                 OneClickPrintCatalogService.PrintStatus.Error);
                            step = StepFinish;
                            break;
                        }

                        // print to pdf
                        boo_1 = this.moduleLifetimeManager.PrintEngine.BeginSaveAsPDF(savePDFParameters_.PDFFile);
                        // False from BeginSaveAsPDF ends the request the same way as a read-only
                        // file, with a different error message.
                        if (!boo_1)
                        {
                            CoRoutine.ContinueSequence(signalContainer_.SignalIdentifier, new CannotExecuteFunctionException("Cannot find the PDF printer"));
                            this.moduleLifetimeManager.PrintCatalogManager.ChangeStatus(
                                this.moduleLifetimeManager.PrintCatalogManager.Catalog.RootPrintItem[0].PrintItemId,
                                OneClickPrintCatalogService.PrintStatus.Error);
                            step = StepFinish;
                            break;
                        }

                        // print
                        this.Sequence_Print(context.NewChild(), null);
                        context.Yield();
                        // If the child has not finished, WaitForResponse(1) returns true: the loop
                        // stops, locals are saved and the next call resumes at position 1.
                        // Otherwise execution continues to step 1 in this same call.
                        if (context.WaitForResponse(1)) { suspended = true; break; }
                        context.BreakAfterYield = true;
                        step = 1;
                        break;

                    // execution position 1
                    case 1:
                        // Reads the cancel outcome the nested print left behind, then clears it to
                        // No, because Sequence_Print resets it only for its own signal-driven
                        // calls.
                        boo_2 = cancelState == CancelState.Canceled;
                        this.cancelState = CancelState.No;
                        if (boo_2)
                        {
                            // A canceled print abandons the PDF instead of finishing it, and the
                            // caller gets FunctionExecutionCanceledException.
                            this.moduleLifetimeManager.PrintEngine.CancelSaveAsPDF();
                            CoRoutine.ContinueSequence(signalContainer_.SignalIdentifier, new FunctionExecutionCanceledException("SavePDF canceled"));
                        }
                        else
                        {
                            // finish print
                            str_ = this.moduleLifetimeManager.PrintEngine.EndSaveAsPDF();
                            // EndSaveAsPDF returns an empty string on success. Any other text is
                            // treated as an error description and appended to the failure message.
                            boo_3 = str_ == String.Empty;
                            if (boo_3)
                            {
                                CoRoutine.ContinueSequence(signalContainer_.SignalIdentifier, CoDIAException.Success);
                            }
                            else
                            {
                                CoRoutine.ContinueSequence(signalContainer_.SignalIdentifier, new CannotExecuteFunctionException("Saving to PDF failed: " + str_));
                                this.moduleLifetimeManager.PrintCatalogManager.ChangeStatus(
                                    this.moduleLifetimeManager.PrintCatalogManager.Catalog.RootPrintItem[0].PrintItemId,
                                    OneClickPrintCatalogService.PrintStatus.Error);
                            }
                        }
                        step = StepFinish;
                        break;

                    case StepFinish:
                        // Ends the progress display on every path, including the two early
                        // failures that never started printing.
                        this.moduleLifetimeManager.ProgressManager.EndProgress();
                        context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
                        return;

                    default:
                        throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();
                }
            }
            // Reached only on suspension. Locals are saved in declaration order, and args are
            // written back so the proxy passes the same arguments when the sequence resumes.
            context.PushObject(signalContainer_);
            context.PushObject(savePDFParameters_);
            context.PushObject(fileInfo_);
            context.PushObject(boo_0);
            context.PushObject(int_0);
            context.PushObject(boo_1);
            context.PushObject(boo_2);
            context.PushObject(boo_3);
            context.PushObject(str_);
            context.PushObject(boo_4);
            ((object[])context.SequenceParameters)[0] = args;
        }

        [SynchronousExecutionAllowed]
        [SequenceImplementationFound]
        private void Sequence_SavePDF_Proxy_9a9f3e42(SequenceContext context)
        {
            // Unpacks the one-slot parameter array that Sequence_SavePDF built around args.
            Object[] parameters = context.SequenceParameters;
            this.Sequence_SavePDF_Impl_9a9f3e42(context, (object[])parameters[0]);
        }

        /// <summary>
        /// Sequence Save As PDF.
        /// </summary>
        public void Sequence_SavePDF(SequenceContext context, object[] args)
        {
            // Binds the implementation to the context and starts it. A null context is replaced by
            // a new one; a disposed context is refused because its sequence has already finished.
            SequenceFunction sequenceFunction = new SequenceFunction(this.Sequence_SavePDF_Proxy_9a9f3e42);
            if (context == null)
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = sequenceFunction;
            // Wrapping args keeps the whole signal array in slot 0, which is the slot the proxy
            // reads and the suspension code rewrites.
            object[] parameters = new object[] { args };
            CoRoutine.ExecuteSequence(context, parameters);
        }

        #endregion


        #region Sequence Print for state Printing

        /// <summary>
        /// Prints all modules' items into one document. Position 0 sets up and counts items. The
        /// named labels form a module loop and an item loop, and positions 1 to 4 are the resume
        /// points after a cancel wait, preparing, printing and the finish notification.
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_Print_Impl_4eb021ab(SequenceContext context, object[] args)
        {
            // Labels 5 to 10 lie above the highest resume position, 4. They are reachable only by
            // jumping within a run, never by resuming.
            const Int32 StepModuleLoop = 5;
            const Int32 StepItemLoop = 6;
            const Int32 StepCheckItem = 7;
            const Int32 StepItemFinished = 8;
            const Int32 StepModuleFinished = 9;
            const Int32 StepFinish = 10;

            SignalContainer signalContainer_ = default(SignalContainer);
            Int32 int_0 = default(int);
            Int32 int_1 = default(int);
            Boolean boo_0 = default(Boolean);
            Int32 int_2 = default(int);
            OneClickPrintCatalogService.OneClickPrintCatalog oneClickPrintCatalog_ = default(OneClickPrintCatalogService.OneClickPrintCatalog);
            OneClickPrintCatalogService.OneClickPrintItem[] oneClickPrintItem_array_ = default(OneClickPrintCatalogService.OneClickPrintItem[]);
            Boolean boo_1 = default(Boolean);
            Int32 int_3 = default(int);
            OneClickPrintCatalogService.OneClickPrintCatalog oneClickPrintCatalog_1 = default(OneClickPrintCatalogService.OneClickPrintCatalog);
            OneClickPrintCatalogService.OneClickPrintItem[] oneClickPrintItem_array_1 = default(OneClickPrintCatalogService.OneClickPrintItem[]);
            Int32 int_4 = default(int);
            OneClickPrintConfiguration oneClickPrintConfiguration_ = default(OneClickPrintConfiguration);
            Boolean boo_2 = default(Boolean);
            Boolean boo_3 = default(Boolean);
            Boolean boo_4 = default(Boolean);
            OneClickPrintCatalogService.PrintStatus printStatus_ = default(OneClickPrintCatalogService.PrintStatus);
            Boolean boo_5 = default(Boolean);
            Boolean boo_6 = default(Boolean);
            Boolean boo_7 = default(Boolean);
            Boolean boo_8 = default(Boolean);
            Boolean boo_9 = default(Boolean);
            Boolean boo_10 = default(Boolean);
            Boolean boo_11 = default(Boolean);
            Boolean boo_12 = default(Boolean);
            Boolean boo_13 = default(Boolean);
            Boolean boo_14 = default(Boolean);
            Boolean boo_15 = default(Boolean);
            Boolean boo_16 = default(Boolean);
            Boolean boo_17 = default(Boolean);
            Int32 step = default(int);
            Boolean suspended = false;

            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;

            if (context.ExecutionPosition != 0)
            {
                boo_17 = (Boolean)context.PopObject();
                boo_16 = (Boolean)context.PopObject();
                boo_15 = (Boolean)context.PopObject();
                boo_14 = (Boolean)context.PopObject();
                boo_13 = (Boolean)context.PopObject();
                boo_12 = (Boolean)context.PopObject();
                boo_11 = (Boolean)context.PopObject();
                boo_10 = (Boolean)context.PopObject();
                boo_9 = (Boolean)context.PopObject();
                boo_8 = (Boolean)context.PopObject();
                boo_7 = (Boolean)context.PopObject();
                boo_6 = (Boolean)context.PopObject();
                boo_5 = (Boolean)context.PopObject();
                printStatus_ = (OneClickPrintCatalogService.PrintStatus)context.PopObject();
                boo_4 = (Boolean)context.PopObject();
                boo_3 = (Boolean)context.PopObject();
                boo_2 = (Boolean)context.PopObject();
                oneClickPrintConfiguration_ = (OneClickPrintConfiguration)context.PopObject();
                int_4 = (Int32)context.PopObject();
                oneClickPrintItem_array_1 = (OneClickPrintCatalogService.OneClickPrintItem[])context.PopObject();
                oneClickPrintCatalog_1 = (OneClickPrintCatalogService.OneClickPrintCatalog)context.PopObject();
                int_3 = (Int32)context.PopObject();
                boo_1 = (Boolean)context.PopObject();
                oneClickPrintItem_array_ = (OneClickPrintCatalogService.OneClickPrintItem[])context.PopObject();
                oneClickPrintCatalog_ = (OneClickPrintCatalogService.OneClickPrintCatalog)context.PopObject();
                int_2 = (Int32)context.PopObject();
                boo_0 = (Boolean)context.PopObject();
                int_1 = (Int32)context.PopObject();
                int_0 = (Int32)context.PopObject();
                signalContainer_ = (SignalContainer)context.PopObject();
            }

            step = context.ExecutionPosition;
            if (step > 4)
            {
                throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();
            }

            while (!suspended)
            {
                switch (step)
                {
                    // execution position 0
                    case 0:

                        // saving the signal
                        boo_0 = args != null;
                        if (boo_0)
                        {
                            signalContainer_ = this.GetSignalContainer(args);
                        }
                        else
                        {
                            signalContainer_ = null;
                        }

                        // begin printing
                        this.moduleLifetimeManager.PrintEngine.StartPrintDocument();

                        // talaljuk meg hany module van
                        int_0 = this.moduleLifetimeManager.ConfigurationManager.EntriesCount;

                        // beallitjuk a kezdeti allapotot
                        this.moduleLifetimeManager.PrintCatalogManager.ChangeStatus(
                            this.moduleLifetimeManager.PrintCatalogManager.Catalog.RootPrintItem[0].PrintItemId,
                            OneClickPrintCatalogService.PrintStatus.Printing);

                        // elemek szama
                        int_2 = 0;
                        int_1 = 0;
                        while (int_1 < int_0)
                        {
                            // setting current module index
                            this.printingModule = int_1;
                            oneClickPrintCatalog_ = this.moduleLifetimeManager.PrintCatalogManager.OneClickPrintCatalogOfModule(int_1);

                            // maga az eloallitas
                            oneClickPrintItem_array_ = this.moduleLifetimeManager.PrintCatalogManager.GetItemsOf(oneClickPrintCatalog_);
                            int_2 += oneClickPrintItem_array_.Length;

                            int_1++;
                        } // while ( int_1 < int_0 )

                        // elemek beallitasa
                        this.moduleLifetimeManager.ProgressManager.InitalizeActions(int_2);

                        // vegigmegyunk minden modulu
                        int_3 = 0;
                        // The module loop starts at index 0 in int_3, separate from the counter
                        // used by the counting pass.
                        step = StepModuleLoop;
                        break;

                    case StepModuleLoop:
                        // With zero modules this jumps straight to StepFinish, and the root item
                        // ends as Done.
                        if (int_3 >= int_0)
                        {
                            step = StepFinish;
                            break;
                        }

                        // setting current module index
                        this.printingModule = int_3;
                        // Fetches the module's catalog and items again, because the arrays from
                        // the counting pass are not kept.
                        oneClickPrintCatalog_1 = this.moduleLifetimeManager.PrintCatalogManager.OneClickPrintCatalogOfModule(int_3);
                        oneClickPrintItem_array_1 = this.moduleLifetimeManager.PrintCatalogManager.GetItemsOf(oneClickPrintCatalog_1);
                        int_4 = 0;
                        step = StepItemLoop;
                        break;

                    case StepItemLoop:
                        // When the item index passes the end of the array, including an empty
                        // array, the module is finished.
                        if (int_4 >= oneClickPrintItem_array_1.Length)
                        {
                            step = StepModuleFinished;
                            break;
                        }

                        // The configuration flags decide in StepCheckItem whether this item is
                        // printed.
                        oneClickPrintConfiguration_ = oneClickPrintItem_array_1[int_4].Configuration;

                        // cancelezes
                        boo_2 = cancelState == CancelState.Canceling;
                        // While a cancel request is in flight, the loop parks itself through
                        // waitCancelId before checking the item, so no item starts during
                        // Canceling.
                        if (!boo_2)
                        {
                            step = StepCheckItem;
                            break;
                        }
                        this.WaitUntilCanceled(context.RequestIdentifier);
                        context.Yield();
                        if (context.WaitForResponse(1)) { suspended = true; break; }
                        context.BreakAfterYield = true;
                        step = 1;
                        break;

                    // execution position 1
                    case 1:
                        // shall we cancel next item?
                        boo_3 = cancelState == CancelState.CancelNextItem;
                        // A cancel the module rejected becomes a real cancel here, so the item
                        // check below stops any further item from starting.
                        if (boo_3)
                        {
                            cancelState = CancelState.Canceled;
                        }
                        step = StepCheckItem;
                        break;

                    case StepCheckItem:
                        // should print item
                        boo_4 = (oneClickPrintConfiguration_.IsEnabled
                            && oneClickPrintConfiguration_.IsPrintable
                            && oneClickPrintConfiguration_.IsSelected)
                            && (cancelState != CancelState.Canceled);

                        // An item prints only when it is enabled, printable and selected and no
                        // cancel has completed. A skipped item still counts as one finished
                        // progress action.
                        if (!boo_4)
                        {
                            step = StepItemFinished;
                            break;
                        }

                        // meghivjuk a start modul funkciÃ³t
                        this.moduleLifetimeManager.PrintEngine.StartPrintItem(oneClickPrintConfiguration_);

                        // elmentjuk az aktualis itemet
                        this.printingItem = oneClickPrintItem_array_1[int_4];

                        // coverpage kezelese
                        if (this.moduleLifetimeManager.PrintCatalogManager.IsCoverPage(this.printingItem.PrintItemId))
                        {
                            // Cover pages print without header and footer. The flag is set
                            // explicitly for every item, so a value from the previous item never
                            // carries over.
                            this.moduleLifetimeManager.PrintEngine.PrintHeaderFooter = false;
                        }
                        else
                        {
                            this.moduleLifetimeManager.PrintEngine.PrintHeaderFooter = true;
                        }                            

                        // nyomtatas elokeszites
                        printStatus_ = this.moduleLifetimeManager.PrintCatalogManager.GetPrintStatusOf(this.printingItem.PrintItemId);
                        // Passes the module index and the item's current catalog status. The
                        // child's result becomes context.ExecutionResult at position 2.
                        this.Sequence_PreparePrinting(context.NewChild(), int_3, printStatus_);
                        context.Yield();
                        if (context.WaitForResponse(2)) { suspended = true; break; }
                        context.BreakAfterYield = true;
                        step = 2;
                        break;

                    // execution position 2
                    case 2:
                        // Pages are requested only after a successful prepare. On failure the
                        // error is logged, but positions 3 and 4 still run so the item is ended
                        // and receives a status.
                        boo_5 = context.ExecutionResult.IsSuccessful();
                        if (boo_5)
                        {
                            this.Sequence_PrintItem(context.NewChild(), int_3);
                            context.Yield();
                            if (context.WaitForResponse(3)) { suspended = true; break; }
                            context.BreakAfterYield = true;
                        }
                        else
                        {
                            CoDIA.Infrastructure.Logging.Log.Error(this, "Print preparing failed.", context.ExecutionResult.Result.ResponseCode);
                        }
                        step = 3;
                        break;

                    // execution position 3
                    case 3:
                        // print finished notification
                        boo_6 = this.moduleLifetimeManager.OneClickPrintRequiredService[int_3].WaitForNotification(
                            context.RequestIdentifier,
                            ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services.OneClickPrintRequiredService.OneClickPrintServiceNotification.PrintFinished);
                        // When WaitForNotification returns true, the sequence yields until the
                        // module's PrintFinished notification arrives. When it returns false, it
                        // moves on to position 4 without yielding.
                        if (boo_6)
                        {
                            context.Yield();
                            if (context.WaitForResponse(4)) { suspended = true; break; }
                            context.BreakAfterYield = true;
                        }
                        step = 4;
                        break;

                    // execution position 4
                    case 4:
                        // end of print to send out the end print data
                        this.moduleLifetimeManager.PrintEngine.EndPrintItem();

                        // shall we cancel next item?
                        boo_7 = cancelState == CancelState.CancelNextItem;
                        // This repeats the CancelNextItem promotion so that a rejected cancel
                        // raised while the item printed is treated as canceled from here on.
                        if (boo_7)
                        {
                            cancelState = CancelState.Canceled;
                        }

                        // setting status
                        boo_8 = cancelState == CancelState.Canceled;
                        // Item status is Canceled once a cancel completed. Otherwise it is Done or
                        // Error depending on the latest response this sequence received, such as
                        // the PrintFinished notification or the child's result.
                        if (boo_8)
                        {
                            // setting the cancelled status
                            this.moduleLifetimeManager.PrintCatalogManager.ChangeStatus(
                                this.printingItem.PrintItemId,
                                OneClickPrintCatalogService.PrintStatus.Canceled);
                        }
                        else
                        {
                            // setting the done status
                            boo_9 = context.ExecutionResult.IsSuccessful();
                            if (boo_9)
                            {
                                this.moduleLifetimeManager.PrintCatalogManager.ChangeStatus(
                                    this.printingItem.PrintItemId,
                                    OneClickPrintCatalogService.PrintStatus.Done);
                            }
                            else
                            {
                                this.moduleLifetimeManager.PrintCatalogManager.ChangeStatus(
                                    this.printingItem.PrintItemId,
                                    OneClickPrintCatalogService.PrintStatus.Error);
                            }                           
                        }
                        step = StepItemFinished;
                        break;

                    case StepItemFinished:
                        // Called for printed and skipped items alike, which keeps the progress
                        // count in step with the total passed to InitalizeActions.
                        this.moduleLifetimeManager.ProgressManager.ActionFinished();

                        // if cancel is requested, break out.
                        boo_10 = cancelState == CancelState.Canceled;
                        // After a completed cancel, the remaining items of this module are not
                        // visited.
                        if (boo_10)
                        {
                            step = StepModuleFinished;
                            break;
                        }

                        int_4++;
                        step = StepItemLoop;
                        break;

                    case StepModuleFinished:
                        // mehetunk a kovetkezo elemre
                        this.printingItem = null;
                        // Clearing the item and handle tells a later Cancel that nothing is being
                        // printed, so that Cancel completes immediately.
                        this.printingHandle = null;

                        // if cancel is requested, break out.
                        boo_11 = cancelState == CancelState.Canceled;
                        // A completed cancel also skips all remaining modules.
                        if (boo_11)
                        {
                            step = StepFinish;
                            break;
                        }

                        int_3++;
                        step = StepModuleLoop;
                        break;

                    case StepFinish:
                        boo_12 = cancelState == CancelState.Canceled;
                        // The root item reflects the whole run: Canceled after a completed cancel,
                        // otherwise Done, even if individual items ended with Error.
                        if (boo_12)
                        {
                            this.moduleLifetimeManager.PrintCatalogManager.ChangeStatus(
                                this.moduleLifetimeManager.PrintCatalogManager.Catalog.RootPrintItem[0].PrintItemId,
                                OneClickPrintCatalogService.PrintStatus.Canceled);
                        }
                        else
                        {
                            this.moduleLifetimeManager.PrintCatalogManager.ChangeStatus(
                                this.moduleLifetimeManager.PrintCatalogManager.Catalog.RootPrintItem[0].PrintItemId,
                                OneClickPrintCatalogService.PrintStatus.Done);
                        }
                        // Ends progress before the document is closed. The engine is told whether
                        // the run was canceled and whether the last response failed.
                        this.moduleLifetimeManager.ProgressManager.EndProgress();

                        // end print
                        this.moduleLifetimeManager.PrintEngine.EndPrintDocument(cancelState == CancelState.Canceled, !context.ExecutionResult.IsSuccessful());

                        // end of print (a SavePDF around it reads the cancel state first)
                        this.printingModule = -1;
                        // A signal-driven call resets cancelState so the next print starts from
                        // No. For nested calls boo_0 is false and the value is kept.
                        if (boo_0)
                        {
                            this.cancelState = CancelState.No;
                        }

                        // send a response, in case of this was a call with ResponseNotRequired flag
                        boo_17 = signalContainer_ != null;
                        // A signal-driven call is always answered with Success. Per-item outcomes
                        // are visible only through the catalog statuses.
                        if (boo_17)
                        {
                            CoRoutine.ContinueSequence(signalContainer_.SignalIdentifier, CoDIAException.Success);
                        }

                        // finish sequence
                        context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
                        return;

                    default:
                        throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();
                }
            }
            // Suspension save for the print sequence. The push order here must stay the exact
            // mirror of the pop order at the top of the method.
            context.PushObject(signalContainer_);
            context.PushObject(int_0);
            context.PushObject(int_1);
            context.PushObject(boo_0);
            context.PushObject(int_2);
            context.PushObject(oneClickPrintCatalog_);
            context.PushObject(oneClickPrintItem_array_);
            context.PushObject(boo_1);
            context.PushObject(int_3);
            context.PushObject(oneClickPrintCatalog_1);
            context.PushObject(oneClickPrintItem_array_1);
            context.PushObject(int_4);
            context.PushObject(oneClickPrintConfiguration_);
            context.PushObject(boo_2);
            context.PushObject(boo_3);
            context.PushObject(boo_4);
            context.PushObject(printStatus_);
            context.PushObject(boo_5);
            context.PushObject(boo_6);
            context.PushObject(boo_7);
            context.PushObject(boo_8);
            context.PushObject(boo_9);
            context.PushObject(boo_10);
            context.PushObject(boo_11);
            context.PushObject(boo_12);
            context.PushObject(boo_13);
            context.PushObject(boo_14);
            context.PushObject(boo_15);
            context.PushObject(boo_16);
            context.PushObject(boo_17);
            ((object[])context.SequenceParameters)[0] = args;
        }

        [SynchronousExecutionAllowed]
        [SequenceImplementationFound]
        private void Sequence_Print_Proxy_4eb021ab(SequenceContext context)
        {
            // Unpacks the one-slot parameter array that Sequence_Print built around args.
            Object[] parameters = context.SequenceParameters;
            this.Sequence_Print_Impl_4eb021ab(context, (object[])parameters[0]);
        }

        /// <summary>
        /// Sequence Print
        /// </summary>
        public void Sequence_Print(SequenceContext context, object[] args)
        {
            // Public entry used both for a signal-driven print and, with null args, as a child of
            // SavePDF.
            SequenceFunction sequenceFunction = new SequenceFunction(this.Sequence_Print_Proxy_4eb021ab);
            if (context == null)
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = sequenceFunction;
            object[] parameters = new object[] { args };
            CoRoutine.ExecuteSequence(context, parameters);
        }

        #endregion


        #region Sequence PreparePrinting

        /// <summary>
        /// Asks the module to prepare the current item and obtains its print handle. It handles a
        /// cancel that arrives before, during or after the request. The outcome is stored with
        /// SetSequenceResult so the parent can read it at its position 2.
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_PreparePrinting_Impl_86f2086e(SequenceContext context, Int32 module, OneClickPrintCatalogService.PrintStatus status)
        {
            // Labels 6 to 10 lie above the highest resume position, 5, and are reached only by
            // jumping within a run.
            const Int32 StepWaitPrepared = 6;
            const Int32 StepPrepared = 7;
            const Int32 StepReleaseWaiting = 8;
            const Int32 StepCannotPrint = 9;
            const Int32 StepFinish = 10;

            AsyncResult asyncResult_ = default(AsyncResult);
            Boolean boo_0 = default(Boolean);
            Boolean boo_1 = default(Boolean);
            Boolean boo_2 = default(Boolean);
            Boolean boo_3 = default(Boolean);
            CoDIAException coDIAException_0 = default(CoDIAException);
            Boolean boo_4 = default(Boolean);
            Boolean boo_5 = default(Boolean);
            Boolean boo_6 = default(Boolean);
            Boolean boo_7 = default(Boolean);
            Boolean boo_8 = default(Boolean);
            Int32 int_0 = default(int);
            Boolean boo_9 = default(Boolean);
            Boolean boo_10 = default(Boolean);
            Int32 step = default(int);
            Boolean suspended = false;

            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;

            if (context.ExecutionPosition != 0)
            {
                boo_10 = (Boolean)context.PopObject();
                boo_9 = (Boolean)context.PopObject();
                int_0 = (Int32)context.PopObject();
                boo_8 = (Boolean)context.PopObject();
                boo_7 = (Boolean)context.PopObject();
                boo_6 = (Boolean)context.PopObject();
                boo_5 = (Boolean)context.PopObject();
                boo_4 = (Boolean)context.PopObject();
                coDIAException_0 = (CoDIAException)context.PopObject();
                boo_3 = (Boolean)context.PopObject();
                boo_2 = (Boolean)context.PopObject();
                boo_1 = (Boolean)context.PopObject();
                boo_0 = (Boolean)context.PopObject();
                asyncResult_ = (AsyncResult)context.PopObject();
            }

            step = context.ExecutionPosition;
            if (step > 5)
            {
                throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();
            }

            while (!suspended)
            {
                switch (step)
                {
                    // execution position 0
                    case 0:
                        // The parent sets printingItem before starting this child. Every later
                        // step reads its PrintItemId.
                        DbC.RequireParameterNotNull(this, this.printingItem);

                        // cancelezes
                        boo_0 = cancelState == CancelState.Canceling;
                        // If a cancel request is still in flight, the sequence waits for it before
                        // deciding whether to prepare.
                        if (boo_0)
                        {
                            this.WaitUntilCanceled(context.RequestIdentifier);
                            context.Yield();
                            if (context.WaitForResponse(1)) { suspended = true; break; }
                            context.BreakAfterYield = true;
                        }
                        step = 1;
                        break;

                    // execution position 1
                    case 1:
                        // Items whose status is Deleting or Wait are never prepared. Any other
                        // status proceeds unless a cancel has completed. For example, status Wait
                        // with no cancel ends with the message "Cannot print. The status is Wait".
                        switch (status)
                        {
                            case OneClickPrintCatalogService.PrintStatus.Deleting:
                            case OneClickPrintCatalogService.PrintStatus.Wait:
                                boo_1 = false;
                                break;
                            default:
                                boo_1 = cancelState != CancelState.Canceled;
                                break;
                        }
                        if (!boo_1)
                        {
                            step = StepCannotPrint;
                            break;
                        }

                        // csak akkor dolgozzunk, ha meg van szamunkra jelolve                
                        this.moduleLifetimeManager.PrintCatalogManager.ChangeStatus(
                            this.printingItem.PrintItemId,
                            OneClickPrintCatalogService.PrintStatus.Loading);

                        // start preparing...
                        this.moduleLifetimeManager.OneClickPrintRequiredService[module].Server.PreparePrintRequest(context.RequestIdentifier, this.printingItem.PrintItemId);
                        // The response to this request carries the handle. Completion of preparing
                        // is awaited separately, as the PrintPreparingFinished notification.
                        context.Yield();
                        if (context.WaitForResponse(2)) { suspended = true; break; }
                        context.BreakAfterYield = true;
                        step = 2;
                        break;

                    // execution position 2
                    case 2:
                        // A failed request is turned into an error AsyncResult, so the check below
                        // treats request failures and error responses the same way.
                        boo_2 = context.ExecutionResult.IsSuccessful();
                        if (boo_2)
                        {
                            asyncResult_ = context.ExecutionResult.Result;
                        }
                        else
                        {
                            asyncResult_ = new AsyncResult(context.RequestIdentifier, new CoDIAException("PreparePrinting failed", context.ExecutionResult.Result.ResponseCode));
                        }

                        // A failed prepare skips the notification wait but still goes through
                        // StepReleaseWaiting, so a parked cancel waiter is resumed.
                        boo_3 = asyncResult_.IsSuccessful();
                        if (!boo_3)
                        {
                            CoDIA.Infrastructure.Logging.Log.Error(this, "...PrintPreparingFinishedNotification received with error.", context.ExecutionResult.Result.ResponseCode);
                            // No handle is kept after a failure, so Sequence_PrintItem and
                            // Sequence_CancelPrinting see that no item can be addressed.
                            this.printingHandle = null;
                            step = StepReleaseWaiting;
                            break;
                        }

                        // handle-unk lesz visszaadva
                        DbC.RequireParameterNotNull(this, asyncResult_.ResponseParameters);
                        // The response must hold exactly one parameter, the OneClickPrintHandle.
                        // Anything else fails these contract checks.
                        DbC.Require(this, asyncResult_.ResponseParameters.Length == 1, "handle expected");
                        this.printingHandle = asyncResult_.ResponseParameters[0] as OneClickPrintHandle;
                        DbC.RequireParameterNotNull(this, this.printingHandle);

                        // print canceled - sent a cancel to the module
                        boo_4 = cancelState == CancelState.Canceling;
                        // A Cancel that arrived while no handle existed left cancelState at
                        // Canceling. Now that the handle is known, this sequence sends the cancel
                        // request itself.
                        if (!boo_4)
                        {
                            step = StepWaitPrepared;
                            break;
                        }
                        this.moduleLifetimeManager.OneClickPrintRequiredService[module].Server.CancelRequest(context.RequestIdentifier, this.printingHandle);
                        context.Yield();
                        if (context.WaitForResponse(3)) { suspended = true; break; }
                        context.BreakAfterYield = true;
                        step = 3;
                        break;

                    // execution position 3
                    case 3:
                        // The outcome matches Sequence_CancelPrinting: success means Canceled, and
                        // a rejected cancel means CancelNextItem, so the current item completes
                        // first.
                        boo_5 = context.ExecutionResult.IsSuccessful();
                        if (boo_5)
                        {
                            this.cancelState = CancelState.Canceled;
                        }
                        else
                        {
                            this.cancelState = CancelState.CancelNextItem;
                        }
                        step = StepWaitPrepared;
                        break;

                    case StepWaitPrepared:
                        // meg nem volt cancel
                        coDIAException_0 = CoDIAException.Success;

                        // wait for notification...
                        boo_6 = this.moduleLifetimeManager.OneClickPrintRequiredService[module].WaitForNotification(
                            context.RequestIdentifier,
                            ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services.OneClickPrintRequiredService.OneClickPrintServiceNotification.PrintPreparingFinished);
                        // When WaitForNotification returns true, the sequence yields and reads the
                        // notification's response code at position 4.
                        if (boo_6)
                        {
                            context.Yield();
                            if (context.WaitForResponse(4)) { suspended = true; break; }
                            context.BreakAfterYield = true;
                            step = 4;
                            break;
                        }
                        // When no wait is needed, the stored last result of the
                        // PrintPreparingFinished notification serves as the outcome.
                        coDIAException_0 = this.moduleLifetimeManager.OneClickPrintRequiredService[module].LastResultOfNotification(ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services.OneClickPrintRequiredService.OneClickPrintServiceNotification.PrintPreparingFinished);
                        step = StepPrepared;
                        break;

                    // execution position 4
                    case 4:
                        // The notification's response code decides success at StepPrepared, the
                        // same way as the stored result on the path without waiting.
                        coDIAException_0 = context.ExecutionResult.Result.ResponseCode;
                        step = StepPrepared;
                        break;

                    case StepPrepared:
                        // mi lett az eredmeny?
                        boo_7 = coDIAException_0.IsSuccess();
                        // A successful notification gives a fresh Success result. Any error is
                        // wrapped as "PreparePrinting failed" with the last response code.
                        if (boo_7)
                        {
                            // minden OK!
                            asyncResult_ = new AsyncResult(context.RequestIdentifier, CoDIAException.Success);
                        }
                        else
                        {
                            CoDIA.Infrastructure.Logging.Log.Error(this, "PrintPreparingFinishedNotification received with error", context.ExecutionResult.Result.ResponseCode);
                            asyncResult_ = new AsyncResult(context.RequestIdentifier, new CoDIAException("PreparePrinting failed", context.ExecutionResult.Result.ResponseCode));
                        }
                        step = StepReleaseWaiting;
                        break;

                    case StepReleaseWaiting:
                        // ha van akire varunk, hogy vege van a cancelezesnek, akkor mondjuk meg, hogy vege
                        boo_8 = this.waitCancelId != CoRoutine.UndefinedRequestIdentifier;
                        // Resumes the sequence parked by WaitUntilCanceled, passing no result
                        // code, and clears the slot first so that sequence is resumed only once.
                        if (boo_8)
                        {
                            int_0 = this.waitCancelId;
                            this.waitCancelId = CoRoutine.UndefinedRequestIdentifier;
                            CoRoutine.ContinueSequence(int_0);
                        }
                        step = StepFinish;
                        break;

                    case StepCannotPrint:
                        // tehat a cancezelodik
                        boo_9 = cancelState == CancelState.Canceling;
                        // An item that cannot be prepared still waits out an in-flight cancel, so
                        // that the result below can report the cancel rather than the status.
                        if (boo_9)
                        {
                            this.WaitUntilCanceled(context.RequestIdentifier);
                            context.Yield();
                            if (context.WaitForResponse(5)) { suspended = true; break; }
                            context.BreakAfterYield = true;
                        }
                        step = 5;
                        break;

                    // execution position 5
                    case 5:
                        // cancelezni volt szo
                        boo_10 = cancelState == CancelState.Canceled;
                        // A completed cancel yields PrintCanceledException. Otherwise the message
                        // names the blocking status, or the status string when the item was
                        // refused only because of the cancel state.
                        if (boo_10)
                        {
                            asyncResult_ = new AsyncResult(context.RequestIdentifier, new ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService.PrintCanceledException());
                        }
                        else
                        {
                            asyncResult_ = new AsyncResult(context.RequestIdentifier, new CoDIAException("Cannot print. The status is " + status.ToString()));
                        }
                        step = StepFinish;
                        break;

                    // Every path sets asyncResult_ before arriving here, and the parent reads it
                    // as context.ExecutionResult.
                    case StepFinish:
                        // OK
                        context.SetSequenceResult(asyncResult_);
                        context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
                        return;

                    default:
                        throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();
                }
            }
            // Besides the locals, module and status are written back into their parameter slots so
            // the proxy passes them again on resume.
            context.PushObject(asyncResult_);
            context.PushObject(boo_0);
            context.PushObject(boo_1);
            context.PushObject(boo_2);
            context.PushObject(boo_3);
            context.PushObject(coDIAException_0);
            context.PushObject(boo_4);
            context.PushObject(boo_5);
            context.PushObject(boo_6);
            context.PushObject(boo_7);
            context.PushObject(boo_8);
            context.PushObject(int_0);
            context.PushObject(boo_9);
            context.PushObject(boo_10);
            ((object[])context.SequenceParameters)[0] = module;
            ((object[])context.SequenceParameters)[1] = status;
        }

        [SynchronousExecutionAllowed]
        [SequenceImplementationFound]
        private void Sequence_PreparePrinting_Proxy_86f2086e(SequenceContext context)
        {
            Object[] parameters = context.SequenceParameters;
            // Parameter order must match the array built in Sequence_PreparePrinting: the module
            // index first, then the print status.
            this.Sequence_PreparePrinting_Impl_86f2086e(context, (int)parameters[0], (OneClickPrintCatalogService.PrintStatus)parameters[1]);
        }

        /// <summary>
        /// Sequence PreparePrinting
        /// </summary>
        private void Sequence_PreparePrinting(SequenceContext context, Int32 module, OneClickPrintCatalogService.PrintStatus status)
        {
            SequenceFunction sequenceFunction = new SequenceFunction(this.Sequence_PreparePrinting_Proxy_86f2086e);
            if (context == null)
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = sequenceFunction;
            // Boxes the module index and status into the slots that the proxy casts back.
            object[] parameters = new object[] { module, status };
            CoRoutine.ExecuteSequence(context, parameters);
        }

        #endregion


        #region Sequence PrintItem

        /// <summary>
        /// Prints the current item page by page. For each page it gets the next page from the print
        /// engine, passes its graphics to the module and waits for PagePrinted, continuing while
        /// the module reports HasNextPage. Module errors set a PrintNotStartedException as the
        /// sequence result, while module-reported cancels end the sequence without an error result.
        /// </summary>
        private void Sequence_PrintItem_Impl_41f00b32(SequenceContext context, Int32 module)
        {
            // Labels 4 to 6 lie above the highest resume position, 3, and are reached only by
            // jumping within a run.
            const Int32 StepLoop = 4;
            const Int32 StepPageFinished = 5;
            const Int32 StepFinish = 6;

            Boolean boo_0 = default(Boolean);
            Boolean boo_1 = default(Boolean);
            Boolean boo_2 = default(Boolean);
            ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.PrintEngine.PagePrintContext pagePrintContext_ = default(ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.PrintEngine.PagePrintContext);
            OneClickPrintPage oneClickPrintPage_ = default(OneClickPrintPage);
            Boolean boo_3 = default(Boolean);
            Boolean boo_4 = default(Boolean);
            Boolean boo_5 = default(Boolean);
            Boolean boo_6 = default(Boolean);
            OneClickPrintSequenceInformation oneClickPrintSequenceInformation_ = default(OneClickPrintSequenceInformation);
            Boolean boo_7 = default(Boolean);
            Boolean boo_8 = default(Boolean);
            Int32 step = default(int);
            Boolean suspended = false;

            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;

            if (context.ExecutionPosition != 0)
            {
                boo_8 = (Boolean)context.PopObject();
                boo_7 = (Boolean)context.PopObject();
                oneClickPrintSequenceInformation_ = (OneClickPrintSequenceInformation)context.PopObject();
                boo_6 = (Boolean)context.PopObject();
                boo_5 = (Boolean)context.PopObject();
                boo_4 = (Boolean)context.PopObject();
                boo_3 = (Boolean)context.PopObject();
                oneClickPrintPage_ = (OneClickPrintPage)context.PopObject();
                pagePrintContext_ = (ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.PrintEngine.PagePrintContext)context.PopObject();
                boo_2 = (Boolean)context.PopObject();
                boo_1 = (Boolean)context.PopObject();
                boo_0 = (Boolean)context.PopObject();
            }

            step = context.ExecutionPosition;
            if (step > 3)
            {
                throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();
            }

            while (!suspended)
            {
                switch (step)
                {
                    // execution position 0
                    case 0:

                        // A successful prepare must have stored both the handle and the item
                        // before this child starts.
                        DbC.RequireParameterNotNull(this, this.printingHandle);
                        DbC.RequireParameterNotNull(this, this.printingItem);

                        // ez lesz a vegeredmeny
                        boo_0 = true;

                        // beallitjuk a jelenlegi item statusat
                        this.moduleLifetimeManager.PrintCatalogManager.ChangeStatus(
                            this.printingItem.PrintItemId,
                            OneClickPrintCatalogService.PrintStatus.Printing);

                        step = StepLoop;
                        break;

                    case StepLoop:
                        // boo_0 is the loop flag. It starts true and becomes false when a cancel
                        // has completed, an error occurs or the module reports no further page.
                        boo_7 = boo_0;
                        if (!boo_7)
                        {
                            step = StepFinish;
                            break;
                        }

                        // cancelezes
                        boo_1 = cancelState == CancelState.Canceling;
                        // A cancel request in flight is waited out before the next page is
                        // requested.
                        if (boo_1)
                        {
                            this.WaitUntilCanceled(context.RequestIdentifier);
                            context.Yield();
                            if (context.WaitForResponse(1)) { suspended = true; break; }
                            context.BreakAfterYield = true;
                        }
                        step = 1;
                        break;

                    // execution position 1
                    case 1:
                        // A completed cancel ends the loop before a new page is requested.
                        boo_2 = cancelState == CancelState.Canceled;
                        if (boo_2)
                        {
                            boo_0 = false;
                            step = StepLoop;
                            break;
                        }

                        // nyomtatas
                        pagePrintContext_ = this.moduleLifetimeManager.PrintEngine.PrintNextPage();

                        // create the context
                        oneClickPrintPage_ = new OneClickPrintPage(new OneClickPrintContext(pagePrintContext_.PageGraphics));

                        // printing
                        this.moduleLifetimeManager.OneClickPrintRequiredService[module].Server.PrintNextPageRequest(context.RequestIdentifier, this.printingHandle, oneClickPrintPage_);
                        context.Yield();
                        if (context.WaitForResponse(2)) { suspended = true; break; }
                        context.BreakAfterYield = true;
                        step = 2;
                        break;

                    // execution position 2
                    case 2:
                        // valamelyik rendban ment
                        boo_3 = context.ExecutionResult.IsSuccessful();
                        // After a successful page request, the sequence yields for the PagePrinted
                        // notification only when WaitForNotification returns true. Otherwise
                        // position 3 reads the page request's own result.
                        if (boo_3)
                        {
                            // wait for notification...
                            boo_4 = this.moduleLifetimeManager.OneClickPrintRequiredService[module].WaitForNotification(
                                context.RequestIdentifier,
                                ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services.OneClickPrintRequiredService.OneClickPrintServiceNotification.PagePrinted);
                            if (boo_4)
                            {
                                context.Yield();
                                if (context.WaitForResponse(3)) { suspended = true; break; }
                                context.BreakAfterYield = true;
                            } // Notification
                            step = 3;
                            break;
                        }

                        // A cancel reported by the module ends the sequence at once, without
                        // calling PrintNextPageFinished and without setting an error result.
                        boo_8 = context.ExecutionResult.Result.ResponseCode is PrintCanceledException;
                        if (boo_8)
                        {
                            // this was cancelaton
                            step = StepFinish;
                            break;
                        }

                        // error happened in module
                        CoDIA.Infrastructure.Logging.Log.Error(this, "Start printing a page failed.", context.ExecutionResult.Result.ResponseCode);
                        // Any other failure becomes the sequence result. The loop stops, and
                        // StepPageFinished still hands the page context back to the engine.
                        context.SetSequenceResult(new PrintNotStartedException("Cannot start printing.", context.ExecutionResult.Result.ResponseCode));
                        boo_0 = false;
                        step = StepPageFinished;
                        break;

                    // execution position 3
                    case 3:
                        // This check runs before the success test, so even an error response must
                        // carry two parameters to pass it.
                        CoDIA.Infrastructure.DesignByContract.DbC.RequireParameterNotNull(this, context.ExecutionResult.Result.ResponseParameters);
                        CoDIA.Infrastructure.DesignByContract.DbC.Require(this, context.ExecutionResult.Result.ResponseParameters.Length == 2, "OCPHandle and OneClickPrintSequenceInformation expected");

                        boo_5 = context.ExecutionResult.IsSuccessful();
                        if (boo_5)
                        {
                            // there was no cancel
                            oneClickPrintSequenceInformation_ = context.ExecutionResult.Result.ResponseParameters[1] as OneClickPrintSequenceInformation;
                            DbC.RequireParameterNotNull(this, oneClickPrintSequenceInformation_);
                            // The module decides how many pages are printed. For example, a
                            // three-page item runs the loop three times, and the third response
                            // returns HasNextPage false.
                            boo_0 = oneClickPrintSequenceInformation_.HasNextPage;
                        }
                        else
                        {
                            // A failed page is treated as a cancel when the response code is
                            // PrintCanceledException. That path logs a warning and ends the
                            // sequence directly.
                            boo_6 = context.ExecutionResult.Result.ResponseCode is PrintCanceledException;
                            if (boo_6)
                            {
                                // this was cancelaton
                                CoDIA.Infrastructure.Logging.Log.Warn(this, "Page printing was canceled.", context.ExecutionResult.Result.ResponseCode);
                                step = StepFinish;
                                break;
                            }

                            // error happened in module
                            CoDIA.Infrastructure.Logging.Log.Error(this, "Page printing has error.", context.ExecutionResult.Result.ResponseCode);
                            // Any other page error is recorded as the result. The loop flag is
                            // cleared and the page context is still released at StepPageFinished.
                            context.SetSequenceResult(new PrintNotStartedException("Page printing error!", context.ExecutionResult.Result.ResponseCode));
                            boo_0 = false;
                        } // handle OK
                        step = StepPageFinished;
                        break;

                    // The page context is handed back to the engine after every completed or
                    // failed page, before the loop tests its flag again.
                    case StepPageFinished:
                        // print released
                        this.moduleLifetimeManager.PrintEngine.PrintNextPageFinished(pagePrintContext_);
                        step = StepLoop;
                        break;

                    case StepFinish:
                        // finished
                        context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
                        return;

                    default:
                        throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();
                }
            }
            // Suspension save for the page loop, mirroring the pops at the top. The module index
            // is written back for the proxy.
            context.PushObject(boo_0);
            context.PushObject(boo_1);
            context.PushObject(boo_2);
            context.PushObject(pagePrintContext_);
            context.PushObject(oneClickPrintPage_);
            context.PushObject(boo_3);
            context.PushObject(boo_4);
            context.PushObject(boo_5);
            context.PushObject(boo_6);
            context.PushObject(oneClickPrintSequenceInformation_);
            context.PushObject(boo_7);
            context.PushObject(boo_8);
            ((object[])context.SequenceParameters)[0] = module;
        }

        [SequenceImplementationFound]
        private void Sequence_PrintItem_Proxy_41f00b32(SequenceContext context)
        {
            Object[] parameters = context.SequenceParameters;
            // Casts the stored module index back for the implementation.
            this.Sequence_PrintItem_Impl_41f00b32(context, (int)parameters[0]);
        }

        /// <summary>
        /// Sequence PrintItem
        /// </summary>
        private void Sequence_PrintItem(SequenceContext context, Int32 module)
        {
            // Starts page printing for the given module index, with the context created by the
            // parent through NewChild.
            SequenceFunction sequenceFunction = new SequenceFunction(this.Sequence_PrintItem_Proxy_41f00b32);
            if (context == null)
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = sequenceFunction;
            object[] parameters = new object[] { module };
            CoRoutine.ExecuteSequence(context, parameters);
        }

        #endregion


        #region Sequence CancelPrinting

        /// <summary>
        /// Requests cancellation of the running print. It first waits out any cancel already in
        /// flight. Unless a cancel has already completed, it then sets Canceling and, when an item
        /// with a handle is active, sends CancelRequest to that item's module. The resulting state
        /// is recorded and any parked waiter is resumed with the response code.
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_CancelPrinting_Impl_27324c25(SequenceContext context)
        {
            // The only label is 3, above the highest resume position, 2.
            const Int32 StepFinish = 3;

            Boolean boo_0 = default(Boolean);
            Boolean boo_1 = default(Boolean);
            Boolean boo_2 = default(Boolean);
            ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services.OneClickPrintRequiredService oneClickPrintRequiredService_ = default(ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services.OneClickPrintRequiredService);
            Boolean boo_3 = default(Boolean);
            Boolean boo_4 = default(Boolean);
            Int32 int_0 = default(int);
            Int32 step = default(int);
            Boolean suspended = false;

            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;

            if (context.ExecutionPosition != 0)
            {
                int_0 = (Int32)context.PopObject();
                boo_4 = (Boolean)context.PopObject();
                boo_3 = (Boolean)context.PopObject();
                oneClickPrintRequiredService_ = (ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services.OneClickPrintRequiredService)context.PopObject();
                boo_2 = (Boolean)context.PopObject();
                boo_1 = (Boolean)context.PopObject();
                boo_0 = (Boolean)context.PopObject();
            }

            step = context.ExecutionPosition;
            if (step > 2)
            {
                throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();
            }

            while (!suspended)
            {
                switch (step)
                {
                    // execution position 0
                    case 0:

                        // cancelezes
                        boo_0 = cancelState == CancelState.Canceling;
                        // A second Cancel during an in-flight cancel parks here until the first
                        // one finishes.
                        if (boo_0)
                        {
                            this.WaitUntilCanceled(context.RequestIdentifier);
                            context.Yield();
                            if (context.WaitForResponse(1)) { suspended = true; break; }
                            context.BreakAfterYield = true;
                        }
                        step = 1;
                        break;

                    // execution position 1
                    case 1:
                        // if not canceled yet...
                        boo_1 = cancelState != CancelState.Canceled;
                        // Once a cancel has completed, nothing more is done, so further Cancel
                        // calls have no effect until cancelState is reset.
                        if (!boo_1)
                        {
                            step = StepFinish;
                            break;
                        }

                        // Canceling is set before anything is sent, so the print loop and
                        // Sequence_PreparePrinting park or react even when no request can be sent
                        // yet.
                        this.cancelState = CancelState.Canceling;

                        // talaljuk meg, hogy van e nyomtatas
                        boo_2 = this.printingHandle != null && this.printingItem != null && this.printingModule != (-1);
                        // A cancel request needs the handle, the item and the module. If no item
                        // is active, the cancel completes at once. If an item exists but has no
                        // handle, Canceling stays set for Sequence_PreparePrinting, which sends
                        // the cancel itself if it then receives a handle.
                        if (!boo_2)
                        {
                            if (this.printingItem == null)
                            {
                                // no item is being printed: nothing to wait for
                                this.cancelState = CancelState.Canceled;
                            }
                            step = StepFinish;
                            break;
                        }

                        // The service is chosen by printingModule, the module whose item holds the
                        // handle being canceled.
                        oneClickPrintRequiredService_ = this.moduleLifetimeManager.OneClickPrintRequiredService[this.printingModule];

                        // a status mar cancelezodes...
                        oneClickPrintRequiredService_.Server.CancelRequest(context.RequestIdentifier, this.printingHandle);
                        context.Yield();
                        if (context.WaitForResponse(2)) { suspended = true; break; }
                        context.BreakAfterYield = true;
                        step = 2;
                        break;

                    // execution position 2
                    case 2:
                        // Success means the module stopped the item. On an error the warning is
                        // logged and CancelNextItem lets the current item finish, after which the
                        // print loop marks everything canceled.
                        boo_3 = context.ExecutionResult.IsSuccessful();
                        if (boo_3)
                        {
                            this.cancelState = CancelState.Canceled;
                        }
                        else
                        {
                            CoDIA.Infrastructure.Logging.Log.Warn(this, "CancelResponse returned with error", context.ExecutionResult.Result.ResponseCode);
                            this.cancelState = CancelState.CancelNextItem;
                        }

                        // ha van valaki aki vegere akar varni, akkor mondjuk meg, hogy vege
                        boo_4 = this.waitCancelId != CoRoutine.UndefinedRequestIdentifier;
                        // The parked waiter is resumed with this cancel's response code and the
                        // slot is cleared first. The resume in Sequence_PreparePrinting, by
                        // contrast, passes no code.
                        if (boo_4)
                        {
                            int_0 = this.waitCancelId;
                            this.waitCancelId = CoRoutine.UndefinedRequestIdentifier;
                            CoRoutine.ContinueSequence(int_0, context.ExecutionResult.Result.ResponseCode);
                        }
                        step = StepFinish;
                        break;

                    case StepFinish:
                        context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
                        return;

                    default:
                        throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();
                }
            }
            // Suspension save for the cancel sequence, mirroring the pops at the top. There are no
            // parameters to write back.
            context.PushObject(boo_0);
            context.PushObject(boo_1);
            context.PushObject(boo_2);
            context.PushObject(oneClickPrintRequiredService_);
            context.PushObject(boo_3);
            context.PushObject(boo_4);
            context.PushObject(int_0);
        }

        [SynchronousExecutionAllowed]
        [SequenceImplementationFound]
        private void Sequence_CancelPrinting_Proxy_27324c25(SequenceContext context)
        {
            Object[] parameters = context.SequenceParameters;
            // The parameter array is empty for this sequence, so nothing is unpacked.
            this.Sequence_CancelPrinting_Impl_27324c25(context);
        }

        /// <summary>
        /// Sequence CancelPrinting
        /// </summary>
        private void Sequence_CancelPrinting(SequenceContext context)
        {
            SequenceFunction sequenceFunction = new SequenceFunction(this.Sequence_CancelPrinting_Proxy_27324c25);
            if (context == null)
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = sequenceFunction;
            // The cancel sequence takes no arguments, so it starts with an empty parameter array.
            object[] parameters = new object[] { };
            CoRoutine.ExecuteSequence(context, parameters);
        }

        #endregion
        #endregion
    }
	#endregion
}
