/*
 * Acts as the level object for one scene. It drives an optional SceneUpdateManager through awake,
 * start, load and per-frame updates, and fans out level notifications to four listener groups.
 * Each group is a serialized component list paired with a typed interface list. Init hands each
 * pair to SceneUpdateManager.ConfigureGameLogicInterface, and every dispatch method iterates only
 * the typed list, in order. The focus flag set by FocusArea and cleared by UnfocusArea is what
 * ILevel.sceneFocused reports.
 */
using ObvoLin.UpdateManager;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using ObvoLin.TimeManagement;
using ObvoLin.DialogSystem;

namespace MelvaTor
{
    public class GameArea : MonoBehaviour, ILevel
    {
        /// <summary>
        /// Explicit interface member, so it is only reachable through an ILevel reference.
        /// </summary>
        bool ILevel.sceneFocused => _areaFocused;

        [SerializeField] private bool _spawnAvatar = true;
        [SerializeField] private SceneUpdateManager _updateManager;
        [SerializeField] private PathPoint m_defaultSpawn = null;
        [SerializeField] private Collider2D _defaultCameraConfines;

        public bool spawnAvatar => _spawnAvatar;

        public Collider2D defaultCameraConfines => _defaultCameraConfines;

        public delegate void GameAreaEventDelegate(bool fresh);
        public event GameAreaEventDelegate onAreaPreFocused;
        public event GameAreaEventDelegate onAreaFocused;

        public UnityEvent OnResetArea;
        public UnityEvent OnEnterArea;
        public UnityEvent OnEnterAreaNewCycle;

        /// <summary>
        /// Hidden in the Inspector; these serialized component lists are the source side of each
        /// pair passed to ConfigureGameLogicInterface.
        /// </summary>
        [HideInInspector, SerializeField] private System.Collections.Generic.List<Component> m_areaFocusListenersObjs;
        [HideInInspector, SerializeField] private System.Collections.Generic.List<Component> m_areaEnteredListenersObjs;
        [HideInInspector, SerializeField] private System.Collections.Generic.List<Component> m_areaResetListenersObjs;
        [HideInInspector, SerializeField] private System.Collections.Generic.List<Component> m_travelNotificationListenersObjs;

        public delegate void TravelBackDelegate(GameTime t);
        public event TravelBackDelegate onTraveledBack;

        /// <summary>
        /// Runtime lists the dispatch methods loop over. They start empty and are passed by ref to
        /// the configuration calls in Init.
        /// </summary>
        private System.Collections.Generic.List<IRequireFocus> m_areaFocusListeners = new System.Collections.Generic.List<IRequireFocus>();
        private System.Collections.Generic.List<IRequireAreaEntered> m_areaEnteredListeners = new System.Collections.Generic.List<IRequireAreaEntered>();
        private System.Collections.Generic.List<IRequireReset> m_areaResetListeners = new System.Collections.Generic.List<IRequireReset>();
        private System.Collections.Generic.List<IRequireTravelNotification> m_travelNotificationListeners = new System.Collections.Generic.List<IRequireTravelNotification>();

        public PathPoint GetPathPoint(string pointName)
        {
            // A null or empty name means the default spawn if one is assigned, otherwise the point
            // named "0".
            if (string.IsNullOrEmpty(pointName))
            {
                if (m_defaultSpawn)
                    return m_defaultSpawn;
                else
                    pointName = "0";
            }

            var point = PathPoint.FindPoint(pointName);

            // A failed lookup also falls back to m_defaultSpawn, so the result is null only when
            // the lookup fails and no default spawn is assigned.
            if (point == null)
            {
                return m_defaultSpawn;
            }

            return point;
        }

        public void SceneWillSave()
        {

        }

        void Awake()
        {
            // Listener lists are configured first; the update manager is optional and is only
            // initialised and awakened when assigned.
            Init();

            if (_updateManager)
            {
                _updateManager.Init();
                _updateManager.DoAwake();
            }
        }

        private void Init()
        {
            SceneUpdateManager.ConfigureGameLogicInterface<IRequireFocus>(ref m_areaFocusListenersObjs, ref m_areaFocusListeners);
            SceneUpdateManager.ConfigureGameLogicInterface<IRequireAreaEntered>(ref m_areaEnteredListenersObjs, ref m_areaEnteredListeners);
            SceneUpdateManager.ConfigureGameLogicInterface<IRequireReset>(ref m_areaResetListenersObjs, ref m_areaResetListeners);
            SceneUpdateManager.ConfigureGameLogicInterface<IRequireTravelNotification>(ref m_travelNotificationListenersObjs, ref m_travelNotificationListeners);
        }

        void Start()
        {
            if (_updateManager)
            {
                // DoStart and DoLevelLoaded receive this area as their argument.
                _updateManager.DoStart(this);
            }
        }

        public void TraveledBack(in GameTime t)
        {
            if (onTraveledBack != null)
                onTraveledBack(t);
        }

        private bool _areaFocused;

        /// <summary>
        /// Game.Init calls PrefocusArea, FocusArea and PostFocusArea in that order, so each
        /// listener sees all three phases with the same data.
        /// </summary>
        public void PrefocusArea(in AreaFocusData d)
        {
            for (int i = 0; i < m_areaFocusListeners.Count; i++)
            {
                m_areaFocusListeners[i].AreaPreFocused(in d);
            }
        }

        public void FocusArea(in AreaFocusData d)
        {
            // Set before notifying, so listeners that query sceneFocused during AreaFocused
            // already see true.
            _areaFocused = true;

            for (int i = 0; i < m_areaFocusListeners.Count; i++)
            {
                m_areaFocusListeners[i].AreaFocused(in d);
            }
        }

        public void PostFocusArea(in AreaFocusData d)
        {
            for (int i = 0; i < m_areaFocusListeners.Count; i++)
            {
                m_areaFocusListeners[i].AreaPostFocused(in d);
            }
        }

        public void UnfocusArea(in AreaFocusData d)
        {
            // Cleared before notifying, so listeners see false during AreaUnfocused.
            _areaFocused = false;

            for (int i = 0; i < m_areaFocusListeners.Count; i++)
            {
                m_areaFocusListeners[i].AreaUnfocused(in d);
            }
        }

        public void AreaLoaded()
        {
            if (_updateManager != null)
            {
                _updateManager.DoLevelLoaded(this);
            }
        }

        public void UpdateArea(float delta, bool fullUpdate)
        {
            if (_updateManager != null)
            {
                _updateManager.DoUpdate();
            }
        }

        public void LateUpdateArea()
        {
            if (_updateManager != null)
            {
                _updateManager.DoLateUpdate();
            }
        }

        public void FixedUpdateArea()
        {
            if (_updateManager != null)
            {
                _updateManager.DoFixedUpdate();
            }
        }

        public void OnPreRender()
        {
        }

        public void RefreshSchedules()
        {
        }

        /// <summary>
        /// Travel notifications come in start and finish pairs for each direction; each method
        /// forwards one of the four hooks to every travel listener in list order.
        /// </summary>
        public void StartGoingForward()
        {
            for (int i = 0; i < m_travelNotificationListeners.Count; i++)
            {
                m_travelNotificationListeners[i].OnWillTravelForward();
            }
        }

        public void FinishGoingForward()
        {
            for (int i = 0; i < m_travelNotificationListeners.Count; i++)
            {
                m_travelNotificationListeners[i].OnTraveledForward();
            }
        }

        public void StartGoingBackward()
        {
            for (int i = 0; i < m_travelNotificationListeners.Count; i++)
            {
                m_travelNotificationListeners[i].OnWillTravelBackward();
            }
        }

        public void FinishGoingBackward()
        {
            for (int i = 0; i < m_travelNotificationListeners.Count; i++)
            {
                m_travelNotificationListeners[i].OnTraveledBackward();
            }
        }

        /// <summary>
        /// Reset and save loading share one listener list: ResetArea calls AreaReset on each
        /// listener and LoadSaveData calls LoadSaveData.
        /// </summary>
        public void ResetArea()
        {
            for (int i = 0; i < m_areaResetListeners.Count; i++)
            {
                m_areaResetListeners[i].AreaReset();
            }
        }

        public void LoadSaveData()
        {
            for (int i = 0; i < m_areaResetListeners.Count; i++)
            {
                m_areaResetListeners[i].LoadSaveData();
            }
        }

        public void EnterArea(AreaLoadInfo info, bool newCycle)
        {
            // The UnityEvent fires before the typed listeners, and OnEnterAreaNewCycle fires last
            // and only when newCycle is true.
            OnEnterArea.Invoke();

            for (int i = 0; i < m_areaEnteredListeners.Count; i++)
            {
                m_areaEnteredListeners[i].AreaEntered(info, newCycle);
            }

            if (newCycle)
            {
                OnEnterAreaNewCycle.Invoke();
            }
        }
    }
}
