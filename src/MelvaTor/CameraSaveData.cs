/*
 * Serializable struct holding a single string field named DA.
 */
using UnityEngine;

using MelvaTor;

namespace MelvaTor
{
    [System.Serializable]
    public struct CameraSaveData
    {
        public string DA;
    }
}
