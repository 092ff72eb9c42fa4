#region Using directives

using System.Collections;
using CoDIA.Infrastructure.DesignByContract;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.StateMachineSignals;
using Sanford.StateMachineToolkit;

#endregion

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines
{
    /// <summary>
    /// Represents a base class for all state machines.
    /// </summary>
    internal abstract class StateMachineBase : PassiveStateMachine
    {
        #region Member functions

        /// <summary>
        /// Gets the current state identifier.
        /// </summary>
        /// <returns>Identifier of the current state as a string. This should be implemented in derived state machines.</returns>
        internal abstract string GetCurrentState();

        /// <summary>
        /// Sends and executes a signal.
        /// </summary>
        /// <param name="signalContainer">SignalContainer object</param>
        internal void SendAndExecuteSignal(SignalContainer signalContainer)
        {
            Send(signalContainer.StateMachineSignal, new object[] { signalContainer });

            if (!isExecutionActive)
            {
                isExecutionActive = true;
                try
                {
                    bool stateChanged = Execute();

                    if (!stateChanged)
                    {
                        string failReason = "Signal " + signalContainer.StateMachineSignal.Name +
                                            " is not supported by " + this.ToString() +
                                            " state machine: " + signalContainer.SignalIdentifier + 
                                            " in state: " + GetCurrentState();
                        DbC.Fail(this, failReason);
                    }
                }
                finally
                {
                    isExecutionActive = false;
                }
            }
        }

        /// <summary>
        /// Gets a SignalContainer from arguments.
        /// </summary>
        /// <param name="args">arguments array containing only one object which is a SignalContainer instance.</param>
        /// <returns>Returns SignalContainer instance</returns>
        protected SignalContainer GetSignalContainer(object[] args)
        {
            DbC.RequireParameterNotNull(this, args);
            DbC.Require(this, args.Length == ActionArgumentsArraySize, "Wrong arguments array length.");
            DbC.RequireParameterNotNull(this, args[SignalContainerPosition]);
            DbC.Require(this, args[SignalContainerPosition] is SignalContainer, "Wrong type of call runtime information parameter.");

            return args[SignalContainerPosition] as SignalContainer;
        }

        /// <summary>
        /// Constructs a state machine object.
        /// </summary>
        protected StateMachineBase()
        {
        }

        /// <summary>
        /// Enqueues a signal.
        /// </summary>
        /// <param name="args">arguments array containing only one object which is a SignalContainer instance.</param>
        protected void EnqueueSignal(object[] args)
        {
            DbC.RequireParameterNotNull(this, args);
            DbC.Require(this, args.Length == ActionArgumentsArraySize, "Wrong arguments array length.");
            DbC.RequireParameterNotNull(this, args[SignalContainerPosition]);

            enqueuedSignals.Enqueue(args);
        }

        /// <summary>
        /// Dequeues a signal.
        /// </summary>
        /// <returns>Returns args of a dequeued signal.</returns>
        protected object[] DequeueSignal()
        {
            object[] args = null;

            if (enqueuedSignals.Count > 0)
            {
                args = (object[])enqueuedSignals.Dequeue();
            }

            return args;
        }
        /// <summary>
        /// Processes next enqueued signal.
        /// </summary>
        protected void ProcessNextEnqueuedSignal()
        {
            if (enqueuedSignals.Count > 0)
            {
                object[] args = (object[])enqueuedSignals.Dequeue();
                SignalContainer signalContainer = GetSignalContainer(args);
                Send(signalContainer.StateMachineSignal, args);
            }
        }

        /// <summary>
        /// Processes all enqueued signals.
        /// </summary>
        protected void ProcessEnqueuedSignals()
        {
            while (enqueuedSignals.Count > 0)
            {
                object[] args = (object[])enqueuedSignals.Dequeue();
                SignalContainer signalContainer = GetSignalContainer(args);
                Send(signalContainer.StateMachineSignal, args);
            }
        }


        /// <summary>
        /// Save entry action parameters.
        /// </summary>
        /// <param name="args">Parameters.</param>
        protected void SaveEntryActionParameters(object[] args)
        {
            EntryActionParameters = args;
        }

        #endregion

        #region Member variables

        protected object[] EntryActionParameters
        {
            get;
            private set;
        }

        protected Queue EnqueuedSignals
        {
            get { return enqueuedSignals; }
        }

        #endregion

        #region Constants

        private const int ActionArgumentsArraySize = 1;
        private const int SignalContainerPosition = 0;

        #endregion

        #region Attributes

        private readonly Queue enqueuedSignals = new Queue(); 
        private bool isExecutionActive;

        #endregion
    }
}
