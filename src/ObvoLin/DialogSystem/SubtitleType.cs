/*
 * The kinds of subtitle that a Subtitle names in its SubtitleType field.
 */
namespace ObvoLin.DialogSystem
{
    public enum SubtitleType
    {
        Default,
        ActorSubtitle,
        SpeechBubble,
        Static
    }
}
