/*
 * Keeps one global clock: real seconds accumulate in _currentTimeReal and game time is derived as
 * 24 game seconds per real second, with previous, current and delta values kept for each step.
 * Every path that moves the clock (incrementing, setting, loading) ends by pushing the time to a
 * global shader vector and to an FMOD parameter, whose IDs Init must look up before any of these
 * run. A separate level-load timer feeds a second shader vector and advances only while the
 * MainLoop update flag is set. The ref properties hand out the stored values themselves, so writes
 * through them skip those pushes.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

namespace ObvoLin.TimeManagement
{
    public static class TimeManager
    {
        /// <summary>
        /// Game seconds per real second; a 150-second real interval becomes 3600 game seconds.
        /// </summary>
        private static float TimeMultiplier = 24;
         
        private static float _currentTimeReal = 0f;
        private static float _prevTimeReal = 0f;

        private static GameTime m_previousGameTime;
        private static GameTime m_currentGameTime;
        private static GameTime _deltaGameTime;

        public static float currentTimeReal => _currentTimeReal;
        /// <summary>
        /// Builds a fresh snapshot on each read; changing it does not touch the manager's fields.
        /// </summary>
        public static GameTimeContainer currentTimeContainer => new GameTimeContainer(m_currentGameTime, gameTimeSinceLevelLoad);
        public static float prevTimeReal => _prevTimeReal;
        public static ref GameTime previousGameTime => ref m_previousGameTime;
        public static ref GameTime currentGameTime => ref m_currentGameTime;
        public static ref GameTime deltaGameTime => ref _deltaGameTime;
        public static uint currentFrame { get; private set; }

        //Story parts
        private static GameTime _part1Start = new GameTime(12, 0, 0);
        private static GameTime _part1End = new GameTime(18, 0, 0);
        private static GameTime _part1Duration = new GameTime(6, 0, 0);

        private static GameTime _part2Start = new GameTime(21, 0, 0);
        private static GameTime _part2End = new GameTime(24, 0, 0);
        private static GameTime _part2Duration = new GameTime(3, 0, 0);

        public static GameTime part1Start => _part1Start;
        public static GameTime part1End => _part1End;
        public static GameTime part1Duration => _part1Duration;

        public static GameTime part2Start => _part2Start;
        public static GameTime part2End => _part2End;
        public static GameTime part2Duration => _part2Duration;

        //Shader methods
        private static int _gameTimeShaderProperty;
        private static int _timeShaderProperty;
        private static float _timeSinceLevelLoad = 0f;
        private static GameTime _gameTimeSinceLevelLoad = new GameTime();
        public static float timeSinceLevelLoad => _timeSinceLevelLoad;
        public static ref GameTime gameTimeSinceLevelLoad => ref _gameTimeSinceLevelLoad;

        //FMOD shit
        private static PARAMETER_ID _timeParamID;

        //Update mode stuff
        public delegate void OnUpdateModeChangedDelegate(UpdateMode prev, UpdateMode cur);
        public static event OnUpdateModeChangedDelegate onUpdateModeChanged;
        public static UpdateMode currentUpdateMode;

        public static void Init()
        {
            _gameTimeShaderProperty = Shader.PropertyToID("_GoshDarnGameTime");
            _timeShaderProperty = Shader.PropertyToID("_GoshDarnTime");

            RuntimeManager.StudioSystem.getParameterDescriptionByName("Game_Time", out PARAMETER_DESCRIPTION desc);
            _timeParamID = desc.id;
        }
        /// <summary>
        /// Raises onUpdateModeChanged with the old and new modes only when the mode actually
        /// changes, so repeat calls are silent.
        /// </summary>
        public static void RefreshUpdateMode()
        {
            UpdateMode newLayers = UpdateMode.None;

            if (currentUpdateMode != newLayers)
            {
                UpdateMode prevLayers = currentUpdateMode;
                currentUpdateMode = newLayers;
                onUpdateModeChanged?.Invoke(prevLayers, currentUpdateMode);
            }
        }

        public static bool ContainsAnyFlags(UpdateMode layer, UpdateMode flags) => (layer & flags) != 0;
        public static bool ShouldUpdate(UpdateMode m) => (currentUpdateMode & m) != 0;
        
        //Get the time since the start of the game in game hours
        public static float GetTimeSinceStart() => Mathf.Max(currentGameTime.hours - part1Start.hours, 0);
        public static float GetTimeSinceStart(GameTime t) => Mathf.Max(t.hours - part1Start.hours, 0);

        public static void IncrementFrame() => currentFrame++;

        //Increment gamesecs & realtime based on delta realtime seconds
        public static void IncrementGameTime(float delta, bool reallyUpdate)
        {
            // Previous and delta are always recorded; when reallyUpdate is false the clock stays
            // put, so previous equals current while deltaGameTime still holds the would-be step.
            m_previousGameTime = m_currentGameTime;
            _deltaGameTime.SetFromRealtime(delta);

            if(reallyUpdate)
            {
                _prevTimeReal = _currentTimeReal;
                _currentTimeReal += delta;

                UpdateGameTime();
                UpdateShaderGameTime();
            }
        }
        //Increment gamesecs & realtime based on another GameTime value
        public static void IncrementGameTime(GameTime delta)
        {
            m_previousGameTime = m_currentGameTime;
            // Advances in game space and derives real time back by dividing by the multiplier, the
            // reverse of the float overload.
            m_currentGameTime += delta;

            _prevTimeReal = _currentTimeReal;
            _currentTimeReal = GameTimeToRealtime(m_currentGameTime);

            UpdateShaderGameTime();
        }
        //Set the game time to a specific real time. previous becomes current unless setPrev == false
        public static void SetGameTimeReal(float realTime, bool setPrev)
        {
            _currentTimeReal = realTime;
            // Previous holds the old game time until the new one is computed; setPrev then
            // collapses previous onto current so the jump shows no step, while with it false
            // _prevTimeReal keeps its earlier value.
            m_previousGameTime = m_currentGameTime;

            UpdateGameTime();
            UpdateShaderGameTime();

            if(setPrev)
            {
                m_previousGameTime = m_currentGameTime;
                _prevTimeReal = _currentTimeReal;
            }
        }

        //for shaders
        private static void UpdateShaderGameTime()
        {
            float time = _currentTimeReal;
            // Same component layout as Unity's built-in _Time: t/20, t, 2t and 3t.
            Vector4 time4 = new Vector4(time / 20, time, time * 2, time * 3);

            Shader.SetGlobalVector(_gameTimeShaderProperty, time4);
            // The FMOD parameter follows game hours rather than real seconds; false keeps the
            // parameter's seek speed.
            RuntimeManager.StudioSystem.setParameterByID(_timeParamID, m_currentGameTime.hours, false);
        }
        public static void SetShaderGameTime(in GameTime t)
        {
            float time = GameTimeToRealtime(in t);
            Vector4 time4 = new Vector4(time / 20, time, time * 2, time * 3);

            Shader.SetGlobalVector(_gameTimeShaderProperty, time4);
            RuntimeManager.StudioSystem.setParameterByID(_timeParamID, t.hours, false);
        }
        public static void UpdateShaderTime()
        {
            // The level timer pauses whenever MainLoop is not among the current flags, and it
            // drives only the second shader vector, not game time.
            if (ShouldUpdate(UpdateMode.MainLoop))
            {
                _timeSinceLevelLoad += Time.deltaTime;
                _gameTimeSinceLevelLoad.SetFromRealtime(_timeSinceLevelLoad);

                Vector4 time = new Vector4(_timeSinceLevelLoad / 20, _timeSinceLevelLoad, _timeSinceLevelLoad * 2, _timeSinceLevelLoad * 3);
                Shader.SetGlobalVector(_timeShaderProperty, time);
            }
        }

        //Sets the game time and previous game time (player input)
        public static void SetGameTime(in GameTime t, bool setPrev, uint frame)
        {
            // Converts to real seconds by dividing by the multiplier, then restores the frame
            // counter.
            SetGameTimeReal(GameTimeToRealtime(in t), setPrev);
            currentFrame = frame;
        }

        //Same as set game time but sets the time since level load too (for level reloads)
        public static void LoadGameTime(in GameTime t, bool setPrev, uint frame, float tsl)
        {
            SetGameTimeReal(GameTimeToRealtime(in t), setPrev);
            currentFrame = frame;
            // Also restores the level-load timer and its game-time copy, which SetGameTime leaves
            // untouched.
            _timeSinceLevelLoad = tsl;
            _gameTimeSinceLevelLoad.SetFromRealtime(_timeSinceLevelLoad);
        }

        //Update the game secs based on the current realTime
        private static void UpdateGameTime()
        {
            // For example, 0.5 real seconds gives 12 game seconds.
            m_currentGameTime.seconds = _currentTimeReal * TimeMultiplier;
        }

        //Convert from realtime to game time
        public static GameTime RealtimeToGameTime(float t) => new GameTime(t * TimeMultiplier);
        public static float RealtimeToGameTimeF(float t) => t * TimeMultiplier;
        //Convert from game time to realtime
        public static float GameTimeToRealtime(in GameTime t) => t.seconds / TimeMultiplier;
        public static float GameTimeToRealtimeF(in GameTime t) => GameTimeToRealtime(in t);
        //Convert from seconds to realtime
        public static float SecondsToRealtime(int seconds) => seconds / TimeMultiplier;
    }
}
