using UnityEngine;
using UnityEngine.Serialization;
using MelvaTor.Save;
using ObvoLin.Animation;
using ObvoLin.DialogSystem;
using ObvoLin.Lipsync;

namespace MelvaTor
{
  [ExecutionOrder(-1000)]
  [ExecuteAlways]
  public class GameActor : MonoBehaviour, IRequireReset, IRequireFocus, IDialogSpeaker, ISaveReference
  {
    [SerializeField]
    protected SerializedGUID _GUID = new();
    [SerializeField]
    private GameActorAnimator _animator = null;
    [SerializeField]
    private DialogActor m_actorRef = null;
    [SerializeField]
    private GameActorReference _gameActorRef = null;
    [SerializeField]
    private LipsyncBehaviour m_primaryLipsyncActor = null;
    [SerializeField]
    private VomitBehaviour _vomitBehaviour = null;
    [SerializeField]
    private ResettableActorState _actorState;
    [SerializeField]
    private ResettableFacingDirection _facingDir;

    [SerializeField]
    SaveReferenceGameActor _saveObject;
    bool _hasSaveObject;

    [SerializeField]
    private ResettableBool _enabled;
    [SerializeField]
    private ResettableBool _isVisible;
    [SerializeField]
    [Tooltip("Should this actor be the primary speaker?")]
    private int _focusPriority = 0;

    public bool DebugTrace;
    bool _areaFocused;

    private float _scale = 1.0f;
    [SerializeField]
    private ActorBaseState[] _states;

    public SerializedGUID guid { get => _GUID; }
    public GameActorState actorState => _hasSaveObject ? _saveObject.actorState.value : _actorState.value;
    public FacingDirection facingDirection => _hasSaveObject ? _saveObject.facingDirection.value : _facingDir.value;
    public ResettableFacingDirection _facingDirection => _hasSaveObject ? _saveObject.facingDirection : _facingDir;
    public bool facingRight => _facingDirection.value == FacingDirection.Right;
    public GameActorAnimator animator => _animator;

    public DialogActor actorRef => m_actorRef;
    public GameActorReference gameActorRef => _gameActorRef;
    public LipsyncBehaviour primaryLipsyncActor => m_primaryLipsyncActor;
    public VomitBehaviour vomitBehaviour => _vomitBehaviour;

    GameObject IDialogSpeaker.gameObject => gameObject;
    GameObject ISaveReference.gameObject => gameObject;
    public ResettableBool _isEnabled => _hasSaveObject ? _saveObject.enabled : _enabled;
    public ResettableBool isVisible => _hasSaveObject ? _saveObject.isVisible : _isVisible;

    bool IDialogSpeaker.actorCanTakeFocus => _areaFocused && _isEnabled.value;
    int IDialogSpeaker.focusPriority => _focusPriority;
    public bool isRunning { get { return false; } }

    public float scale => _scale;
    SubtitlePosition IDialogSpeaker.subtitlePosition => m_actorRef.lipsyncActorData.currentActor.subtitlePosition;

    void IDialogSpeaker.StartVomit(bool doAudio, bool setExpression) { if (_vomitBehaviour) _vomitBehaviour.StartVomiting(doAudio, setExpression); }
    void IDialogSpeaker.EndVomit(bool instant, bool setExpression) { if (_vomitBehaviour) _vomitBehaviour.StopVomiting(instant, setExpression); }

    public void SetCurrentLipsyncActor(bool isInit = false)
    {
    }

    LipsyncBehaviour IDialogSpeaker.GetLipsyncActor() { return m_primaryLipsyncActor; }

    void IRequireFocus.AreaPreFocused(in AreaFocusData d) { }
    void IRequireFocus.AreaFocused(in AreaFocusData d)
    {
      _areaFocused = true;
      ActorActiveChanged();
      if (_gameActorRef) _gameActorRef.Register(this);
      if (animator) animator.AreaFocused(d);
      if (DebugTrace) Debug.Log("Hei?", gameObject);
    }
    void IRequireFocus.AreaPostFocused(in AreaFocusData d) { if (animator) animator.AreaPostFocused(d); }
    void IRequireFocus.AreaUnfocused(in AreaFocusData d)
    {
      if (animator) animator.AreaUnfocused(d);
      _areaFocused = false;
      ActorActiveChanged();
    }

    void IRequireReset.AreaReset()
    {
      SetActorActive(_isEnabled.InitValue, false);
      SetFacingDirection(_facingDirection.InitValue, true, false, true);
      SetActorVisible(isVisible.InitValue, false);
    }
    void IRequireReset.LoadSaveData()
    {
      bool facingRight, enabled, visible;
      if (_hasSaveObject)
      {
        _saveObject.Load();
        enabled = _isEnabled.value;
        facingRight = _facingDirection.value == FacingDirection.Right;
        visible = isVisible.value;
      }
      else
      {
        enabled = _enabled.ResetOnRewind ? this.GetBoolValue(0, _enabled.InitValue) : this.GetGlobalBoolValue(0, _enabled.InitValue);
        facingRight = _facingDir.ResetOnRewind ? this.GetBoolValue(1, _facingDir.InitValue == FacingDirection.Right) : this.GetGlobalBoolValue(1, _facingDir.InitValue == FacingDirection.Right);
        visible = _isVisible.ResetOnRewind ? this.GetBoolValue(2, _isVisible.InitValue) : this.GetGlobalBoolValue(2, _isVisible.InitValue);
        _actorState.value = (GameActorState)(_actorState.ResetOnRewind ? this.GetIntValue(0, (int)_actorState.InitValue) : this.GetGlobalIntValue(0, (int)_actorState.InitValue));
      }
      SetFacingDirection(facingRight ? FacingDirection.Right : FacingDirection.Left, true, false, true);
      SetActorActive(enabled, false);
      SetActorVisible(visible, false);
    }

    private void Awake()
    {
      _hasSaveObject = _saveObject != null;
      if (_hasSaveObject) _saveObject.Register(this);
      if (m_actorRef) m_actorRef.Register(this);
    }
    private void OnDestroy()
    {
      if (_hasSaveObject) _saveObject.Unregister(this);
      _GUID.OwnerDestroyed();
      if (m_actorRef) m_actorRef.Unregister(this);
    }


    // Start is called before the first frame update
    void Start()
    {
      SetActorActive(_isEnabled.InitValue, false);
      SetActorVisible(isVisible.InitValue, false);
      SetFacingDirection(_facingDirection.InitValue, true, false, true);
    }

    private void Reset()
    {
#if UNITY_EDITOR
        // Auto load animator
        if (_animator == null)
        {
          _animator = gameObject.GetComponentInChildren<GameActorAnimator>();
        }
#endif

    }

    private void OnValidate()
    {
#if UNITY_EDITOR
        if (_animator == null)
        {
          _animator = gameObject.GetComponentInChildren<GameActorAnimator>();
        }
#endif
    }

    void IDialogSpeaker.OnTakeFocus() { }
    void IDialogSpeaker.OnLoseFocus() { }


    // Update is called once per frame
    void Update()
    {
      if (!_areaFocused) return;
      if (_states.Length > 0)
      {
        for (int i = 0; i < _states.Length; i++) 
        {
          _states[i].OnUpdate(actorState);
        }
      }
      if (_animator != null)
      {
        _animator.UpdateMovement(Vector2.zero);
      }

      if (m_actorRef) m_actorRef.DoUpdate();
    }

    public void ConversationStarted(ConversationController c)
    {
    }
    public void ConversationFinished(ConversationController c)
    {
    }

    public void SetPosition(Vector3 p)
    {
      transform.position = p;
    }
    public float yPosition => transform.position.y;
    public Vector3 position => transform.position;

    public void SetFacingDirection(FacingDirection d, bool instant, bool save = true, bool force = false)
    {
      if (d == FacingDirection.None || (!force && d == _facingDirection.value)) return;
      if (_hasSaveObject)
      { if (save) _saveObject.SaveFacingDirection(d); }
      else _facingDir.value = d;  
      if (_animator)
      {
        _animator.FaceDirectionChanged(d, instant);
      }
      if (save && !_hasSaveObject)
      {
        if (_facingDir.ResetOnRewind) this.SetBoolValue(1, facingRight);
        else this.SetGlobalBoolValue(1, facingRight);
      }
    }

    public void SetActorState(GameActorState d, bool instant, bool save = true, bool force = false)
    {
      if (!force && d == actorState) return;
      GameActorState prevState = actorState;
      if (_hasSaveObject)
      { if (save) _saveObject.SaveActorState(d); }
      else _actorState.value = d;
      if (save && !_hasSaveObject)
      {
        if (_actorState.ResetOnRewind) this.SetIntValue(0, (int)d);
        else this.SetGlobalIntValue(0, (int)d);
      }

      if (_states.Length > 0)
      {
        for (int i = 0; i < _states.Length; i++)
        {
          _states[i].OnStateChanged(prevState, actorState);
        }
      }
    }

    public bool isActorActive => gameObject.activeSelf;
    public bool isActorVisible => animator ? animator.isVisible : _isVisible.value;
    public void SetActorActiveInspector(bool a)
    {
      if (_hasSaveObject)
        _saveObject.SetEnabled(a);
      else 
        SetActorActive(a, true);
    }
    public void SetActorActive(bool a, bool save = true)
    {
      if (_hasSaveObject)
      { if (save) _saveObject.SaveEnabled(a, this); }
      else _enabled.value = a;

      if (isActorActive != a)
        gameObject.SetActive(a);
      ActorActiveChanged();
      if (save && !_hasSaveObject)
      {
        if (_enabled.ResetOnRewind) this.SetBoolValue(0, a);
        else this.SetGlobalBoolValue(0, a);
      }
    }
    public void SetActorVisibleInspector(bool a)
    {
      if (_hasSaveObject)
        _saveObject.SetVisible(a);
      else
        SetActorVisible(a, true);
    }
    public void SetActorVisible(bool a, bool save = true)
    {
      if (_hasSaveObject)
      { if (save) _saveObject.SaveVisible(a); }
      else _isVisible.value = a;

      if (animator) animator.SetVisible(a);
      if (save && !_hasSaveObject)
      {
        if (_isVisible.ResetOnRewind) this.SetBoolValue(2, a);
        else this.SetGlobalBoolValue(2, a);
      }
    }

    private void ActorActiveChanged()
    {
      if (m_actorRef)
      {
        if (DebugTrace) Debug.Log("Heisveis?", gameObject);
        m_actorRef.ActorActiveChanged(this);
      }
    }

  }
}
