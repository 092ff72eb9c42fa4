// Stand-in for the Sanford state machine toolkit, written from how the OneClickPrint modules
// call it (called members only). The passive (caller-driven, synchronous) state machine.
using System;
using System.Collections.Generic;

namespace Sanford.StateMachineToolkit
{
    /// <summary>
    /// Hierarchical state machine driven by the caller: Send queues an event, Execute dispatches
    /// the queued events one after another on the caller's thread.
    /// </summary>
    public abstract class PassiveStateMachine
    {
        private readonly Queue<KeyValuePair<int, object[]>> queue = new Queue<KeyValuePair<int, object[]>>();
        private State current;
        private bool executing;

        protected PassiveStateMachine() { }

        /// <summary>Id of the active leaf state.</summary>
        public int CurrentStateID =>
            (current ?? throw new InvalidOperationException("The state machine has not been initialized.")).ID;

        /// <summary>Enters the initial state (and its superstates and initial substates), running entry handlers.</summary>
        protected void Initialize(State initial)
        {
            if (initial == null) throw new ArgumentNullException(nameof(initial));
            if (current != null) throw new InvalidOperationException("The state machine is already initialized.");
            EnterDownTo(null, initial);
            EnterInitialSubstates(initial);
        }

        /// <summary>Appends an event to the queue; it is dispatched by the next Execute.</summary>
        public void Send(int eventId, object[] args)
        {
            queue.Enqueue(new KeyValuePair<int, object[]>(eventId, args));
        }

        /// <summary>
        /// Dispatches queued events (FIFO) until the queue is empty, including events sent by the
        /// handlers meanwhile. Returns false if at least one event found no transition.
        /// A call made while Execute is already running returns true at once; the running call
        /// dispatches the queued events.
        /// </summary>
        public bool Execute()
        {
            if (current == null) throw new InvalidOperationException("The state machine has not been initialized.");
            if (executing) return true;
            executing = true;
            try
            {
                bool allHandled = true;
                while (queue.Count > 0)
                {
                    KeyValuePair<int, object[]> e = queue.Dequeue();
                    if (!Dispatch(e.Key, e.Value)) allHandled = false;
                }
                return allHandled;
            }
            finally
            {
                executing = false;
            }
        }

        private bool Dispatch(int eventId, object[] args)
        {
            for (State source = current; source != null; source = source.Superstate)
            {
                Transition t = source.Transitions.Find(eventId);
                if (t == null || (t.Guard != null && !t.Guard(args))) continue;

                if (t.Target == null)
                {
                    t.Actions.Run(args);   // internal transition: no exit, no entry
                    return true;
                }

                // Deepest state that is a proper ancestor of both source and target (null = top level),
                // so a self-transition leaves and re-enters the source.
                State ancestor = source.Superstate;
                while (ancestor != null && !ancestor.IsAncestorOf(t.Target)) ancestor = ancestor.Superstate;

                for (State s = current; s != ancestor; s = s.Superstate) s.Exit();
                t.Actions.Run(args);
                EnterDownTo(ancestor, t.Target);
                EnterInitialSubstates(t.Target);
                return true;
            }
            return false;
        }

        // Runs the entries of the states below 'ancestor' down to and including 'target'.
        private void EnterDownTo(State ancestor, State target)
        {
            var path = new Stack<State>();
            for (State s = target; s != ancestor; s = s.Superstate) path.Push(s);
            while (path.Count > 0)
            {
                current = path.Pop();
                current.Enter();
            }
        }

        // Descends from 'state' through initial substates to a leaf, running entries.
        private void EnterInitialSubstates(State state)
        {
            current = state;
            while (state.Substates.Count > 0)
            {
                State next = state.InitialState;
                if (next == null || !state.Substates.Contains(next))
                    throw new InvalidOperationException(state + " has substates but its InitialState is not one of them.");
                current = state = next;
                state.Enter();
            }
        }
    }
}
