/*
 * Plays and stops an FMOD Studio event in response to game events selected by the PlayEvent and
 * StopEvent flag masks. Unity callbacks and audio-area messages each map to one flag and go
 * through HandleGameEvent. Play looks up the event description lazily, creates or reuses one
 * instance, applies parameters and attenuation overrides, then starts it. Stop and OnDestroy
 * release the handle. As an IAudioArea it has priority zero and only rebroadcasts the enter and
 * exit messages, which reach its own handlers and its children's.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace ObvoLin.Audio
{
	public class AudioEmitter : MonoBehaviour, IAudioArea
	{
		/// <summary>
		/// Each value is a distinct bit, so one mask can name several triggering events.
		/// </summary>
		[System.FlagsAttribute]
		public enum MyEmitterGameEvent
		{
			ObjectStart = 1 << 0,
			ObjectDestroy = 1 << 1,
			AudioAreaEntered = 1 << 2,
			AudioAreaExited = 1 << 3,
			TriggerEnter2D = 1 << 4,
			TriggerExit2D = 1 << 5,
			AreaFocused = 1 << 6,
			AreaUnfocused = 1 << 7,
			CollisionEnter2D = 1 << 8,
			CollisionExit2D = 1 << 9,
			ObjectEnable = 1 << 10,
			ObjectDisable = 1 << 11,
		}

		[SerializeField]
		Transform _attachToObject;
		/// <summary>
		/// Evaluated on every read, whereas targetObject is fixed once in Awake.
		/// </summary>
		public Transform attachToObject { get { return _attachToObject != null ? _attachToObject : transform; } }
		public Transform targetObject { get; private set; }
		[SerializeField]
		EventReference _event;
		public EventReference eventRef { get { return _event; } }
		public MyEmitterGameEvent PlayEvent;
		public MyEmitterGameEvent StopEvent;

		protected EventDescription eventDescription;
		public EventDescription EventDescription { get { return eventDescription; } }
		protected EventInstance instance;
		public EventInstance EventInstance { get { return instance; } }

		/// <summary>
		/// An empty tag makes the collision handlers accept any other object.
		/// </summary>
		public string CollisionTag = "";
		public bool AllowFadeout = true;
		public bool TriggerOnce = false;
		public bool Preload = false;
		public ParamRef[] Params = new ParamRef[0];
		public bool OverrideAttenuation = false;
		/// <summary>
		/// Used only when OverrideAttenuation is set and the event is 3D.
		/// </summary>
		public float OverrideMinDistance = -1.0f;
		public float OverrideMaxDistance = -1.0f;

		bool hasTriggered = false;

		bool isQuitting = false;
		/// <summary>
		/// Refreshed by Play for non-snapshot events only; a snapshot keeps the previous value,
		/// false at first.
		/// </summary>
		bool isOneshot = false;

		public bool AllowScrubTimeline = true;

		const string SnapshotString = "snapshot";

		int IAudioArea.enterPriority => 0;
		int IAudioArea.exitPriority => 0;

		/// <summary>
		/// Example: PlayEvent = ObjectStart | ObjectEnable (1 | 1024), and ObjectEnable gives 1024
		/// &amp; 1024 = 1024, which is non-zero, so true.
		/// </summary>
		public static bool ContainsAnyFlags(MyEmitterGameEvent layer, MyEmitterGameEvent flags)
		{
			return (layer & flags) != 0;
		}

		[System.NonSerialized]
		bool _areaFocused = false;

		void Awake()
		{
			targetObject = _attachToObject != null ? _attachToObject : transform;
		}

		protected void Start()
		{
			RuntimeUtils.EnforceLibraryOrder();
			// Sample data loaded here is unloaded in OnDestroy, except during application quit.
			if (Preload)
			{
				Lookup();
				eventDescription.loadSampleData();
			}
			HandleGameEvent(MyEmitterGameEvent.ObjectStart);
		}

		void OnApplicationQuit()
		{
			isQuitting = true;
		}

		protected void OnDestroy()
		{
			// During application quit the destroy flag, detaching and unloading are all skipped.
			if (!isQuitting)
			{
				HandleGameEvent(MyEmitterGameEvent.ObjectDestroy);
				if (instance.isValid())
				{
					RuntimeManager.DetachInstanceFromGameObject(instance);
					// Only one-shot instances are released here; other instances are detached
					// without being stopped or released.
					if (eventDescription.isValid() && isOneshot)
					{
						this.instance.release();
						this.instance.clearHandle();
					}
				}
				if (Preload)
				{
					eventDescription.unloadSampleData();
				}
			}
		}

		protected void HandleGameEvent(MyEmitterGameEvent gameEvent)
		{
			if (ContainsAnyFlags(PlayEvent, gameEvent))
			{
				// Play runs before Stop, so a flag present in both masks starts the event and then
				// stops it.
				Play(0f);
			}
			if (ContainsAnyFlags(StopEvent, gameEvent))
			{
				Stop();
			}
		}

		void Lookup()
		{
			eventDescription = RuntimeManager.GetEventDescription(_event);
			if (eventDescription.isValid())
			{
				for (int i = 0; i < Params.Length; i++)
				{
					PARAMETER_DESCRIPTION desc;
					eventDescription.getParameterDescriptionByName(Params[i].Name, out desc);
					Params[i].ID = desc.id;
				}
			}
		}

		public void Play(float startTime)
		{
			// hasTriggered is set only after a start, so early returns below do not use up the
			// single trigger.
			if (TriggerOnce && hasTriggered)
				return;

			if (_event.IsNull)
			{
				return;
			}

			if (!eventDescription.isValid())
			{
				Lookup();
			}

			bool snapshot;
			eventDescription.isSnapshot(out snapshot);
			if (!snapshot)
			{
				eventDescription.isOneshot(out isOneshot);
			}
			bool is3D;
			eventDescription.is3D(out is3D);

			// Clearing a handle that is no longer valid ensures the creation step below makes a
			// fresh instance.
			if (!instance.isValid())
			{
				instance.clearHandle();
			}

			// A previous one-shot is released rather than stopped, and a new instance is created
			// for this play.
			if (isOneshot && instance.isValid())
			{
				instance.release();
				instance.clearHandle();
			}

			// A valid instance of a non-one-shot event is reused and started again rather than
			// recreated.
			if (!instance.isValid())
			{
				eventDescription.createInstance(out instance);
				if (is3D)
				{
					var rb = GetComponent<Rigidbody2D>();
					instance.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject, rb));
					RuntimeManager.AttachInstanceToGameObject(instance, targetObject, rb);
				}
			}

			foreach (var param in Params)
			{
				// Uses the IDs Lookup filled in from each parameter name.
				instance.setParameterByID(param.ID, param.Value, false);
			}

			if (is3D && OverrideAttenuation)
			{
				instance.setProperty(EVENT_PROPERTY.MINIMUM_DISTANCE, OverrideMinDistance);
				instance.setProperty(EVENT_PROPERTY.MAXIMUM_DISTANCE, OverrideMaxDistance);
			}

			// Seconds become milliseconds, for example 1.5 s becomes 1500. Zero or negative start
			// times leave the timeline untouched.
			if (AllowScrubTimeline && startTime > 0f)
				instance.setTimelinePosition(Mathf.RoundToInt(startTime * 1000f));

			instance.start();
			hasTriggered = true;
		}

		public void Stop()
		{
			if (instance.isValid())
			{
				// Release follows the stop and the handle is cleared, so the next Play creates a
				// new instance.
				instance.stop(AllowFadeout ? FMOD.Studio.STOP_MODE.ALLOWFADEOUT : FMOD.Studio.STOP_MODE.IMMEDIATE);
				instance.release();
				instance.clearHandle();
			}
		}

		/// <summary>
		/// Same as Stop() but takes the fade choice from the argument instead of AllowFadeout.
		/// </summary>
		public void Stop(bool allowFadeout)
		{
			if (instance.isValid())
			{
				instance.stop(allowFadeout ? FMOD.Studio.STOP_MODE.ALLOWFADEOUT : FMOD.Studio.STOP_MODE.IMMEDIATE);
				instance.release();
				instance.clearHandle();
			}
		}

		public void SetParameter(string name, float value, bool ignoreseekspeed = false)
		{
			if (instance.isValid())
			{
				instance.setParameterByName(name, value, ignoreseekspeed);
			}
		}

		public void SetParameter(PARAMETER_ID id, float value, bool ignoreseekspeed = false)
		{
			if (instance.isValid())
			{
				instance.setParameterByID(id, value, ignoreseekspeed);
			}
		}

		/// <summary>
		/// Any state other than STOPPED counts as playing, including starting and stopping.
		/// </summary>
		public bool IsPlaying()
		{
			if (this.instance.isValid())
			{
				PLAYBACK_STATE state;
				instance.getPlaybackState(out state);
				return state != PLAYBACK_STATE.STOPPED;
			}
			return false;
		}

		public bool IsPaused()
		{
			if (instance.isValid())
			{
				bool paused;
				instance.getPaused(out paused);
				return paused;
			}
			return false;
		}

		public void SetPaused(bool p)
		{
			if (instance.isValid())
			{
				instance.setPaused(p);
			}
		}

		/// <summary>
		/// BroadcastMessage reaches this object's own AudioAreaEntered as well as children's.
		/// </summary>
		void IAudioArea.OnEnterZone()
		{
			BroadcastMessage(AudioArea.AREA_ENTER_METHOD, SendMessageOptions.DontRequireReceiver);
		}

		void AudioAreaEntered()
		{
			HandleGameEvent(MyEmitterGameEvent.AudioAreaEntered);
		}

		bool IAudioArea.OnZoneExited()
		{
			BroadcastMessage(AudioArea.AREA_EXIT_METHOD, SendMessageOptions.DontRequireReceiver);
			return true;
		}

		void AudioAreaExited()
		{
			HandleGameEvent(MyEmitterGameEvent.AudioAreaExited);
		}

		void OnEnable()
		{
			HandleGameEvent(MyEmitterGameEvent.ObjectEnable);
		}

		void OnDisable()
		{
			HandleGameEvent(MyEmitterGameEvent.ObjectDisable);
		}

		/// <summary>
		/// The tag filter applies to both collision enter and exit.
		/// </summary>
		void OnCollisionEnter2D(Collision2D other)
		{
			if (string.IsNullOrEmpty(CollisionTag) || other.gameObject.CompareTag(CollisionTag))
			{
				HandleGameEvent(MyEmitterGameEvent.CollisionEnter2D);
			}
		}

		void OnCollisionExit2D(Collision2D other)
		{
			if (string.IsNullOrEmpty(CollisionTag) || other.gameObject.CompareTag(CollisionTag))
			{
				HandleGameEvent(MyEmitterGameEvent.CollisionExit2D);
			}
		}
	}
}
