/*
 * Drives an owner object through FSMState instances. Configure must run before Update. The first
 * Update enters the initial state, and every Update then runs Execute on the current state.
 * ChangeState records the current state as previous, exits it and enters the new one. Awake clears
 * the current state, so the next Update enters the initial state again. Calling
 * RevertToPreviousState twice toggles between the last two states.
 */
using Core.FSM;
using System;

namespace Core.FSM {
    public class FiniteStateMachine<T> {
        private T Owner;
        private FSMState<T> CurrentState;
        private FSMState<T> PreviousState;
        private FSMState<T> InitialState;

        public void Awake() {
            CurrentState = null;
            PreviousState = null;
        }

        public void Configure(T owner, FSMState<T> initialState) {
            Owner = owner;
            InitialState = initialState;
        }

        public void Update() {
            if(CurrentState == null) {
                // Calling Update before Configure leaves InitialState null, and this call throws.
                CurrentState = InitialState;
                CurrentState.OnEnter(Owner);
            }

            if(CurrentState != null) {
                CurrentState.Execute(Owner);
            }
                
        }

        public void ChangeState(FSMState<T> NewState) {
            if(NewState == null) {
                throw new Exception("Cannot change to a null state");
            }

            // For example, A changes to B, then a revert returns to A with B recorded as previous.
            PreviousState = CurrentState;
            // If we are already in a state, trigger exit
            if(CurrentState != null) {
                CurrentState.OnExit(Owner);
            }

            //switch the states
            CurrentState = NewState;


            // Trigger enter events on new state
            if(CurrentState != null) {
                CurrentState.OnEnter(Owner);
            }
        }

        public void RevertToPreviousState() {
            if(PreviousState != null) {
                ChangeState(PreviousState);
            }
        }
    }
}
