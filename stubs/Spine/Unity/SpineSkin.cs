// Stand-in for Spine-Unity's SpineSkin attribute: marks a string field as a skin name of the skeleton data in dataField.
using UnityEngine;

namespace Spine.Unity
{
    public class SpineSkin : PropertyAttribute
    {
        public string dataField = "";

        public SpineSkin(string dataField = "")
        {
            this.dataField = dataField;
        }
    }
}
