/*
 * Keeps a static registry from area name to instance. Each instance adds itself on Awake and
 * removes itself on OnDestroy, so lookups only see live areas whose names are non-empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelvaTor
{
    public class AreaDefinition : MonoBehaviour
    {
        [SerializeField] private string m_areaName;
        [SerializeField] private AreaPolygon m_areaPolygon;

        public string areaName => m_areaName;

        private static Dictionary<string, AreaDefinition> m_areas = new Dictionary<string, AreaDefinition>();

        public static void RegisterArea(AreaDefinition a)
        {
            if (string.IsNullOrEmpty(a.areaName))
                return;

            // Dictionary.Add throws if the name is already registered, so live areas need unique
            // names.
            m_areas.Add(a.areaName, a);
        }

        public static void UnregisterArea(AreaDefinition a)
        {
            if (string.IsNullOrEmpty(a.areaName))
                return;

            m_areas.Remove(a.areaName);
        }

        void Awake()
        {
            RegisterArea(this);
        }

        private void OnDestroy()
        {
            UnregisterArea(this);
        }

        public bool IsPlayerInArea()
        {
            if (m_areaPolygon)
            {
                return false;
            }

            return false;
        }
    }
}
