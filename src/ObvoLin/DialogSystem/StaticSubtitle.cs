/*
 * Shows a subtitle as a fixed box whose text is split into timed parts that play one after
 * another. Each frame it takes the time from the linked audio playback or from its own clock and
 * finds the part covering that time. When the part changes it resizes the box with a short tween,
 * and it hides itself once the time passes the last part.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ObvoLin.DialogSystem
{
    public class StaticSubtitle : SubtitleBase
    {
        private Vector2 _textSize;

        public override SubtitleType subtitleType => SubtitleType.Static;

        protected override void OnShow(bool showArrow)
        {
            if (_activeTextIntances.Count > 0)
            {
                _textSize = GetSizeNoMargin(_activeTextIntances[0].Size);
                // The box snaps to the start size, then grows to the first part's size plus the
                // margin.
                textContainer.sizeDelta = GetMinSize();

                ScaleTo(GetSize(_activeTextIntances[0].Size));
            }
        }

        private int _scaleID = -1;
        private void ScaleTo(Vector2 target)
        {
            // A running resize is cancelled so that two tweens never drive the size at once.
            if (LeanTween.isTweening(_scaleID))
            {
                LeanTween.cancel(_scaleID);
            }

            _scaleID = LeanTween.size(textContainer, target, 0.2f).setEase(LeanTweenType.easeOutBack).id;
        }

        private void Update()
        {
            if (!isVisible)
                return;
            
            if (currentSubtitle.AudioReference != null)
            {
                _currentTime = currentSubtitle.AudioReference.GetPlaybackTime();
            }
            else
            {
                _currentTime += Time.deltaTime;
            }

            int index = -1;
            float tempTime = 0;
            float prevTime = 0;
            for (int i = 0; i < _activeTextIntances.Count; i++)
            {
                prevTime = tempTime;
                
                tempTime += _activeTextIntances[i].DisplayDuration;

                // Parts play back to back: with durations 2 and 3, a time of 2.5 picks part 1 with
                // prevTime 2.
                if (_currentTime <= tempTime)
                {
                    index = i;
                    break;
                }
            }

            // A time beyond the sum of all durations ends the subtitle.
            if (index < 0)
            {
                SetVisible(false);
                return;
            }

            if (index != _lastIndex)
            {
                _lastCharacterIndex = -1;

                // _lastIndex is -1 right after Show, so no earlier part is hidden on the first
                // frame.
                if (_lastIndex >= 0)
                    _activeTextIntances[_lastIndex].SetVisible(false);

                _textSize = GetSizeNoMargin(_activeTextIntances[index].Size);

                ScaleTo(GetSize(_activeTextIntances[index].Size));
            }

            // The part receives its local time within the part and returns the updated character
            // index.
            _lastCharacterIndex = _activeTextIntances[index].RefreshText(_currentTime - prevTime, timePerCharacter, _lastCharacterIndex);
            _lastIndex = index;
        }
    }
}
