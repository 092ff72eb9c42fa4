/*
 * Base class for passive state machines driven by SignalContainer objects. Each signal travels as
 * a one-item object array whose only item is its container, and that same array is passed to the
 * base machine's Send, so actions can unpack it with GetSignalContainer. SendAndExecuteSignal is
 * the entry point: it sends the signal, then runs Execute unless a run is already in progress, and
 * reports a signal the current state does not take as a contract failure. Actions can park
 * argument arrays in a shared FIFO queue and later send one or all of them again. They can also
 * keep the arguments of an entry action for later steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Reporting.Tracing;
using CoDIA.Infrastructure.Reporting;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines
{
    internal abstract class StateMachineBase : Sanford.StateMachineToolkit.PassiveStateMachine
    {
        #region Constants
        /// <summary>
        /// Expected count of entry action arguments in object array.
        /// </summary>
        private const int ActionArgumentsArraySize = 1;

        /// <summary>
        /// Position of the signal container in its container.
        /// </summary>
        private const int SignalContainerPosition = 0;
        #endregion

        #region Private Variables
        /// <summary>
        /// Asynchronous call method indicator.
        /// </summary>
        private bool isExecutionActive = false;
        #endregion

        #region Constructor
        /// <summary>
        /// StateMachineBase constructor.
        /// </summary>
        internal StateMachineBase()
            : base()
        {
            // The untyped queue holds whole object[] argument arrays, so readers cast each item
            // back to object[] when they take it out.
            EnqueuedSignals = new Queue();
        }
        #endregion

        #region Protected Properties
        /// <summary>
        /// Null until SaveEntryActionParameters is first called; after that it holds the array from
        /// the latest call.
        /// </summary>
        protected object[] EntryActionParameters { get; private set; }
        protected Queue EnqueuedSignals { get; private set; }
        #endregion

        internal void SendAndExecuteSignal(SignalContainer signalContainer)
        {
            // Wrapping the container in a one-item array gives actions the args layout that
            // GetSignalContainer checks for.
            this.Send(signalContainer.StateMachineSignal.SignalId, new object[] { signalContainer });

            // A call made while Execute is already running stops after the send and leaves
            // execution to the run in progress.
            if (!this.isExecutionActive) // withstand to recursive requests
            {
                this.isExecutionActive = true;

                try
                {
                    // A false result is treated as an unsupported signal; the message names the
                    // signal, its identifier, this machine and the text from GetCurrentState.
                    bool signalIsExecuted = this.Execute();

                    if (!signalIsExecuted)
                    {
                        string message = "Signal " + signalContainer.StateMachineSignal.Name +
                                         " is not supported by " + this.ToString() +
                                         " state machine: " + signalContainer.SignalIdentifier.ToString() +
                                         " in state: " + this.GetCurrentState();
                        DbC.Fail(this, message);
                    }
                }
                finally
                {
                    // Resetting in finally means an exception from Execute or DbC.Fail cannot
                    // leave the flag set, which would turn every later call into a send without
                    // execution.
                    this.isExecutionActive = false;
                }
            }
        }

        /// <summary>
        /// Gets signal container instance from args.
        /// </summary>
        /// <param name="args">Object array.</param>
        /// <returns>Signal container instance.</returns>
        protected SignalContainer GetSignalContainer(object[] args)
        {
            // The checks run in order: array not null, exactly one item, that item not null, then
            // that item is a SignalContainer.
            DbC.RequireParameterNotNull(this, args);
            DbC.Require(this, args.Length == ActionArgumentsArraySize, "Wrong arguments array length.");
            DbC.RequireParameterNotNull(this, args[SignalContainerPosition]);
            DbC.Require(this, args[SignalContainerPosition] is SignalContainer, "Wrong type of call runtime information parameter.");

            return args[SignalContainerPosition] as SignalContainer;
        }

        /// <summary>
        /// Enqueues signal container.
        /// </summary>
        /// <param name="args">Arguments.</param>
        protected void EnqueueSignal(object[] args)
        {
            DbC.RequireParameterNotNull(this, args);
            DbC.Require(this, args.Length == ActionArgumentsArraySize, "Wrong arguments array length.");
            DbC.RequireParameterNotNull(this, args[SignalContainerPosition]);

            // The whole array is stored, not just the container, so it can be sent again
            // unchanged; its item type is checked only when GetSignalContainer unwraps it later.
            this.EnqueuedSignals.Enqueue(args);
        }

        /// <summary>
        /// Dequeues signal container.
        /// </summary>
        /// <returns>Dequeued signals arguments.</returns>
        protected object[] DequeueSignal()
        {
            // An empty queue gives null here instead of the exception Queue.Dequeue throws.
            object[] signalArgs = null;

            if (this.EnqueuedSignals.Count > 0)
            {
                signalArgs = (object[])this.EnqueuedSignals.Dequeue();
            }

            return signalArgs;
        }

        protected void ProcessNextEnqueuedSignal()
        {
            // Sends at most the oldest waiting signal and does not call Execute; on an empty queue
            // nothing happens.
            if (this.EnqueuedSignals.Count > 0)
            {
                object[] args = (object[])this.EnqueuedSignals.Dequeue();
                SignalContainer signalContainer = GetSignalContainer(args);

                this.Send((int)signalContainer.StateMachineSignal, args);
            }
        }

        protected void ProcessEnqueuedSignals()
        {
            // Count is read again before each pass, so the loop ends only once the queue is empty,
            // sending the oldest signals first.
            while (this.EnqueuedSignals.Count > 0)
            {
                object[] args = (object[])this.EnqueuedSignals.Dequeue();
                SignalContainer signalContainer = GetSignalContainer(args);

                this.Send((int)signalContainer.StateMachineSignal, args);
            }
        }

        /// <summary>
        /// Save entry action parameters.
        /// </summary>
        /// <param name="args">Action parameters.</param>
        protected void SaveEntryActionParameters(object[] args)
        {
            // Keeps the caller's array itself, not a copy, and replaces any array kept earlier.
            this.EntryActionParameters = args;
        }
        /// <summary>
        /// Each derived machine supplies the text for its current state, which SendAndExecuteSignal
        /// puts into its failure message.
        /// </summary>
        internal abstract string GetCurrentState();
    }
}
