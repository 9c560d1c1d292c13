/*
 * Checks the order of the state manager's hooks. A change first calls the game loop's
 * OnStateChanging, then the new state's Enter. The old state's Exit runs before the next change's
 * hook. Every call appends to one shared log, so the whole order is compared in a single
 * assertion. GotoStateAsync only queues a change, and ProcessStateChange applies the queued
 * change, returning false when none is waiting.
 */
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.State;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class StateTests
    {
        /// <summary>
        /// Static because the manager builds the states from their types, so the log cannot be
        /// handed to them; the test clears it before use.
        /// </summary>
        static readonly List<string> s_Log = new List<string>();

        public class FirstState : BaseState
        {
            public override void Enter(BaseState pre, object data) { base.Enter(pre, data); s_Log.Add("enter First " + data); }
            public override void Exit(BaseState next) { s_Log.Add("exit First"); }
        }

        public class SecondState : BaseState
        {
            public override void Enter(BaseState pre, object data) { base.Enter(pre, data); s_Log.Add("enter Second " + data); }
            public override void Exit(BaseState next) { s_Log.Add("exit Second"); }
        }

        public class Loop : BaseGameLoop
        {
            public override void OnStateChanging(BaseState oldState, BaseState newState)
            {
                s_Log.Add("changing " + newState.GetType().Name);
            }
        }

        [Fact]
        public void StatesChangeInOrderAndAQueuedChangeWaitsForTheFrame()
        {
            EngineHost.Reset();
            s_Log.Clear();
            var states = TSingleton<StateManager>.Instance();
            states.SetGameLoop(new GameObject("Loop").AddComponent<Loop>());

            Assert.True(states.GotoState(typeof(FirstState), 1));
            // Going to the state that is already current returns false, and no hooks run.
            Assert.False(states.GotoState(typeof(FirstState)));
            Assert.True(states.GotoStateAsync(typeof(SecondState), 2));
            // With a change to SecondState queued, a direct change to it returns false and
            // FirstState stays current until the queue is processed.
            Assert.False(states.GotoState(typeof(SecondState)));
            Assert.IsType<FirstState>(states.GetCurState());

            Assert.True(states.ProcessStateChange());
            Assert.False(states.ProcessStateChange());
            Assert.IsType<SecondState>(states.GetCurState());
            // The new state keeps the state it replaced as its previous state.
            Assert.IsType<FirstState>(states.GetCurState().GetPreState());
            Assert.Equal(new[] { "changing FirstState", "enter First 1", "exit First", "changing SecondState", "enter Second 2" }, s_Log);
        }
    }
}
