/*
 * Declares two callbacks a listener receives, one as game saving starts and one when it finishes.
 */
namespace ObvoLin.Save
{
    public interface ISaveListener
    {
        void OnStartSavingGame();
        void OnFinishedSavingGame();
    }
}
