using UnityEngine;

using UnityEngine.SceneManagement;
using MelvaTor;

namespace MelvaTor
{
    /// <summary>
    /// Serializable so Unity's JsonUtility writes its public field.
    /// </summary>
    [System.Serializable]
    public struct CameraSaveData
    {
        public string DA;
    }
}
