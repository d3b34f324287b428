/*
 * Drives a two-state machine whose states log every callback. It checks that a change runs an exit
 * coroutine and then an enter coroutine over frames, that an inactive owner switches at once, and
 * that deactivation mid-transition still lands on the target. A shared log list records the order
 * of calls across the states and the machine's events.
 */
using System.Collections;
using System.Collections.Generic;
using ObvoLin.FSM;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StateMachineTests : HostTest
    {
        public enum Mode { Idle, Walk }

        /// <summary>
        /// Both coroutine flags are true, and the first test's log shows only the coroutine forms
        /// of exit and enter being used. Entering yields one frame; exiting waits 0.5 seconds
        /// before finishing.
        /// </summary>
        private class ModeState : IState<Mode>
        {
            public readonly List<string> log;
            public ModeState(Mode name, List<string> log) { StateName = name; this.log = log; }
            public Mode StateName { get; }
            public bool EnterCoroutine => true;
            public bool ExitCoroutine => true;
            public bool Initialized => true;
            public bool StateActive { get; private set; }
            public void InitState() { }
            public void SetStateActive(bool a) { StateActive = a; }
            public void EnterState(Mode prev) { log.Add("enter " + StateName); }
            public IEnumerator EnterStateCoroutine(Mode prev) { log.Add("enter " + StateName + " from " + prev); yield return null; log.Add("entered " + StateName); }
            public void StateImmediatlySet(Mode prev) { log.Add("set " + StateName); }
            public void ExitState(Mode next) { log.Add("exit " + StateName); }
            public IEnumerator ExitStateCoroutine(Mode next) { log.Add("exit " + StateName + " to " + next); yield return new WaitForSeconds(0.5f); log.Add("exited " + StateName); }
            public void UpdateState() { }
            public void UpdateStateFixed() { }
            public void UpdateStateLate() { }
        }

        private class ModeMachine : StateMachinePlain<ModeState, Mode, string>
        {
            public ModeMachine(List<string> log)
            {
                AddStates(new[] { new ModeState(Mode.Idle, log), new ModeState(Mode.Walk, log) });
            }
        }

        [Fact]
        public void ChangeStateRunsExitThenEnterCoroutinesOverFrames()
        {
            var log = new List<string>();
            // The MonoBehaviour passed to Init is the owner whose active state decides how changes
            // run. Host steps below let the transition's waits elapse.
            var owner = new GameObject("actor").AddComponent<MonoBehaviour>();
            var fsm = new ModeMachine(log);
            fsm.Init(owner);

            // SetState switches without a transition and logs only "set Idle". The event handlers
            // are attached afterwards, so they miss it.
            Assert.True(fsm.SetState(Mode.Idle));
            fsm.OnStateExited += (left, next) => log.Add("left " + left + " for " + next);
            fsm.OnStateEntered += (entered, prev) => log.Add("now " + entered + " after " + prev);
            Assert.True(fsm.ChangeState(Mode.Walk));
            Assert.True(fsm.inTransition);
            // A second change while the first is still in transition is refused, and the current
            // state stays Idle until the exit finishes.
            Assert.False(fsm.ChangeState(Mode.Idle));
            Assert.Equal(Mode.Idle, fsm.currentStateName);

            // 0.6 seconds in 0.1 steps covers the 0.5 second exit wait plus the frame the enter
            // coroutine yields.
            Host.Run(0.6f, 0.1f);

            Assert.False(fsm.inTransition);
            Assert.Equal(Mode.Walk, fsm.currentStateName);
            Assert.Equal(Mode.Idle, fsm.previousStateName);
            // The log order is: exit coroutine start and end, the exited event, the entered event,
            // then enter coroutine start and end. The plain ExitState and EnterState lines never
            // appear.
            Assert.Equal(new[] { "set Idle", "exit Idle to Walk", "exited Idle", "left Idle for Walk", "now Walk after Idle", "enter Walk from Idle", "entered Walk" }, log);
        }

        [Fact]
        public void InactiveParentSwitchesInstantlyAndUnknownStatesAreRefused()
        {
            var log = new List<string>();
            var owner = new GameObject("actor").AddComponent<MonoBehaviour>();
            // With the owner inactive, ChangeState skips both coroutines and only
            // StateImmediatlySet runs.
            owner.gameObject.SetActive(false);
            var fsm = new ModeMachine(log);
            fsm.Init(owner);

            Assert.True(fsm.ChangeState(Mode.Walk));
            Assert.Equal(Mode.Walk, fsm.currentStateName);
            Assert.Equal(new[] { "set Walk" }, log);

            // 7 is not a Mode with a registered state, so it is refused. With canChangeState
            // false, even a known state is refused.
            Assert.False(fsm.SetState((Mode)7));
            fsm.canChangeState = false;
            Assert.False(fsm.SetState(Mode.Idle));
        }

        [Fact]
        public void DeactivatedParentJumpsToTheTargetState()
        {
            var log = new List<string>();
            var owner = new GameObject("actor").AddComponent<MonoBehaviour>();
            var fsm = new ModeMachine(log);
            fsm.Init(owner);
            fsm.SetState(Mode.Idle);
            fsm.ChangeState(Mode.Walk);

            // Deactivation during the exit wait still leaves the machine in Walk, and the
            // interrupted exit coroutine never logs its end.
            fsm.ParentDeactivated();
            Host.Run(1f, 0.1f);

            Assert.Equal(Mode.Walk, fsm.currentStateName);
            Assert.DoesNotContain("exited Idle", log);
        }
    }
}
