/*
 * Field attribute that carries an optional dataField string, empty by default, for whatever code
 * reads it.
 */
using UnityEngine;

namespace ObvoLin.Audio
{
    [System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class MusicLayerProperty : PropertyAttribute
    {
        public string dataField = "";

        public MusicLayerProperty(string dataField = "")
        {
            this.dataField = dataField;
        }
    }
}
