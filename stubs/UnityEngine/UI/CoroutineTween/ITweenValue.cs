// Stand-in for Unity UI's ITweenValue (UnityEngine.UI.CoroutineTween, made public): a value a TweenRunner moves from 0 to 1.
namespace UnityEngine.UI.CoroutineTween
{
    public interface ITweenValue
    {
        void TweenValue(float floatPercentage);
        bool ignoreTimeScale { get; }
        float duration { get; }
        bool ValidTarget();
    }
}
