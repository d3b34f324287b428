/*
 * Drives a full-screen transition material through static state shared by every instance: a
 * threshold for TransitionIn and TransitionOut, and a colour plus alpha for fades.
 * SetTransitionData records start and target values, TransitionTo then runs a 0 to 1 tween whose
 * callback UpdateTransition interpolates between them, and GetSaveValues reports targets while
 * that tween runs. Values always live in the statics but reach the material only once both Init,
 * from the first instance's Awake, and InitEffect, from the render feature, have run.
 */
using UnityEngine;
using System;
using MelvaTor.Rendering;
using Unity.Mathematics;

namespace MelvaTor
{
	[ExecuteInEditMode]
	public class CameraTransitionEffect : MonoBehaviour
	{
		[SerializeField]
		private Material m_mat = null;

		private static bool _initialized;
		private static bool _effectInitialized;
		/// <summary>
		/// True only after both Init and InitEffect; until then setters update the statics but skip
		/// the material.
		/// </summary>
		public static bool isInitialized { get; private set; }

		public static float Transition { get { return transitionValue; } }
		public static float FadeAlpha { get { return fadeAlpha; } }
		public static Color transitionColorRead { get { return transitionColor; } }
		public static Color finalColor
		{
			get
			{
				return new Color(transitionColor.r, transitionColor.g, transitionColor.b, fadeAlpha);
			}
		}

		static float transitionValue = 0;
		static float fadeAlpha = 0;
		static Color transitionColor = Color.clear;

		static int m_tweenID = -1;
		static int m_tweenColorID = -1;

		static int m_thresholdID;
		static int m_colorID;
		static int m_texID;
		/// <summary>
		/// Tracks whether finalColor's alpha is above zero; recomputed whenever the colour is
		/// refreshed.
		/// </summary>
		public static bool shouldRenderTransition { get; private set; }


		public enum TransitionType
		{
			FadeIn, FadeOut, Fade, TransitionIn, TransitionOut, None
		}

		[System.Serializable]
		public struct TranstitionData
		{
			public TransitionType Transition;
			public Color TargetColor;
			public Color FadeFrom;
			public bool FadeFromCurrent;

			public float TransitionDuration;
		}

		[System.Serializable]
		public struct TranstitionSaveData
		{
			public TransitionType Transition;
			public Color TargetColor;
			public Color CurrentColor;
			public float CurrentTransition;
			public float TargetTransition;
			public float CurrentAlpha;
			public float TargetAlpha;
		}

		private static ScreenTransitionFeature _transitionFeature;

		private static Material _material;
		public static Material material
		{
			get
			{
				return _material;
			}
		}

		public static TranstitionData currentTransition { get { return _currentTransition; } }
		private static TranstitionData _currentTransition;

		void Awake()
		{
			Init(gameObject, m_mat);
		}

		public static void InitEffect(ScreenTransitionFeature f)
		{
			if (_effectInitialized) return;
			_transitionFeature = f;
			_effectInitialized = true;

			isInitialized = _initialized && _effectInitialized;
		}

		private static GameObject tweenObject;
		private static void Init(GameObject g, Material m)
		{
			if (_initialized) return;

			// Only the first instance to wake becomes the tween owner and material source; later
			// ones return above.
			tweenObject = g;

			// A copy is driven, so the material asset's own values are not changed at runtime.
			_material = Instantiate(m);

			m_texID = Shader.PropertyToID("_TransitionTex");
			m_thresholdID = Shader.PropertyToID("_Threshold");
			m_colorID = Shader.PropertyToID("_Color");

			// Pushes values set before initialization, so those earlier calls are not lost.
			_material.SetFloat(m_thresholdID, transitionValue);
			shouldRenderTransition = finalColor.a > 0;
			_material.SetColor(m_colorID, finalColor);

			_initialized = true;
			isInitialized = _initialized && _effectInitialized;
		}

		public static void TransitionTo(TranstitionData data, float time, float delay = 0)
		{
			SetTransitionData(data, false);

			// None stores nothing and starts no tween, leaving any running tween in place.
			if (data.Transition == TransitionType.None) return;

			if (LeanTween.isTweening(m_tweenID))
			{
				LeanTween.cancel(m_tweenID);
			}

			// The tween always runs 0 to 1; UpdateTransition maps that onto the stored from and
			// target values. It drives the colour too, so it is also the colour tween.
			m_tweenID = m_tweenColorID = LeanTween.value(tweenObject, UpdateTransition, 0, 1, time).setDelay(delay).id;
		}

		public static void GetSaveValues(out float tr, out Color tc)
		{
			// While a tween runs the targets are returned, so a save restores the finished state
			// rather than a midway one.
			if (LeanTween.isTweening(m_tweenID))
			{
				tr = targetTransitionValue;
			}
			else
				tr  = transitionValue;

			if (LeanTween.isTweening(m_tweenColorID))
			{
				tc = targetColor;
			}
			else
				tc = transitionColor;
		}

		public static void SetTransitionData(TranstitionData data, bool instant = false)
		{
			// None leaves every stored value as it is.
			if (data.Transition == TransitionType.None) 
			{ 
				
			}
			else
			{
				_currentTransition = data;
				targetColor = data.TargetColor;
				if (_currentTransition.Transition == TransitionType.FadeIn || _currentTransition.Transition == TransitionType.FadeOut)
				{
					if (_currentTransition.FadeFromCurrent)
						_currentTransition.FadeFrom = transitionColor;

					// Start alpha is the current alpha when fading from current, else 1 for FadeIn
					// and 0 for FadeOut; FadeIn ends at 0 and FadeOut at 1, so a FadeOut from a
					// current alpha of 0.3 climbs from 0.3 to 1.
					var f = _currentTransition.FadeFromCurrent == true ? fadeAlpha : (_currentTransition.Transition == TransitionType.FadeIn ? 1f : 0f);
					fromAlpha = f;
					targetAlphaValue = _currentTransition.Transition == TransitionType.FadeIn ? 0f : 1f;

					if (_currentTransition.FadeFromCurrent == false)
					{
						// Without FadeFromCurrent the start colour and alpha are applied now, so
						// the first frame shows FadeFrom rather than the previous state.
						SetTransitionColor(_currentTransition.FadeFrom, false);
						SetTranstionAlpha(fromAlpha, false);
						RefreshMaterialColor();
					}

					// Fades use a full threshold of 1 so only the colour and alpha show; it is also
					// the target that saving reports while the fade runs.
					targetTransitionValue = 1;
					SetTransitionValue(1);
				}
				else if (_currentTransition.Transition == TransitionType.TransitionIn || _currentTransition.Transition == TransitionType.TransitionOut)
				{
					// Starts from the current threshold and shows the target colour at full alpha
					// at once; only the threshold moves during the tween.
					fromTransition = transitionValue;
					targetTransitionValue = _currentTransition.Transition == TransitionType.TransitionIn ? 0 : 1;
					SetTranstionAlpha (1, true);
					SetTransitionColor(_currentTransition.TargetColor, true);
				}

				// Instant jumps straight to the end values, as UpdateTransition does at v of 1.
				if (instant)
					UpdateTransition(1);
			}
		}

		static float targetTransitionValue;
		static float fromTransition;
		static float fromAlpha;
		static float targetAlphaValue;
		static Color targetColor;

		public static void UpdateTransition(float v)
		{
			if(_currentTransition.Transition == TransitionType.FadeIn || _currentTransition.Transition == TransitionType.FadeOut)
			{
				SetTransitionColor(Color.Lerp(_currentTransition.FadeFrom, _currentTransition.TargetColor, v), false);
				// From alpha 0 to 1, v of 0.5 gives alpha 0.5 and a colour halfway between
				// FadeFrom and TargetColor.
				SetTranstionAlpha(fromAlpha + (targetAlphaValue - fromAlpha) * v, false);
				RefreshMaterialColor();
			}
			else if(_currentTransition.Transition == TransitionType.TransitionIn || _currentTransition.Transition == TransitionType.TransitionOut)
			{
				var t = _currentTransition.Transition == TransitionType.TransitionIn ? 0 : 1;
				SetTransitionValue(fromTransition + (t - fromTransition) * v);
			}
		}

		public static void SetTransitionValue(float v)
		{
			transitionValue = v;
			if(isInitialized)
				_material.SetFloat(m_thresholdID, v);
		}

		/// <summary>
		/// Reapplies the current colour so the new alpha reaches finalColor and, when refresh is
		/// set, the material.
		/// </summary>
		static void SetTranstionAlpha(float a, bool refresh = true)
		{
			fadeAlpha = a;

			SetTransitionColor(transitionColor, refresh);
		}

		static void SetTransitionColor(Color c, bool refresh = true)
		{
			transitionColor = c;

			if (refresh)
				RefreshMaterialColor();
		}

		static void RefreshMaterialColor()
		{
			shouldRenderTransition = finalColor.a > 0;
			if(isInitialized)
				_material.SetColor(m_colorID, finalColor);
		}

	}
}
