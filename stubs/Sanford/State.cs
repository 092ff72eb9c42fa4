// Stand-in for the Sanford state machine toolkit, written from how the OneClickPrint modules
// call it (called members only). States, transitions, handler delegates and history type.
using System;
using System.Collections.Generic;

namespace Sanford.StateMachineToolkit
{
    /// <summary>Action run by a transition; receives the array passed to Send.</summary>
    public delegate void ActionHandler(object[] args);

    /// <summary>Handler run when a state is entered.</summary>
    public delegate void EntryHandler();

    /// <summary>Handler run when a state is left.</summary>
    public delegate void ExitHandler();

    /// <summary>Guard of a transition; a null guard always passes.</summary>
    public delegate bool GuardHandler(object[] args);

    /// <summary>How a superstate picks its substate when it is entered again: the modules use none (always its initial state).</summary>
    public enum HistoryType { None }

    /// <summary>A state; it can hold substates (then InitialState must name one of them).</summary>
    public class State
    {
        private readonly EntryHandler entry;
        private readonly ExitHandler exit;

        public State(int id, EntryHandler entry, ExitHandler exit)
        {
            ID = id;
            this.entry = entry;
            this.exit = exit;
            Transitions = new TransitionCollection();
            Substates = new SubstateCollection(this);
        }

        public int ID { get; }
        public TransitionCollection Transitions { get; }
        public SubstateCollection Substates { get; }
        public State InitialState { get; set; }
        public HistoryType HistoryType { get; set; } = HistoryType.None;

        internal State Superstate { get; set; }

        internal void Enter() => entry?.Invoke();

        internal void Exit() => exit?.Invoke();

        internal bool IsAncestorOf(State other)
        {
            for (State s = other?.Superstate; s != null; s = s.Superstate)
                if (s == this) return true;
            return false;
        }

        public override string ToString() => "State " + ID;
    }

    /// <summary>Transition to Target (null target: internal transition, only the actions run).</summary>
    public class Transition
    {
        public Transition(GuardHandler guard, State target)
        {
            Guard = guard;
            Target = target;
        }

        public GuardHandler Guard { get; }
        public State Target { get; }
        public ActionCollection Actions { get; } = new ActionCollection();
    }

    /// <summary>Ordered list of the actions of a transition.</summary>
    public sealed class ActionCollection
    {
        private readonly List<ActionHandler> actions = new List<ActionHandler>();

        public void Add(ActionHandler action) =>
            actions.Add(action ?? throw new ArgumentNullException(nameof(action)));

        internal void Run(object[] args)
        {
            foreach (ActionHandler action in actions) action(args);
        }
    }

    /// <summary>The transitions of one state, at most one per event id.</summary>
    public sealed class TransitionCollection
    {
        private readonly Dictionary<int, Transition> byEvent = new Dictionary<int, Transition>();

        public void Add(int eventId, Transition transition)
        {
            if (transition == null) throw new ArgumentNullException(nameof(transition));
            if (byEvent.ContainsKey(eventId))
                throw new ArgumentException("A transition for event " + eventId + " already exists in this state.", nameof(eventId));
            byEvent.Add(eventId, transition);
        }

        internal Transition Find(int eventId) =>
            byEvent.TryGetValue(eventId, out Transition t) ? t : null;
    }

    /// <summary>The direct substates of one state.</summary>
    public sealed class SubstateCollection
    {
        private readonly State owner;
        private readonly List<State> states = new List<State>();

        internal SubstateCollection(State owner) { this.owner = owner; }

        internal int Count => states.Count;

        internal bool Contains(State state) => states.Contains(state);

        public void Add(State substate)
        {
            if (substate == null) throw new ArgumentNullException(nameof(substate));
            if (substate.Superstate != null)
                throw new InvalidOperationException(substate + " already has a superstate.");
            if (substate == owner || substate.IsAncestorOf(owner))
                throw new InvalidOperationException(substate + " cannot be a substate of itself or of its own substate.");
            substate.Superstate = owner;
            states.Add(substate);
        }
    }
}
