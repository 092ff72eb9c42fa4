/*
 * Receives the print server's callbacks and turns each one into the resumption of a suspended
 * coroutine sequence, which is keyed by request id. Responses carry their own request id.
 * Notifications resume the sequence registered for that kind through WaitForNotification. Each
 * kind has one slot, which is cleared once its waiter is resumed. A PrintPreparingFinished
 * notification that arrives before anyone waits is held in a flag, and its result is kept for
 * LastResultOfNotification. Server and PortId are set once each after construction, and Close
 * clears them.
 */
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Services.Implementation;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services
{
    public class OneClickPrintRequiredService : ServiceBase, IOneClickPrintClient
    {
        #region Construction

        /// <summary>
        /// -1 and UndefinedRequestIdentifier mean "not set"; InitializeOneClickPrintServer,
        /// SetPortId and WaitForNotification each require their value to still be in this state.
        /// </summary>
        internal OneClickPrintRequiredService()
        {
            Server = null;
            PortId = -1;

            printPreparingFinishedRequestId = CoRoutine.UndefinedRequestIdentifier;
            pagePrintedNotificationRequestId = CoRoutine.UndefinedRequestIdentifier;
            printFinishedNotificationRequestId = CoRoutine.UndefinedRequestIdentifier;

            waitingPrintPreparingFinishedNotification = false;
        }

        #endregion

        #region Service (Interface)

        /// <summary>
        /// See <see cref="IOneClickPrintClient.Server"/>.
        /// </summary>
        public IOneClickPrintServer Server { get; private set; }

        /// <summary>
        /// See <see cref="IOneClickPrintClient.PortId"/>.
        /// </summary>
        public int PortId { get; private set; }


        #endregion

        #region Implementation

        /// <summary>
        /// Resumes the sequence suspended under requestId and hands it the result and the new
        /// handle.
        /// </summary>
        public void PreparePrintResponse(int requestId, CoDIAException result, OneClickPrintHandle handle)
        {
            CoRoutine.ContinueSequence(requestId, result, handle);
        }

        public void PrintNextPageResponse(int requestId, CoDIAException result)
        {
            CoRoutine.ContinueSequence(requestId, result);
        }

        public void CancelResponse(int requestId, CoDIAException result)
        {
            CoRoutine.ContinueSequence(requestId, result);
        }

        public void PrintPreparingFinishedNotification(OneClickPrintHandle handle, CoDIAException result)
        {
            // Stored in both branches, so the result is still available when no sequence was
            // waiting and the caller later finds the notification already arrived.
            lastPrintPreparingFinishedNotificationResult = result;

            // A waiting sequence exists; it is resumed, and its slot is freed so a later wait can
            // register.
            if (printPreparingFinishedRequestId != CoRoutine.UndefinedRequestIdentifier)
            {
                CoRoutine.ContinueSequence(printPreparingFinishedRequestId, result, handle);
                printPreparingFinishedRequestId = CoRoutine.UndefinedRequestIdentifier;
            }
            else
            {
                // Only one early notification can be held; a second one before any sequence
                // consumes the first breaks the contract.
                DbC.Require(this, !waitingPrintPreparingFinishedNotification, "There is already an unhandled PrintPreparingFinishedNotification!");

                waitingPrintPreparingFinishedNotification = true;
            }
        }

        public void PrintFinishedNotification(OneClickPrintHandle handle, CoDIAException result)
        {
            // Like PagePrinted, this is only accepted when a sequence registered for it
            // beforehand; it is never held for later.
            DbC.Require(this, printFinishedNotificationRequestId != CoRoutine.UndefinedRequestIdentifier, "PrintFinishedNotification not expected");

            if (printFinishedNotificationRequestId != CoRoutine.UndefinedRequestIdentifier)
            {
                CoRoutine.ContinueSequence(printFinishedNotificationRequestId, result, handle);
                // Freeing the slot lets a later print run register its own wait.
                printFinishedNotificationRequestId = CoRoutine.UndefinedRequestIdentifier;
            }
        }

        public void PagePrintedNotification(OneClickPrintHandle handle, CoDIAException result, OneClickPrintSequenceInformation printSequenceInfo)
        {
            // The slot is cleared after every page, so the waiting sequence must register again
            // before each further PagePrinted notification.
            DbC.Require(this, pagePrintedNotificationRequestId != CoRoutine.UndefinedRequestIdentifier, "PagePrintedNotification not expected");

            CoRoutine.ContinueSequence(pagePrintedNotificationRequestId, result, handle, printSequenceInfo);
            pagePrintedNotificationRequestId = CoRoutine.UndefinedRequestIdentifier;
        }




        #endregion

        #region Initialization

        internal void InitializeOneClickPrintServer(IOneClickPrintServer server)
        {
            // Close sets Server back to null, so a server can be assigned again after closing.
            DbC.Require(this, Server == null, "OneClickPrintServer already assigned.");

            Server = server;
        }

        internal void SetPortId(int portId)
        {
            // Close also sets the port id back to -1, so SetPortId can run again after it.
            DbC.Require(this, PortId == -1, "Port id is already initialized");

            PortId = portId;
        }

        internal void Close()
        {
            Server = null;
            PortId = -1;
        }

        /// <summary>
        /// Returns true when the caller must suspend under requestId until the notification comes.
        /// It returns false only for PrintPreparingFinished that has already arrived. Example: the
        /// notification comes first and sets the flag; WaitForNotification(7,
        /// PrintPreparingFinished) then clears the flag, does not store 7, and returns false, so
        /// the caller reads the result through LastResultOfNotification.
        /// </summary>
        internal bool WaitForNotification(int requestId, OneClickPrintServiceNotification notification)
        {
            bool waitForNotification = true;

            switch (notification)
            {
                case OneClickPrintServiceNotification.PagePrinted:
                    // Each notification kind holds one waiter at a time; registering a second
                    // before the first is resumed breaks the contract.
                    DbC.Require(this, pagePrintedNotificationRequestId == CoRoutine.UndefinedRequestIdentifier, "Another waiting sequence is already registered for PagePrintedNotification.");

                    pagePrintedNotificationRequestId = requestId;
                    break;

                case OneClickPrintServiceNotification.PrintPreparingFinished:
                    DbC.Require(this, printPreparingFinishedRequestId == CoRoutine.UndefinedRequestIdentifier, "Another waiting sequence is already registered for PrintPreparingFinishedNotification.");

                    if (waitingPrintPreparingFinishedNotification)
                    {
                        // PrintPreparingFinishedNotification already triggered. Continue the print process.
                        waitingPrintPreparingFinishedNotification = false;
                        waitForNotification = false;
                    }
                    else
                    {
                        printPreparingFinishedRequestId = requestId;
                    }

                    break;

                case OneClickPrintServiceNotification.PrintFinished:
                    DbC.Require(this, printFinishedNotificationRequestId == CoRoutine.UndefinedRequestIdentifier, "Another waiting sequence is already registered for PrintFinishedNotification.");

                    printFinishedNotificationRequestId = requestId;
                    break;
                
                default:
                    DbC.Fail(this, "Unknown notification: " + notification.ToString());
                    break;
            }

            return waitForNotification;
        }

        /// <summary>
        /// Only PrintPreparingFinished keeps a result; it gives the last one received, or null if
        /// none has come since construction.
        /// </summary>
        internal CoDIAException LastResultOfNotification(OneClickPrintServiceNotification notification)
        {
            CoDIAException coDIAException = null;

            switch (notification)
            {
                case OneClickPrintServiceNotification.PrintPreparingFinished:
                    coDIAException = lastPrintPreparingFinishedNotificationResult;
                    break;

                default:
                    DbC.Fail(this, "Unsupported notification: " + notification.ToString());
                    break;
            }

            return coDIAException;
        }

        /// <summary>
        /// Each value selects one waiter slot in WaitForNotification.
        /// </summary>
        internal enum OneClickPrintServiceNotification
        {
            PrintPreparingFinished,
            PagePrinted,
            PrintFinished
        }

        #endregion

        #region Memeber

        /// <summary>
        /// Each holds the request id of the sequence waiting for that notification, or
        /// UndefinedRequestIdentifier when none is waiting.
        /// </summary>
        int printPreparingFinishedRequestId;
        int pagePrintedNotificationRequestId;
        int printFinishedNotificationRequestId;

        /// <summary>
        /// True when PrintPreparingFinished has arrived with no sequence waiting; the next
        /// WaitForNotification for it clears the flag instead of registering.
        /// </summary>
        bool waitingPrintPreparingFinishedNotification;
        /// <summary>
        /// Overwritten on every PrintPreparingFinished notification and never cleared, so it always
        /// holds the latest one.
        /// </summary>
        CoDIAException lastPrintPreparingFinishedNotificationResult;

        #endregion
    }
}
