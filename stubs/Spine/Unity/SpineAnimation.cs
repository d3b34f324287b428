// Stand-in for Spine-Unity's SpineAnimation attribute: marks a string field as an animation name of the skeleton data in dataField.
using UnityEngine;

namespace Spine.Unity
{
    public class SpineAnimation : PropertyAttribute
    {
        public string dataField = "";
    }
}
