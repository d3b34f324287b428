// Stand-in for FMOD for Unity's BankRefAttribute: marks a string field as a bank name (inspector picker).
using UnityEngine;

namespace FMODUnity
{
    public class BankRefAttribute : PropertyAttribute
    {
    }
}
