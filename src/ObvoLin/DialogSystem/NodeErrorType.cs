/*
 * Two error kinds a value of this enum can name: MissingAudio and MissingLoc.
 */
namespace ObvoLin.DialogSystem
{
    public enum NodeErrorType
    {
        MissingAudio,
        MissingLoc
    }
}
