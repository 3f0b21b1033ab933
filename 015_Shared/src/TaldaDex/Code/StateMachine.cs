/*
 * A table-driven state machine in which a dictionary maps each (state, action) pair to the next
 * state. ProcessAction follows the table and raises StateChanged before CurrentState is updated.
 */
using System;
using System.Collections.Generic;

namespace TaldaDex.Code
{
    public class StateMachine<State, Action> where State : Enum where Action : Enum
    {
        public delegate void StateChangedDelegate(State fromState, State toState, object argument);

        public event StateChangedDelegate StateChanged;

        public State CurrentState { get; private set; }

        private readonly Dictionary<(State State, Action Action), State> transitions;

        private readonly bool throwErrorOnUnexpectedState;

        public StateMachine(State initialState, Dictionary<(State State, Action Action), State> transitions, bool throwErrorOnUnexpectedState)
        {
            this.CurrentState = initialState;
            // The dictionary is held by reference, so later edits to it change behaviour.
            this.transitions = transitions;
            this.throwErrorOnUnexpectedState = throwErrorOnUnexpectedState;
        }

        public void ProcessAction(Action action, object argument = null)
        {
            // An unknown pair either throws ArgumentException or is ignored, depending on the
            // constructor flag.
            if (!transitions.ContainsKey((this.CurrentState, action)))
            {
                if (this.throwErrorOnUnexpectedState)
                {
                       throw new ArgumentException($"Unexpected action: {action} for state {this.CurrentState}");
                }
                else
                {
                    return;
                }
            }
            // A transition to the same state is silent. Handlers see CurrentState still holding
            // the old state, and if a handler throws, the state is not updated.
            if (!this.CurrentState.Equals(transitions[(this.CurrentState, action)]))
            {
                StateChanged?.Invoke(this.CurrentState, transitions[(this.CurrentState, action)], argument);
                this.CurrentState = transitions[(this.CurrentState, action)];
            }
        }
    }
}
