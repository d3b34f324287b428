/*
 * Runs the game's FMOD audio through static state. Initialize copies an AudioSettings asset into
 * VCA and bus wrappers and a language list, and it must run before any volume, pause or language
 * call, because those calls read that state. Banks are reference-counted: callers queue loads and
 * unloads, and FlushBanks applies them against loadedBanks. Dialog lines play as FMOD events with
 * a programmer sound. DialogueEventCallback runs on FMOD's thread, fills in the sound and queues
 * Started/Stopped notices, which GameUpdate later hands, on the game thread, to the
 * DialogAudioReference registered under each notify index.
 */
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using System.Runtime.InteropServices;
using System;
using Debug = UnityEngine.Debug;

namespace ObvoLin.Audio
{
	public class AudioManagerInternal
	{
		private static Dictionary<AudioVCAType, VCAReference> vcaRefs = new Dictionary<AudioVCAType, VCAReference>();
		private static List<BusReference> busRefs = new List<BusReference>();

		private static SpeakerTypeLookup speakerTypes;

		/// <summary>
		/// Maps a notify index to the DialogAudioReference that receives that line's notices. An
		/// entry is added when a line plays and removed once its Stopped notice has been handled.
		/// </summary>
		private static Dictionary<uint, DialogAudioReference> m_cachedNotify = new Dictionary<uint, DialogAudioReference>();
		
		private static AudioSettings _settings = null;
		public static bool isInitialized { get; private set; } = false;

		public static MusicLookup music;

		static bool streamDialogs = false;

		public static IMusicManager musicManager { get; private set; }

		public static void RegisterMusicManager(IMusicManager m) { musicManager = m; }

		public static AudioSettings settings
		{
			get
			{
				return _settings;
			}
			private set
			{
				_settings = value;
			}
		}
		/// <summary>
		/// Last notify index handed out; GetNextEventID explains why 0 is never returned.
		/// </summary>
		private static uint CurrentEventNotifyID = 0;

		/// <summary>
		/// Runs once; later calls return at once, even with other arguments. Settings are stored
		/// before RefreshVCAS, RefreshBuses and InitializeLanguages because all three read them.
		/// </summary>
		public static void Initialize(AudioSettings s, SpeakerTypeLookup speakers, MusicLookup mu)
		{
			if (isInitialized)
				return;

			speakerTypes = speakers;
			settings = s;
			music = mu;
			RegisterMusicManager(new MusicManager());
			// The delegate is kept in a static field so it stays reachable while FMOD holds it as
			// a native callback.
			dialogueCallback = DialogueEventCallback;
			RefreshVCAS();
			RefreshBuses();
			InitializeLanguages();
			isInitialized = true;
		}
		
		/// <summary>
		/// FMOD's thread appends to m_queuedCallbacks. GameUpdate moves its contents into
		/// m_queuedCallbacksCurrent and works through that copy.
		/// </summary>
		private static List<CallbackData> m_queuedCallbacks = new List<CallbackData>();
		private static List<CallbackData> m_queuedCallbacksCurrent = new List<CallbackData>();

		/// <summary>
		/// Pending changes by bank name, each with a request count in loadedReferences. FlushBanks
		/// applies and clears both pending maps, while loadedBanks keeps the live count for each
		/// bank.
		/// </summary>
		private static Dictionary<string, BankData> banksToLoad = new Dictionary<string, BankData>();
		private static Dictionary<string, BankData> banksToUnload = new Dictionary<string, BankData>();
		private static Dictionary<string, BankData> loadedBanks = new Dictionary<string, BankData>();

		private static List<SpokenLanguage> _languages = new List<SpokenLanguage>();
		private static SpokenLanguage _currentLanguage;
		/// <summary>
		/// Rebuilds the runtime language list from settings, then selects the default language
		/// code, loading its bank only while the application is playing.
		/// </summary>
		public static void InitializeLanguages()
		{
			_languages.Clear();
			if(settings == null)
			{
				Debug.LogError("No audio settings found!");
				return;
			}
			for(int i = 0; i < settings.spokenLanguages.Count; ++i)
			{
				_languages.Add(new SpokenLanguage(settings.spokenLanguages[i]));
			}
			SetLanguage(settings.DefaultLanguageCode, Application.isPlaying);
		}

		/// <summary>
		/// Languages are matched by key, and the current one by reference, so selecting it again
		/// does nothing. The old language's bank is unloaded and flushed before the new one is
		/// chosen. The new bank is queued and flushed only when loadData is true; if it was not
		/// loaded, a later switch queues its unload, which FlushBanks ignores because the bank is
		/// not in loadedBanks.
		/// </summary>
		public static void SetLanguage(string key, bool loadData)
		{
			var l = _languages.Find(item => item.LanguageKey == key);
			if(l == null)
			{
				Debug.LogError($"No language with name {key} was found");
				return;
			}
			if(currentLanguage == l)
				return;

			if(currentLanguage != null)
			{
				AddBankToUnload(currentLanguage.Bank);
				FlushBanks();
			}
			currentLanguage = l;
			settings.dialogLookup.SetLanguage(in l.LanguageName);

			if(loadData)
			{
				AddBankToLoad(currentLanguage.Bank);
				FlushBanks();
			}
		}

		public static SpokenLanguage currentLanguage
		{
			get
			{
				return _currentLanguage;
			}
			private set
			{
				_currentLanguage = value;
			}
		}

		/// <summary>
		/// Two VCA setups with the same Type make Dictionary.Add throw.
		/// </summary>
		static void RefreshVCAS()
		{
			vcaRefs.Clear();
			for (int i = 0; i < settings.VCAs.Length; i++)
			{
				var r = new VCAReference(settings.VCAs[i]);
				vcaRefs.Add(settings.VCAs[i].Type, r);
			}
		}

		static void RefreshBuses()
		{
			busRefs.Clear();
			for (int i = 0; i < settings.Buses.Length; i++)
			{
				var r = new BusReference(settings.Buses[i]);
				busRefs.Add(r);
			}
		}

		/// <summary>
		/// A struct, so every dictionary read yields a copy, and count changes must be written back
		/// under the same key.
		/// </summary>
		[System.Serializable]
		public struct BankData
		{
			[BankRef]
			public string BankName;
			public bool LoadSamples;
			[NonSerialized]
			public int loadedReferences;
		}
		
		/// <summary>
		/// A repeat request for a pending bank raises its count instead of adding a second entry;
		/// three calls before a flush leave loadedReferences at 3.
		/// </summary>
		public static void AddBankToLoad(BankData bank)
		{
			if (banksToLoad.ContainsKey(bank.BankName))
			{
				var v = banksToLoad[bank.BankName];
				v.loadedReferences += 1;
				banksToLoad[bank.BankName] = v;
			}
			else
			{
				BankData d = bank;
				d.loadedReferences = 1;
				banksToLoad.Add(d.BankName, d);
			}
		}

		public static void AddBankToUnload(BankData bank)
		{
			if (banksToUnload.ContainsKey(bank.BankName))
			{
				var v = banksToUnload[bank.BankName];
				v.loadedReferences += 1;
				banksToUnload[bank.BankName] = v;
			}
			else
			{
				BankData d = bank;
				d.loadedReferences = 1;
				banksToUnload.Add(d.BankName, d);
			}
		}

        /// <summary>
        /// Unloads are applied before loads. Each pending unload lowers the live count, never below
        /// 0, and a bank reaching 0 is dropped and unloaded unless a load for it is also pending.
        /// Example: a bank loaded once that gets one unload and one load in the same flush goes
        /// from 1 to 0, stays because a load is pending, then goes from 0 to 1 without FMOD
        /// unloading or reloading it. Unloads for banks not in loadedBanks are ignored.
        /// </summary>
        public static void FlushBanks()
        {
            foreach (var b in banksToUnload.Values)
            {
                if (loadedBanks.TryGetValue(b.BankName, out var l))
                {
                    l.loadedReferences = Math.Max(l.loadedReferences - b.loadedReferences, 0);
                    loadedBanks[b.BankName] = l;

                    if (l.loadedReferences <= 0 && !banksToLoad.ContainsKey(b.BankName))
                    {
                        loadedBanks.Remove(l.BankName);
                        RuntimeManager.UnloadBank(b.BankName);
                    }
                }
            }

            foreach (var b in banksToLoad.Values)
            {
                if (loadedBanks.TryGetValue(b.BankName, out var l))
                {
                    l.loadedReferences += b.loadedReferences;
                    loadedBanks[b.BankName] = l;
                }
                else
                {
                    l = b;
                    l.loadedReferences = b.loadedReferences;
                    loadedBanks.Add(l.BankName, l);

                    // FMOD is asked to load a bank only on its first live reference; later
                    // requests only raise the count.
                    RuntimeManager.LoadBank(b.BankName, b.LoadSamples);
                }
            }

            banksToLoad.Clear();
            banksToUnload.Clear();
        }

		public static bool anyBankLoading { get { return RuntimeManager.AnySampleDataLoading(); } }

		/// <summary>
		/// Forwards to every bus, but only buses set to pause on game pause react, and each bus
		/// keeps its separate Pause flag.
		/// </summary>
		public static void PauseEverything(bool p)
		{
			foreach(var bus in busRefs)
			{
				bus.GamePause(p);
			}
		}

		public static void PauseGameLoop(bool p)
		{
			PauseBuses(BusType.GameLoop, p);
		}
		
		public static void PauseTimeDependantLoop(bool p)
		{
			PauseBuses(BusType.GameLoop_Timedependant, p);
		}

		/// <summary>
		/// Stops immediately with no fade; GameLoop_Loading buses are stopped too, but only when
		/// loading is true.
		/// </summary>
		public static void StopAllGameLoopAudio(bool loading = false)
		{
			StopAllBuses(BusType.GameLoop);
			if(loading)
			{
				StopAllBuses(BusType.GameLoop_Loading);
			}
		}

		static void PauseBuses(BusType t, bool p)
		{
			var refs = busRefs.FindAll(item => item.type == t);
			foreach(var r in refs)
			{
				r.Pause(p);
			}
		}

		static void StopAllBuses(BusType t)
		{
			var refs = busRefs.FindAll(item => item.type == t);
			foreach(var r in refs)
			{
				r.bus.stopAllEvents(STOP_MODE.IMMEDIATE);
			}
		}

        /// <summary>
        /// Counts up and wraps to 1 on reaching uint.MaxValue, so 0 is never returned; 0 marks a
        /// line with no notification target.
        /// </summary>
        private static uint GetNextEventID()
        {
            CurrentEventNotifyID++;

            if (CurrentEventNotifyID >= uint.MaxValue)
                CurrentEventNotifyID = 1;

            return CurrentEventNotifyID;
        }

		/// <summary>
		/// Must be called from the game loop, because queued notices reach their
		/// DialogAudioReference only here. The lock is held just for the copy, so the handlers run
		/// outside it.
		/// </summary>
		public static void GameUpdate()
		{
			if(m_queuedCallbacks.Count > 0)
			{
				// Locked against FMOD's callback thread, which appends to the same list.
				lock (m_queuedCallbacks)
				{
					m_queuedCallbacksCurrent.AddRange(m_queuedCallbacks);
					m_queuedCallbacks.Clear();
				}
				for (int i = 0; i < m_queuedCallbacksCurrent.Count; i++)
				{
					ParseCallback(m_queuedCallbacksCurrent[i]);
				}
				m_queuedCallbacksCurrent.Clear();
			}
		}
		
		/// <summary>
		/// Notices for an index with no cached reference are dropped. A Stopped notice removes the
		/// entry after its handler runs, so later notices for that index are ignored.
		/// </summary>
		private static void ParseCallback(CallbackData cb)
		{
			if (m_cachedNotify.TryGetValue(cb.NotifyIndex, out var reference))
			{
				cb.DoCallback(reference);

				if (cb.Data.EventType == NotifyEventType.Stopped)
				{
					m_cachedNotify.Remove(cb.NotifyIndex);
				}
			}
		}
		/// <summary>
		/// Without a speaker, the lookup's GetSpeaker(-1) supplies one; either way finalSpeakerType
		/// is the index reported by speakerTypes.
		/// </summary>
		static EventInstance GetDialogInstance(bool is2D, bool timeIndependant, SpeakerType speaker, out int finalSpeakerType)
		{
			if (speaker != null)
			{
				finalSpeakerType = speakerTypes.GetIndex(speaker);
				return RuntimeManager.CreateInstance(speaker.GetEvent(is2D, timeIndependant));
			}
			else
			{
				speaker = speakerTypes.GetSpeaker(-1, out finalSpeakerType);
				return RuntimeManager.CreateInstance(speaker.GetEvent(is2D, timeIndependant));
			}
		}

		/// <summary>
		/// The reference argument is written before playing, so it must not be null. Returns false
		/// and plays nothing when data.Reference is null; otherwise the result of GetReference
		/// replaces it, lipsync starts and the method returns true.
		/// </summary>
		public static bool PlayDialog(DialogPlayData data, IAudioTransformScaler speaker, DialogAudioReference reference)
		{
			if (data.Reference != null)
			{
				data.Reference = data.Reference.GetReference();
				reference.playingReference = data.Reference;
				if (data.Reference.Lipsync != null)
					data.Reference.Lipsync.OnStartLipsync(-1);
				PlayDialogInternal(data, speaker, reference);
				return true;
			}

			return false;
		}

		/// <summary>
		/// The dialog name and the user data are pinned so the native callback can read them, and
		/// DialogueEventCallback frees both handles on DESTROYED.
		/// </summary>
		static EventInstance PlayDialogInternal(DialogPlayData data, IAudioTransformScaler go, DialogAudioReference callbackRef = null)
		{
			EventInstance event_instance = GetDialogInstance(data.is2d, data.TimeIndependant, data.SpeakerType, out int speakerID);
			// Stays 0 when no callbackRef is given, so the callback queues no notices for this
			// line.
			uint callback_index = 0;
			if (callbackRef != null)
			{
				callback_index = GetNextEventID();
				m_cachedNotify.Add(callback_index, callbackRef);
				callbackRef.instance = event_instance;
				callbackRef.startOffset = data.StartTime;
			}
			var k = GCHandle.Alloc(data.Reference.FMODName, GCHandleType.Pinned);
			DialogUserData userdata = new DialogUserData(GCHandle.ToIntPtr(k), speakerID, callback_index);

			var u = GCHandle.Alloc(userdata, GCHandleType.Pinned);
			event_instance.setUserData(GCHandle.ToIntPtr(u));
			event_instance.setCallback(dialogueCallback, EVENT_CALLBACK_TYPE.ALL);
			event_instance.setVolume(data.Volume);
			// StartOffset is a percentage of the line's length: StartTime 1.5 with length 6 gives
			// 0.25 × 100 = 25, and StartTime 8 clamps to 100.
			event_instance.setParameterByName("StartOffset", Mathf.Clamp01(data.StartTime / data.Reference.length) * 100f, true);
			if (!data.is2d)
			{
				Rigidbody2D body2d = null;
				event_instance.set3DAttributes(RuntimeUtils.To3DAttributes(go.transform, body2d));
				RuntimeManager.AttachInstanceToGameObject(event_instance, go.transform, body2d);
			}
			event_instance.start();
			// Releasing right after start lets FMOD destroy the instance once it stops.
			event_instance.release();

			return event_instance;
		}
		
		static EVENT_CALLBACK dialogueCallback;

		/// <summary>
		/// Game-side handle for one playing line. PlayDialogInternal sets instance and startOffset,
		/// and GameUpdate delivers this line's notices here.
		/// </summary>
		public class DialogAudioReference
		{
			public EventInstance instance;
			public DialogReference playingReference;
			bool m_isFinished;
			public float startOffset;
			public void DoCallback(CallbackEventData cb)
			{
				if (cb.EventType == NotifyEventType.Started)
				{
					DoStarted();
				}
				else if (cb.EventType == NotifyEventType.Stopped)
				{
					DoStopped();
				}

				if (onNotify != null)
					onNotify(cb);
			}

			public void DoStarted()
			{
			}

			public void DoStopped()
			{
				m_isFinished = true;
			}

			public void ChangeGameObject(IAudioTransformScaler g)
			{
				if (instance.isValid())
				{
					RuntimeManager.AttachInstanceToGameObject(instance, g.transform);
				}
			}

			public bool isFinished => m_isFinished;

            public void StopDialog()
            {
                if (instance.isValid())
                {
                    instance.stop(STOP_MODE.ALLOWFADEOUT);
                }
            }

            private EventNotifyDelegate onNotify = null;

            float m_prevVolume = 1.0f;
            bool m_muted = false;
            /// <summary>
            /// Repeated calls with the same value do nothing. Muting saves the current volume and
            /// sets it to 0, and unmuting restores it. With no valid instance only the flag
            /// changes.
            /// </summary>
            public void Mute(bool m)
            {
                if (m == m_muted)
                    return;

                m_muted = m;

                if (instance.isValid())
                {
                    if (m)
                    {
                        instance.getVolume(out m_prevVolume);
                        instance.setVolume(0);
                    }
                    else
                    {
                        instance.setVolume(m_prevVolume);
                    }
                }
            }

			/// <summary>
			/// FMOD's timeline position is in milliseconds and counts from the offset the line
			/// started at: startOffset 2 with position 1500 gives 3.5 seconds.
			/// </summary>
			public float GetPlaybackTime()
			{
				instance.getTimelinePosition(out int timeline_pos);
				return startOffset + (float)timeline_pos/1000;
			}
		}

		public struct DialogPlayData
		{
			public DialogReference Reference;
			public SpeakerType SpeakerType;
			public int SpeakerTypeInt;
			public bool is2d;
			public float Volume;
			public float StartTime;
			public bool TimeIndependant;
		}

		/// <summary>
		/// Passed to FMOD as the instance's user data. Key is a GCHandle pointer to the pinned
		/// dialog name, and NotifyIndex is 0 when no notices are wanted.
		/// </summary>
		private struct DialogUserData
		{
			public IntPtr Key;
			public int Speaker;
			public uint NotifyIndex;

			public DialogUserData(IntPtr key, int speaker, uint notifyIndex)
			{
				Key = key;
				NotifyIndex = notifyIndex;
				Speaker = speaker;
			}
		}

		/* callback stuff */
		[AOT.MonoPInvokeCallback(typeof(FMOD.Studio.EVENT_CALLBACK))]
		static RESULT DialogueEventCallback(FMOD.Studio.EVENT_CALLBACK_TYPE type, System.IntPtr instancePtr, System.IntPtr parameterPtr)
		{
			// Every callback type first recovers the pinned user data and dialog name from the
			// instance.
			FMOD.Studio.EventInstance event_instance = new FMOD.Studio.EventInstance(instancePtr);
			event_instance.getUserData(out var data_ptr);
			GCHandle t = GCHandle.FromIntPtr(data_ptr);

			DialogUserData userdata = (DialogUserData)t.Target;
			GCHandle k = GCHandle.FromIntPtr(userdata.Key);

			string evtName = k.Target as string;
			switch (type)
			{
				case EVENT_CALLBACK_TYPE.CREATE_PROGRAMMER_SOUND:
					{
						FMOD.Studio.PROGRAMMER_SOUND_PROPERTIES parameter = 
							(FMOD.Studio.PROGRAMMER_SOUND_PROPERTIES)Marshal.PtrToStructure(
							parameterPtr, typeof(FMOD.Studio.PROGRAMMER_SOUND_PROPERTIES));

						SOUND_INFO info;
						// The line name is looked up among loaded audio tables, so the language
						// bank must be loaded first. If the lookup or sound creation fails, the
						// callback still returns OK and no sound is attached; as no sound will
						// stop, the line is reported stopped as SOUND_STOPPED would.
						RESULT result = RuntimeManager.StudioSystem.getSoundInfo(evtName, out info);
						if (result != RESULT.OK)
						{
							goto case EVENT_CALLBACK_TYPE.SOUND_STOPPED;
						}

						FMOD.Sound sound;
						RESULT createSoundResult;
						// streamDialogs picks streaming the sound rather than creating it whole.
						if (!streamDialogs)
							createSoundResult = RuntimeManager.CoreSystem.createSound(info.name_or_data, info.mode, ref info.exinfo, out sound);
                        else
							createSoundResult = RuntimeManager.CoreSystem.createStream(info.name_or_data, info.mode, ref info.exinfo, out sound);
						if (createSoundResult != RESULT.OK)
						{
							goto case EVENT_CALLBACK_TYPE.SOUND_STOPPED;
						}

						// Writing the struct back to parameterPtr is what hands the new sound to
						// FMOD for this event.
						parameter.sound = sound.handle;
						parameter.subsoundIndex = info.subsoundindex;
						Marshal.StructureToPtr(parameter, parameterPtr, false);
					}
					break;
				case EVENT_CALLBACK_TYPE.SOUND_PLAYED:
					// Notices are only queued here because this runs on FMOD's thread; GameUpdate
					// delivers them later.
					if(userdata.NotifyIndex != 0)
						lock (m_queuedCallbacks) m_queuedCallbacks.Add(new CallbackData(userdata.NotifyIndex, new CallbackEventData() {EventType = NotifyEventType.Started, EventName = evtName}));
					break;
				case EVENT_CALLBACK_TYPE.SOUND_STOPPED:
					
					if(userdata.NotifyIndex != 0)
						lock (m_queuedCallbacks) m_queuedCallbacks.Add(new CallbackData( userdata.NotifyIndex, new CallbackEventData() { EventType = NotifyEventType.Stopped, EventName = evtName }));

					break;
				case EVENT_CALLBACK_TYPE.DESTROY_PROGRAMMER_SOUND:
					{
						// Releases the sound made in CREATE_PROGRAMMER_SOUND.
						FMOD.Studio.PROGRAMMER_SOUND_PROPERTIES parameter =
							(FMOD.Studio.PROGRAMMER_SOUND_PROPERTIES)Marshal.PtrToStructure(
							parameterPtr, typeof(FMOD.Studio.PROGRAMMER_SOUND_PROPERTIES));

						// Obtain the sound
						FMOD.Sound sound = new FMOD.Sound();
						sound.handle = parameter.sound;

                        // Release the sound
                        sound.release();
					}
					break;
				case EVENT_CALLBACK_TYPE.DESTROYED:
					// Now the event has been destroyed, unpin the memory so it can be garbage collected
					k.Free();
					t.Free();
					break;
			}

			// Returns OK for every callback type, including failed lookups.
			return FMOD.RESULT.OK;
		}

        public struct CallbackEventData
		{
			public NotifyEventType EventType;
			public string EventName;
		}

		public class CallbackData
		{
			public uint NotifyIndex;
			public CallbackEventData Data;

			public CallbackData(uint notifyIndex, CallbackEventData data)
			{
				NotifyIndex = notifyIndex;
				Data = data;
			}

			public void DoCallback(DialogAudioReference cb)
			{
				if(cb != null)cb.DoCallback(Data);
			}
		}
		public delegate void EventNotifyDelegate(CallbackEventData t);

		public enum NotifyEventType
		{
			Started,
			Stopped
		}
		
		public static void PlayOneShot(EventReference eventName)
		{
			RuntimeManager.PlayOneShot(eventName);
		}

		/// <summary>
		/// Surface is set before start, so playback uses it from the beginning. Release lets the
		/// instance free itself when it ends.
		/// </summary>
		public static void PlayOneShot(EventReference eventName, Vector3 position, int surfaceType)
		{
			EventInstance soundInstance = RuntimeManager.CreateInstance(eventName);
			soundInstance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
			soundInstance.setParameterByName("Surface", surfaceType);
			soundInstance.start();
			soundInstance.release();
		}

		/// <summary>
		/// Plays only when the lookup result tests true and a music manager is registered;
		/// otherwise nothing happens.
		/// </summary>
		public static void PlayMusicLua(string track)
		{
			var musicReference = music.GetFromIndex(track);
			if(musicReference && musicManager != null) musicManager.PlayMusic(musicReference);
		}

		/// <summary>
		/// The value goes through the VCA's scale curve first; an unregistered type is ignored.
		/// </summary>
		public static void SetVolume(AudioVCAType type, float v)
		{
			if (vcaRefs.TryGetValue(type, out var vca))
			{
				vca.SetVolume(v);
			}
		}

		/// <summary>
		/// Returns the VCA's current volume, which is the curve output and not the value given to
		/// SetVolume, or 0 for an unregistered type.
		/// </summary>
		public static float GetVolume(AudioVCAType type)
		{
			if (vcaRefs.TryGetValue(type, out var vca))
			{
				return vca.GetVolume();
			}
			return 0;
		}

		/// <summary>
		/// The bus stays paused while either its own pause flag or the game-pause flag is set:
		/// Pause(true) followed by GamePause(false) leaves it paused.
		/// </summary>
		class BusReference
		{
			private string _name;
			public Bus bus;
			public BusType type { get; private set; }

			private bool _paused = false;
			private bool _gamePaused = false;
			private bool _pauseOnGamePause = false;
			public BusReference(AudioBusSetup s)
			{
				_name = s.BusName;
				type = s.Type;
				_pauseOnGamePause = s.PauseOnGamePaused;
				bus = RuntimeManager.GetBus(_name);
			}

			public void Pause(bool p)
			{
				_paused = p;
				Refresh();
			}
			
			/// <summary>
			/// Ignored for buses not marked to pause on game pause.
			/// </summary>
			public void GamePause(bool p)
			{
				if (!_pauseOnGamePause)
					return;
				_gamePaused = p;
				Refresh();
			}

			void Refresh()
			{
				bus.setPaused(_paused || _gamePaused);
			}
		}

		/// <summary>
		/// Resolves the VCA by name at construction. SetVolume resolves it again if the handle is
		/// invalid, as when the VCA was not yet available.
		/// </summary>
		class VCAReference
		{
			VCA vca;
			public AnimationCurve scaleCurve;
			string vcaName;
			public VCAReference(AudioVCASetup setup)
			{
				vcaName = setup.VCAName;
				scaleCurve = setup.ScaleCurve;
				Refresh();
			}

			public void SetVolume(float v)
			{
				if (vca.isValid())
				{
					vca.setVolume(scaleCurve.Evaluate(v));
				}
				else
				{
					Refresh();
					vca.setVolume(scaleCurve.Evaluate(v));
				}
			}

			public float GetVolume()
			{
				vca.getVolume(out float v);
				return v;
			}

			void Refresh()
			{
				vca = RuntimeManager.GetVCA(vcaName);
			}
		}
		/// <summary>
		/// Lists each live bank with its reference count.
		/// </summary>
		public static string DrawDebugData()
		{
			string ret = $"Loaded Banks: {loadedBanks.Count}\n";
			foreach (var l in loadedBanks.Values)
			{
				ret += $"  {l.BankName} : {l.loadedReferences}\n";
			}
            return ret;
        }
	}
}
