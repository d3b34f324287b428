namespace ObvoLin.FSM
{
    /// <summary>
    /// Holds only the death state type that StateMachinePlain's transition checks for; no state machine
    /// in this game uses it.
    /// </summary>
    public class CombatActorController
    {
        public class DeathCharState
        {
        }
    }
}
