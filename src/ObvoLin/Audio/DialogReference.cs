using System.Collections.Generic;
using ObvoLin.Lipsync;
using ObvoLin.Localization;
using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
#endif

namespace ObvoLin.Audio
{
    [CreateAssetMenu(menuName = "ObvoLin/Audio/DialogReference")]
    public class DialogReference : ScriptableObject
    {
        [System.Serializable]
        public class LocalizedDialogLength
        {
            public string LanguageCode;
            public float DialogLength;
        }

        public enum DialogProductionState
        {
            NOT_RECORDED,
            RECORDED,
            PICKUP
        }
        public string DialogName;
        public string FMODName;
        public string FolderPath;

        public LipsyncedAudio Lipsync;

        [SerializeField]
        private List<LocalizedDialogLength> _dialogLengths = new List<LocalizedDialogLength>();

        [System.NonSerialized]
        private float _dialogLength = 0;

        [SerializeField]
        protected float DialogLength;
        public float defaultLength => DialogLength;

        public LocalizedTextObject Subtitle;
        public bool hasSubtitle { get { return Subtitle.hasText; } }
        [SerializeField]
        private DialogProductionState _productionState = DialogProductionState.NOT_RECORDED;
        public virtual bool forceSubtitle { get { return false; } }

        [HideInInspector]
        [SerializeField]
        private bool _isVariation;
        public bool isVaration => _isVariation;

        public float length => _dialogLength;

        public DialogProductionState productionState => _productionState;

        public void SetProductionState(DialogProductionState s)
        {
            _productionState = s;
        }

        public virtual void SetLanguage(string key)
        {
            var item = _dialogLengths?.Find(ll => ll.LanguageCode == key);

            if (item != null)
            {
                _dialogLength = item.DialogLength;
            }
            else _dialogLength = DialogLength;

            if (Lipsync) Lipsync.SetLanguage(key);
        }

        public void SetPath(string dialogName, string folderPath, string fmodName, bool isVariation)
        {
            DialogName = dialogName;
            FolderPath = folderPath;
            FMODName = fmodName;
            _isVariation = isVariation;
        }

        public void SetIsVariation(bool v)
        {
            _isVariation = v;
        }

        public virtual DialogReference GetReference()
        {
            return this;
        }

        public virtual DialogReference GetReferenceEditor()
        {
            return this;
        }

        public virtual bool Verify()
        {
            return true;
        }

        private bool SetLength(string path, string languageCode, bool isDefault)
        {
            return true;
        }

        public AudioClip GetAudioClipEditor()
        {
            return null;
        }

        
        public string GetAudioClipPath()
        {
            return DialogLookup.GetLocalizedPath(in FolderPath, in DialogName);
        }

        public virtual float GetLengthForEditor()
        {
            return DialogLength;
        }
    }
}
