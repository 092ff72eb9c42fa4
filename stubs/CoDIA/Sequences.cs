// Stand-in for the CoDIA sequence engine (SequenceContext, CoRoutine and their helpers), written from how the
// OneClickPrint modules call it: the woven sequences run synchronously, suspend at WaitForResponse and are resumed by
// CoRoutine.ContinueSequence; all of it runs on one CoDIA thread. Un-woven children (AutoHandleDefinedException, Run,
// SetSequenceResult on a context never started) end at their parent's Yield; Run waits for its answer on the CoDIA thread.
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Threading;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.Exceptions;

namespace CoDIA.Infrastructure.AsynchronousExecution
{
    /// <summary>The one thread on which all CoDIA work runs, fed by a FIFO queue.</summary>
    public static class CoDIAThread
    {
        private static readonly Queue<Action> queue = new Queue<Action>();
        private static Thread thread;
        private static bool busy;

        public static bool IsCurrent { get { return Thread.CurrentThread == thread; } }

        public static void Post(Action action)
        {
            lock (queue)
            {
                if (thread == null)
                {
                    thread = new Thread(Run) { IsBackground = true, Name = "CoDIA" };
                    thread.Start();
                }
                queue.Enqueue(action);
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>Runs the action on the CoDIA thread and waits for it; its exception is thrown here.</summary>
        public static void Invoke(Action action)
        {
            if (IsCurrent) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEvent(false))
            {
                Post(() => { try { action(); } catch (Exception ex) { error = ex; } finally { done.Set(); } });
                done.WaitOne();
            }
            if (error != null) throw new TargetInvocationException(error);
        }

        /// <summary>Waits until no work is queued or running; false on time-out.</summary>
        public static bool WaitIdle(int millisecondsTimeout = 30000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(millisecondsTimeout);
            lock (queue)
            {
                while (busy || queue.Count > 0)
                {
                    int left = (int)(end - DateTime.Now).TotalMilliseconds;
                    if (left <= 0 || !Monitor.Wait(queue, left)) return false;
                }
            }
            return true;
        }

        /// <summary>Runs the next queued call here, on the CoDIA thread, waiting for one if none is queued.</summary>
        internal static void RunNext(int millisecondsTimeout)
        {
            if (!IsCurrent) throw new InvalidOperationException("RunNext must be called on the CoDIA thread.");
            Action action;
            lock (queue)
            {
                if (queue.Count == 0 && !Monitor.Wait(queue, millisecondsTimeout)) throw new CoDIAException("No answer within " + millisecondsTimeout + " ms.");
                if (queue.Count == 0) return;
                action = queue.Dequeue();
            }
            Execute(action);
        }

        private static void Run()
        {
            while (true)
            {
                Action action;
                lock (queue)
                {
                    busy = false;
                    Monitor.PulseAll(queue);
                    while (queue.Count == 0) Monitor.Wait(queue);
                    action = queue.Dequeue();
                    busy = true;
                }
                Execute(action);
            }
        }

        /// <summary>Runs a queued call; an exception that escapes it is logged.</summary>
        private static void Execute(Action action)
        {
            try { action(); }
            catch (Exception ex)
            {
                Logging.Log.Error("CoDIAThread", "Unhandled exception in a CoDIA call", ex);
            }
        }
    }

    public class TargetInvocationException : Exception
    {
        public TargetInvocationException(Exception inner) : base(inner.Message, inner) { }
    }

    /// <summary>The answer to a request: a result code and the response parameters.</summary>
    public class AsyncResult
    {
        public AsyncResult(int requestId, CoDIAException responseCode, params object[] responseParameters)
        {
            RequestIdentifier = requestId;
            ResponseCode = responseCode ?? CoDIAException.Success;
            ResponseParameters = responseParameters ?? new object[0];
        }

        public int RequestIdentifier { get; private set; }
        public CoDIAException ResponseCode { get; internal set; }
        public object[] ResponseParameters { get; internal set; }

        public bool IsSuccessful() { return ResponseCode.IsSuccess(); }
        public object ToObject() { return ResponseParameters.Length > 0 ? ResponseParameters[0] : null; }
        public bool ToBoolean() { return (bool)ToObject(); }
    }

    /// <summary>The result a sequence sees after a wait.</summary>
    public class ExecutionResult
    {
        public ExecutionResult(AsyncResult result) { Result = result; }
        public AsyncResult Result { get; private set; }
        public bool IsSuccessful() { return Result.IsSuccessful(); }
    }

    public class ContextInformation
    {
        public SequenceFunction SequenceFunction { get; set; }
    }

    public class SequenceContext
    {
        public enum SequenceExecutionState { Started, Running, Executing, Active, InProgress, Ready, Finished, Terminated }

        private readonly Stack<object> stack = new Stack<object>();
        private readonly Queue<AsyncResult> pending = new Queue<AsyncResult>();
        private AsyncResult sequenceResult;
        private bool disposed;
        private bool unwoven;
        private readonly List<SequenceContext> unwovenChildren = new List<SequenceContext>();

        public SequenceContext() : this(null) { }

        public SequenceContext(SequenceContext parent)
        {
            Parent = parent;
            RequestIdentifier = CoRoutine.NewRequestIdentifier();
            ContextInformation = new ContextInformation();
            ExecutionResult = new ExecutionResult(new AsyncResult(RequestIdentifier, CoDIAException.Success));
            ExecutionPosition = -1;
        }

        public SequenceContext Parent { get; private set; }
        public ContextInformation ContextInformation { get; private set; }
        public object[] SequenceParameters { get; internal set; }
        public int ExecutionPosition { get; internal set; }
        public SequenceExecutionState ExecutionState { get; set; }
        public int RequestIdentifier { get; private set; }
        public ExecutionResult ExecutionResult { get; internal set; }
        public bool BreakAfterYield { get; set; }
        internal bool Suspended { get; set; }
        internal bool IsRunning { get; set; }

        public SequenceContext NewChild() { return new SequenceContext(this); }
        public bool IsDisposed() { return disposed; }
        /// <summary>Children run un-woven (form b, never started by ExecuteSequence) have ended here: their results become pending.</summary>
        public void Yield()
        {
            foreach (SequenceContext child in unwovenChildren)
            {
                if (child.disposed) continue;
                AsyncResult result = child.Finish();
                AddPending(new AsyncResult(RequestIdentifier, result.ResponseCode, result.ResponseParameters));
            }
            unwovenChildren.Clear();
        }

        /// <summary>Form (b): runs the body; a CoDIAException it throws becomes the sequence result.</summary>
        public void AutoHandleDefinedException(Action body)
        {
            MarkUnwoven();
            try { body(); }
            catch (CoDIAException ex) { SetSequenceResult(ex); }
        }

        /// <summary>Form (b): sends the request and waits here for its answer, running the other queued CoDIA calls meanwhile.</summary>
        public void Run<TResponse, TArgument>(out TResponse response, Action<int, TArgument> request, int requestId, TArgument argument) where TResponse : AsyncResult
        {
            MarkUnwoven();
            CoRoutine.Register(this);
            try
            {
                request(requestId, argument);
                while (pending.Count == 0) CoDIAThread.RunNext(30000);
                ExecutionResult = new ExecutionResult(pending.Dequeue());
            }
            finally { CoRoutine.Unregister(this); }
            response = ExecutionResult.Result as TResponse;
        }

        private void MarkUnwoven()
        {
            if (ExecutionPosition >= 0 || unwoven) return;
            unwoven = true;
            if (Parent != null) Parent.unwovenChildren.Add(this);
        }
        public void PushObject(object value) { stack.Push(value); }
        public object PopObject() { return stack.Pop(); }

        public bool WaitForResponse(int position)
        {
            ExecutionPosition = position;
            if (pending.Count > 0)
            {
                ExecutionResult = new ExecutionResult(pending.Dequeue());
                return false;
            }
            Suspended = true;
            return true;
        }

        public void SetSequenceResult(CoDIAException code, params object[] responseParameters)
        {
            MarkUnwoven();
            sequenceResult = new AsyncResult(RequestIdentifier, code, responseParameters);
        }

        public void SetSequenceResult(AsyncResult result) { sequenceResult = result; }

        internal void AddPending(AsyncResult result) { pending.Enqueue(result); }

        internal AsyncResult Finish()
        {
            disposed = true;
            ExecutionPosition = int.MaxValue;
            return sequenceResult ?? ExecutionResult.Result;
        }
    }

    public static class CoRoutine
    {
        public const int UndefinedRequestIdentifier = -1;

        private static readonly Dictionary<int, SequenceContext> contexts = new Dictionary<int, SequenceContext>();
        private static int lastId;

        internal static int NewRequestIdentifier() { return Interlocked.Increment(ref lastId); }

        internal static void Register(SequenceContext context) { contexts[context.RequestIdentifier] = context; }
        internal static void Unregister(SequenceContext context) { contexts.Remove(context.RequestIdentifier); }

        public static void ExecuteSequence(SequenceContext context, object[] parameters)
        {
            CoDIAThread.Invoke(() =>
            {
                context.SequenceParameters = parameters;
                context.ExecutionPosition = 0;
                contexts[context.RequestIdentifier] = context;
                Run(context);
            });
        }

        public static void ContinueSequence(int requestId) { ContinueSequence(requestId, CoDIAException.Success); }

        public static void ContinueSequence(int requestId, CoDIAException result) { ContinueSequence(new AsyncResult(requestId, result)); }

        public static void ContinueSequence(int requestId, CoDIAException result, params object[] responseParameters)
        {
            ContinueSequence(new AsyncResult(requestId, result, responseParameters));
        }

        /// <summary>Delivers a typed response: resumes the waiting sequence, or keeps it until the running one waits.</summary>
        public static void ContinueSequence(AsyncResult result)
        {
            if (!CoDIAThread.IsCurrent) { CoDIAThread.Post(() => ContinueSequence(result)); return; }
            SequenceContext context;
            if (!contexts.TryGetValue(result.RequestIdentifier, out context)) return;
            context.AddPending(result);
            if (context.Suspended && !context.IsRunning)
            {
                context.WaitForResponse(context.ExecutionPosition);
                Run(context);
            }
        }

        private static void Run(SequenceContext context)
        {
            context.Suspended = false;
            context.IsRunning = true;
            try
            {
                context.ContextInformation.SequenceFunction(context);
            }
            finally
            {
                context.IsRunning = false;
            }
            if (context.Suspended) return;
            contexts.Remove(context.RequestIdentifier);
            AsyncResult result = context.Finish();
            if (context.Parent != null)
            {
                ContinueSequence(new AsyncResult(context.Parent.RequestIdentifier, result.ResponseCode, result.ResponseParameters));
            }
        }
    }

    /// <summary>A mutex between sequences: a sequence that does not get it waits until it is handed on.</summary>
    public class CoRoutineMutex
    {
        private readonly Queue<int> waiters = new Queue<int>();
        private bool owned;

        public CoRoutineMutex(string name) { }

        /// <summary>False when the mutex is taken at once; true when the sequence must wait to be continued.</summary>
        public bool WaitOne(int requestId)
        {
            if (!owned) { owned = true; return false; }
            waiters.Enqueue(requestId);
            return true;
        }

        public void ReleaseMutex()
        {
            if (waiters.Count == 0) { owned = false; return; }
            CoRoutine.ContinueSequence(waiters.Dequeue());
        }
    }

    /// <summary>An event sequences wait on: each waiting child ends, and so resumes its parent, when the event is set.</summary>
    public class SequenceWaitEvent
    {
        private readonly List<SequenceContext> waiting = new List<SequenceContext>();

        public void Sequence_WaitOneMultithread(SequenceContext context) { CoDIAThread.Invoke(() => waiting.Add(context)); }

        public void ContinueWaitingSequences()
        {
            CoDIAThread.Invoke(() =>
            {
                SequenceContext[] children = waiting.ToArray();
                waiting.Clear();
                foreach (SequenceContext child in children) CoRoutine.ContinueSequence(child.Parent.RequestIdentifier);
            });
        }
    }

    [AttributeUsage(AttributeTargets.Method)] public class SynchronousExecutionAllowedAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class SequenceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public class SequenceImplementationAttribute : Attribute
    {
        public SequenceImplementationAttribute() { }
        public SequenceImplementationAttribute(string guid, string name) { }
    }

    public enum SequenceSynchronizationType { Singlethread, Multithread }
}

namespace CoDIA.Infrastructure.AsynchronousExecution.Implementation
{
    public delegate void SequenceFunction(SequenceContext context);

    [AttributeUsage(AttributeTargets.Method)]
    public class SequenceImplementationFoundAttribute : Attribute
    {
        public SequenceImplementationFoundAttribute() { }
        public SequenceImplementationFoundAttribute(SequenceSynchronizationType type) { }
    }

    public class ExecutionNotStartedException : Exception { }
    public class ExecutionFinishedException : Exception { }
}
