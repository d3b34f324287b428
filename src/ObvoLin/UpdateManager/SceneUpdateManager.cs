using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.UpdateManager
{
    /// <summary>
    /// Central update manager for a given scene. The level system calls into it to pass awake, start, update,
    /// focus, load and unload events on to the components registered with this scene.
    /// </summary>
    public class SceneUpdateManager : MonoBehaviour
    {
        /// <summary>
        /// loads in the given type of unity objects into target list -
        /// each component is cast to T, components that are not a T are added as null
        /// </summary>
        /// <param name="comps"></param>
        /// <param name="interfaces"></param>
        public static void ConfigureGameLogicInterface<T>(ref List<Component> comps, ref List<T> interfaces) where T : class
        {
            // Clearing first means calling Init again rebuilds the list rather than appending to
            // it.
            interfaces.Clear();
            // Each index matches the same index in comps. A component that is not a T becomes a
            // null entry, and every Do* loop skips null entries.
            for (int i = 0; i < comps.Count; i++)
                interfaces.Add(comps[i] as T) ;
        }

        /// <summary>
        /// Configures update manager :P
        /// </summary>
        public void Init()
        {
            // Init must run before any Do* call. Until then the typed lists are empty, so every
            // Do* call does nothing.
            ConfigureGameLogicInterface<IRequireAwake>(ref m_requireAwakeComps, ref m_requireAwake);
            ConfigureGameLogicInterface<IRequireStart>(ref m_requireStartComps, ref m_requireStart);
            ConfigureGameLogicInterface<IRequireUpdate>(ref m_requireUpdateComps, ref m_requireUpdate);
            ConfigureGameLogicInterface<IRequireFixedUpdate>(ref m_requireFixedUpdateComps, ref m_requireFixedUpdate);
            ConfigureGameLogicInterface<IRequireLateUpdate>(ref m_requireLateUpdateComps, ref m_requireLateUpdate);
            ConfigureGameLogicInterface<IRequireLevelFocus>(ref m_requireFocusComps, ref m_requireFocus);
            ConfigureGameLogicInterface<IRequireLevelUnload>(ref m_requireWillUnloadComps, ref m_requireWillUnload);
            ConfigureGameLogicInterface<IRequireSceneReference>(ref m_requireSceneReferenceComps, ref m_requireSceneReference);
        }

        /// <summary>
        /// All scripts that require update to do something
        /// </summary>
        [SerializeField]
        private List<Component> m_requireUpdateComps = null;
        private List<IRequireUpdate> m_requireUpdate = new List<IRequireUpdate>();

        /// <summary>
        /// All scripts in update where we require fixed update to update things
        /// </summary>
        [SerializeField]
        private List<Component> m_requireFixedUpdateComps = null;
        private List<IRequireFixedUpdate> m_requireFixedUpdate = new List<IRequireFixedUpdate>();

        /// <summary>
        /// All scripts that require late update to do something
        /// </summary>
        [SerializeField]
        private List<Component> m_requireLateUpdateComps = null;
        private List<IRequireLateUpdate> m_requireLateUpdate = new List<IRequireLateUpdate>();

        /// <summary>
        /// All scripts in update where we require an Start to increment things
        /// </summary>
        [SerializeField]
        private List<Component> m_requireStartComps = null;
        private List<IRequireStart> m_requireStart = new List<IRequireStart>();

        /// <summary>
        /// All scripts in update where we require on awake to increment things - we typically use awake for grabbing references from the scene etc... before we do an update
        /// </summary>
        [SerializeField]
        private List<Component> m_requireAwakeComps = null;
        private List<IRequireAwake> m_requireAwake = new List<IRequireAwake>();

        /// <summary>
        /// calls all level focused level actions
        /// </summary>
        [SerializeField]
        private List<Component> m_requireFocusComps = null;
        private List<IRequireLevelFocus> m_requireFocus = new List<IRequireLevelFocus>();

        /// <summary>
        /// when we know the level is going to be unloaded, call this
        /// </summary>
        [SerializeField]
        private List<Component> m_requireWillUnloadComps = null;
        private List<IRequireLevelUnload> m_requireWillUnload = new List<IRequireLevelUnload>();

        /// <summary>
        /// called when the level has been loaded
        /// </summary>
        [SerializeField]
        private List<Component> m_requireSceneReferenceComps = null;
        private List<IRequireSceneReference> m_requireSceneReference = new List<IRequireSceneReference>();

        /// <summary>
        /// Whether start has been called yet, because we don't want the updates to do something
        /// until start has been called on all objects
        /// </summary>
        private bool m_startCalled = false;


        public void DoAwake()
        {
            for (int i = 0; i < m_requireAwake.Count; i++)
            {
                // Only null entries are skipped here. There is no enabled check, so disabled
                // components still get GameAwake.
                if (m_requireAwake[i] == null)
                    continue;

                m_requireAwake[i].GameAwake();
            }
        }



        public void DoStart(ILevel level)
        {
            for (int it = 0; it < m_requireStart.Count; it++)
            {
                // Components that are disabled at this point are skipped. Nothing in this class
                // calls GameStart for them later unless DoStart runs again.
                if (m_requireStart[it] == null || !m_requireStart[it].isActiveAndEnabled)
                    continue;
                m_requireStart[it].GameStart(level);
            }
            // This is set only after the whole start pass. Update, fixed update and late update
            // therefore begin only once every enabled component has had GameStart.
            m_startCalled = true;
        }

        /// <summary>
        /// Updates all requires update scripts
        /// </summary>
        public void DoUpdate()
        {
            // Until DoStart has run, no update callbacks fire, even when the level system calls
            // this every frame.
            if (!m_startCalled) return;
            int count = m_requireUpdate.Count;
            for (int i = 0; i < count; i++)
            {
                // The enabled state is checked on every pass, so toggling a component takes effect
                // on the next call.
                if (m_requireUpdate[i] == null || !m_requireUpdate[i].isActiveAndEnabled)
                    continue;
                m_requireUpdate[i].GameUpdate();
            }
        }
        /// <summary>
        /// Updates all requires fixed update scripts
        /// </summary>
        public void DoFixedUpdate()
        {
            if (!m_startCalled) return;
            int count = m_requireFixedUpdate.Count;
            for (int i = 0; i < count; i++)
            {
                if (m_requireFixedUpdate[i] == null || !m_requireFixedUpdate[i].isActiveAndEnabled)
                    continue;
                m_requireFixedUpdate[i].GameFixedUpdate();
            }
        }
        /// <summary>
        /// Updates all requires late update scripts
        /// </summary>
        public void DoLateUpdate()
        {
            if (!m_startCalled) return;
            int count = m_requireLateUpdate.Count;
            for (int i = 0; i < count; i++)
            {
                if (m_requireLateUpdate[i] == null || !m_requireLateUpdate[i].isActiveAndEnabled)
                    continue;
                m_requireLateUpdate[i].GameLateUpdate();
            }
        }
        public void DoLevelFocused(ILevel level)
        {
            // Focus and unfocus share one list, and neither checks the enabled state. DoStart is
            // not required first.
            for (int i = 0; i < m_requireFocus.Count; i++)
            {
                if (m_requireFocus[i] == null)
                    continue;

                m_requireFocus[i].OnLevelFocused(level);
            }
        }

        /// <summary>
        /// Uses the same list as DoLevelFocused, in the same order.
        /// </summary>
        public void DoLevelUnfocused(ILevel level)
        {
            for (int i = 0; i < m_requireFocus.Count; i++)
            {
                if (m_requireFocus[i] == null)
                    continue;

                m_requireFocus[i].OnLevelUnfocused(level);
            }
        }

        public void DoLevelWillUnload(ILevel level)
        {
            for (int i = 0; i < m_requireWillUnload.Count; i++)
            {
                if (m_requireWillUnload[i] == null)
                    continue;

                m_requireWillUnload[i].LevelWillUnload();
            }
        }

        public void DoLevelLoaded(ILevel level)
        {
            // Not gated by m_startCalled, so this can run before or after DoStart.
            for (int i = 0; i < m_requireSceneReference.Count; i++)
            {
                if (m_requireSceneReference[i] == null)
                    continue;

                m_requireSceneReference[i].OnSceneLoaded(level);
            }
        }

        /// <summary>
        /// From a given unity gameObject, search the hierarchy for components of the given type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="root"></param>
        /// <returns></returns>
        public static List<Component> FindGameLogicInterfaces<T>(GameObject root)
        {
            // Passing true includes components on inactive children, so objects that start
            // disabled are still registered.
            T[] components = root.GetComponentsInChildren<T>(true);
            List<Component> results = new List<Component>();
            for(int i = 0; i < components.Length; i++)
            {
                // T may be an interface, so only hits that are Components are kept.
                if (components[i] is Component)
                {
                    Component comp = components[i] as Component;

                    if (!results.Contains(comp))
                        results.Add(comp);

                }
            }
            //for determinsitc, sort components to operation order and return
            ExecutionOrderutils.SortExecution(ref results);
            // Callers get components in the sorted execution order, not in hierarchy order.
            return results;
        }
    }
}
