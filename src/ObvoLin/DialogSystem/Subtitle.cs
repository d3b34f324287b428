using ObvoLin.Audio;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// One line handed to the subtitle view: its text, who says it, for how long, and the
    /// conversation and audio it belongs to.
    /// </summary>
    public struct Subtitle
    {
        public SubtitleType SubtitleType;
        /// <summary>
        /// When set, Text is a localization key rather than the text to show.
        /// </summary>
        public bool Localized;
        public string Text;
        public AudioManagerInternal.DialogAudioReference AudioReference;
        public int Priority;
        public float DisplayDuration;
        public DialogActor Actor;
        public bool ClampToScreen;
        public SubtitleColorScheme OverrideColors;
        public IConversationController Controller;
        public DialogSkipData SkipData;
        /// <summary>
        /// Set by the view when it shows the line: whether Controller was given.
        /// </summary>
        public bool validController;

        public float totalDuration => DisplayDuration;
    }
}
