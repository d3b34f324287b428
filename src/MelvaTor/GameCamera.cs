/*
 * Drives the game's Cinemachine setup: it tracks which virtual camera is the gameplay camera,
 * plays and stops named dialog camera angles, and sets the brain's default blend for each change.
 * Every physics step it probes for the highest-priority CameraArea collider under the camera and
 * calls exit and enter when that area changes. A teleport forces a cut and opens a window of two
 * end-of-frame waits, during which later blend requests are cached and only the latest is applied
 * once the window ends. Dialog angles sit in a static name-keyed registry, so save data stores
 * just the playing angle's name.
 */
using Cinemachine;
using ObvoLin.Audio;
using ObvoLin.DialogSystem;
using ObvoLin.Easing;
using ObvoLin.Visual;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Splines;

namespace MelvaTor
{
    public class GameCamera : MonoBehaviour
    {
        public enum CameraState { Normal, Dialog }
        public enum DialogAngleMode { Angle, ToNormal }

        [SerializeField]
        private CinemachineBrain _brain = null;
        [SerializeField]
        private CinemachineVirtualCameraBase _defaultCamera = null;
        private CinemachineVirtualCameraBase _currentGameplayCamera = null;

        public CameraState currentState { get; private set; }
        public CinemachineVirtualCameraBase currentGameplayCamera
        {
            // Uses Unity's object truth test, so a null or destroyed gameplay camera falls back to
            // the default camera.
            get => _currentGameplayCamera ? _currentGameplayCamera : _defaultCamera;
            private set => _currentGameplayCamera = value;
        }

        [SerializeField]
        private CinemachineConfiner2D _defaultConfiner = null;
        [SerializeField] 
        private DistanceTintBehaviour _distanceTint = null;
        [SerializeField] 
        private LayerMask _areaMask = new LayerMask();
        [SerializeField] 
        private AudioAreaFinder _audioAreaFinder = null;
        [SerializeField] 
        Camera m_cam = null;

        public Camera activeCamera
        {
            get => m_cam;
        }

        private CameraArea m_lastFoundArea;
        private CameraArea m_currentArea;
        private CameraArea m_previousArea;

        private CameraArea m_transitionFrom;
        private CameraArea m_transitionTo;
        private float m_transitionTime;
        /// <summary>
        /// Latest blend request received while _justTeleported is set; only the last one is kept
        /// and replayed when the window closes.
        /// </summary>
        private bool _teleportCachedBlendInstant;
        private float _teleportCachedBlendDuration;
        private CinemachineBlendDefinition.Style _teleportCachedBlendMode;

        /// <summary>
        /// The dialog angle currently playing, or null; the Stop overloads only act when handed
        /// this same instance.
        /// </summary>
        private IDialogCameraAngle m_dialogAngle;
        private bool m_dialogAngleInstant;
        private float m_dialogEaseSpeed;
        private int _dialogAngleConversation;
        private Vector3 _dialogEaseStart;
        private DialogAngleMode _angleMode;
        private EaseMode _angleEaseMode;

        private bool _justTeleported = false;
        private bool _teleportCachedBlend = false;

        public Vector3 DefaultCameraOffset;
        public float CameraMoveSpeed;

        [SerializeField]
        private Canvas[] _cameraSpaceCanvases;

        /// <summary>
        /// Static, so one registry is shared by every GameCamera; keys are each angle's angleName.
        /// </summary>
        private static Dictionary<string, IDialogCameraAngle> m_dialogCameraAngles = new Dictionary<string, IDialogCameraAngle>();

        public static void RegisterDialogCameraAngle(IDialogCameraAngle a)
        {
            // Angles without a name are neither stored nor removed; a second angle with an already
            // registered name makes Dictionary.Add throw.
            if (String.IsNullOrEmpty(a.angleName)) return;

            m_dialogCameraAngles.Add(a.angleName, a);
        }

        public static void UnregisterDialogCameraAngle(IDialogCameraAngle a)
        {
            if (String.IsNullOrEmpty(a.angleName)) return;

            m_dialogCameraAngles.Remove(a.angleName);
        }

        private void CameraAngleWasUnregistered(IDialogCameraAngle a)
        {
            StopDialogCameraAngle(a, true, 0, CinemachineBlendDefinition.Style.Cut);
        }

        public static IDialogCameraAngle GetDialogCameraAngle(string angleName)
        {
            if (string.IsNullOrEmpty(angleName)) return null;
            IDialogCameraAngle a = null;

            // parse po text
            angleName = FormattedText.ParseCode(angleName, false);

            m_dialogCameraAngles.TryGetValue(angleName, out a);
            return a;
        }

        private static GameCamera m_editorInstance = null;
        public static GameCamera editorInstance
        {
            get
            {
                // if null, find it!
                if (m_editorInstance == null)
                {
                    m_editorInstance = GameObject.FindObjectOfType<GameCamera>();
                }

                return m_editorInstance;
            }
        }

        private void Awake()
        {
            // Publishes this instance through the shared reference asset so other objects can
            // reach it.
            m_camRef.Register(this);
            currentGameplayCamera = _defaultCamera;
            _contactFilter.layerMask = m_cameraAreaLayer;
        }

        public void SetGameplayCamera(CinemachineVirtualCameraBase c, CinemachineBlendDefinition.Style blend, float blendTime, bool setBlend)
        {
            if (c != null)
            {
                // A camera with no Follow target is treated as never used before.
                bool firstTimeSetup = c.Follow == null;

                c.Follow = _defaultCamera.Follow;
                
                c.enabled = true;
                
                if (firstTimeSetup)
                {
                    // Invalidating the previous state on the camera and every child virtual camera
                    // (GetComponentsInChildren includes the camera itself) makes them start fresh
                    // instead of damping from stale positions.
                    c.PreviousStateIsValid = false;
                    var vcams = c.GetComponentsInChildren<CinemachineVirtualCameraBase>();
                    for (int i = 0; i < vcams.Length; i++)
                    {
                        vcams[i].PreviousStateIsValid = false;
                    }
                }
            }
            else
            {
                // Clearing the gameplay camera disables the current one, but the default camera is
                // never disabled here.
                if (currentGameplayCamera != _defaultCamera)
                {
                    currentGameplayCamera.enabled = false;
                }
            }

            if (setBlend)
            {
                SetDefaultBlend(false, blendTime, blend);
            }

            currentGameplayCamera = c ? c : _defaultCamera;

            // During the post-teleport window the new camera is invalidated too, so it snaps to
            // the teleported target instead of damping across the jump.
            if (_justTeleported)
            {
                currentGameplayCamera.PreviousStateIsValid = false;
                var vcams = currentGameplayCamera.GetComponentsInChildren<CinemachineVirtualCameraBase>();
                for (int i = 0; i < vcams.Length; i++)
                {
                    vcams[i].PreviousStateIsValid = false;
                }
            }
        }

        public void UnsetGameplayCamera(CinemachineVirtualCameraBase c, CinemachineBlendDefinition.Style blend, float blendTime, bool setBlend, bool force = false)
        {
            // Only the current non-default camera is routed through SetGameplayCamera, which
            // disables it and reverts to the default; any other non-default camera is just
            // disabled, and the default is left alone.
            if (c != _defaultCamera && c == currentGameplayCamera)
            {
                SetGameplayCamera(null, blend, blendTime, setBlend);
            }

            else if (c != _defaultCamera)
            {
                c.enabled = false;
            }
        }

        public void StartLoading()
        {
            _audioAreaFinder.StartedLoadingLevel();
        }

        public void FinishedLoading()
        {
            _audioAreaFinder.FinishedLoadingLevel();
        }

        public void PlayDialogCameraAngle(IDialogCameraAngle angle, bool instant, int conversationID, float speed = 1, EaseMode mode = EaseMode.Linear)
        {
            // SetState stops any angle already playing with a 1-second EaseInOut blend, which
            // SetDefaultBlend below then replaces.
            SetState(CameraState.Dialog);

            if (m_dialogAngle != null)
            {
                m_dialogAngle.Stop();
            }

            m_dialogAngle = angle;
            m_dialogAngleInstant = instant;
            m_dialogEaseSpeed = speed;
            //only need this to not play if the last scene played was the same, which would only matter
            //for review mode and certain states of the dialog system.
            //used specifically for avoiding double angles going on repeat and queue.
            _dialogAngleConversation = conversationID;
            _angleEaseMode = mode;
            // The speed argument is used as the blend duration in seconds; for example speed 2
            // gives a 2-second blend in the matching Cinemachine style.
            _dialogEaseStart = m_cam.transform.position;
            _angleMode = m_dialogAngle != null ? DialogAngleMode.Angle : DialogAngleMode.ToNormal;
            SetDefaultBlend(instant, speed, mode);
            // A null angle means returning to gameplay, so the state goes back to Normal.
            if (m_dialogAngle != null) m_dialogAngle.PlayAngle(conversationID);
            else SetState(CameraState.Normal);
        }

        public void OnCinemachineSlateCamTakeover()
        {
            SetDefaultBlend(true, 0.0f, CinemachineBlendDefinition.Style.Cut);
        }

        private CinemachineBlendDefinition.Style EaseModeToCinemachineStyle(EaseMode mode)
        {
            // Cubic and quad variants map to the same Cinemachine style, and any ease mode not
            // listed falls through to Cut.
            CinemachineBlendDefinition.Style blend = CinemachineBlendDefinition.Style.Cut;
            switch (mode)
            {
                case EaseMode.Linear:
                    blend = CinemachineBlendDefinition.Style.Linear;
                    break;
                case EaseMode.EaseInCubic:
                    blend = CinemachineBlendDefinition.Style.EaseIn;
                    break;
                case EaseMode.EaseInQuad:
                    blend = CinemachineBlendDefinition.Style.EaseIn;
                    break;
                case EaseMode.EaseOutCubic:
                    blend = CinemachineBlendDefinition.Style.EaseOut;
                    break;
                case EaseMode.EaseOutQuad:
                    blend = CinemachineBlendDefinition.Style.EaseOut;
                    break;
                case EaseMode.EaseInOutQuad:
                    blend = CinemachineBlendDefinition.Style.EaseInOut;
                    break;
                case EaseMode.EaseInOutCubic:
                    blend = CinemachineBlendDefinition.Style.EaseInOut;
                    break;
            }
            return blend;
        }

        private void SetDefaultBlend(bool instant, float duration, EaseMode mode)
        {
            CinemachineBlendDefinition.Style blend = EaseModeToCinemachineStyle(mode);
            SetDefaultBlend(instant, duration, blend);
        }

        private void SetDefaultBlend(bool instant, float duration, CinemachineBlendDefinition.Style mode, bool teleported = false)
        {
            // While the teleport window is open nothing reaches the brain, so the cut set by the
            // teleport survives the frames that follow it.
            if (_justTeleported)
            {
                _teleportCachedBlend = true;
                _teleportCachedBlendDuration = duration;
                _teleportCachedBlendInstant = instant;
                _teleportCachedBlendMode = mode;
            }
            else
            {
                // A teleport opens the window and starts the coroutine that closes it, and still
                // applies its own blend right away below.
                if (teleported)
                {
                    _justTeleported = true;
                    StartCoroutine(SetDefaultBlendAtEndOfFrame(instant, duration, mode));
                }
                // An instant blend only switches the style to Cut and leaves the stored blend time
                // unchanged.
                if (instant)
                {
                    _brain.m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.Cut;
                }
                else
                {
                    _brain.m_DefaultBlend.m_Style = mode;
                    _brain.m_DefaultBlend.m_Time = duration;
                }
            }
        }

        private IEnumerator SetDefaultBlendAtEndOfFrame(bool instant, float duration, CinemachineBlendDefinition.Style mode)
        {
            // Two end-of-frame waits keep the window open across the frames right after the
            // teleport before any cached blend is allowed through.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            _justTeleported = false;
            if (_teleportCachedBlend)
            {
                _teleportCachedBlend = false;
                // The cached request is replayed with the flag already cleared, so it is applied
                // to the brain rather than cached again.
                SetDefaultBlend(_teleportCachedBlendInstant, _teleportCachedBlendDuration, _teleportCachedBlendMode);
            }
        }

        public void StopDialogCameraAngle(IDialogCameraAngle angle, bool instant, float duration, CinemachineBlendDefinition.Style mode, bool setState = false, CameraState state = CameraState.Normal)
        {
            // Ignores stop requests from an angle that has already been replaced, so a stale angle
            // cannot end the one now playing.
            if (m_dialogAngle != angle)
                return;

            SetDefaultBlend(instant, duration, mode);
            if (m_dialogAngle != null) m_dialogAngle.Stop();
            m_dialogAngle = null;

            if (setState)
            {
                SetState(state);
            }
        }

        public void StopDialogCameraAngle(bool instant, float duration, EaseMode mode = EaseMode.Linear, CameraState state = CameraState.Normal)
        {
            if (m_dialogAngle != null)
            {
                StopDialogCameraAngle(m_dialogAngle, instant, duration, EaseModeToCinemachineStyle(mode), true, state);
            }
            // The state is set even when no angle is playing; with an angle, this second call only
            // reassigns the state.
            SetState(state);
        }

        public void SetState(CameraState s)
        {
            currentState = s;
            // Any state change, Dialog included, ends a playing angle with a 1-second EaseInOut
            // blend.
            if (m_dialogAngle != null)
            {
                StopDialogCameraAngle(m_dialogAngle, false, 1, CinemachineBlendDefinition.Style.EaseInOut);
            }
        }

        public void SetState(CameraState state, bool instant, float duration, CinemachineBlendDefinition.Style mode)
        {
            currentState = state;
            if (m_dialogAngle != null)
            {
                StopDialogCameraAngle(m_dialogAngle, instant, duration, mode);
            }
        }

        private void OnTargetTeleported(Vector3 deltaMoved)
        {
            // Forces a cut and opens the teleport window before invalidating the cameras, so no
            // blend or damping carries across the jump.
            SetDefaultBlend(true, 0f, CinemachineBlendDefinition.Style.Cut, true);

            _defaultCamera.PreviousStateIsValid = false;
            if (currentGameplayCamera)
            {
                currentGameplayCamera.PreviousStateIsValid = false;
                var vcams = currentGameplayCamera.GetComponentsInChildren<CinemachineVirtualCameraBase>();
                for (int i = 0; i < vcams.Length; i++)
                {
                    vcams[i].PreviousStateIsValid = false;
                }
            }
        }

        public void SetCameraInstant()
        {
            OnTargetTeleported(Vector3.zero);
            _distanceTint.ForceInstant();
            // Area changes found here do not set blends, so entering an area cannot undo the
            // instant cut.
            RefreshCameraAreas(false);
        }

        private void FixedUpdate()
        {
            // Polled once per physics step.
            RefreshCameraAreas(true);
        }

        private void RefreshCameraAreas(bool setBlend = true)
        {
            var defaultFilter = new ContactFilter2D();
            _contactFilter.minDepth = defaultFilter.minDepth;
            _contactFilter.maxDepth = defaultFilter.maxDepth;
            _contactFilter.layerMask = _areaMask;
            // The probe is at the camera, so the area under it is the one entered.
            m_lastFoundArea = FindCameraAreas(m_cam.transform.position, _contactFilter);

            if (m_lastFoundArea != m_currentArea)
            {
                // The old area exits before the new one enters; either may be null, so leaving
                // every area only exits and entering from none only enters.
                if (m_currentArea != null) m_currentArea.ExitArea(this, setBlend);
                m_currentArea = m_lastFoundArea;
                if (m_currentArea != null) m_currentArea.EnterArea(this, setBlend);
            }
        }

        [SerializeField]
        private GameCameraReference m_camRef = null;

        /// <summary>
        /// OverlapCircle writes at most three results into this array, so any further overlapping
        /// areas are ignored.
        /// </summary>
        private Collider2D[] m_overlappingCamAreas = new Collider2D[3];
        [SerializeField]
        private LayerMask m_cameraAreaLayer = new LayerMask();
        private ContactFilter2D _contactFilter = new ContactFilter2D
        {
            useLayerMask = true,
            useDepth = true,
            minDepth = -5f,
            maxDepth = 5f,
        };

        private CameraArea FindCameraAreas(Vector3 position, in ContactFilter2D filter2D)
        {
            // A radius of 0.1 around the position; every collider on the mask must carry a
            // CameraArea, or GetComponent returns null and reading Priority throws.
            int found = Physics2D.OverlapCircle(position, 0.1f, filter2D, m_overlappingCamAreas);
            uint priority = 0;
            CameraArea c = null;
            if (found > 0)
            {
                for (int i = 0; i < found; i++)
                {
                    CameraArea a = m_overlappingCamAreas[i].GetComponent<CameraArea>();
                    // The highest Priority wins; because equal values do not skip, a later tie
                    // replaces an earlier one, for example priorities 2, 5, 5 choose the third
                    // collider, and a lone area with priority 0 is still chosen.
                    if (priority > a.Priority) continue;
                    priority = a.Priority;
                    c = a;
                }
            }
            return c;
        }

        private Bounds _collisionBounds = new Bounds();
        public Bounds collisionBounds => _collisionBounds;

        private void UpdateCameraBounds(ref Bounds b, Vector3 pos)
        {
            // The viewport corners are projected at depth -pos.z, so the bounds size is the
            // visible world area on the z = 0 plane, centred on the flattened position.
            var min = m_cam.ViewportToWorldPoint(new Vector3(0, 0, -pos.z));
            var max = m_cam.ViewportToWorldPoint(new Vector3(1, 1, -pos.z));
            pos.z = 0;
            b.center = pos;
            b.size = max - min; ;
        }

        private void OnDrawGizmos()
        {
            if(Application.isPlaying)
            {
            }
        }

        public CameraSaveData SaveData()
        {
            return new CameraSaveData()
            {
                DA = m_dialogAngle != null ? m_dialogAngle.angleName : "",
            };
        }

        public void LoadData(in CameraSaveData d)
        {
            var angle = GetDialogCameraAngle(d.DA);
            if (angle != null)
            {
                // A restored angle is played instantly with conversation ID 0.
                PlayDialogCameraAngle(angle, true, 0);
            }
        }

        public void ResetCamera()
        {
            // Cuts straight out of any playing angle and returns to Normal; does nothing when no
            // angle is playing.
            if (m_dialogAngle != null) StopDialogCameraAngle(m_dialogAngle, true, 0, CinemachineBlendDefinition.Style.Cut, true, CameraState.Normal);
        }

        public void StartGoingBack()
        {
            if (m_dialogAngle != null) StopDialogCameraAngle(m_dialogAngle, true, 0, CinemachineBlendDefinition.Style.Cut, true, CameraState.Normal);
        }
    }
}
