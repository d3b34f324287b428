/*
 * An asset holding normal and failure colours for a subtitle's background and text; each getter
 * returns the failure colour when its flag is true and the normal colour otherwise.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/Subtitle Color Scheme")]
    public class SubtitleColorScheme : ScriptableObject
    {
        public bool ShowFailure;
        
        [Header("Normal")]
        public Color BackgroundColor;
        public Color TextColor;
        
        [Header("Fail")]
        public Color BackgroundColorFail;
        public Color TextColorFail;

        public Color GetBackground(bool fail)
        {
            return fail ? BackgroundColorFail : BackgroundColor;
        }

        public Color GetText(bool fail)
        {
            return fail ? TextColorFail : TextColor;
        }
    }
}
