using ObvoLin.Lipsync;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// A scene actor that registers on a DialogActor to speak for it. Of the registered speakers
    /// that can take focus, the one with the highest focus priority becomes the actor's speaker:
    /// its face shows the lipsync, its speaker point plays the lines and its subtitle position
    /// places the subtitles.
    /// </summary>
    public interface IDialogSpeaker
    {
        GameObject gameObject { get; }
        bool actorCanTakeFocus { get; }
        int focusPriority { get; }
        bool facingRight { get; }
        SubtitlePosition subtitlePosition { get; }

        void OnTakeFocus();
        void OnLoseFocus();
        LipsyncBehaviour GetLipsyncActor();
        void StartVomit(bool doAudio, bool setExpression);
        void EndVomit(bool instant, bool setExpression);
        void ConversationStarted(ConversationController c);
        void ConversationFinished(ConversationController c);
    }
}
