/*
 * Wraps a SpriteRenderer so UI-style code can swap its sprite and fade its colour. Setting
 * overrideSprite remembers the renderer's sprite and shows the override, or shows the remembered
 * sprite again once the override is cleared. Colour fades run through a tween runner that is
 * created and bound to this behaviour in the constructor. Each tween step writes the interpolated
 * colour straight to the renderer. isEnabled passes through to the renderer's enabled flag.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI.CoroutineTween;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpriteGraphic : UIBehaviour
    {
        [SerializeField]
        private SpriteRenderer _spriteRenderer;

        public SpriteRenderer spriteRenderer
        {
            get
            {
                return _spriteRenderer;
            }
        }

        private Sprite _overrideSprite;
        private Sprite _originalSprite;
        public Sprite overrideSprite
        {
            get
            {
                return _overrideSprite;
            }
            set
            {
                // The original is captured only on the first assignment, so later overrides never
                // replace it.
                if (_originalSprite == null)
                    _originalSprite = _spriteRenderer.sprite;
                _overrideSprite = value;
                // Unity's object-to-bool test treats a null or destroyed sprite as false, so
                // either one falls back to the original.
                _spriteRenderer.sprite = _overrideSprite ? _overrideSprite : _originalSprite;
            }
        }

        [SerializeField]
        private Color _color;

        public bool isEnabled
        {
            get
            {
                return spriteRenderer.enabled;
            }

            set
            {
                spriteRenderer.enabled = value;
            }
        }

        // Tween controls
        [NonSerialized]
        private readonly TweenRunner<ColorTween> m_ColorTweenRunner;

        protected SpriteGraphic()
        {
            if (m_ColorTweenRunner == null)
                m_ColorTweenRunner = new TweenRunner<ColorTween>();

            // Binds the runner to this behaviour before any fade can start.
            m_ColorTweenRunner.Init(this);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            // This overload always fades RGB, and whether alpha fades follows useAlpha.
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            // With neither channel selected there is nothing to fade, so the call returns and any
            // running tween is left alone.
            if (_spriteRenderer == null || (!useRGB && !useAlpha))
                return;

            // The fade runs between tinted colours: the renderer holds the tinted colour, and
            // the target is tinted by the serialized colour. A white target with tint (1, 0.5,
            // 0.5, 1) ends at (1, 0.5, 0.5, 1).
            targetColor *= _color;

            // When the renderer is already at the tinted target, a running tween is stopped so it
            // cannot pull the colour away.
            if (_spriteRenderer.color.Equals(targetColor))
            {
                m_ColorTweenRunner.StopTween();
                return;
            }

            // Both flags give All, RGB alone gives RGB, and alpha alone gives Alpha.
            var mode = useRGB && useAlpha ? ColorTween.ColorTweenMode.All : (useRGB ? ColorTween.ColorTweenMode.RGB : ColorTween.ColorTweenMode.Alpha);
            // The fade starts from the renderer's current colour, so a call made mid-fade
            // continues from wherever the colour is.
            var colorTween = new ColorTween { duration = duration, startColor = _spriteRenderer.color, targetColor = targetColor };
            colorTween.AddOnChangedCallback(SetColor);
            colorTween.ignoreTimeScale = ignoreTimeScale;
            colorTween.tweenMode = mode;
            m_ColorTweenRunner.StartTween(colorTween);
        }

        private void SetColor(Color c)
        {
            _spriteRenderer.color = c;
        }
    }
}
