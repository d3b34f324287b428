using System.Collections;

namespace ObvoLin.FSM
{
    /// <summary>
    /// A state that StateMachinePlain can hold. E is the enum that names the state.
    /// </summary>
    public interface IState<E>
    {
        E StateName { get; }
        bool EnterCoroutine { get; }
        bool ExitCoroutine { get; }
        bool Initialized { get; }
        bool StateActive { get; }

        void InitState();
        void SetStateActive(bool a);
        void EnterState(E prevState);
        IEnumerator EnterStateCoroutine(E prevState);
        void StateImmediatlySet(E prevState);
        void ExitState(E nextState);
        IEnumerator ExitStateCoroutine(E nextState);
        void UpdateState();
        void UpdateStateFixed();
        void UpdateStateLate();
    }
}
