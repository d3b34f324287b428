/*
 * Exercises navigation and submission in UI selection groups, the colour tweens of selectables, a
 * sprite graphic's tinted cross-fade, and an expandable vertical layout. Groups and toggles are
 * built with their objects inactive, so group settings and the private group link are in place
 * before enabling. Input comes either from Rewired player axes and buttons advanced by host steps,
 * or from direct calls to OnMove, Submit and Cancel. Toggles are stacked 40 units apart down the y
 * axis, which the nearest-neighbour moves depend on.
 */
using ObvoLin.UI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SelectionTests : HostTest
    {
        /// <summary>
        /// Creates a group with AlwaysUpdate on, the four named UI actions, and fresh selection and
        /// hover events.
        /// </summary>
        private static UISelectionGroup MakeGroup()
        {
            var go = new GameObject("group");
            go.SetActive(false);
            var group = go.AddComponent<UISelectionGroup>();
            group.AlwaysUpdate = true;
            group.NavigateHorizontal = "UIHorizontal";
            group.NavigateVertical = "UIVertical";
            group.SumbitAction = "UISubmit";
            group.CancelAction = "UICancel";
            group.SelectionChanged = new UnityEvent<MySelectable, MySelectable>();
            group.HoverChanged = new UnityEvent<ICursorSelectable, ICursorSelectable>();
            go.SetActive(true);
            return group;
        }

        /// <summary>A dropdown entry at height y, with its label and checkmark, joined to the group.</summary>
        private static MyDropdownToggle MakeToggle(UISelectionGroup group, float y)
        {
            // Label and checkmark are made on their own objects, not parented to the toggle. The
            // checkmark also serves as the toggle's graphic.
            var go = new GameObject("toggle", typeof(RectTransform));
            go.SetActive(false);
            go.transform.position = new Vector3(0, y, 0);
            var toggle = go.AddComponent<MyDropdownToggle>();
            toggle.Text = new GameObject("label", typeof(RectTransform)).AddComponent<TMP_Text>();
            toggle.Checkmark = new GameObject("check", typeof(RectTransform)).AddComponent<Image>();
            toggle.graphic = toggle.Checkmark;
            // Joins the group through the private field while the object is still inactive.
            Host.SetField(toggle, "m_selectionGroup", group);
            go.SetActive(true);
            return toggle;
        }

        [Fact]
        public void KeysMoveThroughTheGroupAndSubmitFlipsTheSelectedToggle()
        {
            // Registers the same four action names the group was configured with.
            ReInput.SetActions("UIHorizontal", "UIVertical", "UISubmit", "UICancel");
            Player player = ReInput.players.GetPlayer(0);
            var group = MakeGroup();
            var items = new[] { MakeToggle(group, 0), MakeToggle(group, -40), MakeToggle(group, -80) };
            var colors = ColorBlock.defaultColorBlock;
            // Selection starts on the top toggle at y = 0.
            group.SetCurrentSelected(items[0], true);
            Host.Step(0.1f);

            // Axis 1 is held at -1, and two steps pass before the selection is expected one toggle
            // lower.
            player.SetAxis(1, -1f);
            Host.Step(0.1f);
            Host.Step(0.1f);
            Assert.Same(items[1], group.currentSelected);
            // The newly selected toggle's label takes the highlighted colour, while the previous
            // toggle's checkmark falls back to the normal colour.
            Assert.Equal(colors.highlightedColor, items[1].Text.color);
            Assert.Equal(colors.normalColor, items[0].Checkmark.color);

            player.SetAxis(1, 0f);
            // Button 2 is held for a single step and then released.
            player.SetButton(2, true);
            Host.Step(0.1f);
            player.SetButton(2, false);
            // Submit turns the selected toggle on and the previous one off, enabling and disabling
            // their checkmarks to match.
            Assert.True(items[1].isOn);
            Assert.True(items[1].Checkmark.enabled);
            Assert.False(items[0].isOn);
            Assert.False(items[0].Checkmark.enabled);
        }

        [Fact]
        public void MovesSkipDisabledNeighboursFollowLinksAndCancelIsLeftToTheOwner()
        {
            var group = MakeGroup();
            var items = new[] { MakeToggle(group, 0), MakeToggle(group, -40), MakeToggle(group, -80) };
            // The middle toggle at y = -40 is made non-interactable.
            items[1].interactable = false;
            // The event data has no EventSystem, and OnMove only needs its direction here.
            var down = new AxisEventData(null) { moveDir = MoveDirection.Down };
            var right = new AxisEventData(null) { moveDir = MoveDirection.Right };
            group.SetCurrentSelected(items[0], true);

            // Nearest below, past the disabled one; nothing lies to the right.
            Assert.True(items[0].OnMove(down, group.selectables));
            Assert.Same(items[2], group.currentSelected);
            Assert.False(items[2].OnMove(right, group.selectables));
            // Cancel returns false and leaves the selection as it was, so reacting to cancel is up
            // to whoever owns the group.
            Assert.False(group.Cancel());
            Assert.Same(items[2], group.currentSelected);

            // A linked ring wraps around and also skips the disabled one; a forced-off toggle does not flip.
            items[2].SetSelectableDown(items[1]);
            items[1].SetSelectableDown(items[0]);
            Assert.True(items[2].OnMove(down, group.selectables));
            Assert.Same(items[0], group.currentSelected);
            // forceDisabled stops Submit from flipping the toggle, but its label keeps the
            // highlighted colour of the selected item.
            items[0].forceDisabled = true;
            group.Submit();
            Assert.False(items[0].isOn);
            Assert.Equal(ColorBlock.defaultColorBlock.highlightedColor, items[0].Text.color);
        }

        [Fact]
        public void SpriteGroupSlidesTheHighlightToTheNavigatedSprite()
        {
            var go = new GameObject("sprite group");
            go.SetActive(false);
            // A sprite group with highlight updates on and a plain transform to move as the
            // highlight.
            var group = go.AddComponent<UISelectionGroupSprite>();
            group.AlwaysUpdate = true;
            group.UpdateHighlight = true;
            group.SelectionHighlight = new GameObject("highlight").transform;
            group.SelectionChanged = new UnityEvent<MySelectableSprite, MySelectableSprite>();
            go.SetActive(true);
            var sprites = new MySelectableSprite[2];
            for (int i = 0; i < 2; i++)
            {
                var item = new GameObject("sprite");
                item.SetActive(false);
                // Places the two sprites at y = 2 and y = -2, from 2 - 4 * i.
                item.transform.position = new Vector3(0, 2 - 4 * i, 0);
                sprites[i] = item.AddComponent<MySelectableSprite>();
                Host.SetField(sprites[i], "m_selectionGroup", group);
                item.SetActive(true);
            }
            group.SetCurrentSelected(sprites[0], true);

            // After one step the lower sprite is selected and the highlight sits at the origin,
            // halfway between the sprites. After the next step it reaches the lower sprite at (0,
            // -2, 0).
            ReInput.players.GetPlayer(0).SetAxis(3, -1f);
            Host.Step(0.05f);
            Assert.Same(sprites[1], group.currentSelected);
            Assert.Equal(Vector3.zero, group.SelectionHighlight.position);
            Host.Step(0.05f);
            Assert.Equal(new Vector3(0, -2, 0), group.SelectionHighlight.position);
        }

        [Fact]
        public void SelectAndHoverTweenTheTargetGraphicToTheStateColour()
        {
            var group = MakeGroup();
            var go = new GameObject("button", typeof(RectTransform));
            var image = go.AddComponent<Image>();
            // The button is not linked through the group's private field, yet selecting it through
            // the group below still tweens its colour.
            var button = go.AddComponent<MySelectable>();
            var colors = ColorBlock.defaultColorBlock;
            // Uses a custom highlight colour so the hover result differs from the default.
            colors.highlightedColor = new Color(1f, 1f, 0.5f, 1f);
            Host.SetField(button, "m_Colors", colors);

            ((ICursorSelectable)button).CursorOver();
            Host.Run(0.2f, 0.05f);
            Assert.Equal(colors.highlightedColor, image.canvasRenderer.GetColor());

            group.SetCurrentSelected(button, false);
            // Selecting does not set the colour at once; it only arrives after further steps.
            Assert.NotEqual(colors.selectedColor, image.canvasRenderer.GetColor());
            Host.Run(0.2f, 0.05f);
            Assert.Equal(colors.selectedColor, image.canvasRenderer.GetColor());

            // Losing interactability fades to the disabled colour even while the button is
            // selected.
            button.interactable = false;
            Host.Run(0.2f, 0.05f);
            Assert.Equal(colors.disabledColor, image.canvasRenderer.GetColor());
        }

        [Fact]
        public void SpriteGraphicFadesToTheTargetTintedOnce()
        {
            var go = new GameObject("icon");
            var sprite = go.AddComponent<SpriteGraphic>();
            // The tint multiplies the faded-to colour exactly once: grey 0.5 gives (0.5, 0.25,
            // 0.25).
            var tint = new Color(1f, 0.5f, 0.5f, 1f);
            Host.SetField(sprite, "_spriteRenderer", go.GetComponent<SpriteRenderer>());
            Host.SetField(sprite, "_color", tint);

            sprite.CrossFadeColor(new Color(0.5f, 0.5f, 0.5f, 1f), 0.2f, true, true);
            Host.Run(0.3f, 0.05f);
            Assert.Equal(new Color(0.5f, 0.25f, 0.25f, 1f), sprite.spriteRenderer.color);

            // Fading back to white, one 0.05 step is expected halfway: red 0.5 + (1 - 0.5) / 2 =
            // 0.75, green and blue 0.25 + (0.5 - 0.25) / 2 = 0.375. The fade ends at white times
            // the tint, which is the tint itself.
            sprite.CrossFadeColor(Color.white, 0.2f, true, true);
            Host.Step(0.05f);
            Assert.Equal(new Color(0.75f, 0.375f, 0.375f, 1f), sprite.spriteRenderer.color);
            Host.Run(0.3f, 0.05f);
            Assert.Equal(tint, sprite.spriteRenderer.color);
        }

        [Fact]
        public void ExpandableLayoutStacksChildrenAndGrowsToHoldThem()
        {
            var go = new GameObject("list", typeof(RectTransform));
            go.SetActive(false);
            // Rows of height 30, 50 and 20 with spacing 10 and padding 5 give a total height of 5
            // + 30 + 10 + 50 + 10 + 20 + 5 = 130.
            var heights = new[] { 30f, 50f, 20f };
            var children = new RectTransform[3];
            for (int i = 0; i < 3; i++)
            {
                children[i] = (RectTransform)new GameObject("row", typeof(RectTransform)).transform;
                children[i].SetParent(go.transform, false);
                children[i].sizeDelta = new Vector2(80, heights[i]);
            }
            // The layout is added after the children exist, with child height control off so the
            // rows keep their own heights.
            var layout = go.AddComponent<ExpandableVerticalLayoutGroup>();
            Host.SetField(layout, "m_ChildControlHeight", false);
            Host.SetField(layout, "m_Spacing", 10f);
            layout.padding = new RectOffset { top = 5, bottom = 5 };
            go.SetActive(true);
            Host.Step(0.02f);

            var rect = (RectTransform)go.transform;
            Assert.Equal(130f, rect.sizeDelta.y);
            // Row centres are measured from the list's centre, whose top edge is at 65. Row 0
            // spans 60 to 30, giving 45; row 1 spans 20 to -30, giving -5; row 2 spans -40 to -60,
            // giving -50.
            Assert.Equal(new[] { 45f, -5f, -50f }, new[] { children[0].anchoredPosition.y, children[1].anchoredPosition.y, children[2].anchoredPosition.y });
            // The first row is widened from its set 80 to 100.
            Assert.Equal(100f, children[0].sizeDelta.x);
        }
    }
}
