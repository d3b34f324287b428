/*
 * Serializable handle to one global FMOD Studio parameter, named in the inspector. Init must run
 * after the Studio system exists; it resolves the name to an ID that every Set overload then uses.
 */
using UnityEngine;
using FMODUnity;
using FMOD;
using FMOD.Studio;

namespace ObvoLin.Audio
{
    [System.Serializable]
    public class GlobalParameter
    {
        public PARAMETER_ID ID { get; private set; }
        [SerializeField]
        [ParamRef]
        private string _name;

        public void Init()
        {
            PARAMETER_DESCRIPTION desc;
            FMODUnity.RuntimeManager.StudioSystem.getParameterDescriptionByName(_name, out desc);

            ID = desc.id;
        }

        public void Set(bool p)
        {
            var system = FMODUnity.RuntimeManager.StudioSystem;
            // true maps to 1 and false to 0.
            system.setParameterByID(ID, p ? 1 : 0);
        }

        public void Set(int v)
        {

            // The int is converted to the float that FMOD takes.
            FMODUnity.RuntimeManager.StudioSystem.setParameterByID(ID, v);
        }

        public void Set(float v)
        {
            FMODUnity.RuntimeManager.StudioSystem.setParameterByID(ID, v);
        }
    }
}
