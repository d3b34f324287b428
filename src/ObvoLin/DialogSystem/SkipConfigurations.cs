/*
 * A named, numbered group of skip configurations. Its ID stays -1 until SetID assigns one, and
 * configDisplayName shows it as "ID : name".
 */
using System;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [Serializable]
    public class SkipConfigurations
    {
        public int configID => _configID;
        [UnityEngine.SerializeField] private string _configName;
        public string configName => _configName;

        public string configDisplayName => $"{_configID} : {_configName}";

        public SkipConfiguration[] Skips;
        [UnityEngine.SerializeField] private int _configID = -1;

        public void SetID(int id)
        {
            _configID = id;
        }
    }
}
