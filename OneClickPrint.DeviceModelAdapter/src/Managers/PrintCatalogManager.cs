/*
 * Keeps a print catalog with one "device parameters" item, along with that item's configuration
 * and print status, and tells subscribers about each change through three events.
 * InitializePrintCatalog must run first, because the PrintCatalog property and every check against
 * the root item need the catalog to exist. Status changes go through SetStatus, which raises
 * PrintItemStatusChanged. The close sequence listens to that same event to wait while a cancel is
 * in progress, then marks the item Closed and drops the catalog, after which it has to be
 * initialized again.
 */
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Localization;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Managers
{
    internal class PrintCatalogManager
    {
        /// <summary>
        /// Null before initialization and after closing; every method that reads RootPrintItem[0]
        /// needs it to be set.
        /// </summary>
        OneClickPrintCatalog printCatalog;

        /// <summary>
        /// Status recorded by SetInitializationResult; ResetStatus goes back to it.
        /// </summary>
        PrintStatus initializationStatus;
        /// <summary>
        /// Latest status; the close sequence reads it to decide whether to wait.
        /// </summary>
        PrintStatus currentStatus;

        internal delegate void PrintCatalogChangedHandler(OneClickPrintCatalog printCatalog);

        internal delegate void ConfigurationChangedHandler(PrintItemIdentifier printItemId, OneClickPrintConfiguration configuration);

        internal delegate void PrintItemStatusChangedHandler(OneClickPrintItem printItem, PrintStatus status);

        internal event PrintCatalogChangedHandler PrintCatalogChanged;
        internal event ConfigurationChangedHandler ConfigurationChanged;
        internal event PrintItemStatusChangedHandler PrintItemStatusChanged;

        /// <summary>
        /// Request identifier of a suspended close sequence, used by the status handler to resume
        /// it.
        /// </summary>
        int closeSequenceIdentifier;

        public PrintCatalogManager()
        {
            this.initializationStatus = PrintStatus.Unknown;
            this.currentStatus = PrintStatus.Unknown;
            this.IsInitialized = false;
        }

        public bool IsInitialized { get; private set; }

        internal OneClickPrintCatalog PrintCatalog
        {
            get
            {
                // Fails the contract check instead of returning null, so callers can index
                // RootPrintItem without a null test.
                DbC.Require(this, null != printCatalog, "The print catalog is not initialized yet. Please call InitializePrintCatalog function first.");

                return printCatalog;
            }
        }

        /// <summary>
        /// Calling it again replaces the catalog with a new item; both statuses are left as they
        /// are.
        /// </summary>
        internal void InitializePrintCatalog()
        {
            LocalizedString printCatalogName =
                            new LocalizedString(
                            "DeviceModelAdapter.DeviceModelAdapter", //The domain for text categorization
                            "PrintCatalogName", //The localized-string identifier
                            "9bda3939-c591-44b6-9f9c-b2e508d5a0c7", //The globally unique ID for localization
                            "Device parameters", //The default text of the message if LocalizationService is not available
                            "Declares name for print catalog entry." //The description of how and where this message is used - preferably for EH user and not for engineers
                            );

            LocalizedString printCatalogDescription =
                            new LocalizedString(
                            "DeviceModelAdapter.DeviceModelAdapter", //The domain for text categorization
                            "PrintCatalogDescription", //The localized-string identifier
                            "8be28739-2cc2-4e0f-8c1e-62aa270deab2", //The globally unique ID for localization
                            "Prints online and offline device parameters.", //The default text of the message if LocalizationService is not available
                            "Description for device parameters print catalog item." //The description of how and where this message is used - preferably for EH user and not for engineers
                            );

            // Initial configuration of the item; ApplyConfiguration later replaces it but keeps
            // its IsPrintable value.
            OneClickPrintConfiguration configuration = new OneClickPrintConfiguration(false, true, true, true, PrintPageOrientation.Vertical);
            OneClickPrintItem item = new OneClickPrintItem(printCatalogName, printCatalogDescription, configuration);

            printCatalog = new OneClickPrintCatalog(new OneClickPrintItem[] { item });

            this.IsInitialized = true;

            // Raised after the catalog is stored, so subscribers read the new one.
            RaisePrintCatalogChangedEvent();
        }

        /// <summary>
        /// Waits for print items to be printed and clears the catalog.
        /// Waits for print items to be printed and clears the catalog.
        /// </summary>
        internal void Sequence_ClosePrintCatalog(SequenceContext context)
        {
            #region Sequence initialization
            // As with the progress simulation, the framework runs the Impl method and enters it
            // again after a suspension.
            SequenceFunction sequenceFn = new SequenceFunction(Sequence_ClosePrintCatalog_Proxy_11c6b3b8);
            if (null == context)
                context = new SequenceContext();

            if (context.IsDisposed() == true)
                throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            context.ContextInformation.SequenceFunction = sequenceFn;

            object[] sequenceParameters = new object[0];
            CoDIA.Infrastructure.AsynchronousExecution.CoRoutine.ExecuteSequence(context, sequenceParameters);

            // execution is delayed at this point, because sequence was executed in non-blocking mode, immediate return
            // to the caller of this functions allows asynchronous execution
            #endregion


        }
        /// <summary>
        /// Block of code with asynchronous execution placeholders.
        /// </summary>
        [CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceImplementationFoundAttribute()]
        private void Sequence_ClosePrintCatalog_Proxy_11c6b3b8(CoDIA.Infrastructure.AsynchronousExecution.SequenceContext context)
        {
            object[] parameters = (object[])context.SequenceParameters;
            this.Sequence_ClosePrintCatalog_Impl_11c6b3b8(context);
        }
        //// <summary>
        /// Block of code containing actual implementation of the sequence.
        /// </summary>
        private void Sequence_ClosePrintCatalog_Impl_11c6b3b8(CoDIA.Infrastructure.AsynchronousExecution.SequenceContext context)
        {
            if (context.ExecutionPosition < 0)
                throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionNotStartedException();
            context.ExecutionState = CoDIA.Infrastructure.AsynchronousExecution.SequenceContext.SequenceExecutionState.Executing;

            bool shouldWait = false;

            // Test for program execution continuation
            if (!(context.ExecutionPosition == 0))
            {
                // On resume this is the value pushed before suspending, which is true because only
                // a waiting run suspends.
                shouldWait = (bool)context.PopObject();
            }

            if (context.ExecutionPosition != 1)
            {
                if (context.ExecutionPosition > 1)
                    throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();

                // sequence execution is started
                shouldWait = currentStatus == PrintStatus.Canceling || currentStatus == PrintStatus.CancelingWithError;

                if (shouldWait)
                {
                    // Subscribed before yielding, so a status change after this point can resume
                    // the sequence; the handler continues it only on Canceled, CanceledWithError
                    // or Failure.
                    PrintItemStatusChanged += new PrintItemStatusChangedHandler(PrintCatalogManager_PrintItemStatusChanged);

                    this.closeSequenceIdentifier = context.RequestIdentifier;

                    context.Yield();

                    if (context.WaitForResponse(1))
                    {
                        // execution of the method is suspended until the print item finishes
                        context.PushObject(shouldWait);
                        return;
                    }

                    context.BreakAfterYield = true;
                }
            }

            if (shouldWait)
                PrintItemStatusChanged -= new PrintItemStatusChangedHandler(PrintCatalogManager_PrintItemStatusChanged);

            this.IsInitialized = false;
            // Must come before the catalog is cleared, because SetStatus and its event read
            // RootPrintItem[0].
            this.SetStatus(this.printCatalog.RootPrintItem[0], PrintStatus.Closed);
            this.printCatalog = null;

            context.ExecutionState = CoDIA.Infrastructure.AsynchronousExecution.SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// Lets a print run start over from the status given at initialization, and notifies
        /// subscribers.
        /// </summary>
        internal void ResetStatus()
        {
            this.currentStatus = this.initializationStatus;
            RaisePrintItemStatusChangedEvent();
        }

        internal void ApplyConfiguration(PrintItemIdentifier printItemId, OneClickPrintConfiguration configuration)
        {
            DbC.Require(this, printItemId == this.PrintCatalog.RootPrintItem[0].PrintItemId, "Unknown print item found.");

            OneClickPrintConfiguration oldConf = this.PrintCatalog.RootPrintItem[0].Configuration;
            // The result of Clone is stored rather than the caller's object, so the IsPrintable
            // change below is made on the clone.
            OneClickPrintConfiguration newConf = configuration.Clone() as OneClickPrintConfiguration;

            // no changes should occur to print flag as specified by catalog controller
            newConf.IsPrintable = oldConf.IsPrintable;

            this.PrintCatalog.RootPrintItem[0].Configuration = newConf;

            RaiseConfigurationChangedEvent();
        }

        internal void SetInitializationResult(OneClickPrintItem printItem, PrintStatus status)
        {
            // Only the catalog's single root item is accepted.
            DbC.Require(this, printItem == this.PrintCatalog.RootPrintItem[0], "Unknown print item found.");

            this.initializationStatus = status;

            this.SetStatus(printItem, status);
        }

        internal void SetStatus(OneClickPrintItem printItem, PrintStatus status)
        {
            DbC.Require(this, printItem == this.PrintCatalog.RootPrintItem[0], "Unknown print item found.");

            // Every status, including a repeated one, is raised to subscribers.
            this.currentStatus = status;

            RaisePrintItemStatusChangedEvent();
        }

        private void RaisePrintItemStatusChangedEvent()
        {
            // Raised only when there are subscribers; it passes the root item and the current
            // status.
            if (null != PrintItemStatusChanged)
            {
                PrintItemStatusChanged(this.printCatalog.RootPrintItem[0], this.currentStatus);
            }
        }

        private void RaisePrintCatalogChangedEvent()
        {
            if (null != PrintCatalogChanged)
            {
                PrintCatalogChanged(this.printCatalog);
            }
        }

        private void RaiseConfigurationChangedEvent()
        {
            if (null != ConfigurationChanged)
            {
                ConfigurationChanged(this.printCatalog.RootPrintItem[0].PrintItemId, this.printCatalog.RootPrintItem[0].Configuration);
            }
        }

        void PrintCatalogManager_PrintItemStatusChanged(OneClickPrintItem printItem, PrintStatus status)
        {
            // Ignores other items and keeps waiting through Canceling and any other status; it
            // resumes the close sequence only after a finished cancel or a failure.
            if (printItem != this.printCatalog.RootPrintItem[0])
                return;

            switch (status)
            {
                case PrintStatus.Canceled:
                case PrintStatus.CanceledWithError:
                case PrintStatus.Failure:
                    {
                        CoRoutine.ContinueSequence(this.closeSequenceIdentifier);
                    } break;
            }
        }
    }
}
