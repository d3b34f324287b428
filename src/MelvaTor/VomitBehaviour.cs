/*
 * Plays a vomit particle effect on a lipsync actor, optionally with a one-shot sound and a vomit
 * mood, mouth and lips, and later restores the mood it replaced. isVomiting guards each entry
 * point, so starting twice or stopping while idle does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObvoLin.Animation;
using ObvoLin.Lipsync;
using UnityEngine;

namespace MelvaTor
{
	public class VomitBehaviour : MonoBehaviour
	{
		[SerializeField]
		private SkeletonAnimationPP _skeleton;
		[SerializeField]
		private ParticleSystem _vomit;
		[SerializeField]
		private LipsyncActor _lipsyncActor;
		[SerializeField]
		private LipsyncActorData _data;
		[SerializeField]
		private LipsyncLookupTable.Lips _vomitLip;
		[SerializeField]
		[MouthDefinition]
		private int _vomitMouth;
		[SerializeField]
		[MoodDefinition]
		private int _vomitMood;
		[NonSerialized]
		[MoodDefinition]
		private int _postVomitMood;

		[SerializeField]
		private FMODUnity.EventReference _startVomitSfx;
		[SerializeField]
		private Transform _vomitAudioPoint;

		public bool isVomiting { get; private set; }

		void Awake()
		{
			
		}

		void OnDestroy()
		{
			
		}

		public void VomitForSeconds(bool doAudio, bool setExpression, float seconds)
		{
			if(isVomiting) return;

			StartVomiting(doAudio, setExpression);

			// The timed stop does not clear, letting live particles finish.
			StartCoroutine(VomitDelay(seconds));
		}

		IEnumerator VomitDelay(float t)
		{
			yield return new WaitForSeconds(t);
			StopVomiting(false, true);
		}

		public void StartVomiting(bool doAudio, bool setExpression)
		{
			if (isVomiting) return;

			_vomit.Play();

			// Recorded even when the expression is not set, so a restore uses the mood current at
			// this start.
			_postVomitMood = _data.currentExpressionID;
			if(setExpression)
			{ 
				_data.SetMood(_vomitMood, _vomitMouth, 0, true, false);
				_data.SetLips(_vomitLip);
			}
			isVomiting = true;

			if(doAudio)
			{
				FMODUnity.RuntimeManager.PlayOneShot(_startVomitSfx, _vomitAudioPoint.position);
			}

		}

		public void StopVomiting(bool instant = false, bool setExpression = true)
		{
			if (!isVomiting) return;


			if (instant)
			{
				// An instant stop also removes the particles already alive; otherwise emission
				// stops and the live particles finish.
				_vomit.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
			}
			else
			{
				_vomit.Stop(true, ParticleSystemStopBehavior.StopEmitting);
			}

			if(setExpression)
			{ 
				_data.SetMood(_postVomitMood, -1, 0f, true, false);
				_data.SetDefaultLips();
			}

			isVomiting = false;
		}

		public void ToggleVomiting()
		{
			// Toggling on always plays audio and sets the expression.
			if (isVomiting)
				StopVomiting(false, true);
			else
				StartVomiting(true, true);
		}

		public void ResetVomiting()
		{
			if(isVomiting)
			{
				// Stopping coroutines first keeps a pending timed stop from ending a later vomit
				// early.
				StopAllCoroutines();
				StopVomiting(true, true);
			}
		}
	}
}
