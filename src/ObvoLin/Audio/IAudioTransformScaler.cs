using UnityEngine;

namespace ObvoLin.Audio
{
    /// <summary>
    /// An attach point for 3D sounds whose scale moves the sound along Z by the settings'
    /// ZScaleDistance. Implement it on a Component: FMODManager tells a destroyed attach point
    /// through Unity's null check on UnityEngine.Object.
    /// </summary>
    public interface IAudioTransformScaler
    {
        Transform transform { get; }
        float scale { get; }
    }
}
