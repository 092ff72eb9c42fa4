/*
 * Reads a device dataset through a data access server as a set of resumable sequences that drive
 * one another through SequenceContext objects. Sequence_InternalReadDataset starts a recursive
 * read from a root object. When a parameter block data transfer configuration is set and that read
 * succeeded, it continues with a block read; otherwise it fills the remaining progress. The user
 * actions manager (cancel) and the isAbort flag (raised by the connection state observer or a
 * transfer abort) are polled between steps and decide the final result. The
 * exclusive-communication sequences share the connectionHandle and lockReference fields so a later
 * release can undo an earlier acquire. Each sequence suspends by pushing its locals onto the
 * context and resumes at a numbered execution position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.RequestIdentifiers;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.Application;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.DataAccess;
using CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Implementation.Clients.Application.Communication.CommunicationManagementService.CommunicationManagementClientData;
using CoDIA.Services.Implementation.Clients.Application.Communication.TransactionManagementService.TransactionManagementClientData;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService.DataAccessClientData;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.CatalogOptimizedAccessService;
using CoDIA.BasicDataTypes;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using COMM_MGMT = CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.DeviceModel;
using CoDIA.Extension.Services.Application.Communication.ParameterBlockDataTransferService;
using CoDIA.Extension.Services.Implementation.Application.Communication.ParameterBlockDataTransferService;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.PrintStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Managers;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader
{
    /// <summary>
    /// Basic class to read the dataset via the DataAccessService
    /// </summary>
    internal abstract partial class DatasetReader
    {
        #region Fields

        /// <summary>
        /// this object is used to get information about the progress
        /// </summary>
        private readonly ProgressHelper progressHelper;

        /// <summary>
        /// this object is used to manage the actions of the user, e.g. a cancel request
        /// </summary>
        private readonly UserActionsManager userActionsManager;

        /// <summary>
        /// Interface of the DataAccessServer connected with this EDDDatasetReader
        /// </summary>
        private IDataAccessServer dataAccessServer;

        /// <summary>
        /// Observer of the connection state, raises an abort when reading has to be stopped
        /// </summary>
        private ConnectionStateObserver connectionStateObserver;

        /// <summary>
        /// Interface of the TransactionManagementServer connected with this EDDDatasetReader
        /// </summary>
        private ITransactionManagementServer transactionManagementServer;

        /// <summary>
        /// this flag is set when the reading was aborted
        /// </summary>
        private bool isAbort;

        /// <summary>
        /// Interface of the PBDT server connected with this instance
        /// </summary>
        private IParameterBlockDataTransferServer pbdtServer;

        /// <summary>
        /// PBDT client instance to query the PBDT API
        /// </summary>
        private ParameterBlockDataTransferClient pbdtClient;

        /// <summary>
        /// Data needed for the PBDT api
        /// </summary>
        private ParameterBlockDataTransferConfiguration pbdtConfiguration;

        /// <summary>
        /// Start of the progress range used by the parameter block data transfer
        /// </summary>
        private float pbdtPhase2Start;

        /// <summary>
        /// End of the progress range used by the parameter block data transfer
        /// </summary>
        private float pbdtPhase2End;

        /// <summary>
        /// The connection handle of the connection opened via the Transaction Management Service.
        /// </summary>
        /// <remarks>
        /// <para>The client must open a connection prior to requesting any other Transaction Management Service's client method.</para>
        /// </remarks>
        private ConnectionHandle connectionHandle;

        /// <summary>
        /// String reference of the lock that the client identified.
        /// </summary>
        private string lockReference;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DatasetReader"/> class.
        /// </summary>
        /// <param name="daServer">Interface of the DataAccessServer to initialize this object with</param>
        /// <param name="tmServer">Interface of the TransactionManagementServer to initialize this object with</param>
        protected DatasetReader(IDataAccessServer daServer, ITransactionManagementServer tmServer, UserActionsManager userActionsManager, ProgressHelper progressHelper)
        {
            // Only daServer and userActionsManager are contract-checked; tmServer and
            // progressHelper are stored as given, and are dereferenced later by the
            // exclusive-communication sequences and the progress steps.
            DbC.RequireParameterNotNull(this, daServer);
            DbC.RequireParameterNotNull(this, userActionsManager);

            dataAccessServer = daServer;
            this.userActionsManager = userActionsManager;          
            this.progressHelper = progressHelper;

            transactionManagementServer = tmServer;

            // isAbort is only raised by Abort; the read sequences poll it between steps instead of
            // being interrupted, so an abort takes effect at the next check.
            isAbort = false;

            // All three transfer fields start null, so UseParameterBlockDataTransfer reports false
            // until InitializeParameterBlockDataTransfer supplies a configuration.
            pbdtConfiguration = null;
            pbdtServer = null;
            pbdtClient = null;

            // Starting with no handle and no lock lets Sequence_ReleaseExclusiveCommunication skip
            // unlocking and closing when nothing was ever acquired.
            connectionHandle = null;
            lockReference = null;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Indicates whether we can read the complete page (PvPage.Body-Request) in one chunk
        /// by using PBDT.
        /// </summary>
        protected bool UseParameterBlockDataTransfer
        {
            // Only the configuration is tested here; pbdtServer and pbdtClient are not.
            // Sequence_InternalReadDataset also requires a successful first read and no cancel or
            // abort before it takes the block transfer path.
            get
            {
                return (pbdtConfiguration != null);
            }
        }

        #endregion Properties

        #region Abstract sequences

        /// <summary>
        /// Gets the information of a single item read from the device.
        /// </summary>
        /// <param name="context">sequence context</param>
        /// <param name="clientReferencesFactory">factory for the client references of further requests</param>
        /// <param name="dataValue">value read from the device</param>
        /// <param name="dataFlags">flags of the value read from the device</param>
        [Sequence()]
        [SynchronousExecutionAllowed()]
        protected abstract void Sequence_GetItemInformation(SequenceContext context, RequestIdentifierFactory clientReferencesFactory, CoDIAValue dataValue, IBasicDataObjectFlagsValue dataFlags);

        #endregion Abstract sequences

        #region Initialization methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        virtual internal void Initialize()
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        virtual internal void Initialize(ConnectionStateObserver connectionStateObserver)
        {
            // The stored observer is subscribed to and unsubscribed from inside
            // Sequence_InternalReadDataset. This overload therefore has to run before that
            // sequence; the parameterless Initialize leaves the field unset.
            this.connectionStateObserver = connectionStateObserver;
        }

        /// <summary>
        /// Initialize this class to use the PBDT API for reading the data from the device for
        /// the given dataset.
        /// </summary>
        /// <remarks>
        /// This has to be done before any read request to the device!
        /// </remarks>
        /// <param name="pbdtConfiguration">PBDT configuration object</param>
        /// <param name="pbdtServer">PBDT server instance</param>
        /// <param name="pbdtClient">PBDT client instance</param>
        internal void InitializeParameterBlockDataTransfer(ParameterBlockDataTransferConfiguration pbdtConfiguration, IParameterBlockDataTransferServer pbdtServer, ParameterBlockDataTransferClient pbdtClient)
        {
            // A non-null configuration switches UseParameterBlockDataTransfer on, and null
            // switches it off again. The choice is read once per dataset read, right after the
            // recursive phase, so it must be made before the read starts.
            this.pbdtConfiguration = pbdtConfiguration;
            this.pbdtServer = pbdtServer;
            this.pbdtClient = pbdtClient;
        }

        #endregion Initialization methods

        #region Sequence_InternalReadDataset methods

        /// <summary>
        /// This sequence reads the dataset starting at the given root object
        /// </summary>
        /// <param name="context">The sequence context of this sequence</param>
        /// <param name="root">the root DataObjectReferenceValue</param>
        [SynchronousExecutionAllowed()]
        private void Sequence_InternalReadDataset_Impl_efea1987(SequenceContext context, DataObjectReferenceValue root) // %sequence
        {
            // Locals start at their defaults. On a resumed call they are overwritten from the
            // context stack, so any local that must survive a suspension has to appear in both the
            // pop list and the push list.
            string progressInfo = default(string);
            SequenceContext readContext = default(SequenceContext);
            DataReference[] dataReferences = default(DataReference[]);
            AsyncResult response = default(AsyncResult);
            bool usePbdt = default(bool);
            AsyncResult readResult = default(AsyncResult);
            bool isCanceled = default(bool);
            bool isAborted = default(bool);
            bool suspended = false;
            // A negative position means the sequence was never started through
            // CoRoutine.ExecuteSequence; a zero position is a fresh start.
            if (context.ExecutionPosition < 0) throw new ExecutionNotStartedException(); 
            context.ExecutionState = SequenceContext.SequenceExecutionState.Ready; 
            // Restore locals
            if (context.ExecutionPosition != 0)
            {
                // Locals are popped in the exact reverse of the order in which they are pushed at
                // suspension, because the context stores them as a stack. Adding or reordering a
                // local means changing both lists.
                isAborted = (bool)context.PopObject();
                isCanceled = (bool)context.PopObject();
                readResult = (AsyncResult)context.PopObject();
                usePbdt = (bool)context.PopObject();
                response = (AsyncResult)context.PopObject();
                dataReferences = (DataReference[])context.PopObject();
                readContext = (SequenceContext)context.PopObject();
                progressInfo = (string)context.PopObject();
            }
            // The position selects where to continue: 0 is a fresh start, 1 follows the recursive
            // read, 2 follows the block transfer and 3 follows the simulated progress.
            switch (context.ExecutionPosition)
            {
            case 0:
                // A null root fails the contract before the observer subscription, so no handler
                // is registered for a read that never starts.
                DbC.RequireParameterNotNull(this, root);

                progressInfo = this.progressHelper.CreateInfo();

                // The recursive read runs on its own context created from this one. Its outcome is
                // taken from context.ExecutionResult when execution reaches position 1.
                readContext = new SequenceContext(context);

                // Create DataReference from DataObjectReferenceValue
                dataReferences = new DataReference[1]{new DataReference(root, 0)};

                // register event listening for receiving an abort message from the connection state observer
                this.connectionStateObserver.Abort += Abort;

                // The recursive read starts with a null parent for the root level and a single
                // reference whose client reference is 0. Yield followed by WaitForResponse(1)
                // suspends if the read has not finished; the next call then enters at case 1.
                // Otherwise BreakAfterYield is set and control falls straight through.
                this.Sequence_ReadDatasetRecursive(readContext, null, dataReferences); 
                context.Yield();
                if (context.WaitForResponse(1)) { suspended = true; break; }
                context.BreakAfterYield = true;
                goto case 1;
            case 1:
                // Worked case: configuration set, read successful, not canceled and not aborted
                // gives a block transfer. If any one of the four is false, the normal path keeps
                // the recursive read's result.
                usePbdt = UseParameterBlockDataTransfer && context.ExecutionResult.Result.IsSuccessful() && !userActionsManager.IsCanceled && !isAbort;
                if (usePbdt)
                {
                    // The block transfer receives the recursive read's result as its input
                    // (rootMenuInResult) and runs on a new child context.
                    this.Sequence_ReadParameterByPBDT(context.NewChild(), context.ExecutionResult.Result); 
                    context.Yield();
                    if (context.WaitForResponse(2)) { suspended = true; break; }
                    context.BreakAfterYield = true;
                    goto case 2;
                }

                // The recursive read's result is saved before the progress child runs, because
                // that child's completion replaces context.ExecutionResult. Case 3 returns this
                // saved value rather than the progress step's result.
                readResult = context.ExecutionResult.Result;
                // Fake progress to end
                this.progressHelper.Dump();

                // After Dump, the remaining progress is simulated so the indicator reaches its end
                // even though no block transfer reports progress.
                this.progressHelper.Sequence_SimulateProgressRest(context.NewChild()); 
                context.Yield();
                if (context.WaitForResponse(3)) { suspended = true; break; }
                context.BreakAfterYield = true;
                goto case 3;
            case 2:
                // On the block transfer path, the transfer's result replaces the recursive read's
                // result as the final response.
                response = context.ExecutionResult.Result;
                break;
            case 3:
                // keep the result of the normal request
                response = readResult;
                break;
            default:
                throw new ExecutionFinishedException(); 
            }

            // When suspended, all locals are saved and root is written back into the parameter
            // array, so the proxy passes the same root on the next entry. The observer
            // subscription stays active across suspensions.
            if (suspended)
            {
                context.PushObject(progressInfo);
                context.PushObject(readContext);
                context.PushObject(dataReferences);
                context.PushObject(response);
                context.PushObject(usePbdt);
                context.PushObject(readResult);
                context.PushObject(isCanceled);
                context.PushObject(isAborted);
                // Write back the parameters
                ((object[])context.SequenceParameters)[0] = root;
                return;
            }

            // remove the registration of the connection state observer
            this.connectionStateObserver.Abort -= Abort;

            // The Abort handler has been removed by this point, so later observer aborts no longer
            // reach this read. A cancel is checked first: if the read was both canceled and
            // aborted, the result is ReadingCanceledException. Without a cancel, an abort gives
            // ReadingAbortedException, and otherwise the saved response is returned.
            isCanceled = userActionsManager.IsCanceled;
            if (isCanceled)
            {
                context.SetSequenceResult(new ReadingCanceledException());
            }
            else
            {
                isAborted = isAbort;
                if (isAborted)
                {
                    context.SetSequenceResult(new ReadingAbortedException());
                }
                else
                {
                    context.SetSequenceResult(response);
                }
            }

            // Marking the sequence finished makes any further entry hit the default branch and
            // throw ExecutionFinishedException.
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// On every entry or resume, the proxy unpacks the parameter array set up by the wrapper,
        /// with index 0 holding the root, and casts it back to its declared type.
        /// </summary>
        [SynchronousExecutionAllowed()]
        [CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceImplementationFound()]
        private void Sequence_InternalReadDataset_Proxy_efea1987(SequenceContext context) {
        object[] pars = context.SequenceParameters; 
        Sequence_InternalReadDataset_Impl_efea1987(context, (DataObjectReferenceValue)pars[0]); 
        }
        /// <summary>
        /// This sequence reads the dataset starting at the given root object
        /// </summary>
        /// <param name="context">The sequence context of this sequence</param>
        /// <param name="root">the root DataObjectReferenceValue</param>
        protected void Sequence_InternalReadDataset(SequenceContext context, DataObjectReferenceValue root )  {
        // The wrapper binds the proxy as the sequence function and creates a context when none is
        // passed. It rejects a disposed context, packs root into the parameter array and hands
        // control to CoRoutine.ExecuteSequence.
        CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction function = new CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction(this.Sequence_InternalReadDataset_Proxy_efea1987); 
        if (context == null) context = new SequenceContext(); 
        if (context.IsDisposed()) throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again."); 
        context.ContextInformation.SequenceFunction = function; 
        object[] temp_pars = new object[1]{root}; 
        CoDIA.Infrastructure.AsynchronousExecution.CoRoutine.ExecuteSequence(context, temp_pars ); 
        }

        /// <summary>
        /// Maps the progress of the parameter block data transfer to the overall progress
        /// </summary>
        /// <param name="result">result of the transfer</param>
        /// <param name="progress">progress of the transfer</param>
        private void PBDTClient_ProgressNotification(CoDIAException result, uint progress)
        {
            // The phase span is a fraction of the whole, and the start is scaled to percent.
            // Example: start 0.2, end 0.9 and transfer progress 50 give 20 + 0.7 × 50 = 55 percent
            // overall.
            float phaseFactor = pbdtPhase2End - pbdtPhase2Start;
            double progressValue = pbdtPhase2Start * 100f + phaseFactor * progress;
            // Math.Floor rounds down before the conversion, so a value of 55.9 is reported as 55,
            // not 56.
            int progressPercent = Convert.ToInt32(Math.Floor(progressValue));
            progressHelper.UpdateProgress(progressPercent);
        }

        /// <summary>
        /// Called when the parameter block data transfer was aborted
        /// </summary>
        /// <param name="result">result of the transfer</param>
        /// <param name="handle">handle of the aborted transfer</param>
        private void PBDTClient_AbortNotification(CoDIAException result, BlockDataTransferHandle handle)
        {
            // A transfer abort is handled like an observer abort: it only raises the flag, and the
            // outcome is decided when the read sequence next checks it.
            Log.Error(this, "Received Abort during Parameter Block Data Transfer");
            Abort();
        }

        /// <summary>
        /// Abort might be triggered by the menu manager initiating another print or copy action during the dataset is still read from the device
        /// </summary>
        private void Abort()
        {
            // Only a flag is set and no pending request is cancelled here.
            // Sequence_InternalReadDataset sees it at position 1 and when it finishes, and
            // Sequence_GetDataItemsAdditionalInformation sees it before and after every read
            // round.
            this.isAbort = true;
        }

        #endregion Sequence_InternalReadDataset methods

        #region Sequence_ReadDatasetRecursive methods

        /// <summary>
        /// The proxy expects index 0 to hold the parent item (null at root level) and index 1 the
        /// references to read, matching the wrapper's packing order.
        /// </summary>
        [SynchronousExecutionAllowed()]
        [CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceImplementationFound()]
        private void Sequence_ReadDatasetRecursive_Proxy_f341bd29(SequenceContext context) {
        object[] pars = context.SequenceParameters; 
        Sequence_ReadDatasetRecursive_Impl_f341bd29(context, (DataItemInformation)pars[0],(DataReference[])pars[1]); 
        }
        /// <summary>
        /// The wrapper follows the same pattern as the other sequences. The order of temp_pars must
        /// stay in step with the indices the proxy reads.
        /// </summary>
        private void Sequence_ReadDatasetRecursive(SequenceContext context, DataItemInformation parentDataItem, DataReference[] itemsToRead )  {
        CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction function = new CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction(this.Sequence_ReadDatasetRecursive_Proxy_f341bd29); 
        if (context == null) context = new SequenceContext(); 
        if (context.IsDisposed()) throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again."); 
        context.ContextInformation.SequenceFunction = function; 
        object[] temp_pars = new object[2]{parentDataItem,itemsToRead}; 
        CoDIA.Infrastructure.AsynchronousExecution.CoRoutine.ExecuteSequence(context, temp_pars ); 
        } 

        #endregion Sequence_ReadDatasetRecursive methods
        #region Sequence_ReadParameterByPBDT methods

        /// <summary>
        /// The proxy expects index 0 to hold the result of the recursive read that feeds the block
        /// transfer.
        /// </summary>
        [CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceImplementationFound()]
        [SynchronousExecutionAllowed()]
        private void Sequence_ReadParameterByPBDT_Proxy_d4d68347(SequenceContext context) {
        object[] pars = context.SequenceParameters; 
        Sequence_ReadParameterByPBDT_Impl_d4d68347(context, (AsyncResult)pars[0]); 
        }
        /// <summary>
        /// The wrapper packs the single result parameter and starts the block transfer sequence on
        /// the given or a new context.
        /// </summary>
        private void Sequence_ReadParameterByPBDT(SequenceContext context, AsyncResult rootMenuInResult )  {
        CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction function = new CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction(this.Sequence_ReadParameterByPBDT_Proxy_d4d68347); 
        if (context == null) context = new SequenceContext(); 
        if (context.IsDisposed()) throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again."); 
        context.ContextInformation.SequenceFunction = function; 
        object[] temp_pars = new object[1]{rootMenuInResult}; 
        CoDIA.Infrastructure.AsynchronousExecution.CoRoutine.ExecuteSequence(context, temp_pars ); 
        } 

        #endregion Sequence_ReadParameterByPBDT methods
        #region Sequence_GetExclusiveCommunication methods

        /// <summary>
        /// This sequence gets exclusive connection to the Datasource if possible
        /// </summary>
        /// <param name="context">sequence context</param>
        private void Sequence_GetExclusiveCommunication_Impl_9b573384(SequenceContext context) // %sequence
        {
            // These locals survive suspension through the push and pop lists below. The connection
            // handle and lock reference themselves are kept in fields, so the release sequence can
            // reach them.
            OpenConnectionResponse openConnectionResponse = default(OpenConnectionResponse);
            LockConnectionResponse lockConnectionResponse = default(LockConnectionResponse);
            bool openFailed = default(bool);
            bool hasOpenResponse = default(bool);
            bool lockFailed = default(bool);
            bool hasLockResponse = default(bool);
            bool suspended = false;
            if (context.ExecutionPosition < 0) throw new ExecutionNotStartedException(); 
            context.ExecutionState = SequenceContext.SequenceExecutionState.Ready; 
            // Restore locals
            if (context.ExecutionPosition != 0)
            {
                // Locals are popped in the reverse of the push order used at suspension.
                hasLockResponse = (bool)context.PopObject();
                lockFailed = (bool)context.PopObject();
                hasOpenResponse = (bool)context.PopObject();
                openFailed = (bool)context.PopObject();
                lockConnectionResponse = (LockConnectionResponse)context.PopObject();
                openConnectionResponse = (OpenConnectionResponse)context.PopObject();
            }
            switch (context.ExecutionPosition)
            {
            case 0:
                // The request identifier is registered with the transaction management server
                // first. Sequence_ReleaseExclusiveCommunication unregisters the same identifier as
                // its last step.
                this.transactionManagementServer.RegisterRequest(context.RequestIdentifier); 
                context.Yield();
                if (context.WaitForResponse(1)) { suspended = true; break; }
                context.BreakAfterYield = true;
                goto case 1;
            case 1:
                // The connection is opened with device-model open parameters and the given name
                // and numeric argument. Its response is examined at position 2.
                this.transactionManagementServer.OpenConnectionRequest(context.RequestIdentifier, 0, "OCP-Parameter-Print", new CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.DeviceModel.DeviceModelOpenRequestParameters()); 
                context.Yield();
                if (context.WaitForResponse(2)) { suspended = true; break; }
                context.BreakAfterYield = true;
                goto case 2;
            case 2:
                // If opening fails, the sequence finishes without locking, and the failed open
                // remains the context's execution result. connectionHandle keeps its earlier
                // value.
                openFailed = !context.ExecutionResult.IsSuccessful();
                if (openFailed) break;

                openConnectionResponse = context.ExecutionResult.Result as OpenConnectionResponse;
                hasOpenResponse = openConnectionResponse != null;
                if (hasOpenResponse)
                {
                    // The handle is kept in a field so Sequence_ReleaseExclusiveCommunication can
                    // unlock and close it from a separate sequence run.
                    this.connectionHandle = openConnectionResponse.Handle;
                }
                else
                {
                    // When the response has an unexpected type, only a log entry is written. The
                    // lock request below still goes out with whatever connectionHandle currently
                    // holds.
                    Log.Error(this, "Cannot get handle from OpenConnectionResponse: " +
                                                              context.ExecutionResult.Result);
                }

                // The lock is requested on the handle just obtained, and its response is examined
                // at position 3.
                this.transactionManagementServer.LockConnectionRequest(context.RequestIdentifier, connectionHandle); 
                context.Yield();
                if (context.WaitForResponse(3)) { suspended = true; break; }
                context.BreakAfterYield = true;
                goto case 3;
            case 3:
                // A failed lock is not logged. lockReference then stays null, so a later release
                // skips the unlock and only closes the connection.
                lockFailed = !context.ExecutionResult.IsSuccessful();
                if (!lockFailed)
                {
                    lockConnectionResponse = context.ExecutionResult.Result as LockConnectionResponse;
                    hasLockResponse = lockConnectionResponse != null;
                    if (hasLockResponse)
                    {
                        // The lock reference is stored for the unlock request in
                        // Sequence_ReleaseExclusiveCommunication.
                        this.lockReference = lockConnectionResponse.LockReference;
                    }
                    else
                    {
                        Log.Error(this, "Cannot get lock reference from LockConnectionResponse: " +
                                                                  context.ExecutionResult.Result);
                    }
                }
                break;
            default:
                throw new ExecutionFinishedException(); 
            }

            // Locals are pushed in the reverse of the pop order at the top of this method.
            if (suspended)
            {
                context.PushObject(openConnectionResponse);
                context.PushObject(lockConnectionResponse);
                context.PushObject(openFailed);
                context.PushObject(hasOpenResponse);
                context.PushObject(lockFailed);
                context.PushObject(hasLockResponse);
                return;
            }

            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }
        /// <summary>
        /// The proxy has no parameters to unpack and forwards only the context.
        /// </summary>
        [CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceImplementationFound()]
        private void Sequence_GetExclusiveCommunication_Proxy_9b573384(SequenceContext context) {
        object[] pars = context.SequenceParameters; 
        Sequence_GetExclusiveCommunication_Impl_9b573384(context); 
        }
        /// <summary>
        /// The wrapper starts the acquire sequence with an empty parameter array.
        /// </summary>
        private void Sequence_GetExclusiveCommunication(SequenceContext context )  {
        CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction function = new CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction(this.Sequence_GetExclusiveCommunication_Proxy_9b573384); 
        if (context == null) context = new SequenceContext(); 
        if (context.IsDisposed()) throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again."); 
        context.ContextInformation.SequenceFunction = function; 
        object[] temp_pars = new object[0]{}; 
        CoDIA.Infrastructure.AsynchronousExecution.CoRoutine.ExecuteSequence(context, temp_pars ); 
        } 

        #endregion Sequence_GetExclusiveCommunication methods

        #region Sequence_ReleaseExclusiveCommunication methods

        /// <summary>
        /// Releases exclusive connection to the Datasource
        /// </summary>
        /// <param name="context">sequence context</param>
        private void Sequence_ReleaseExclusiveCommunication_Impl_0b257be5(SequenceContext context) // %sequence
        {
            bool hasLock = default(bool);
            bool hasConnection = default(bool);
            bool suspended = false;
            if (context.ExecutionPosition < 0) throw new ExecutionNotStartedException(); 
            context.ExecutionState = SequenceContext.SequenceExecutionState.Ready; 
            // Restore locals
            if (context.ExecutionPosition != 0)
            {
                hasConnection = (bool)context.PopObject();
                hasLock = (bool)context.PopObject();
            }
            switch (context.ExecutionPosition)
            {
            case 0:
                // The unlock step runs only when a lock reference was obtained; otherwise
                // execution jumps straight to closing the connection.
                hasLock = lockReference != null;
                if (hasLock)
                {
                    // Unlocking needs both the connection handle and the lock reference saved by
                    // Sequence_GetExclusiveCommunication.
                    this.transactionManagementServer.UnlockConnectionRequest(context.RequestIdentifier, connectionHandle, lockReference); 
                    context.Yield();
                    if (context.WaitForResponse(1)) { suspended = true; break; }
                    context.BreakAfterYield = true;
                }
                // This jump is taken both after an unlock finishes without waiting and when there
                // was no lock to release.
                goto case 1;
            case 1:
                // The lock reference is cleared whatever the unlock reply was; the unlock result
                // is not examined.
                lockReference = null;

                // The connection is closed only if a handle exists, and always after unlocking,
                // which reverses the acquire order.
                hasConnection = connectionHandle != null;
                if (hasConnection)
                {
                    this.transactionManagementServer.CloseConnectionRequest(context.RequestIdentifier, connectionHandle, new CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.DeviceModel.DeviceModelCloseRequestParameters()); 
                    context.Yield();
                    if (context.WaitForResponse(2)) { suspended = true; break; }
                    context.BreakAfterYield = true;
                }
                goto case 2;
            case 2:
                // The handle is cleared whether or not the close succeeded, so a repeated release
                // skips both the unlock and the close.
                connectionHandle = null;

                // Unregistering always runs, even when no lock or connection existed. This pairs
                // it with the RegisterRequest made during acquisition.
                this.transactionManagementServer.UnregisterRequest(context.RequestIdentifier); 
                context.Yield();
                if (context.WaitForResponse(3)) { suspended = true; break; }
                context.BreakAfterYield = true;
                goto case 3;
            case 3:
                break;
            default:
                throw new ExecutionFinishedException(); 
            }

            // Locals are pushed in the reverse of the pop order at the top of this method.
            if (suspended)
            {
                context.PushObject(hasLock);
                context.PushObject(hasConnection);
                return;
            }

            // Marking the sequence finished makes any further entry throw
            // ExecutionFinishedException.
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }
        /// <summary>
        /// The proxy has no parameters to unpack and forwards only the context.
        /// </summary>
        [CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceImplementationFound()]
        private void Sequence_ReleaseExclusiveCommunication_Proxy_0b257be5(SequenceContext context) {
        object[] pars = context.SequenceParameters; 
        Sequence_ReleaseExclusiveCommunication_Impl_0b257be5(context); 
        }
        /// <summary>
        /// The wrapper starts the release sequence with an empty parameter array.
        /// </summary>
        private void Sequence_ReleaseExclusiveCommunication(SequenceContext context )  {
        CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction function = new CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction(this.Sequence_ReleaseExclusiveCommunication_Proxy_0b257be5); 
        if (context == null) context = new SequenceContext(); 
        if (context.IsDisposed()) throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again."); 
        context.ContextInformation.SequenceFunction = function; 
        object[] temp_pars = new object[0]{}; 
        CoDIA.Infrastructure.AsynchronousExecution.CoRoutine.ExecuteSequence(context, temp_pars ); 
        } 

        #endregion Sequence_ReleaseExclusiveCommunication methods

        #region Sequence_createDataItems methods

        /// <summary>
        /// The proxy expects the parent item at index 0, the read response data at index 1 and the
        /// other items at index 2.
        /// </summary>
        [CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceImplementationFound()]
        [SynchronousExecutionAllowed()]
        private void Sequence_createDataItems_Proxy_5a127b72(SequenceContext context) {
        object[] pars = context.SequenceParameters; 
        Sequence_createDataItems_Impl_5a127b72(context, (DataItemInformation)pars[0],(IList<ReadResponseData>)pars[1],(IList<DataItemInformation>)pars[2]); 
        }
        /// <summary>
        /// The wrapper packs its three arguments in the order the proxy unpacks them.
        /// </summary>
        private void Sequence_createDataItems(SequenceContext context, DataItemInformation parentDataItem, IList<ReadResponseData> dataValues, IList<DataItemInformation> otherItems )  {
        CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction function = new CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction(this.Sequence_createDataItems_Proxy_5a127b72); 
        if (context == null) context = new SequenceContext(); 
        if (context.IsDisposed()) throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again."); 
        context.ContextInformation.SequenceFunction = function; 
        object[] temp_pars = new object[3]{parentDataItem,dataValues,otherItems}; 
        CoDIA.Infrastructure.AsynchronousExecution.CoRoutine.ExecuteSequence(context, temp_pars ); 
        }
 
        #endregion Sequence_createDataItems methods

        #region Sequence_GetDataItemsAdditionalInformation methods

        /// <summary>
        /// Reads additional information like the item name and possible choices from the device.
        /// </summary>
        /// <param name="context">sequence context</param>
        /// <param name="dataItems">dataItems to get the additional information for</param>
        [SynchronousExecutionAllowed()]
        private void Sequence_GetDataItemsAdditionalInformation_Impl_f16eaa56(SequenceContext context, DataItemInformation []dataItems) // %sequence
        {
            // The mapping and the reference list are created once at position 0 and reused across
            // rounds, being cleared after each one.
            bool isComplete = default(bool);
            Hashtable dataItemsPerReference = default(Hashtable);
            ArrayList dataReferences = default(ArrayList);
            DataReference[] requestedReferences = default(DataReference[]);
            // isWaitingForResponse is not saved on suspension; it is derived from the entry
            // position instead, false at 0 and true at 1.
            bool isWaitingForResponse;
            bool suspended = false;
            if (context.ExecutionPosition < 0) throw new ExecutionNotStartedException(); 
            context.ExecutionState = SequenceContext.SequenceExecutionState.Ready; 
            // Restore locals
            if (context.ExecutionPosition != 0)
            {
                // Locals are popped in the reverse of the push order used at suspension.
                requestedReferences = (DataReference[])context.PopObject();
                dataReferences = (ArrayList)context.PopObject();
                dataItemsPerReference = (Hashtable)context.PopObject();
                isComplete = (bool)context.PopObject();
            }
            switch (context.ExecutionPosition)
            {
            case 0:
                isComplete = false;

                // create a mapping client reference (index number) to data item
                dataItemsPerReference = new Hashtable();

                // collect all data references
                dataReferences = new ArrayList();

                isWaitingForResponse = false;
                break;
            case 1:
                // Resuming at position 1 means a read response is ready, so the loop skips
                // building a request and goes straight to processing the reply.
                isWaitingForResponse = true;
                break;
            default:
                throw new ExecutionFinishedException(); 
            }

            // Each round collects the references of every item not yet ready, sends them in one
            // batched read and parses the reply. Rounds repeat until one finds nothing left to
            // request, or until a cancel or abort is seen.
            while (true)
            {
                // This request-building half is skipped on the round that resumes at position 1.
                if (!isWaitingForResponse)
                {
                    // request again until all items are complete
                    if (isComplete || this.userActionsManager.IsCanceled || this.isAbort)
                    {
                        // The loop leaves here on completion, cancel or abort. On cancel or abort
                        // no result is set by this sequence.
                        break;
                    }

                    // Items already ready are left out, so a later round asks only for what is
                    // still missing.
                    foreach (DataItemInformation item in dataItems)
                    {
                        if (!item.IsReady)
                        {
                            foreach (DataReference dataReference in item.GetDataReferences())
                            {
                                // Hashtable.Add throws ArgumentException on a duplicate key, so
                                // every client reference must be unique across the items requested
                                // in one round. The mapping routes each response entry back to its
                                // item.
                                dataItemsPerReference.Add(dataReference.ClientReference, item);
                                dataReferences.Add(dataReference);
                            }
                        }
                    }

                    // The array keeps the collection order. The failure path depends on this
                    // order, pairing each response entry with requestedReferences at the same
                    // index.
                    requestedReferences = dataReferences.ToArray(typeof(DataReference)) as DataReference[];

                    // be sure we are supposed to request something
                    if (requestedReferences.Length == 0)
                    {
                        // With nothing to request, Success is recorded, the collections are
                        // cleared and the loop continues; the next round then exits on isComplete.
                        // An empty or fully ready dataItems array therefore ends with Success and
                        // no device request.
                        isComplete = true;
                        context.SetSequenceResult(CoDIAException.Success);
                        dataReferences.Clear();
                        dataItemsPerReference.Clear();
                        continue;
                    }

                    // All outstanding references go to the device in one ReadDataObjectsRequest,
                    // and the reply is handled at position 1.
                    this.dataAccessServer.ReadDataObjectsRequest(context.RequestIdentifier, requestedReferences); 
                    context.Yield();
                    // The break on suspension leaves the while loop for the push block. On resume
                    // the loop is entered again with isWaitingForResponse set.
                    if (context.WaitForResponse(1)) { suspended = true; break; }
                    context.BreakAfterYield = true;
                }
                // The flag is reset so the next round builds a fresh request.
                isWaitingForResponse = false;

                // A cancel or abort is checked after the reply arrives and before parsing, so that
                // reply is discarded.
                if (userActionsManager.IsCanceled || isAbort)
                {
                    break;
                }

                if (context.ExecutionResult.IsSuccessful())
                {
                    // Read in one request successful
                    ReadDataObjectsResponse readResponse = ReadDataObjectsResponse.FromResult(context.ExecutionResult);

                    foreach (ReadResponseData dataObject in readResponse.DataObjects)
                    {
                        // The entry is looked up by its client reference. An unknown reference
                        // yields null, which the assertion reports as an internal error.
                        DataItemInformation curInfo = dataItemsPerReference[dataObject.ClientReference] as DataItemInformation;

                        DbC.Assert(this, curInfo != null, "Internal error. Invalid client reference found.");

                        curInfo.ParseInformation(dataObject.ClientReference, dataObject);
                    }
                }
                else
                {
                    // Read failed, some items may not have been read
                    ReadDataObjectsResponse readResponse = ReadDataObjectsResponse.FromResult(context.ExecutionResult);

                    // In the failure case the response entries are indexed in parallel with
                    // requestedReferences, and a null entry marks an item that could not be read.
                    for (int index = 0; index < readResponse.DataObjects.Length; ++index)
                    {
                        ReadResponseData dataObject = readResponse.DataObjects[index];

                        // if the item is NULL it means that there was an error on reading this item,
                        // so we have to create the response data object in order to get the name.
                        if (dataObject == null)
                        {
                            // The substitute entry carries only the client reference taken from
                            // requestedReferences at the same index. The item is therefore still
                            // routed and parsed, so its name can be obtained.
                            dataObject = new ReadResponseData(null, requestedReferences[index].ClientReference, null);

                            // The log entry includes the response code message of the failed read.
                            Log.Error(this, "Invalid response data because of reading errors: " +  context.ExecutionResult.Result.ResponseCode.Message);
                        }

                        if (dataObject != null)
                        {
                            DataItemInformation curInfo = dataItemsPerReference[dataObject.ClientReference] as DataItemInformation;

                            DbC.Assert(this, curInfo != null, "Internal error. Invalid client reference found.");

                            curInfo.ParseInformation(dataObject.ClientReference, dataObject);
                        }
                    }
                }

                // Clearing after every round means the next round's mapping holds only that
                // round's references, so Hashtable.Add does not see keys from earlier rounds.
                dataReferences.Clear();
                dataItemsPerReference.Clear();
            }

            if (suspended)
            {
                // Locals are pushed in the reverse of the pop order, and dataItems is written back
                // so the proxy passes the same array on resume.
                context.PushObject(isComplete);
                context.PushObject(dataItemsPerReference);
                context.PushObject(dataReferences);
                context.PushObject(requestedReferences);
                // Write back the parameters
                ((object[])context.SequenceParameters)[0] = dataItems;
                return;
            }

            // Marking the sequence finished makes any further entry throw
            // ExecutionFinishedException.
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// The proxy expects index 0 to hold the item array whose information is to be completed.
        /// </summary>
        [SynchronousExecutionAllowed()]
        [CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceImplementationFound()]
        private void Sequence_GetDataItemsAdditionalInformation_Proxy_f16eaa56(SequenceContext context) {
        object[] pars = context.SequenceParameters; 
        Sequence_GetDataItemsAdditionalInformation_Impl_f16eaa56(context, (DataItemInformation[])pars[0]); 
        }
        /// <summary>
        /// Reads additional information like the item name and possible choices from the device.
        /// </summary>
        /// <param name="context">sequence context</param>
        /// <param name="dataItems">dataItems to get the additional information for</param>
        private void Sequence_GetDataItemsAdditionalInformation(SequenceContext context, DataItemInformation []dataItems )  {
        // The wrapper packs the item array as the single parameter and starts the sequence on the
        // given or a new context.
        CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction function = new CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction(this.Sequence_GetDataItemsAdditionalInformation_Proxy_f16eaa56); 
        if (context == null) context = new SequenceContext(); 
        if (context.IsDisposed()) throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again."); 
        context.ContextInformation.SequenceFunction = function; 
        object[] temp_pars = new object[1]{dataItems}; 
        CoDIA.Infrastructure.AsynchronousExecution.CoRoutine.ExecuteSequence(context, temp_pars ); 
        }

        #endregion Sequence_GetDataItemsAdditionalInformation methods
     }
}
