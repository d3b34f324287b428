using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ObvoLin.FSM
{
	//T is the class of the state. Essentially the class that we will be defining to execute new functionality.
	//E is the enum type that we will use.
	//F is the return type of the StateName property. Not used in the StateMachine per se but might be useful in the class that we define.
	public abstract class StateMachinePlain<T, E, F> : IState<F> where T : IState<E>
	{
        /// <summary>
        /// Keyed by each state's enum value. AddState keeps the first state for a key and only
        /// warns on a duplicate, so a later duplicate never replaces it.
        /// </summary>
        protected Dictionary<E, T> m_stateLookup = new Dictionary<E, T>();

		/// <summary>
		/// The state that we are currently in.
		/// </summary>
        private T m_currentState = default;

		public T currentState
		{
			get
			{
				return m_currentState;
			}
		}
        
		/// <summary>
		/// The previous state before our 
		/// current state.
		/// </summary>
        private T m_prevState = default;

		public T previousState
		{
			get
			{
				return m_prevState;
			}
		}

		/// <summary>
		/// The state that we are transitioning to.
		/// This is only valid during a transition.
		/// </summary>
        private T m_transitionState = default;

		public T transitionState
		{
			get
			{
				return m_transitionState;
			}
		}
        
		/// <summary>
		/// Are we currently in a transition event?
		/// </summary>
        private bool m_inTransition = false;

		public bool inTransition
		{
			get
			{
				return m_inTransition;
			}
		}
        
        private bool m_canChangeState = true;

		public bool canChangeState
		{
			get
			{
				return m_canChangeState;
			}
			set
			{
				m_canChangeState = value;
			}
		}

        //Reference to the gameobject that calls the state machine
        private MonoBehaviour m_parentGameObject;
        
		/// <summary>
		/// The routine we will use to do transitions
		/// </summary>
        private IEnumerator m_transitionRoutine;

        /// <summary>
        /// Both are written by SetStateActive from Time.realtimeSinceStartup, so they are
        /// unaffected by Time.timeScale.
        /// </summary>
        protected float timeEntered = 0;
        protected float timeExited = 0;

        public E previousStateName { get; private set; }
        public E currentStateName { get; private set; }

        /// <summary>
        /// For OnStateEntered the first argument is the state entered and the second the state it
        /// left; for OnStateExited the first is the state left and the second the state entered.
        /// </summary>
        public delegate void OnStateTransitionEvent(E state, E state2);
        public event OnStateTransitionEvent OnStateEntered; 
        public event OnStateTransitionEvent OnStateExited; 


        /// <summary>
        /// This sets the parent 
        /// that will be used to call 
        /// coroutines and handle object 
        /// calls. Must call before init
        /// from anytype
        /// </summary>
        /// <param name="g"></param>
		public void Init(MonoBehaviour g)
		{
            // ChangeState calls through this reference, so it must be set before the first
            // ChangeState.
            m_parentGameObject = g;
        }
        
		/// <summary>
		/// Runs the pre-initialization, initializes 
		/// all states and then calls OnAwake.
		/// </summary>
		private void Awake()
		{
			// States must be in the lookup before InitStates runs, so subclasses fill it in
			// PreInitStates.
			PreInitStates();
            InitStates();
			OnAwake();
		}

        protected virtual void PreInitStates() { }


		/// <summary>
		/// Called at the end of Awake(), after 
		/// the states have been initialized.
		/// </summary>
		protected virtual void OnAwake() {}


		/// <summary>
		/// Init is called on all states managed by this FSM.
		/// 
		/// This is separate from Awake and Start, although it will typically 
		/// be called from one of those two previous events.
		/// </summary>
		protected void InitStates()
		{
            // Runs in dictionary order, not the order the states were added.
            foreach (var item in m_stateLookup.Values)
            {
                InitState(item);
            }
		}



        /// <summary>
        /// Initializes a single state.
        /// </summary>
        /// <param name="s"></param>
        protected virtual void InitState(T s)
        {
        }


        /// <summary>
        /// Returns true/false if a state exists in 
        /// the lookup. It does NOT do any validation
        /// NOR does it ensure that the correct one 
        /// has been added
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool HasState(E name)
        {
            return m_stateLookup.ContainsKey(name);
        }

        /// <summary>
        /// Bulk add states from an array
        /// </summary>
        /// <param name="states"></param>
        protected void AddStates(T[] states)
        {
            for (int i = 0; i < states.Length; i++)
            {
                // The key comes from each state's own StateName.
                AddState(states[i].StateName, states[i]);
            }
        }

        /// <summary>
        /// Add to lookup
        /// </summary>
        /// <param name="name"></param>
        /// <param name="state"></param>
        protected void AddState(E name, T state)
        {
            if (!m_stateLookup.ContainsKey(name))
                m_stateLookup.Add(name, state);
            else
                Debug.LogWarning("State allready added: " + name);
        }

        /// <summary>
        /// Add to lookup using the enum name in the T state as the key
        /// </summary>
        /// <param name="state"></param>
        public void AddState(T state)
        {
            AddState(state.StateName, state);
        }

        /// <summary>
        /// Returns a particular state by 
        /// looking it up in the lookup
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public T GetState(E name)
        {
            T s;

            // On a miss s stays default(T), so callers get null for reference-type states after
            // the warning.
            if (!m_stateLookup.TryGetValue(name, out s))
            {
                Debug.LogWarning("No state of type: " + name);
            }

            return s;
        }


        /// <summary>
        /// Sets the current state.
        /// This is a instant switch and
        /// no transition events will be
        /// called.
        /// </summary>
        /// <param name="newState">Enum we are wanting to go to</param>
        public bool SetState(E newState)
        {
            // Refused while an exit coroutine runs or while changes are locked. Returns false
            // without logging.
            if (m_inTransition || !m_canChangeState)
                return false;
            
            T state;
            // With no current state, this stays default(E), which is usually the first enum
            // member.
            E prevState = default;

            if (m_stateLookup.TryGetValue(newState, out state))
            {
                if (m_currentState != null)
                {
                    // SetState calls StateImmediatlySet on the new state instead of the exit and
                    // enter hooks.
                    m_currentState.SetStateActive(false);
                    prevState = m_currentState.StateName;
                }

                m_currentState = state;
                m_currentState.SetStateActive(true);
                m_currentState.StateImmediatlySet(prevState);

                // Only currentStateName is updated here. previousState and previousStateName keep
                // the values from the last coroutine transition.
                currentStateName = m_currentState.StateName;

                OnStateEntered?.Invoke(m_currentState.StateName, prevState);
                OnStateWasChanged();
                return true;
            }
            else //Error
            {
                Debug.LogWarning("State not found: " + newState);
                return false;
            }
        }


        /// <summary>
        /// <para>Changes the state to the 
        /// stateEnum specified. If the parent
        /// is active in the hierarchy this will not happen 
        /// immediately and will use coroutines to 
        /// pass through all the states appropriately.</para>
        /// 
        /// <para>If it is not active then
        /// it will call SetState internally, also 
        /// skipping all transition events</para>
        /// </summary>
        /// <param name="newState"></param>
        public bool ChangeState(E newState)
        {
            if (m_inTransition || !m_canChangeState)
                return false;

            T state;

            if (m_stateLookup.TryGetValue(newState, out state))
            {
                // A coroutine cannot be started on an inactive object, so an inactive parent gets
                // an instant switch.
                if (m_parentGameObject.gameObject.activeInHierarchy)
                {
                    // The routine is kept so ParentDeactivated can stop it.
                    m_transitionRoutine = DoStateTransition(state);
                    m_parentGameObject.StartCoroutine(m_transitionRoutine);
                }
                else
                    SetState(newState);

                // True means the change was started. On the coroutine path the new state becomes
                // current only after the exit hook finishes.
                return true;
            }
            else
            {
                Debug.LogWarning("State not found: " + newState);
                return false;
            }
        }

		/// <summary>
		/// Moves through the routine calling the 
		/// appropriate functions and allowing time
		/// for exit states before transitioning
		/// </summary>
		/// <param name="newState"></param>
		/// <returns></returns>
		IEnumerator DoStateTransition(T newState)
        {
            E prevStateName = default;

            if (m_currentState != null)
            {
                m_currentState.SetStateActive(false);

                //AT this point we check if the actor is being destroyed by another actor. If that's true then return;
                if (m_currentState.GetType() == typeof(CombatActorController.DeathCharState))
                {
                    // If the state being left is the death state, the routine stops after
                    // deactivating it. No new state is entered and the transition flag is not set.
                    yield break;
                }

                prevStateName = m_currentState.StateName;
                
                // Only exit coroutines set m_inTransition, and that blocks SetState and
                // ChangeState until the exit routine returns.
                if (m_currentState.ExitCoroutine)
                {
                    m_inTransition = true;
                    // Remembered so ParentDeactivated can jump straight to the target state.
                    m_transitionState = newState;

                    yield return m_currentState.ExitStateCoroutine(newState.StateName);
                }
                else
                    m_currentState.ExitState(newState.StateName);
                OnStateExited?.Invoke(prevStateName, newState.StateName);
            }

            // The flag is cleared before the new state's enter hook runs, so that hook can request
            // another change.
            m_inTransition = false;
            m_prevState = m_currentState;
            m_currentState = newState;
            m_currentState.SetStateActive(true);

            currentStateName = m_currentState.StateName;
            previousStateName = prevStateName;
           
            // Both run before the enter hook.
            OnStateEntered?.Invoke(m_currentState.StateName, prevStateName);
            OnStateWasChanged();

            if (m_currentState.EnterCoroutine)
                yield return m_currentState.EnterStateCoroutine(prevStateName);
            else
                m_currentState.EnterState(prevStateName);
        }
        
        protected virtual void OnStateWasChanged() { }
        
		/// <summary>
		/// This will stop all transition coroutines if there 
		/// is currently a transition going on.
		/// </summary>
		public void ParentDeactivated()
		{
			// Only an exit coroutine in progress is handled. The flag is cleared first because
			// SetState refuses while it is set.
			if (m_inTransition)
			{
                if (m_transitionRoutine != null)
                    m_parentGameObject.StopCoroutine(m_transitionRoutine);

				m_inTransition = false;

				// Skips the rest of the exit and switches instantly. If canChangeState is false,
				// SetState refuses and no state is set.
				SetState(m_transitionState.StateName);
			}
		}



		//State Interface - do NOT use these on the fsm.
		public virtual F StateName{get{ return default(F);}}
		/// <summary>
		/// These members let the machine itself be used as a state inside another machine.
		/// </summary>
		public virtual bool EnterCoroutine{get{ return false;}}
		public virtual bool ExitCoroutine{get{ return false;}}
        private bool m_initialized;
        public bool Initialized
        {
            get
            {
                return m_initialized;
            }
        }
        private bool m_stateActive;
        public bool StateActive
        {
            get
            {
                return m_stateActive;
            }
        }
        /// <summary>
        /// Repeat calls do nothing after the first.
        /// </summary>
        public virtual void InitState()
        {
            if (m_initialized)
                return;

            m_initialized = true;
        }

        /// <summary>
        /// Records real time on activate and on deactivate.
        /// </summary>
        public void SetStateActive(bool a)
        {
            m_stateActive = a;
            if (a)
                timeEntered = Time.realtimeSinceStartup;
            else
                timeExited = Time.realtimeSinceStartup;
        }

        public virtual void EnterState(F prevState){}
		public virtual IEnumerator EnterStateCoroutine(F prevState){yield return null;}
		public virtual void StateImmediatlySet(F prevState){}
		public virtual void ExitState(F nextState){}
		public virtual IEnumerator ExitStateCoroutine(F nextState){yield return null;}
		public virtual void UpdateState(){}
		public virtual void UpdateStateFixed(){}
		public virtual void UpdateStateLate(){}
	}
}
