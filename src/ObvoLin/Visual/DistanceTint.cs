/*
 * Drives distance tinting for every shader by writing two global one-pixel-wide gradient textures
 * and toggling a global keyword. Init creates and binds the textures once, enables the keyword and
 * stores the GameObject that later tweens attach to. SetGradient fills the textures straight from
 * one DistanceTintData. SetGradientTransition tweens a 0-to-1 factor, and each tween step fills
 * every texel as a blend of the previous and new gradients. RefreshCurrentTint re-samples the
 * current gradient for the game time, and it does nothing while a blend is running so it does not
 * overwrite the tween's texels.
 */
using UnityEngine;
using ObvoLin.TimeManagement;

namespace ObvoLin.Visual
{
    public static class DistanceTint
    {
        /// <summary>
        /// The last gradient passed to SetGradient or SetGradientTransition. A transition sets it
        /// to the target as soon as it starts.
        /// </summary>
        static DistanceTintData m_currentGradient = null;

        static DistanceTintData fromGradient;
        static DistanceTintData targetGradient;

        static int distanceTintSamplesID = Shader.PropertyToID("_distanceTintSamples");
        static int distanceTintZStartID = Shader.PropertyToID("_DistanceTintZStart");

        const string ENABLE_KEYWORD = "ENABLE_DISTANCE_TINT";

        static bool applyFog = false;

        static Color _fogColor;
        static Vector2 _fogRange;
        static GameObject boundGameObject;
        static int backgroundGradientTintID = Shader.PropertyToID("_BakgroundGradientTint");
        static int distanceGradientTintID = Shader.PropertyToID("_DistanceTintTexture");

        static bool _initialized = false;
        static int _tweenID;
        static bool _inTransition = false;
        static Texture2D _backgroundTintTexture;
        static Texture2D _distanceTintTexture;

        /// <summary>
        /// Texel counts of the two lookup textures; the loops below sample one gradient value per
        /// texel.
        /// </summary>
        const int BG_HEIGHT = 256;
        const int DT_HEIGHT = 128;

        /// <summary>
        /// Repeat calls do nothing, so the GameObject from the first call stays bound for tweens.
        /// </summary>
        public static void Init(GameObject g)
        {
            if (_initialized)
                return;

            InitColors();
            boundGameObject = g;
            SetGloballyEnabled(true);
            _initialized = true;
        }

        public static void SetGloballyEnabled(bool e)
        {
            if (e)
                Shader.EnableKeyword(ENABLE_KEYWORD);
            else
                Shader.DisableKeyword(ENABLE_KEYWORD);
        }

        public static bool IsGloballyEnabled()
        {
            return Shader.IsKeywordEnabled(ENABLE_KEYWORD);
        }

        public static void SetZStart(float z)
        {
            Shader.SetGlobalFloat(distanceTintZStartID, z);
        }

        static void InitTexture()
        {
            // Created with no mip flags and filled with Apply(false, ...), so only the base level
            // is used. Clamp makes samples past either end repeat the edge texel.
            _backgroundTintTexture = new Texture2D(1, BG_HEIGHT, UnityEngine.Experimental.Rendering.DefaultFormat.LDR, UnityEngine.Experimental.Rendering.TextureCreationFlags.None);
            _backgroundTintTexture.filterMode = FilterMode.Trilinear;
            _backgroundTintTexture.wrapMode = TextureWrapMode.Clamp;

            Shader.SetGlobalTexture(backgroundGradientTintID, _backgroundTintTexture);

            _distanceTintTexture = new Texture2D(1, DT_HEIGHT, UnityEngine.Experimental.Rendering.DefaultFormat.LDR, UnityEngine.Experimental.Rendering.TextureCreationFlags.None);
            _distanceTintTexture.filterMode = FilterMode.Trilinear;
            _distanceTintTexture.wrapMode = TextureWrapMode.Clamp;

            Shader.SetGlobalTexture(distanceGradientTintID, _distanceTintTexture);
        }

        static void InitColors()
        {
            if (_initialized)
                return;

            InitTexture();
        }

        // Preview gradient for editor
        public static void PreviewGradient(DistanceTintData g)
        {
            // If nothing is initialized yet, this binds a null GameObject for later tweens.
            // Preview fills skip RefreshCurrent and show the data's colors as they stand.
            Init(null);
            FillColorList(g, false); 
        }

        static void FillColorList(DistanceTintData g, bool refresh)
        {
            InitColors();

            // When refresh is false, the caller has already updated g or wants its current state
            // left as it is.
            if(refresh) g.RefreshCurrent(TimeManager.currentGameTime); // This will reduce per frame tint calculations when gradient hasn't changed

            for (int i = 0; i < DT_HEIGHT; i++)
            {
                // t runs from i/height. For example, with 128 texels, i = 0 gives t = 0 and the
                // last texel gives 127/128 ≈ 0.992, so t = 1 itself is never sampled.
                float t = Mathf.Clamp01(i / (float)DT_HEIGHT);
                _distanceTintTexture.SetPixel(0,i, g.GetColor(t));
            }
            // Passing false twice uploads without rebuilding mipmaps and keeps the texture
            // readable, so later SetPixel calls still work.
            _distanceTintTexture.Apply(false, false);

            for (int i = 0; i < BG_HEIGHT; i++)
            {
                float t = Mathf.Clamp01(i / (float)BG_HEIGHT);
                _backgroundTintTexture.SetPixel(0, i, g.GetBackgroundColor(t));
            }
            _backgroundTintTexture.Apply(false, false);
        }

        /// <summary>
        /// Here t is the blend factor between the two gradients, while _t is the position along
        /// each gradient.
        /// </summary>
        static void FillColorList(DistanceTintData a, DistanceTintData b, float t)
        {
            InitColors();

            // Refresh current at runtime
            a.RefreshCurrent(TimeManager.currentGameTime);
            b.RefreshCurrent(TimeManager.currentGameTime);
            
            for (int i = 0; i < DT_HEIGHT; i++)
            {
                float _t = Mathf.Clamp01(i / (float)DT_HEIGHT);

                Color dta = a.GetColor(_t);
                Color dtb = b.GetColor(_t);

                _distanceTintTexture.SetPixel(0, i, Color.Lerp(dta,dtb,t));

            }

            _distanceTintTexture.Apply(false, false);

            for (int i = 0; i < BG_HEIGHT; i++)
            {
                float _t = Mathf.Clamp01(i / (float)BG_HEIGHT);

                Color dta = a.GetBackgroundColor(_t);
                Color dtb = b.GetBackgroundColor(_t);

                _backgroundTintTexture.SetPixel(0, i, Color.Lerp(dta, dtb, t));

            }

            _backgroundTintTexture.Apply(false, false);
        }

        public static void SetGradient(DistanceTintData g)
        {
            m_currentGradient = g;
            FillColorList(g, true);
        }

        public static void SetGradientTransition(DistanceTintData g, float time = 1.0f)
        {
            // Outside Play mode the call leaves the textures unchanged. Use SetGradient to show a
            // gradient at once.
            if (!Application.isPlaying) // We wont do transitions outside the playmode
                return;

            if(_inTransition)
            { // stop other transitions
                LeanTween.cancel(_tweenID);
            }

            // A new blend starts from the previous target, not from the mid-blend colours of a
            // cancelled one. With no gradient set yet it starts from g itself.
            fromGradient = m_currentGradient ? m_currentGradient : g;
            targetGradient = g;
            m_currentGradient = targetGradient; 

            // The tween attaches to the GameObject from Init and calls OnGradientTransition with
            // values from 0 to 1. Its completion clears _inTransition so RefreshCurrentTint can
            // run again. The id is kept so a later transition can cancel this one.
            _tweenID = LeanTween.value(boundGameObject, OnGradientTransition, 0f, 1f, time).setOnComplete(() =>
            {
                _inTransition = false;
            }).id;

            _inTransition = true;
        }

        /// <summary>
        /// Updates the gradient for the given time first, then fills the textures without
        /// refreshing again, so RefreshCurrent runs only once.
        /// </summary>
        public static void RefreshCurrentTint(in GameTime t)
        {
            if (m_currentGradient && !_inTransition)
            {
                m_currentGradient.RefreshCurrent(t);
                FillColorList(m_currentGradient,false);
            }
        }

        /// <summary>
        /// This overload lets FillColorList refresh the gradient against
        /// TimeManager.currentGameTime.
        /// </summary>
        public static void RefreshCurrentTint()
        {
            if (m_currentGradient && !_inTransition)
            {
                FillColorList(m_currentGradient, true);
            }
        }

        /// <summary>
        /// Both gradients are refreshed on each step, so the blend also follows the current game
        /// time.
        /// </summary>
        static void OnGradientTransition(float t)
        {
            FillColorList(fromGradient, targetGradient, t);
        }
    }
}
