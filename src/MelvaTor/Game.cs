/*
 * Runs the game loop over a ring of ForestArea screens. It sets up time and lighting and focuses
 * the single GameArea. Each frame it then drains and restores HP, updates the on-screen counters
 * and lets input step to the next or previous screen. Screen changes run as a coroutine that fades
 * to black, swaps the current area and fades back, holding _state at Transition so the input and
 * HP logic pauses meanwhile. Time, shader time and lights keep updating in every state.
 */
using UnityEngine;
using ObvoLin.TimeManagement;
using ObvoLin.Input;
using ObvoLin.Audio;
using System.Collections;
using System.Collections.Generic;
using ObvoLin.Lighting;
using TMPro;
using ObvoLin.DialogSystem;

namespace MelvaTor
{
    public class Game : MonoBehaviour
    {
        [SerializeField] private GameArea _area;
        [SerializeField] private List<ForestArea> _areas;
        [SerializeField] private DialogActor _player;
        private float _currentHP = 100;
        /// <summary>
        /// HP lost per second; Update scales it by Time.deltaTime.
        /// </summary>
        [SerializeField] private float _hpDecrease = 2;
        [SerializeField] private float _hpInspireIncrease = 1;
        [SerializeField] private float _hpInitialIncrease = 10;
        [SerializeField] private float _guywoodMulti = 2;

        private ForestArea _currentArea;

        private State _state;
        
        private enum State
        {
            Normal,
            Transition
        }

        [SerializeField]
        private TMP_Text _hpView;
        [SerializeField]
        private TMP_Text _inspiredView;
        [SerializeField]
        private TMP_Text _numTravelers;

        private void Awake()
        {
            LightSystemInternal.AmbientLight = Color.black;
            TimeManager.Init();
            TimeManager.currentUpdateMode = UpdateMode.MainLoop;
        }

        public void Init()
        {
            // The area is loaded before the focus passes, and the three passes run in the order
            // pre, focus, post with the same data.
            _area.AreaLoaded();

            var focusData = new AreaFocusData();

            _area.PrefocusArea(in focusData);
            _area.FocusArea(in focusData);
            _area.PostFocusArea(in focusData);
        }

        private void Start()
        {
            Init();

            // StartCoroutine runs the coroutine up to its first yield immediately, which sets
            // _state to Transition before the first Update. That matters because _currentArea is
            // still null and the Normal branch of Update would dereference it. With no current
            // area, next resolves to index 0.
            StartCoroutine(TransitionToScreen(true));
        }

        void Update()
        {
            if(_state == State.Normal)
            {
                if (_currentArea.CanChangeScreen())
                {
                    if (InputWrapper.player.GetButton(0))
                    {
                        StartCoroutine(TransitionToScreen(true));
                    }
                    else if (InputWrapper.player.GetButton(1))
                    {
                        StartCoroutine(TransitionToScreen(false));
                    }
                }

                // Button 6 tries an interaction, and when it succeeds HP gains whatever
                // AddInspiration returns for _hpInitialIncrease. Button 7 cancels instead and is
                // only checked when 6 is not pressed.
                if (InputWrapper.player.GetButton(6))
                {
                    if(_currentArea.Interact())
                    {
                        _currentHP += _currentArea.AddInspiration(_hpInitialIncrease);
                    }
                }
                else if (InputWrapper.player.GetButton(7))
                {
                    _currentArea.Cancel();
                }

                // Example: with _hpDecrease 2 and a 0.02 s frame the drain is -0.04. If Inspire
                // reports 0.5 inspired and _guywoodMulti is 2, the frame change is -0.04 + 1 =
                // 0.96.
                var currentHPChange = -_hpDecrease * Time.deltaTime;

                if (_currentArea.Inspire(out var inspired, _hpInspireIncrease))
                {
                    currentHPChange += inspired *_guywoodMulti;
                }

                _currentHP += currentHPChange;

                // Displayed values are rounded up, so 12.1 HP shows as 13.
                _hpView.text = Mathf.CeilToInt(_currentHP).ToString();
                _inspiredView.text = Mathf.CeilToInt(_currentArea.currentInspiration).ToString();

                int numTravelers = 0;

                // Counts travelers across all areas, not just the current one.
                for(int i = 0; i < _areas.Count; i++)
                {
                    if (_areas[i].areaHasTraveler)
                        numTravelers++;
                }

                _numTravelers.text = numTravelers.ToString();
            }

            TimeManager.IncrementGameTime(Time.deltaTime, true);
            TimeManager.UpdateShaderTime();
            LightSystemInternal.UpdateLights(Camera.main);
        }

        IEnumerator TransitionToScreen(bool next)
        {
            _state = State.Transition;

            float t = 0;

            ForestArea newArea;

            if(next)
            {
                int index = 0;

                if (_currentArea != null)
                {
                    // Next wraps to the first area: with 3 areas, index 2 becomes 3 and resets to
                    // 0. If the current area is not in the list, IndexOf gives -1, so next picks
                    // index 0.
                    index = _areas.IndexOf(_currentArea) + 1;

                    if (index >= _areas.Count)
                    {
                        index = 0;
                    }
                }

                newArea = _areas[index];
            }
            else
            {
                int index = 0;

                if (_currentArea != null)
                {
                    // Previous wraps the other way: from index 0 the result -1 becomes Count - 1.
                    // An unlisted current area gives -2 and also lands on the last area.
                    index = _areas.IndexOf(_currentArea) - 1;
                    
                    if(index < 0)
                    {
                        index = _areas.Count - 1;
                    }
                }

                newArea = _areas[index];
            }

            CameraTransitionEffect.SetTransitionData(new CameraTransitionEffect.TranstitionData
            {
                Transition = CameraTransitionEffect.TransitionType.FadeOut,
                TransitionDuration = 0.5f,
                TargetColor = Color.black
            }, false);

            //Transition out
            while (t < 0.5f)
            {
                // Progress is t / 0.5, so each fade takes about half a second; the last step can
                // pass 1 because t overshoots by up to one frame.
                t += Time.deltaTime;
                    
                CameraTransitionEffect.UpdateTransition(t / 0.5f);
                    
                yield return new WaitForEndOfFrame();
            }

            // The swap happens while the screen is fully faded out; on the first transition there
            // is no area to leave.
            if(_currentArea)
                _currentArea.LeaveArea();

            _currentArea = newArea;
            _currentArea.EnterArea();

            CameraTransitionEffect.SetTransitionData(new CameraTransitionEffect.TranstitionData
            {
                Transition = CameraTransitionEffect.TransitionType.FadeIn,
                TransitionDuration = 0.5f,
                TargetColor = Color.black
            }, false);

            t = 0;

            while (t < 0.5f)
            {
                t += Time.deltaTime;
                    
                CameraTransitionEffect.UpdateTransition(t / 0.5f);
                    
                yield return new WaitForEndOfFrame();
            }

            // Only now does Update resume input and HP handling, so input during either fade is
            // ignored.
            _state = State.Normal;
        }
    }
}
