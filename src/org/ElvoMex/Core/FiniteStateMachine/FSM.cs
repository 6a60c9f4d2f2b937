/*
 * Minimal state machine keyed by current state and event name; the state changes only when a
 * transition is registered.
 */
using System.Collections.Generic;

namespace org.ElvoMex.Core.FiniteStateMachine
{
    public class FSM
    {
        private readonly Dictionary<(string State, string Event), string> _transitions = new();

        public string State { get; private set; }

        public FSM(string state)
        {
            State = state;
        }

        public FSM AddTransition(string state, string eventName, string nextState)
        {
            // Adding the same state and event again overwrites the target state.
            _transitions[(state, eventName)] = nextState;
            return this;
        }

        public void Invoke(string eventName)
        {
            // Unregistered events are ignored: an event with no transition from the current state
            // leaves State unchanged.
            if (_transitions.TryGetValue((State, eventName), out var nextState))
            {
                State = nextState;
            }
        }
    }
}
