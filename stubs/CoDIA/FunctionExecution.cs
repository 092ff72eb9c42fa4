// Stand-in for CoDIA's function execution service (the server and client interfaces, the function identifier,
// parameter, handle and result base types, its exceptions and the client class that turns answers into sequence
// continuations and events), written from how the OneClickPrint Manager serves it and the GUI calls it:
// called members only.
using global::System;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;

namespace CoDIA.Services.Application.UserInteraction.FunctionExecutionService
{
    public interface IFunctionExecutionServer : IAbstractServer
    {
        void InvokeFunctionRequest(int requestId, FunctionIdentifier functionIdentifier);
        void InvokeFunctionRequest(int requestId, FunctionIdentifier functionIdentifier, FunctionParameters parameters);
        void CancelRequest(int requestId, FunctionInstanceHandle functionHandle);
    }

    public interface IFunctionExecutionClient : IAbstractClient
    {
        void InvokeFunctionResponse(int requestId, CoDIAException result, FunctionInstanceHandle functionHandle);
        void FunctionFinishedNotification(CoDIAException error, FunctionInstanceHandle functionHandle, FunctionResult functionResult);
        void CancelResponse(int requestId, CoDIAException result, FunctionInstanceHandle functionHandle);
        void ProgressNotification(FunctionInstanceHandle functionHandle, CoDIA.BasicDataTypes.LocalizedStringValue text, uint percent);
    }

    /// <summary>Names the function to invoke.</summary>
    [Serializable]
    public class FunctionIdentifier
    {
        public FunctionIdentifier(string functionName, int version, object context, object description) { FunctionName = functionName; }
        public string FunctionName { get; private set; }
    }

    /// <summary>Base of the parameters of a function.</summary>
    [Serializable]
    public class FunctionParameters { }

    /// <summary>Identifies one running function; compared by reference.</summary>
    [Serializable]
    public class FunctionInstanceHandle { }

    /// <summary>Base of the result of a finished function.</summary>
    [Serializable]
    public class FunctionResult { }

    [Serializable]
    public class CannotExecuteFunctionException : CoDIAException
    {
        public CannotExecuteFunctionException(string message) : base(message) { }
        public CannotExecuteFunctionException(string message, Exception innerException) : base(message, innerException) { }
    }

    [Serializable]
    public class FunctionExecutionCanceledException : CoDIAException
    {
        public FunctionExecutionCanceledException(string message) : base(message) { }
    }

    [Serializable]
    public class CannotCancelFunctionExecutionException : CoDIAException
    {
        public CannotCancelFunctionExecutionException(string message) : base(message) { }
    }

    [Serializable]
    public class InvalidFunctionHandleException : CoDIAException
    {
        public InvalidFunctionHandleException(string message) : base(message) { }
    }
}

namespace CoDIA.Services.Implementation.Clients.Application.UserInteraction.FunctionExecutionService
{
    public static class FunctionExecutionClientData
    {
        /// <summary>The answer to InvokeFunctionRequest: the handle of the started function.</summary>
        public class InvokeFunctionResponse : AsyncResult
        {
            public InvokeFunctionResponse(int requestId, CoDIAException result, FunctionInstanceHandle functionHandle) : base(requestId, result, functionHandle)
            {
                FunctionHandle = functionHandle;
            }

            public FunctionInstanceHandle FunctionHandle { get; private set; }
        }
    }

    /// <summary>The client of a function execution server: answers resume the waiting sequence, notifications raise events.</summary>
    public class FunctionExecutionClient : CoDIA.Services.Implementation.ServiceBase, IFunctionExecutionClient
    {
        public delegate void FunctionFinishedEventHandler(CoDIAException error, FunctionInstanceHandle functionHandle, FunctionResult functionResult);
        public delegate void ProgressEventHandler(FunctionInstanceHandle functionHandle, CoDIA.BasicDataTypes.LocalizedStringValue text, uint percent);

        public event FunctionFinishedEventHandler FunctionFinished;
        public event ProgressEventHandler Progress;

        public void InvokeFunctionResponse(int requestId, CoDIAException result, FunctionInstanceHandle functionHandle)
        {
            CoRoutine.ContinueSequence(new FunctionExecutionClientData.InvokeFunctionResponse(requestId, result, functionHandle));
        }

        public void CancelResponse(int requestId, CoDIAException result, FunctionInstanceHandle functionHandle)
        {
            CoRoutine.ContinueSequence(requestId, result, functionHandle);
        }

        public void FunctionFinishedNotification(CoDIAException error, FunctionInstanceHandle functionHandle, FunctionResult functionResult)
        {
            FunctionFinished?.Invoke(error, functionHandle, functionResult);
        }

        public void ProgressNotification(FunctionInstanceHandle functionHandle, CoDIA.BasicDataTypes.LocalizedStringValue text, uint percent)
        {
            Progress?.Invoke(functionHandle, text, percent);
        }
    }
}
