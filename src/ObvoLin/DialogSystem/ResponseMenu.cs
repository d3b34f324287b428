/*
 * Shows and hides the dialog response menu and routes a picked choice back to the conversation.
 * DisplayResponses keeps the controller and branch ID and fills one of two ResponseMenuBubbles
 * containers, chosen by the display data. ResponseSelected closes the menu, then calls the kept
 * controller, then informs each registered listener. DoUpdate is not a Unity message and has to be
 * called each frame from outside, while LateUpdate forwards to the current container for
 * positioning. Skip state is only a flag, set by DisplaySkips and cleared by HideSkips, which
 * tells listeners when a skip happened.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ObvoLin.DialogSystem
{
        public class ResponseMenu : UIBase
        {
                #region INSPECTOR_VAR
                [SerializeField] private UISelectionGroup m_selectionGroup = null;
                [SerializeField] private ResponseMenuBubbles _defaultResponseContainer = null;
                [SerializeField] private ResponseMenuBubbles _toPointResponseContainer = null;
                [SerializeField] private RectTransform _container = null;
                #endregion

                /// <summary>
                /// Container currently in use; Start sets it, and DisplayResponses switches it.
                /// </summary>
                private ResponseMenuBubbles _currentResponseContainer;

                private ConversationController _controller;
                /// <summary>
                /// Branch ID from the last DisplayResponses, handed back to the controller together
                /// with the chosen choice.
                /// </summary>
                private int m_branchID;
                private bool _isResponsesVisible = false;
                private bool _isVisible = false;
                private bool m_isSkipVisible = false;

                public bool isSkipVisible => this.m_isSkipVisible;
                public bool isResponsesVisible => this._isResponsesVisible;

                public ConversationController currentConversationController => _controller;

                private List<IResponseMenuListener> _listeners = new List<IResponseMenuListener>();

                public void AddListener(IResponseMenuListener l)
                {
                        // Removing first keeps a listener from being added twice, and moves a
                        // re-added listener to the end of the call order.
                        _listeners.Remove(l);
                        _listeners.Add(l);
                }
                public void RemoveListener(IResponseMenuListener l)
                {
                        _listeners.Remove(l);
                }

                void Start()
                {
                        _currentResponseContainer = _defaultResponseContainer;
                        SetResponsesVisible(false);
                        SetVisible(true);
                        // skipped is false, so listeners are not told about a skip at startup.
                        HideSkips(false, SkipType.Fast);
                        DialogSystemInternal.RegisterResponseMenu(this);
                }

                private void SetResponsesVisible(bool v)
                {
                        if (_currentResponseContainer)
                        {
                                _currentResponseContainer.SetVisible(v);
                        }

                        _isResponsesVisible = v;

                        // Hiding hides both containers, not just the current one.
                        if (!v)
                        {
                                _defaultResponseContainer.SetVisible(false);
                                _toPointResponseContainer.SetVisible(false);
                        }
                }

                public void SetVisible(bool v)
                {
                        // Shows or hides the whole menu through _group's alpha alone.
                        _group.alpha = v ? 1 : 0;
                        _isVisible = v;
                }

                private void SetSkipVisible(bool v)
                {
                        m_isSkipVisible = v;
                }

                public void DoUpdate()
                {
                        // The selection group is updated only while responses are shown.
                        if (_isResponsesVisible)
                        {
                                m_selectionGroup.DoUpdate();
                                UpdateScroll();
                        }

                        if (m_isSkipVisible)
                        {
                        }
                }

                void LateUpdate()
                {
                        // Runs every frame; the container itself returns early while it is hidden.
                        _currentResponseContainer.DoLateLateUpdate();
                }


                private void ResetScroll()
                {
                        _currentResponseContainer.ResetScroll();
                }


                private void UpdateScroll()
                {
                        _currentResponseContainer.UpdateScroll();
                }

                public void DisplaySkips(List<DialogSkipData> data)
                {
                        for (int i = 0; i < data.Count; i++)
                        {
                        }

                        // Skips count as visible whenever the list is non-empty.
                        SetSkipVisible(data.Count > 0);
                }

                public void HideSkips(bool skipped, SkipType t)
                {
                        if (skipped)
                        {
                                // Listeners hear about a skip only when skipped is true.
                                for (int i = 0; i < _listeners.Count; i++)
                                {
                                        _listeners[i].DialogSkipped(t);
                                }
                        }

                        SetSkipVisible(false);
                }

                /// <summary>
                /// The container is chosen before anything else, so ResetScroll and BuildResponses
                /// act on the right one; a switch of container while shown hides the old one, and
                /// the new one is shown afresh.
                /// </summary>
                public void DisplayResponses(List<RuntimeDialogChoice> choices, ConversationController controller, int branchID, ChoiceDisplayData data)
                {
                        ResponseMenuBubbles container = data.IsToPoint ? _toPointResponseContainer : _defaultResponseContainer;
                        if (container != _currentResponseContainer) SetResponsesVisible(false);
                        _currentResponseContainer = container;

                        m_branchID = branchID;
                        _controller = controller;

                        if (!_isResponsesVisible) ResetScroll();

                        // The old visibility is passed as wasVisible, so a menu already on screen
                        // keeps and eases its bubbles, while a freshly shown one snaps them into
                        // place.
                        _currentResponseContainer.BuildResponses(choices, _isResponsesVisible, data);
                        _currentResponseContainer.SetVisible(true);
                        SetResponsesVisible(true);
                }

                /// <summary>
                /// Clears the controller and the selection, hides the menu, and returns every
                /// bubble of both containers to their pools.
                /// </summary>
                public void Close()
                {
                        _controller = null;

                        m_selectionGroup.SetCurrentSelected(null, true);

                        SetResponsesVisible(false);

                        _defaultResponseContainer.CleanUpAll();
                        _toPointResponseContainer.CleanUpAll();
                }

                public void ResponseSelected(DialogChoice c)
                {
                        // The controller is copied first because Close sets _controller to null.
                        ConversationController _controllerlocal = _controller;
                        Close();
                        _controllerlocal.OnChoiceSelected(c, m_branchID);

                        // Listeners are told only after the controller has handled the choice.
                        for (int j = 0; j < _listeners.Count; j++)
                        {
                                _listeners[j].ResponseSelected(c);
                        }
                }
        }
}
