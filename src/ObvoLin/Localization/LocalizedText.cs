/*
 * Serializable text fields that show either raw text or a Unity Localization table entry, plus a
 * TextMeshPro component that fills its text from a string key and refreshes when the language
 * changes, and a metadata type attaching a character name to shared string table entries. The two
 * text classes differ in when they use the table: LocalizedTextObject needs both a table name and
 * an entry key, the UnityLoc variant only a key.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Metadata;
using TMPro;
using ObvoLin.Input;

namespace ObvoLin.Localization
{
	[System.Serializable]
	public class LocalizedTextObject
	{
		[SerializeField, UnityEngine.MultilineAttribute(10)]
		string _text = null;
		[SerializeField]
		TableReference _tableReference = default;
		[SerializeField]
		TableEntryReference _entryReference = default;

		public string rawText { get { return _text; } }
		public TableReference tableReference { get { return _tableReference; } set { _tableReference = value; } }
		public TableEntryReference entryReference { get { return _entryReference; } set { _entryReference = value; } }

		/// <summary>
		/// True when either an entry key or raw text exists, even if no table is named.
		/// </summary>
		public bool hasText { get { return !string.IsNullOrEmpty(_entryReference.Key) || !string.IsNullOrEmpty(_text) ; } }
		public bool hasLocalizedText { get { return !string.IsNullOrEmpty(_tableReference.TableCollectionName) && !string.IsNullOrEmpty(_entryReference.Key); } }

		public string text{ get { 
				// Without both a table name and a key the raw text is returned, possibly null.
				return !hasLocalizedText ? _text : Localization.GetLocalizedText(in _tableReference, in _entryReference );
			}
		}
		
		public string textSourceLanguage {
			get {
				return !hasLocalizedText ? _text : Localization.GetLocalizedTextSourceLanguage( in _tableReference, in _entryReference );
			}
		}

		public LocalizedTextObject( ) {
			_tableReference = default;
			_entryReference = default;
		}
	
		public LocalizedTextObject( string t, TableReference table, TableEntryReference entry ) {
			_text = t;
			_tableReference = table;
			_entryReference = entry;
		}

		public LocalizedTextObject( string t, string table, string entry ) {
			_text = t;
			// The strings convert implicitly to table and entry references.
			_tableReference = table;
			_entryReference = entry;
		}

		public void SetText( string t ) {
			_text = t;
		}

		public bool IsEqual( in LocalizedTextObject other ) {
			// With no entry key the raw texts are compared; otherwise only the entry references,
			// so differing raw text or table does not matter.
			return string.IsNullOrEmpty(_entryReference.Key) ? _text == other._text : _entryReference.Equals(other._entryReference);
		}
		
		/// <summary>
		/// Builds a new object with the same text, table and entry, so a later SetText on either
		/// does not affect the other.
		/// </summary>
		public LocalizedTextObject Copy() {
			var loc = new LocalizedTextObject();
			loc._text = _text;
			loc._entryReference = _entryReference;
			loc._tableReference = _tableReference;
			return loc;
		}
	}


	[System.Serializable]
	public class LocalizedTextObjectUnityLoc
	{
		[SerializeField, UnityEngine.MultilineAttribute(10)]
		string _text = null;
		[SerializeField]
		TableReference _tableReference = default;
		[SerializeField]
		TableEntryReference _entryReference = default;

		public string rawText { get { return _text; } }
		public bool hasText { get { return !string.IsNullOrEmpty(_entryReference.Key) || !string.IsNullOrEmpty(_text) ; } }
		/// <summary>
		/// Only a key is needed here; the table reference is passed as stored, even if unset.
		/// </summary>
		public bool hasLocalizedText { get { return !string.IsNullOrEmpty( _entryReference.Key ); } }

		public string text{ get { 
				return string.IsNullOrEmpty(_entryReference.Key) ? _text : Localization.GetLocalizedText(in _tableReference, in _entryReference );
			}
		}
	

		public LocalizedTextObjectUnityLoc( ) {

		}
	
		public LocalizedTextObjectUnityLoc( string t, TableReference table, TableEntryReference entry ) {
			_text = t;
			_tableReference = table;
			_entryReference = entry;
		}

		public LocalizedTextObjectUnityLoc( string t, string table, string entry ) {
			_text = t;
			_tableReference = table;
			_entryReference = entry;
		}

		public void SetText( string t ) {
			_text = t;
		}

		public bool IsEqual( in LocalizedTextObjectUnityLoc other ) {
			return string.IsNullOrEmpty(_entryReference.Key) ? _text == other._text : _entryReference.Equals(other._entryReference);
		}
		
		public LocalizedTextObjectUnityLoc Copy() {
			var loc = new LocalizedTextObjectUnityLoc();
			loc._text = _text;
			loc._entryReference = _entryReference;
			loc._tableReference = _tableReference;
			return loc;
		}
	}












	public class LocalizedTextOld : MonoBehaviour, ObvoLin.UpdateManager.IRequireAwake, ILanguageListener
	{
		public bool InitUnityAwake = false;
		public bool SetManually = false;

		public string Key;

		[HideInInspector, SerializeField] TMP_Text m_text =  null;

		[SerializeField] bool m_overrideSwitch = false;
		[SerializeField] bool m_overrideXB     = false;
		[SerializeField] bool m_overridePS     = false;

		public bool OverrideForKeyboard;
		public string StringKeyKeyboard;
		public string StringKeyXB;
		public string StringKeySwitch;
		public string StringKeyPS;

		/// <summary>
		/// Because overrideForPlatform is false, the keyboard key is used only when
		/// OverrideForKeyboard is set and the keyboard was last used; otherwise Key.
		/// </summary>
		public string stringKey {
			get {
				if (overrideForPlatform)
					return Key;
				else {
					if ( OverrideForKeyboard && InputWrapper.lastUsedKeyboard ) 
						return StringKeyKeyboard;
					else 
						return Key;
				}
			}
		}
	
		public bool overrideForPlatform {
			get {
				return false;
			}
		}
	
		void Reset() {
			m_text = GetComponent<TMP_Text>();
		}

		void OnValidate()
		{
			if (!m_text)
				m_text = GetComponent<TMP_Text>();
		}

		/// <summary>
		/// InitUnityAwake picks which single path calls Init: Unity's Awake here, or the update
		/// manager's GameAwake below.
		/// </summary>
		void Awake()
		{
			if (InitUnityAwake) 
				Init();
		}

		void ObvoLin.UpdateManager.IRequireAwake.GameAwake()
		{
			if (!InitUnityAwake) 
				Init();
		}
	
		private void Init()
		{
			// With SetManually the component neither loads text nor registers as a listener, so
			// its text is left to other code.
			if(!SetManually)
			{
				LanguageChanged();
				Localization.AddListener(this);
			}
		}

		/// <summary>
		/// Requires m_text; Reset and OnValidate fill it from the same GameObject.
		/// </summary>
		public void LanguageChanged()
		{
			m_text.text = Localization.GetLocalizedText(stringKey);
		}
	
		void OnDestroy() 
		{
			Localization.RemoveListener(this);
		}
	}






	/// <summary>
	/// Lets a shared string table entry carry a character name as metadata.
	/// </summary>
	[UnityEngine.Localization.Metadata.Metadata(AllowedTypes = MetadataType.SharedStringTableEntry)]
	[System.Serializable]
	public class CharacterName : IMetadata
	{
		public string Character = "";
	}
}
