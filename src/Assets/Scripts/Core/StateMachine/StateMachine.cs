/*
 * Stack of IState objects where only the top state runs. Update forwards to that state, PushState
 * and PopState add and remove temporary states, and SetState and Reset unwind back to the bottom
 * state given to the constructor. Each change calls End on the state leaving the top and Begin on
 * the one reaching it. Any change except a forced push or set, or a Reset, is refused while the
 * top state reports it is not interruptable.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;

namespace Assets.Scripts.Core.StateMachine
{
    class StateMachine
    {
        private Stack<IState> stateStack;
        public StateMachine(IState defaultState)
        {
            this.stateStack = new Stack<IState>();
            this.stateStack.Push(defaultState);
        }

        public Type TopStateType
        {
            get { return this.topState.GetType(); }
        }

        public Type SeccondStateType
        {
            get
            {
                IState state = this.seccondState;
                return (state == null ? null : state.GetType());
            }
        }
        private IState topState { get { return this.stateStack.Peek(); } }
        private IState seccondState
        {
            get
            {
                // ToArray on a Stack lists items from top to bottom, so index 1 is the state just
                // under the top.
                IState[] states = this.stateStack.ToArray();
                if (states.Length < 2) return null;
                return states[1];
            }
        }

        private bool isStateInterruptable { get { return this.topState.IsInterruptable; } }

        public void PushState(IState state, bool force = false)
        {
            if (!this.isStateInterruptable && !force) return;
            this.topState.End();
            this.stateStack.Push(state);
            this.topState.Begin();
        }

        public void PopState()
        {
            if (!this.isStateInterruptable || this.stateStack.Count == 1) return;
            // The popped state gets End, and the state beneath it gets Begin again, which resumes
            // it. The bottom default state is never popped.
            this.stateStack.Pop().End();
            this.topState.Begin();
        }

        public void Update()
        {
            this.topState.Update();
        }

        public void SetState(IState newState, bool force = false)
        {
            if (!this.isStateInterruptable && !force) return;

            // Only the current top receives End. States beneath it got End when they were covered,
            // and the bottom default state stays, so newState sits on top of it.
            this.topState.End();
            while (this.stateStack.Count > 1)
                this.stateStack.Pop();
            this.stateStack.Push(newState);
            this.topState.Begin();
        }

        public void Reset()
        {
            // If the default state is already on top, it receives End and then Begin again.
            this.topState.End();
            while (this.stateStack.Count > 1)
                this.stateStack.Pop();
            this.topState.Begin();
        }

        public IState PeekState()
        {
            return this.topState;
        }

        public IState PeekSeccondState()
        {
            return this.seccondState;
        }
    }
}
