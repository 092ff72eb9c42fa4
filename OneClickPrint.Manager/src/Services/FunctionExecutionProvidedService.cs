/*
 * Relays function calls between a client and the module's main state machine. Each request first
 * registers this service with the progress manager and the state machine connector. It then either
 * rejects the call, forwards it as a command signal, or handles SelectPrinter on the spot.
 * Responses and finish notifications from the manager side pass back through this class, which
 * keeps a count of forwarded functions that are still running. The shutdown sequence stops new
 * calls and, if functions are still running, suspends itself until the count drops to zero.
 * InitializeFunctionExecutionClient must run before any request or response, because every relay
 * requires the client.
 */
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.ExceptionHandling;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;
using CoDIA.Services.Implementation;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.StateMachineSignals;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services.FunctionItems;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.FunctionExecutionService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services
{
    /// <summary>
    /// server part of FunctionExecutionService
    /// </summary>
    public class FunctionExecutionProvidedService : ServiceBase, IFunctionExecutionServer, IFunctionExecutionClient
    {
        /// <summary>
        /// Supplies the progress manager, the state machine connector and the print engine that
        /// each request uses.
        /// </summary>
        private readonly ModuleLifetimeManager moduleLifetimeManager;

        /// <summary>
        /// client part of this service
        /// </summary>
        private IFunctionExecutionClient client;

        /// <summary>
        /// Counts functions forwarded to the state machine that have not finished yet. Initialize,
        /// Print, SavePDF and Close raise it; a failed invoke response or a finish notification
        /// lowers it. Example: two prints started gives 2, one finish gives 1, and the second
        /// finish gives 0, which resumes a waiting shutdown.
        /// </summary>
        private int isFunctionRunning;

        /// <summary>
        /// Request identifier of the suspended shutdown sequence, or UndefinedRequestIdentifier
        /// while no shutdown waits.
        /// </summary>
        private int continueShutDownId;

        /// <summary>
        /// Set when the shutdown sequence starts; from then on every function request is rejected.
        /// </summary>
        private bool shutDownDone;

        /// <summary>
        /// constructs the provided service
        /// </summary>
        internal FunctionExecutionProvidedService(ModuleLifetimeManager moduleLifetimeManager)
        {
            DbC.RequireParameterNotNull(this, moduleLifetimeManager);
            this.moduleLifetimeManager = moduleLifetimeManager;
            client = null;
            isFunctionRunning = 0;
            // No shutdown is waiting yet.
            continueShutDownId = CoRoutine.UndefinedRequestIdentifier;
            shutDownDone = false;
        }

        /// <summary>
        /// called by the client to invoke a function
        /// </summary>
        public void InvokeFunctionRequest(int requestId, FunctionIdentifier functionIdentifier)
        {
            InvokeFunctionRequest(requestId, functionIdentifier, null);
        }

        /// <summary>
        /// called by the client to invoke a function
        /// </summary>
        public void InvokeFunctionRequest(int requestId, FunctionIdentifier functionIdentifier, FunctionParameters parameters)
        {
            // The check is on the client field, not on a parameter, so
            // InitializeFunctionExecutionClient must have been called first.
            DbC.RequireParameterNotNull(this, client);
            DbC.RequireParameterNotNull(this, functionIdentifier);
            // Registers this instance as the current function service and connects it to the state
            // machines before dispatching, so the manager side can reach it while the function
            // runs. The immediate-reply branches below undo this.
            moduleLifetimeManager.ProgressManager.SetCurrentFunctionService(this);
            moduleLifetimeManager.StateMachineConnector.ConnectFunctionExecutionService(this);

            if (shutDownDone)
            {
                // A rejected call gets an error in the invoke response with a null handle, and the
                // running count is not touched.
                this.client.InvokeFunctionResponse(requestId,
                    new CannotExecuteFunctionException(functionIdentifier.FunctionName + ": Function call too late. Port is already shut down."),
                    null);
                return;
            }

            // Dispatch is by exact, case-sensitive function name.
            switch (functionIdentifier.FunctionName)
            {
                case "Initialize":
                    // The count is raised before the signal is sent, so the decrement in
                    // InvokeFunctionResponse or FunctionFinishedNotification balances it.
                    isFunctionRunning++;
                    moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.MainStateMachine, requestId, this, EventID.Signals.Commands.Initialize, parameters);
                    break;
                case "Print":
                    isFunctionRunning++;
                    moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.MainStateMachine, requestId, this, EventID.Signals.Commands.Print.Request, parameters);
                    break;
                case "SavePDF":
                    isFunctionRunning++;
                    // SavePDF requires SavePDFParameters; a null value fails this check because
                    // "is" is false for null.
                    DbC.Require(this, parameters is SavePDFParameters, "The function \"SavePDF\" expects parameters of type SavePDFParameters");
                    moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.MainStateMachine, requestId, this, EventID.Signals.Commands.SavePDF.Request, parameters);
                    break;
                case "Close":
                    isFunctionRunning++;
                    moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.MainStateMachine, requestId, this, EventID.Signals.Commands.Close.Request, parameters);
                    break;
                // SelectPrinter never reaches the state machine and never changes the running
                // count. The client gets a success response with a new handle, then the printer is
                // applied, then a finish notification carries that same handle.
                case "SelectPrinter":
                    // Null parameters also fail here, since "is" is false for null.
                    DbC.Require(this,parameters is PrinterSettingsParameters, "FunctionParameters must be of type PrinterSettingsParameters");
                    PrinterSettingsParameters printerSettingsParameters = parameters as PrinterSettingsParameters;
                    OCPFunctionHandle functionHandle = new OCPFunctionHandle();
                    // The response is sent before the printer is set, so the client holds the
                    // handle before the finish notification that refers to it arrives.
                    this.client.InvokeFunctionResponse(requestId, CoDIAException.Success, functionHandle);
                    moduleLifetimeManager.PrintEngine.SetPrinter(printerSettingsParameters.PrinterSettings, printerSettingsParameters.FileName);
                    this.client.FunctionFinishedNotification(CoDIAException.Success, functionHandle, new OCPFunctionResult());
                    // Nothing else will answer this call, so the registrations from the start of
                    // the method are removed at once.
                    moduleLifetimeManager.ProgressManager.ResetCurrentFunctionService();
                    moduleLifetimeManager.StateMachineConnector.DisconnectFunctionExecutionService();
                    break;
                default:
                    // An unknown name is answered with an error and a null handle, and the
                    // registrations are removed, as for SelectPrinter.
                    this.client.InvokeFunctionResponse(requestId, 
                        new CannotExecuteFunctionException("Cannot find a function named " + functionIdentifier.FunctionName), 
                        null);
                    moduleLifetimeManager.ProgressManager.ResetCurrentFunctionService();
                    moduleLifetimeManager.StateMachineConnector.DisconnectFunctionExecutionService();
                    break;
            }
        }

        /// <summary>
        /// called by the client to signal a cancle request
        /// </summary>
        public void CancelRequest(int requestId, FunctionInstanceHandle functionHandle)
        {
            // Cancel is forwarded to the main state machine with the function handle as payload.
            // Unlike invocation, it checks neither the client nor the shutdown flag.
            moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.MainStateMachine, requestId, this, EventID.Signals.Commands.Cancel, functionHandle);
        }

        /// <summary>
        /// called by the manager component to acknowledge the function invokation
        /// </summary>
        public void InvokeFunctionResponse(int requestId, CoDIAException result, FunctionInstanceHandle functionHandle)
        {
            DbC.RequireParameterNotNull(this, client);

            // A failed invocation means the function will never finish, so its count is undone
            // here. A successful one stays counted until FunctionFinishedNotification arrives.
            if (!result.IsSuccess())
            {
                isFunctionRunning--;
                // If a shutdown waits and this was the last counted function, the suspended
                // sequence is resumed.
                if ((continueShutDownId != CoRoutine.UndefinedRequestIdentifier) &&
                    (isFunctionRunning == 0))
                {
                    CoRoutine.ContinueSequence(continueShutDownId);
                    // Clearing the identifier makes sure the sequence is resumed only once.
                    continueShutDownId = CoRoutine.UndefinedRequestIdentifier;
                }
            }

            this.client.InvokeFunctionResponse(requestId, result, functionHandle);
        }

        /// <summary>
        /// called by the manager component to acknowledge further informations of function invokation
        /// </summary>
        public void FunctionFinishedNotification(CoDIAException error, FunctionInstanceHandle functionHandle, FunctionResult functionResult)
        {
            DbC.RequireParameterNotNull(this, client);
            // Every finish notification lowers the count. The client is notified before the
            // shutdown resumes, so it sees the finish first.
            isFunctionRunning--;
            this.client.FunctionFinishedNotification(error, functionHandle, functionResult);

            if ((continueShutDownId != CoRoutine.UndefinedRequestIdentifier) &&
                (isFunctionRunning == 0))
            {
                CoRoutine.ContinueSequence(continueShutDownId);
                continueShutDownId = CoRoutine.UndefinedRequestIdentifier;
            }
        }

        /// <summary>
        /// called by the manager component to acknowledge the cancel request
        /// </summary>
        public void CancelResponse(int requestId, CoDIAException result, FunctionInstanceHandle functionHandle)
        {
            DbC.RequireParameterNotNull(this, client);
            // Pure relay to the client.
            this.client.CancelResponse(requestId, result, functionHandle);
        }

        /// <summary>
        /// called by the component to notify the client about the function's progress
        /// </summary>
        public void ProgressNotification(FunctionInstanceHandle functionHandle, LocalizedStringValue text, uint percent)
        {
            DbC.RequireParameterNotNull(this, client);
            // Pure relay to the client.
            this.client.ProgressNotification(functionHandle, text, percent);
        }

        /// <summary>
        /// shuts the service down: no function is accepted any more; waits until the running functions are finished
        /// </summary>
        internal void Sequence_ShutDown(SequenceContext context)
        {
            // A null context starts a fresh run; a disposed context cannot be reused and throws.
            if (context == null)
            {
                context = new SequenceContext();
            }

            if (context.IsDisposed())
            {
                throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }

            // The proxy becomes the step function that CoRoutine calls on the first run and again
            // when the sequence is continued.
            context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_ShutDown_Proxy);
            CoRoutine.ExecuteSequence(context, new object[0]);
        }

        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_ShutDown_Proxy(SequenceContext context)
        {
            Sequence_ShutDown_Impl(context);
        }

        [SynchronousExecutionAllowed]
        private void Sequence_ShutDown_Impl(SequenceContext context)
        {
            // Valid positions are 0 (first run) and 1 (after resuming); any other position throws.
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }
            if (context.ExecutionPosition > 1)
            {
                throw new ExecutionFinishedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Running;

            if (context.ExecutionPosition == 0)
            {
                // The flag is set before the wait, so requests that arrive during the wait are
                // rejected.
                shutDownDone = true;
                if (isFunctionRunning > 0)
                {
                    // Storing the identifier lets the completion handlers call ContinueSequence
                    // when the count reaches zero.
                    continueShutDownId = context.RequestIdentifier;
                    context.Yield();
                    // If WaitForResponse(1) is true, the method returns with the sequence still
                    // running. A later run at position 1 skips straight to Finished. Otherwise
                    // BreakAfterYield is set and the sequence finishes here.
                    if (context.WaitForResponse(1))
                    {
                        return;
                    }
                    context.BreakAfterYield = true;
                }
            }
            // Reached at position 0 when no function is running, or at position 1 after the wait.
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// initializes the client
        /// </summary>
        internal void InitializeFunctionExecutionClient(IFunctionExecutionClient client)
        {
            // The client can be assigned only once; a second assignment fails the contract.
            DbC.Require(this, this.client == null, "FunctionExecutionClient already assigned.");
            this.client = client;
        }
    }
}
