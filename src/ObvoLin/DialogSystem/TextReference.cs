using UnityEngine;

namespace ObvoLin.DialogSystem {
    /// <summary>
    /// A ScriptableObject that represents a texts.
    /// This enables a text to be referenced via the project.
    /// Although it has a text value, it can/should be localized via a the localization system,
    /// being matched to the defined key.
    /// </summary>
    [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/TextReference")]
    public class TextReference : ScriptableObject {


        /// <summary>
        /// The key used to find the text string from the localized string table(s).
        /// </summary>
        public string Key;

        /// <summary>
        /// Gets the text value.
        /// </summary>
        public string GetText() {
            // The key itself is returned as the text; no lookup happens here.
            return Key;
        }

    }
}
