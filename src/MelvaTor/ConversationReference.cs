/*
 * Connects a Conversation asset in the scene to the dialog system's controller for it, and relays
 * the conversation's events to Unity events. When the area gains focus, the component registers as
 * a listener, fetches the controller and hands itself over as the scene binding. Losing focus
 * undoes both steps, and a Started event binds again. Skip, stop, branch and interrupt requests
 * need a bound controller and return early without one. Starting goes through DialogSystemInternal
 * with the serialized actors and priority. Trigger areas make the controller refresh subtitles,
 * and per-actor arrays supply audio overrides and subtitle areas.
 */
using System;
using System.Collections.Generic;
using ObvoLin.DialogSystem;
using static ObvoLin.DialogSystem.Conversation;
using ObvoLin.UpdateManager;
using UnityEngine;
using UnityEngine.Events;

namespace MelvaTor
{
	public class ConversationReference : MonoBehaviour, IConversationListener, IRequireReset, IRequireFocus, IRequireSceneReference, IRequireTravelNotification, IConversationBinding
	{
		[SerializeField] private ObvoLin.DialogSystem.InterruptionData _traveledBackInterruption;
		
		public List<DialogActor> InitActors;
		
		public Trigger AudibleArea;
		[SerializeField] private ActorAudibleArea[] _actorAudibleAreas;
		[SerializeField] private AudioSettings[] _audioOverrides;
		[SerializeField] private AutoAddSettings _autoAddSettings;

		/// <summary>
		/// Null until BindConversation finds a controller, and null again after UnbindConversation;
		/// the guards in this class check it before use.
		/// </summary>
		private ConversationController _controller;
		public Conversation conversation => _conversation;
		public ConversationController controller => _controller;
		/// <summary>
		/// With no bound controller the conversation counts as finished.
		/// </summary>
		public bool isFinished => _controller != null ? _controller.IsFinished : true;
		public bool isSceneFocused => _level != null && _level.sceneFocused;

		[SerializeField] protected Conversation _conversation = null;
		/// <summary>
		/// Default entry and branch used by the parameterless StartConversation; they are passed on
		/// unchanged to DialogSystemInternal.
		/// </summary>
		[SerializeField] protected int _entry = -1;
		[SerializeField] private string _branch = "";
		/// <summary>
		/// Sent with every start request, and compared in CanStart against the conversation the
		/// player is already in.
		/// </summary>
		[SerializeField] protected int _conversationPriority = 0;
		/// <summary>
		/// Fallback audio for actors that have no entry in _audioOverrides.
		/// </summary>
		[SerializeField] private DialogAudioOverrideData _audioSettings = 
			new DialogAudioOverrideData(null, 1f);
		
		public UnityEvent<ConversationEventData> OnConversationFinished;
		public UnityEvent<ConversationEventData> OnConversationStopped;

		public UnityEvent<ConversationEventData> OnCustomEvent;
		public UnityEvent<ConversationEventData> OnEvent;
		
		[SerializeField] private CustomEventAction[] _customEventActions;

		/// <summary>
		/// Raised only through StopConversation(true), and only when the controller had not
		/// finished.
		/// </summary>
		public UnityEvent OnConversationStoppedAreaExited;

		public delegate void DialogEventDelegate(int nodeID);
		public event DialogEventDelegate onNodeEntered;

		public delegate void DialogChoiceEventDelegate(int nodeID, ChoiceDisplayData data);
		public event DialogChoiceEventDelegate onChoiceDisplayedEntered;

		/// <summary>
		/// Join requests are allowed only while the conversation is active. Other start types are
		/// refused when the player would join this conversation while already in one with higher
		/// priority. Otherwise, with a bound controller, a finished run may restart and a Start is
		/// refused if its branch is already active. Every remaining case returns true.
		/// </summary>
		public bool CanStart(Conversation.StartType startType, string branch)
		{
			if (startType != Conversation.StartType.Join)
			{
				bool playerTemporarlyJoins = _conversation.WillPlayerJoin(ref InitActors);
				bool playerInHigherPriorityConv = DialogSystemInternal.IsPlayerInConversationWithHigherPriority(_conversationPriority);
				
				if (playerTemporarlyJoins && playerInHigherPriorityConv) return false;

				if (_controller != null)
				{
					if (_controller.IsFinished) return true;

					if (startType == Conversation.StartType.Start)
					{
						return !_controller.IsBranchActive(branch);
					}

					// re -join. or rejoin, player would go back in irrespective of other active ocnv.
					return true;
				}
				
				return true; // no controller on the conv, so no other conv exist. 
			}
			else
			{
				return IsConversationActive();
			}
		}
		
		/// <summary>
		/// Removing each listener before adding it keeps a single subscription per area event, even
		/// if this runs more than once.
		/// </summary>
		private void Awake()
		{
			if (AudibleArea != null)
			{
				AudibleArea.OnEnter.AddListener(EnterArea);
				AudibleArea.OnExit.AddListener(ExitArea);
			}

			for (int i = 0; i < _actorAudibleAreas.Length; i++)
			{
				_actorAudibleAreas[i].Area.OnEnter.RemoveListener(EnterArea);
				_actorAudibleAreas[i].Area.OnEnter.AddListener(EnterArea);

				_actorAudibleAreas[i].Area.OnExit.RemoveListener(EnterArea);
				_actorAudibleAreas[i].Area.OnExit.AddListener(EnterArea);
			}
		}

		private ILevel _level;
		/// <summary>
		/// Read by isSceneFocused; until this is called, the scene reports as not focused.
		/// </summary>
		void IRequireSceneReference.OnSceneLoaded(ILevel level)
		{
			_level = level;
		}

		/// <summary>
		/// Entering or leaving a hearing area changes which subtitles apply, so the controller
		/// redraws them.
		/// </summary>
		private void EnterArea()
		{
			if(_controller != null)
				_controller.RefreshSubtitleDisplay();
		}
		
		private void ExitArea()
		{
			if(_controller != null)
				_controller.RefreshSubtitleDisplay();
		}

		/// <summary>
		/// Linear search by actor in which the first matching entry wins. For example, with entries
		/// for actors A and B, asking for C falls through to _audioSettings.
		/// </summary>
		public DialogAudioOverrideData GetAudioOverrideData(DialogActor a)
		{
			for (int i = 0; i < _audioOverrides.Length; i++)
			{
				if (a == _audioOverrides[i].Actor)
				{
					return _audioOverrides[i].Audio;
				}
			}

			return _audioSettings;
		}

		/// <summary>
		///  whether it should display subtitle, regardless of it being paused or shown in another one of these reference.
		/// assuming that this one is the one in play
		///  
		/// </summary>
		public bool ShouldDisplaySubtitle(DialogActor a)
		{
			// An actor listed in _actorAudibleAreas is accepted at once, without checking where
			// the player is relative to its area.
			for (int i = 0; i < _actorAudibleAreas.Length; i++)
			{
				if (a == _actorAudibleAreas[i].Actor)
				{
					return true;
				}
			}

			if (AudibleArea != null)
			{
				return true; // the player may not be correctly registered in the area, so it is treated as always audible.
			}

			return true;
		}

		
		void IRequireReset.AreaReset()
		{ 
			
		}

		void IRequireReset.LoadSaveData()
		{ }
		
		/// <summary>
		/// Pairs an actor with its own trigger; Awake wires the trigger to subtitle refresh, and
		/// ShouldDisplaySubtitle treats listed actors as audible.
		/// </summary>
		[Serializable]
		public struct ActorAudibleArea
		{
			public DialogActor Actor;
			public Trigger Area;
		}

		/// <summary>
		/// Per-actor audio override, looked up by GetAudioOverrideData.
		/// </summary>
		[Serializable]
		public struct AudioSettings
		{
			public DialogActor Actor;
			public DialogAudioOverrideData Audio;
		}
		
		/// <summary>
		/// AutoAddArea decides in ShouldAutoJoinConversation whether joining is attempted when the
		/// conversation starts.
		/// </summary>
		[Serializable]
		public struct AutoAddSettings
		{
			public AreaDefinition AutoAddArea;
			public bool RemoveControl;

			public PathPoint GotoPoint;
		}
		
		/// <summary>
		/// OnConversationEvent runs only the first entry whose name equals the event's string data.
		/// </summary>
		[Serializable]
		public struct CustomEventAction
		{
			public string EventName;
			public UnityEvent Action;
		}
		#region Conversation Interface

		/// <summary>
		/// Registers as listener, then asks the dialog system for the controller running this
		/// conversation. If none exists yet, _controller stays null until the Started event calls
		/// this again.
		/// </summary>
		private void BindConversation()
		{
			if (_conversation != null)
			{
				_conversation.AddListener(this);

				_controller = DialogSystemInternal.GetConversationController(_conversation); // no player add; they dont ever join
				if (_controller != null)
				{
					_controller.SetSceneBinding(this);
				}
			}
		}
		
		/// <summary>
		/// Clears the controller's binding before dropping the reference, then stops listening, in
		/// reverse order to BindConversation.
		/// </summary>
		private void UnbindConversation()
		{
			if (_controller != null)
			{
				_controller.SetSceneBinding(null);
				_controller = null;
			}

			if (_conversation != null) _conversation.RemoveListener(this);
		}

		/// <summary>
		/// Does nothing unless a controller is bound; main is passed through to the controller.
		/// </summary>
		public void StartBranch(int entry, string branch = "branch", bool main = false)
		{
			if (_conversation == null || _controller == null) return;
			
			_controller.StartBranch(entry, branch, main);
		}
		
		public void SkipToNode(int targetNode, string branchName)
		{
			if (_conversation == null || _controller == null) return;
			
			_controller.SkipToNode(targetNode, branchName, false, -1, Conversation.NodeSkipType.SkipToNode);
		}

		/// <summary>
		/// An active conversation jumps to startEntry with no branch name; otherwise a fresh Start
		/// begins there. With the default of -1, both paths receive -1.
		/// </summary>
		public void StartOrGotoEntry(float startTime = 0, int startEntry = -1)
		{
			if (IsConversationActive())
			{
				SkipToNode(startEntry, null);
			}
			else
			{
				StartConversation(startTime, startEntry);
			}
		}

		/// <summary>
		/// Forwards with an empty InterruptionData.
		/// </summary>
		public ConversationStartData StartConversation(StartType startType, float startTime = 0, int startEntry = -1,
			bool force = false, string branch = null)
		{
			return StartConversation(startType, startTime, startEntry, default(InterruptionData), force, branch);
		}
		
		/// <summary>
		/// Hands the start type, actors and priority to DialogSystemInternal, and calls
		/// JoinConversation when the result reports Joined.
		/// </summary>
		public ConversationStartData StartConversation(StartType startType, float startTime = 0, int startEntry = -1,
			InterruptionData interruptionData = default, bool force = false, string branch = null)
		{
			ConversationStartData data = DialogSystemInternal.StartConversation(_conversation, InitActors, startType, startTime, startEntry, interruptionData, force, branch, _conversationPriority);
			if (data.Joined)
			{
				JoinConversation();
			}

			return data;
		}

		/// <summary>
		/// Returns Failed without contacting the dialog system when no conversation asset is
		/// assigned; it always uses StartType.Start with no interruption.
		/// </summary>
		public ConversationStartData StartConversation(float startTime = 0, int startEntry = -1, bool force = false, string branch = null)
		{
			if (_conversation == null) return new ConversationStartData() {Result = ConversationStartResult.Failed};

			return DialogSystemInternal.StartConversation(_conversation, InitActors, StartType.Start, startTime,
				startEntry, default, force, branch, _conversationPriority);
		}
		
		/// <summary>
		/// The branch stays null here, unlike the parameterless overload.
		/// </summary>
		public void StartConversation(int entry)
		{
			StartConversation(0, entry, false);
		}
		
		public void StartConversation()
		{
			StartConversation(0, _entry, false, _branch);
		}

		public void StopConversation()
		{
			StopConversation(false, false);
		}
		
		public void StopConversation(bool areaExited)
		{
			StopConversation(areaExited, false);
		}
		public void StopConversationImmediatly()
		{
			StopConversation(false, true);
		}
		
		/// <summary>
		/// A controller that has already finished is left alone, so no area-exit event fires for
		/// it.
		/// </summary>
		private void StopConversation(bool areaExited, bool immediate)
		{
			if (_controller == null) return;
			
			if (!_controller.IsFinished)
			{
				_controller.Stop(immediate);
				if (areaExited) OnConversationStoppedAreaExited.Invoke();
			}
		}
		
		/// <summary>
		/// Looks up the bound controller's conversation ID in the dialog system; returns false when
		/// unbound.
		/// </summary>
		public bool IsConversationActive()
		{
			return _controller != null ? DialogSystemInternal.IsConversationActive(_controller.conversation.conversationID) : false;
		}
		
		/// <summary>
		/// Finished and Stopped each raise their own event. A custom event first runs the matching
		/// named action, then OnCustomEvent. Started binds before the auto-join check. OnEvent
		/// fires last for every event type.
		/// </summary>
		void IConversationListener.OnConversationEvent(Conversation conversation, ConversationEventData eventData)
		{
			if (eventData.EventType == ConversationEventType.Finished ||
			    eventData.EventType == ConversationEventType.Stopped)
			{
				if (eventData.EventType == ConversationEventType.Finished)
				{
					OnConversationFinished.Invoke(eventData);
				} else if (eventData.EventType == ConversationEventType.Stopped)
				{
					OnConversationStopped.Invoke(eventData);
				}
			}
			else if (eventData.EventType == ConversationEventType.CustomEvent)
			{
				if (_customEventActions != null)
				{
					for (int i = 0; i < _customEventActions.Length; i++)
					{
						if (_customEventActions[i].EventName == eventData.StringData)
						{
							_customEventActions[i].Action.Invoke();
							break;
						}
					}
				}
				
				OnCustomEvent.Invoke(eventData);
			}else if (eventData.EventType == ConversationEventType.Started)
			{
				BindConversation();
				OnStartEvent();
			}
			
			OnEvent.Invoke(eventData);
		}

		/// <summary>
		/// Relays to C# event subscribers and does nothing when there are none.
		/// </summary>
		void IConversationListener.OnNodeEntered(int nodeID)
		{
			if(onNodeEntered != null) onNodeEntered.Invoke(nodeID);
		}

		void IConversationListener.OnNodeFinished(int nodeID)
		{ }

		void IConversationListener.OnBranchFinished(string branchName)
		{
			
		}

		void IConversationListener.OnDisplayChoicesEvent(int nodeID, ChoiceDisplayData d)
		{
			if(onChoiceDisplayedEntered != null) onChoiceDisplayedEntered.Invoke(nodeID, d);
		}
		#endregion

		private void JoinConversation(DialogActor a)
		{
			if (_controller == null)
				return;

			_controller.JoinConversation(a);
		}

		/// <summary>
		/// Ignored when no controller is bound.
		/// </summary>
		public void InterruptConversation(InterruptionData data)
		{
			if (_controller == null)
				return;

			_controller.Interrupt(data);
		}

		public void LeaveConversation(bool returnControl)
		{
		}
		
		private void JoinConversation(bool removeControl = true, bool add = false)
		{
		}
		#region Conversation Trigger 

		#region Auto Add Block
		/// <summary>
		/// Runs right after BindConversation on a Started event, and calls JoinConversation only
		/// when ShouldAutoJoinConversation holds.
		/// </summary>
		private void OnStartEvent()
		{
			if (ShouldAutoJoinConversation())
			{
				JoinConversation(false, true); // no need to remove control; this conv already removes it. better not to on start.
			}
		}

		/// <summary>
		/// Returns false when no auto-add area is set, without asking about the player.
		/// </summary>
		public bool ShouldAutoJoinConversation()
		{
			if (_autoAddSettings.AutoAddArea != null &&
			    _autoAddSettings.AutoAddArea.IsPlayerInArea())
			{
				return true;
			}

			return false;
		}
		#endregion
		void IRequireFocus.AreaPreFocused(in AreaFocusData d)
		{ }

		/// <summary>
		/// Focus binds and unfocus unbinds, so the controller reference follows the area's focus.
		/// </summary>
		void IRequireFocus.AreaFocused(in AreaFocusData d)
		{
			BindConversation();
		}

		void IRequireFocus.AreaPostFocused(in AreaFocusData d)
		{ }

		void IRequireFocus.AreaUnfocused(in AreaFocusData d)
		{
			UnbindConversation();
		}

		void IRequireTravelNotification.OnWillTravelForward()
		{
		}

		void IRequireTravelNotification.OnWillTravelBackward()
		{
		}

		void IRequireTravelNotification.OnTraveledBackward()
		{
		}

		void IRequireTravelNotification.OnTraveledForward()
		{
		}
		#endregion

		private void OnDestroy()
		{
			// Unity's object truth test treats a destroyed or unassigned asset as absent, so
			// RemoveListener is skipped for it.
			if (_conversation)
			{
				_conversation.RemoveListener(this);
			}
		}
	}
}
