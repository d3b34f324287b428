// Stand-in for FMOD for Unity's ParamRef: a parameter name and value, with the id cached once looked up.
using System;
using FMOD.Studio;

namespace FMODUnity
{
    [Serializable]
    public class ParamRef
    {
        public string Name;
        public float Value;
        public PARAMETER_ID ID;
    }
}
