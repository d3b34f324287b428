/*
 * Drives one selectable dialog response bubble, and defines the colour scheme asset that tints it.
 * Init binds a choice and its ResponseMenu, picks a scheme, sizes the bubble to its text and
 * applies the normal look. ResponseMenuBubbles calls UpdateChoice every visible frame; it
 * re-checks whether the choice can be shown and, when that flips, swaps to the failure text and
 * re-tints. DoStateTransition maps the selection state, plus the said-before and locked flags,
 * onto one of the scheme's colour pairs and drives the arrow, the icons and the animator.
 * Submitting by key or by cursor hands the choice back to the ResponseMenu.
 */
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ObvoLin.DialogSystem
{
        /// <summary>
        /// Inherits selection handling from MySelectable and overrides the state transition, so
        /// colours come from a ResponseColorScheme rather than a plain tint; it reports cursor type
        /// 0.
        /// </summary>
        public class ResponseBubble : MySelectable
        {
                #region INSPECTOR_VAR
                /// <summary>
                /// Arrow graphic that points toward the speaker; it is shown only in the Selected
                /// state, and AdjustArrow places its tip.
                /// </summary>
                [SerializeField] private TalkingBubbleArrow _arrow = null;
                [SerializeField] private RectTransform _arrowTip = null;
                [SerializeField] private AnimationCurve _spikeCurve = null;
                /// <summary>
                /// Extra images that are enabled, and tinted like the background, only when the
                /// active scheme has ShowFailure set.
                /// </summary>
                [SerializeField] private Image[] _spikes = null;
                [SerializeField] private ResponseMenuBubbles _bubbleParent = null;
                [SerializeField] private RectTransform _container = null;
                [SerializeField] private Image _background = null;
                [SerializeField] private Animator _animator = null;
                #endregion

                /// <summary>
                /// The runtime choice bound by the last Init; it is null until Init runs, and the
                /// members that read it assume Init has already been called.
                /// </summary>
                public RuntimeDialogChoice choice => m_choice;

                public override int cursorType { get { return 0; } }

                private RuntimeDialogChoice m_choice;
                private ResponseMenu m_parent;

                /// <summary>
                /// Text area size clamped between MinSize and MaxSize, without Margin; bubbleSize
                /// below is the container size, which does include Margin.
                /// </summary>
                public Vector2 size { get; private set; }

                private ResponseColorScheme colorScheme { get { return _colorScheme; } }

                private FormattedText _formattedText;

                /// <summary>
                /// Bounds for the clamped text size in RefreshText; Margin is then added on both
                /// axes to get the container size.
                /// </summary>
                public Vector2 MinSize;
                public Vector2 MaxSize;

                public Vector2 Margin;

                [SerializeField] private TMP_Text m_Text = null;
                /// <summary>
                /// Fraction of the vector toward the subtitle centre at which AdjustArrow places
                /// the arrow tip.
                /// </summary>
                [SerializeField] private float _arrowLength = 0.75f;

                [SerializeField]
                private ResponseColorScheme _defaultColorScheme;
                /// <summary>
                /// Scheme in use; Awake sets it to the default, and Init replaces it with the
                /// choice's override when one is assigned.
                /// </summary>
                private ResponseColorScheme _colorScheme;

                [SerializeField] private Image _selectIcon = null;
                [SerializeField] private Image _lockedIcon = null;

                /// <summary>
                /// Outer size, including Margin; ResponseMenuBubbles uses it for horizontal arc
                /// placement and container width.
                /// </summary>
                public Vector2 bubbleSize { get { return _container.sizeDelta; } }

                public float RotationAdd;

                /// <summary>
                /// Position of this bubble's choice in the latest choice list; ResponseMenuBubbles
                /// sorts and orders siblings by it. persisted marks a bubble kept from the previous
                /// list, so its x position is not snapped.
                /// </summary>
                [System.NonSerialized] public int choiceIndex;
                [System.NonSerialized] public bool persisted = false;

                protected override void Awake()
                {
                        base.Awake();

                        // Sets the default scheme so that colorScheme is non-null before the first
                        // Init.
                        _colorScheme = _defaultColorScheme;
                }

                /// <summary>
                /// AddResponse calls this after parenting and activating the bubble; colours are
                /// reset to white so the first state transition starts from a known colour.
                /// </summary>
                public void Init(RuntimeDialogChoice d, ResponseMenu parent)
                {
                        m_choice = d;
                        m_parent = parent;

                        _arrow.color = _background.color = m_Text.color = Color.white;

                        // Gives the animator a random IdleOffset between 0 and 1, so each bubble
                        // gets its own value.
                        _animator.SetFloat("IdleOffset", Random.Range(0f, 1f));

                        // Uses the choice's override scheme when one is assigned, otherwise the
                        // default.
                        _colorScheme = d.Choice.OverrideColorScheme ? d.Choice.OverrideColorScheme : _defaultColorScheme;

                        for (int i = 0; i < _spikes.Length; i++)
                        {
                                _spikes[i].enabled = _colorScheme.ShowFailure;
                        }

                        _background.overrideSprite = _colorScheme.Background;

                        // RefreshText here reads m_isInteractable as left by the bubble's previous
                        // use (false on a fresh clone), so a branch-failure choice may briefly get
                        // its failure text until UpdateChoice below corrects it.
                        RefreshText();

                        rectTransform.anchoredPosition = Vector2.zero;

                        // Instant and discrete: the colours snap, and the Selected animator
                        // trigger is not fired.
                        DoStateTransition(SelectionState.Normal, true, true);

                        // Runs last, so its change check compares against the locked state that
                        // the text and colours above were built from.
                        UpdateChoice();
                }

                /// <summary>
                /// The failure text is used only when the choice is a branch failure and is not
                /// interactable; every other case shows dialogText.
                /// </summary>
                private void RefreshText()
                {
                        _formattedText = new FormattedText(m_isInteractable || !m_choice.Choice.BranchFailure ? m_choice.Choice.dialogText : m_choice.Choice.dialogTextFail);
                        m_Text.text = _formattedText.formattedText;
                        // Rebuilds the mesh now, so preferredWidth and preferredHeight describe
                        // the new text within this same frame.
                        m_Text.ForceMeshUpdate(true, true);
                        // Each axis is clamped on its own: with MinSize (100,40), MaxSize
                        // (500,200) and a preferred size of 620x30, size becomes (500,40).
                        size = new Vector2(Mathf.Clamp(m_Text.preferredWidth, MinSize.x, MaxSize.x), Mathf.Clamp(m_Text.preferredHeight, MinSize.y, MaxSize.y));

                        // Container size is size plus Margin; with a Margin of (40,20), the size
                        // above gives (540,60).
                        _container.sizeDelta = size + Margin;
                }


                /// <summary>
                /// Result of the last CanDisplay check; it starts false and only UpdateChoice
                /// changes it.
                /// </summary>
                private bool m_isInteractable;

                /// <summary>
                /// Does work only when CanDisplay flips, so the per-frame polling does not restart
                /// colour tweens every frame.
                /// </summary>
                public void UpdateChoice()
                {
                        bool _previous = m_isInteractable;
                        m_isInteractable = m_choice.Choice.CanDisplay(m_parent.currentConversationController);
                        if (m_isInteractable != _previous)
                        {
                                if (m_choice.Choice.BranchFailure)
                                {
                                        // Only branch-failure choices swap their text when the
                                        // lock changes, because RefreshText picks the failure text
                                        // only for them; the size is recomputed along with it.
                                        RefreshText();
                                }
                                // Re-applies the current state's colours with the new locked flag;
                                // it is discrete, so the Selected trigger does not replay.
                                DoStateTransition(currentSelectionState, false, true);
                        }
                }

                /// <summary>
                /// Colours are indexed by two flags: displayed (the choice was said before and is
                /// not marked to hide that) and locked (not interactable). Highlighted and Selected
                /// use the selected colour pairs, while Normal, Pressed and Disabled use the plain
                /// pairs.
                /// </summary>
                protected override void DoStateTransition(SelectionState state, bool instant, bool discrete = false)
                {
                        Color background;
                        Color text;

                        bool _displayed = m_choice.HasBeenSaid && !m_choice.Choice.HidePreviouslyDisplayed;
                        bool _locked = !m_isInteractable;

                        switch (state)
                        {
                                case SelectionState.Normal:
                                        background = colorScheme.GetBackground(_displayed, _locked);
                                        text = colorScheme.GetText(_displayed, _locked);
                                        break;
                                case SelectionState.Highlighted:
                                        background = colorScheme.GetSelectedBackground(_displayed, _locked);
                                        text = colorScheme.GetSelectedText(_displayed, _locked);
                                        break;
                                case SelectionState.Pressed:
                                        background = colorScheme.GetBackground(_displayed, _locked);
                                        text = colorScheme.GetText(_displayed, _locked);
                                        break;
                                case SelectionState.Selected:
                                        background = colorScheme.GetSelectedBackground(_displayed, _locked);
                                        text = colorScheme.GetSelectedText(_displayed, _locked);
                                        break;
                                case SelectionState.Disabled:
                                        background = colorScheme.GetBackground(_displayed, _locked);
                                        text = colorScheme.GetText(_displayed, _locked);
                                        break;
                                // Any other state falls back to black.
                                default:
                                        background = Color.black;
                                        text = Color.black;
                                        break;
                        }

                        // The background and the arrow share the background colour; each colour is
                        // scaled by the inherited colour multiplier, and instant is passed through
                        // to every tween.
                        StartColorTween(_background, background * m_Colors.colorMultiplier, instant);
                        StartColorTween(_arrow, background * m_Colors.colorMultiplier, instant);
                        StartColorTween(m_Text, text * m_Colors.colorMultiplier, instant);

                        // Spikes are tinted only when the scheme shows them; otherwise Init has
                        // already disabled them.
                        if (_colorScheme.ShowFailure)
                        {
                                for (int i = 0; i < _spikes.Length; i++)
                                {
                                        StartColorTween(_spikes[i], background * m_Colors.colorMultiplier, instant);
                                }
                        }

                        // The arrow and the select icon appear only in Selected, not in
                        // Highlighted.
                        _arrow.enabled = state == SelectionState.Selected;
                        _selectIcon.enabled = state == SelectionState.Selected;
                        // The lock icon shows for a non-interactable choice unless that choice is
                        // a branch failure, which shows its failure text instead; a null Choice
                        // counts as not a failure.
                        _lockedIcon.enabled = !m_isInteractable && (m_choice.Choice != null ? !m_choice.Choice.BranchFailure : true);

                        // The Selected trigger fires only on a non-discrete transition into
                        // Selected, so Init and UpdateChoice never fire it; HasSelection is set on
                        // every call.
                        if (state == SelectionState.Selected && !discrete)
                        {
                                _animator.SetTrigger("Selected");
                        }

                        _animator.SetBool("HasSelection", state == SelectionState.Selected);
                }

                /// <summary>
                /// responsePos is the container's anchored position; adding this bubble's anchored
                /// position puts the bubble in the same screen space as subtitlePos.Center.
                /// </summary>
                public void AdjustArrow(SubtitlePositionData subtitlePos, Vector2 responsePos)
                {
                        responsePos += rectTransform.anchoredPosition;
                        // Example: centre (0,0), bubble at (300,100) and arrow at local (-150,0)
                        // give (-300,-100)+(-150,0) = (-450,-100); with _arrowLength 0.75, the tip
                        // goes to local (-337.5,-75).
                        Vector2 _arrowPos = (subtitlePos.Center - responsePos) + (Vector2)rectTransform.InverseTransformPoint(_arrow.rectTransform.position);
                        _arrowTip.position = rectTransform.TransformPoint(_arrowPos * _arrowLength);

                        // The radius is reset to zero before the arrow redraws toward its new tip.
                        _arrow.SetRadius(0f);
                        _arrow.DoUpdate();
                }

                [SerializeField]
                private EventReference _submitSfx;

                /// <summary>
                /// Interactable choices submit, and branch-failure choices submit even while
                /// locked; a locked choice that is not a branch failure only refreshes its look.
                /// </summary>
                public override void OnSubmit(BaseEventData eventData)
                {
                        if (m_isInteractable || m_choice.Choice.BranchFailure)
                        {
                                // The menu closes and pools every bubble, this one included,
                                // before the choice reaches the conversation controller.
                                m_parent.ResponseSelected(m_choice.Choice);
                                RuntimeManager.PlayOneShot(_submitSfx);
                        }
                        else
                        {
                                DoStateTransition(currentSelectionState, false, true);
                        }
                }

                /// <summary>
                /// A cursor click handler takes over when one is set; otherwise the click acts as a
                /// submit with null event data, which OnSubmit never reads.
                /// </summary>
                public override CursorClickData CursorClicked()
                {
                        if (m_cursorClickHandler != null) return m_cursorClickHandler.CursorClicked(this);
                        else
                        {
                                OnSubmit(null);

                                return new CursorClickData
                                {
                                        interactionType = m_cursorEventType
                                };
                        }
                }

                public override void CursorOver()
                {
                        base.CursorOver();
                        // Hovering moves the selection group's current selection to this bubble.
                        m_selectionGroup.SetCurrentSelected(this, false);
                }
        }

        /// <summary>
        /// Asset holding background and text colours, each in a plain and a selected form, for
        /// every mix of the displayed and locked flags, plus the background sprite and the
        /// ShowFailure switch.
        /// </summary>
        [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/Response Color Scheme")]
        public class ResponseColorScheme : ScriptableObject
        {
                /// <summary>
                /// When set, ResponseBubble enables and tints its spike images.
                /// </summary>
                public bool ShowFailure;

                /// <summary>
                /// Assigned as the bubble background's overrideSprite in Init.
                /// </summary>
                public Sprite Background;
                public Sprite ResponseIcon;

                [Header("Normal")]
                public Color NormalBackground;
                public Color NormalText;
                public Color SelectedBackground;
                public Color SelectedText;

                [Header("Previously Displayed")]
                public Color PreviouslySelectedBackground;          // normal                  -> displayed,           normal
                public Color PreviouslySelectedText;
                public Color SelectedPreviouslySelectedBackground;  // highlighted             -> displayed,           selected
                public Color SelectedPreviouslySelectedText;

                [Header("Locked")]
                public Color LockedBackground;                      // normal                  -> locked,              normal
                public Color LockedText;
                public Color SelectedLockedBackground;              // highlighted             -> locked,              selected
                public Color SelectedLockedText;

                [Header("Locked Previously Selected")]
                public Color PrevSelLockedBackground;               // normal                  -> displayed, locked,   normal
                public Color PrevSelLockedText;
                public Color PrevSelSelectedLockedBackground;       // highlighted             -> displayed, locked    selected
                public Color PrevSelSelectedLockedText;

                /// <summary>
                /// Locked is tested first, so a locked choice that was also said before gets
                /// PrevSelLockedBackground; with neither flag set the result is NormalBackground.
                /// </summary>
                public Color GetBackground(bool displayed, bool locked)
                {
                        if (locked) return displayed ? PrevSelLockedBackground : LockedBackground;
                        else return displayed ? PreviouslySelectedBackground : NormalBackground;
                }

                public Color GetText(bool displayed, bool locked)
                {
                        if (locked) return displayed ? PrevSelLockedText : LockedText;
                        else return displayed ? PreviouslySelectedText : NormalText;
                }

                /// <summary>
                /// Selected counterpart of GetBackground, with the same precedence: locked first,
                /// then displayed.
                /// </summary>
                public Color GetSelectedBackground(bool displayed, bool locked)
                {
                        if (locked) return displayed ? PrevSelSelectedLockedBackground : SelectedLockedBackground;
                        else return displayed ? SelectedPreviouslySelectedBackground : SelectedBackground;
                }

                public Color GetSelectedText(bool displayed, bool locked)
                {
                        if (locked) return displayed ? PrevSelSelectedLockedText : SelectedLockedText;
                        else return displayed ? SelectedPreviouslySelectedText : SelectedText;
                }
        }
}
