/*
 * Provides a small table-driven state machine made of a list of states, a list of (from, trigger,
 * to) transitions and a current state. Init registers the states, makes the first one the initial
 * state, keeps only transitions whose ends are registered, and resets. Accept finds the single
 * transition that matches the current state and trigger, then switches state, calling OnExit on
 * the old state and OnEnter on the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Discovering
{
    public class FsmTransition
    {
        public IFsmState From { get; private set; }
        public IFsmState To { get; private set; }
        /// <summary>
        /// Compared with Equals in Accept, so boxed enum triggers match by value.
        /// </summary>
        public object Trigger { get; private set; }

        public FsmTransition(IFsmState from, object trigger, IFsmState to)
        {
            From = from;
            To = to;
            Trigger = trigger;
        }

        public override string ToString()
        {
            return $"({From}, {Trigger}) -> {To}";
        }
    }

    public class Fsm
    {
        private readonly List<IFsmState> _States = new List<IFsmState>();
        private readonly List<FsmTransition> _Transitions = new List<FsmTransition>();
        private IFsmState? _InitialState;

        protected Fsm()
        {
        }

        public Fsm(IEnumerable<IFsmState> states, IEnumerable<FsmTransition> transitions)
        {
            Init(states, transitions);
        }

        public IFsmState? CurrentState { get; private set; }

        public IEnumerable<IFsmState> States => _States;

        protected void Init(IEnumerable<IFsmState> states, IEnumerable<FsmTransition> transitions)
        {
            // Distinct keeps first occurrences in order, so the first listed state becomes the
            // initial state; an empty list makes _States[0] throw.
            _States.AddRange(states.Distinct());
            SetInitialState(_States[0]);

            // Transitions that start or end at a state not in _States are dropped without any
            // error.
            _Transitions.AddRange(transitions.Where(x => IsValidTransition(x)));

            Reset();
        }

        protected void SetInitialState(IFsmState state)
        {
            _InitialState = state;
        }

        public void Reset()
        {
            // Sets the state directly, so OnEnter is not called for the initial state.
            CurrentState = _InitialState;
        }

        public void Accept(object trigger)
        {
            // SingleOrDefault throws if two transitions share the current state and trigger; when
            // nothing matches, the code throws with a message naming the state and the trigger.
            var transition = _Transitions.SingleOrDefault(x => x.From == CurrentState && x.Trigger.Equals(trigger));
            if (transition == null)
            {
                throw new InvalidOperationException($"No transition from {CurrentState.Name} by {trigger}");
            }
            SwitchState(transition.To);
        }

        private void SwitchState(IFsmState? state)
        {
            // Switching to the current state does nothing, so a self-transition fires neither
            // OnExit nor OnEnter.
            if (CurrentState != state)
            {
                if (CurrentState != null)
                {
                    CurrentState.OnExit();
                }
                CurrentState = state;
                CurrentState.OnEnter();
            }
        }

        private bool IsValidTransition(FsmTransition transition)
        {
            return _States.Contains(transition.From) &&
                    _States.Contains(transition.To) &&
                    !_Transitions.Contains(transition);
        }

        private bool IsTransitionAlreadyDefined(FsmTransition transition)
        {
            return _Transitions.Any(x => x.From == transition.From && x.To == transition.To && x.Trigger == transition.Trigger);
        }

        public virtual string ToDiagram()
        {
            // Writes one line per transition, for example [NO DEVICE]Start->[ACMP DETECTING].
            return string.Join(Environment.NewLine, _Transitions.Select(x => $"[{x.From.Name}]{x.Trigger}->[{x.To.Name}]"));
        }
    }
}
