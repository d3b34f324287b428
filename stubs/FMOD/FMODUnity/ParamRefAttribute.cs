// Stand-in for FMOD for Unity's ParamRefAttribute: marks a string field as a parameter name (inspector picker).
using UnityEngine;

namespace FMODUnity
{
    public class ParamRefAttribute : PropertyAttribute
    {
    }
}
