/*
 * Wraps one TextMeshPro object that holds a single page of a subtitle. SetText fits as much of a
 * line as the maximum size allows and reports where the rest starts, and RefreshText then reveals
 * characters over time. Init must run first, because every other method uses the text instance and
 * Init also hooks the pre-render recoloring callback.
 */
using System.Collections.Generic;
using UnityEngine;
using ObvoLin.Localization;
using TMPro;
using System.Text;

namespace ObvoLin.DialogSystem
{
    public class TextPart
    {
        private StringBuilder _text;
        private static char[] replacementChars = new char[] { '#', '%', '&', '@', '?', '*', '!' };

        /// <summary>
        /// Final box of the text: the maximum size when the text overflows, otherwise its preferred
        /// size capped at the maximum.
        /// </summary>
        public Vector2 Size = default;
        public TMP_Text TextInstance = null;
        public float StartTime = 0;
        /// <summary>
        /// Seconds this part stays on screen; the bubble sums these values to pick the current
        /// part.
        /// </summary>
        public float DisplayDuration = 0;
        private int _numCharacters = 0;
        private bool _isPlayer = false;
        private bool _obfuscateCharacters = false;
        public int numCharacters => _numCharacters;
        /// <summary>
        /// Character indices that SetCharacterColors draws in subFailColor; the list is cleared on
        /// every SetText.
        /// </summary>
        private List<int> _failedCharacters = new List<int>();
        public Color32 subFailColor = default;

        public void Init(TMP_Text text)
        {
            TextInstance = text;
            TextInstance.OnPreRenderText += SetCharacterColors;
        }
        public void SetColors(Color c, Color fail)
        {
            TextInstance.color = c;
            subFailColor = fail;
        }

        public bool SetText(SubtitleBase parent, string t, out int firstOverflowCharacterIndex)
        {
            // A missing actor counts as not the player.
            _isPlayer = parent.currentSubtitle.Actor ? parent.currentSubtitle.Actor.isPlayer : false;
            _obfuscateCharacters = false;
            
            //Show the text, but disable the main container to be able to ignore alredy calculated values
            TextInstance.gameObject.SetActive(true);

            //Set this text to the maimum avialable size
            Size = new Vector2(parent.MAX_WIDTH, parent.MAX_HEIGHT);
            TextInstance.rectTransform.sizeDelta = Size;
            TextInstance.text = t;
            //Update the visual data
            TextInstance.ForceMeshUpdate(true, true);

            // The text is measured at the maximum size, so overflow here means it cannot fit in
            // one part.
            bool retVal = TextInstance.isTextOverflowing;
            //Check if the text is too big. If it is, cut the displayed text at the first overflow point
            //Remove trailing whitespace
            if(retVal)
            {
                int strIndex = TextInstance.firstOverflowCharacterIndex;
                // When the cut falls inside a word, it backs up to just after the last space at or
                // before the overflow index; with no space, the word is cut at the overflow point.
                // Example: 'Hello big world' overflowing at 12 backs up to the space at 9, keeps
                // 'Hello big ' and reports 10.
                if(t[strIndex - 1] != ' ' && t[strIndex - 1] != '.')
                {
                    strIndex = t.LastIndexOf(' ', TextInstance.firstOverflowCharacterIndex);
                    if (strIndex < 0) strIndex = TextInstance.firstOverflowCharacterIndex;
                    else strIndex++;
                }
                
                string newText = t.Substring(0, strIndex);
                TextInstance.text = newText;
                TextInstance.ForceMeshUpdate(true, true);
                _text = new StringBuilder(newText);
                // Reported as the cut position in the input string; -1 means the whole string fit.
                firstOverflowCharacterIndex = strIndex;

                //We are on the maximum width and height, so we don't need to resize at all
            }
            else
            {
                //Resize the size of the text instance so that it always is as small as possible. This will lead to a better dynamic resizing of the container
                _text = new StringBuilder(t);
                // Width is the preferred width capped at MAX_WIDTH; height is MAX_HEIGHT when the
                // rendered height exceeds it, otherwise the preferred height.
                Size = new Vector2(TextInstance.preferredWidth > parent.MAX_WIDTH ? parent.MAX_WIDTH : TextInstance.preferredWidth, TextInstance.renderedHeight > parent.MAX_HEIGHT ? parent.MAX_HEIGHT : TextInstance.preferredHeight);
                TextInstance.rectTransform.sizeDelta = Size;
                firstOverflowCharacterIndex = -1;
            }

            // Counted after the final layout, so it reflects any trimmed text.
            _numCharacters = TextInstance.textInfo.characterCount;

            _failedCharacters.Clear();
            // Parts start hidden; the first RefreshText call with a negative last index shows the
            // part.
            SetVisible(false);
            
            return retVal;
        }
        public void SetVisible(bool v)
        {
            TextInstance.gameObject.SetActive(v);
        }
        public int RefreshText(float t, float tpc, int lastIndex)
        {
            if(lastIndex < 0) SetVisible(true);
            
            // Characters revealed are the elapsed seconds divided by seconds per character,
            // floored and clamped to the count; a rate of zero or less shows everything at once.
            // Example: 0.37 s at 0.05 s per character reveals 7.
            int index = tpc > 0f ? Mathf.Clamp(Mathf.FloorToInt(t / tpc), 0, numCharacters) : numCharacters;
            
            // The text is touched only when the visible count changes; the returned count is
            // passed back on the next call.
            if(index != lastIndex)
            {
                TextInstance.maxVisibleCharacters = index;

                if(_isPlayer && index > 0)
                {
                    if(_obfuscateCharacters && index < numCharacters)
                    {
                        if(!char.IsWhiteSpace(_text[index - 1]))
                        {

                            _text[index - 1] = replacementChars[Random.Range(0, replacementChars.Length)];
                            TextInstance.SetText(_text);
                            
                            _failedCharacters.Add(index - 1);
                        }
                    }
                }
            }

            lastIndex = index;
            return lastIndex;
        }
        private void SetCharacterColors(TMPro.TMP_TextInfo textInfo)
        {
            // Runs before each render through OnPreRenderText: each recorded character's four quad
            // vertex colors are set to subFailColor, and its character info is marked bold.
            for(int i=0; i<_failedCharacters.Count; i++)
            {
                int index = _failedCharacters[i];

                int meshIndex = textInfo.characterInfo[index].materialReferenceIndex;
                int vertexIndex = textInfo.characterInfo[index].vertexIndex;
                
                textInfo.characterInfo[index].style = FontStyles.Bold;

                Color32[] vertexColors = textInfo.meshInfo[meshIndex].colors32;

                vertexColors[vertexIndex] = subFailColor;
                vertexColors[vertexIndex + 1] = subFailColor;
                vertexColors[vertexIndex + 2] = subFailColor;
                vertexColors[vertexIndex + 3] = subFailColor;
            }
        }
    }
}
