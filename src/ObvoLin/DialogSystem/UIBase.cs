/*
 * Places dialogue UI inside a canvas rect whose sizeDelta is the screen size in UI units. World
 * points are projected through the game camera's viewport into that space. Positions describe box
 * centres with half-size extents. A static list of SubtitleBlocker circles is shared by every
 * UIBase. CacheBlockers must run after the camera moves and before any IntersectsBlocker call,
 * because those calls read the cached screen centre, radius and visibility.
 * TryGettingPositionInDirection alternates between testing _bounds and pushing a box past the
 * blocker it overlaps through GetBlockerOffset.
 */
using System.Collections.Generic;
using UnityEngine;
using MelvaTor;

namespace ObvoLin.DialogSystem
{
    public class UIBase : MonoBehaviour
    {
        /// <summary>
        /// Chooses which side of _bounds a check applies to. All is handled only by
        /// IsCrossingBounds; the directional ClampToBoundsExtents overload treats it as never
        /// crossing.
        /// </summary>
        public enum ClampDirection { Up, Down, Left, Right, All }

        // Objects that dialogue boxes should try not to overlap.
        protected static List<SubtitleBlocker> _blockers = new List<SubtitleBlocker>();

        [SerializeField] protected CanvasGroup _group = null; // Handles hiding all UI elements
        [SerializeField] RectTransform _rect;
        [SerializeField] protected RectTransform _bounds;
        [SerializeField] protected GameCameraReference _camera;
        [SerializeField] protected Camera _UICamera;

        public static void AddBlocker(SubtitleBlocker b) // Called by the subtitle blockers when they're awake
        {
            if (!Application.isPlaying) return; // Don't track in editor mode

            // Removing first keeps each blocker in the list at most once if it registers twice.
            _blockers.Remove(b);
            _blockers.Add(b);
        }

        public static void RemoveBlocker(SubtitleBlocker b) // Called by the subtitle blockers when they're destroyed
        {
            _blockers.Remove(b);
        }

        protected void CacheBlockers()
        {
            for (int i = 0; i < _blockers.Count; i++)
            {
                // Unclamped projection, so blockers off screen keep their true positions and can
                // be culled by isOnScreen below.
                _blockers[i].screenPosition = WorldToScreenPosition(_blockers[i].transform.position, false);
                // Screen radius is the x distance between the centre and a point one world radius
                // along world X. A blocker projected to x 960 whose offset point lands at 1056
                // gets a radius of 96.
                _blockers[i].screenRadius = (WorldToScreenPosition(_blockers[i].transform.position + new Vector3(_blockers[i].radius, 0), false) - _blockers[i].screenPosition).x;
                // Visible when the circle's bounding square overlaps the 0..width by 0..height
                // rect, so a circle partly off an edge still counts.
                _blockers[i].isOnScreen = _blockers[i].screenPosition.x + _blockers[i].screenRadius > 0 && _blockers[i].screenPosition.x - _blockers[i].screenRadius < _rect.sizeDelta.x && _blockers[i].screenPosition.y + _blockers[i].screenRadius > 0 && _blockers[i].screenPosition.y - _blockers[i].screenRadius < _rect.sizeDelta.y;
            }
        }

        /// <summary>
        /// Point test against the cached circles: returns the first visible blocker that contains
        /// p, with diff as p minus its centre. The out values are zeroed when nothing is hit.
        /// </summary>
        public bool IntersectsBlocker(Vector2 p, out Vector2 diff, out float radius)
        {
            for (int i = 0; i < _blockers.Count; i++)
            {
                if (!_blockers[i].isOnScreen) continue;

                diff = p - _blockers[i].screenPosition;
                radius = _blockers[i].screenRadius;

                if (diff.magnitude < _blockers[i].screenRadius) return true;
            }

            diff = Vector2.zero;
            radius = 0;
            return false;
        }

        /// <summary>
        /// Box and circle test: clamping the circle centre into the box gives the box point nearest
        /// to it, and the two overlap when that point is closer than r. For a box at (100,100) with
        /// extents (50,20) and a circle at (100,60) with r 40, the nearest point is (100,80), d is
        /// 400 &lt; 1600, and hitPos is (100,100).
        /// </summary>
        public bool IntersectsBlocker(Vector2 p, Vector2 extents, out Vector2 hitPos, out Vector2 circlePos, out float radius)  // p position, extents, 
        {
            for (int i = 0; i < _blockers.Count; i++)
            {
                if (!_blockers[i].isOnScreen) continue;

                Vector2 center = _blockers[i].screenPosition;
                float r = _blockers[i].screenRadius;

                float xd = Mathf.Clamp(center.x, p.x - extents.x, p.x + extents.x);
                float yd = Mathf.Clamp(center.y, p.y - extents.y, p.y + extents.y);

                float dx = center.x - xd;
                float dy = center.y - yd;

                float d = dx * dx + dy * dy;

                if (d < r * r)
                {
                    circlePos = _blockers[i].screenPosition;
                    radius = _blockers[i].screenRadius;

                    // Projects the nearest box point onto the circle edge. If the circle centre
                    // lies inside the box, the direction is zero and hitPos equals circlePos, a
                    // case GetBlockerOffset handles.
                    hitPos = circlePos + (new Vector2(xd, yd) - circlePos).normalized * radius;
                    return true;
                }
            }

            hitPos = circlePos = Vector2.zero;
            radius = 0;
            return false;
        }

        /// <summary>
        /// Same test as above with no output, for callers that only need a yes or no.
        /// </summary>
        public bool IntersectsBlocker(Vector2 p, Vector2 extents) // p position, extents, 
        {
            for (int i = 0; i < _blockers.Count; i++)
            {
                if (!_blockers[i].isOnScreen) continue;

                Vector2 center = _blockers[i].screenPosition;
                float r = _blockers[i].screenRadius;

                float xd = Mathf.Clamp(center.x, p.x - extents.x, p.x + extents.x);
                float yd = Mathf.Clamp(center.y, p.y - extents.y, p.y + extents.y);

                float dx = center.x - xd;
                float dy = center.y - yd;

                float d = dx * dx + dy * dy;

                if (d < r * r)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Makes at most 10 attempts. It returns false with newPos clamped as soon as clampToScreen
        /// is set and the box passes the clampDir side of _bounds. It returns true once the box
        /// overlaps no visible blocker. After 10 pushes it returns true with the last position,
        /// which may still overlap.
        /// </summary>
        public bool TryGettingPositionInDirection(Vector2 pos, Vector2 extents, Vector2 dir, ClampDirection clampDir, out Vector2 newPos, bool clampToScreen)
        {
            bool getPos = false;
            int c = 10;
            while (!getPos)
            {
                if (clampToScreen && ClampToBoundsExtents(pos, extents, clampDir, out newPos))
                {
                    getPos = true;
                    return false;
                }

                if (IntersectsBlocker(pos, extents, out Vector2 hit, out Vector2 circlePos, out float radius))
                {
                    // Each push feeds the new position back into pos, so the next attempt tests
                    // from where the box was moved.
                    newPos = pos = GetBlockerOffset(pos, extents, hit, circlePos, radius, dir, false, clampDir == ClampDirection.Left || clampDir == ClampDirection.Right);
                }
                else
                {
                    newPos = pos;
                    return true;
                }

                c--;
                if (c <= 0) break;
            }

            newPos = pos;
            return true;
        }

        /// <summary>
        /// Moves the box along corDir until it clears the circle plus a 10-unit margin. In the
        /// running example with corDir (0,1), the box at (100,100) with extents (50,20), and the
        /// circle at (100,60) with r 40, the result is (100,130), so the box's lower edge at 110
        /// meets the padded circle top at 60+50.
        /// </summary>
        Vector2 GetBlockerOffset(Vector2 pos, Vector2 extents, Vector2 hit, Vector2 circlePos, float radius, Vector2 corDir, bool clampToBounds, bool checkChange)
        {
            Vector2 dirToHit = hit - circlePos;
            // Unit direction from the circle centre to the hit point; radius is padded only after
            // this division.
            dirToHit /= radius;
            radius += 10;

            // A hit at the centre, where the box covered the circle centre, has no direction, so
            // the push direction is used instead.
            if (dirToHit.sqrMagnitude <= 0.01f)
            {
                dirToHit = corDir;
            }

            Vector2 corAbs = new Vector2(Mathf.Abs(corDir.x), Mathf.Abs(corDir.y));
            Vector2 corAbsFlip = new Vector2(Mathf.Abs(corDir.y), Mathf.Abs(corDir.x));

            // For an axis-aligned corDir, keeps pos on the cross axis and takes the circle centre
            // on the push axis. With corDir (0,1) this gives (pos.x, circlePos.y).
            Vector2 newCP = corAbsFlip * pos + circlePos * corAbs;

            dirToHit.x = Mathf.Abs(dirToHit.x);
            dirToHit.y = Mathf.Abs(dirToHit.y);

            dirToHit.x *= radius;
            dirToHit.y *= radius;

            // Starts from the circle centre on the push axis and adds the box half-size plus the
            // padded circle reach, all signed by corDir.
            Vector2 newPos = (newCP + extents * corDir + dirToHit * corDir);

            if (newPos == pos)
            {
                // Ensures the box always moves by at least the padded radius, so the caller's loop
                // cannot stall on an unchanged position.
                newPos += corDir * radius;
            }

            if (clampToBounds) newPos = ClampToBoundsExtents(newPos, extents);
            return newPos;
        }

        /// <summary>
        /// The bounds rect uses _bounds.anchoredPosition as its minimum corner and sizeDelta as its
        /// size. Only the chosen side is tested, and only that axis is clamped. It returns true
        /// when the box centre passes that side less the extents. All falls through and returns
        /// false unchanged.
        /// </summary>
        public bool ClampToBoundsExtents(Vector2 pos, Vector2 extents, ClampDirection dir, out Vector2 newPos)
        {
            Rect b = new Rect(_bounds.anchoredPosition, _bounds.sizeDelta);
            switch (dir)
            {
                case ClampDirection.Up:
                    if (pos.y > b.y + b.height - extents.y)
                    {
                        pos.y = Mathf.Clamp(pos.y, b.y + extents.y, b.y + b.height - extents.y);
                        newPos = pos;
                        return true;
                    } break;
                case ClampDirection.Down:
                    if (pos.y < b.y + extents.y)
                    {
                        pos.y = Mathf.Clamp(pos.y, b.y + extents.y, b.y + b.height - extents.y);
                        newPos = pos;
                        return true;
                    } break;
                case ClampDirection.Left:
                    if (pos.x < b.x + extents.x)
                    {
                        pos.x = Mathf.Clamp(pos.x, b.x + extents.x, b.x + b.width - extents.x);
                        newPos = pos;
                        return true;
                    } break;
                case ClampDirection.Right:
                    if (pos.x > b.x + b.width - extents.x)
                    {
                        pos.x = Mathf.Clamp(pos.x, b.x + extents.x, b.x + b.width - extents.x);
                        newPos = pos;
                        return true;
                    } break;
            }

            newPos = pos;
            return false;
        }

        /// <summary>
        /// Clamps both axes unconditionally so the whole box lies inside _bounds.
        /// </summary>
        public Vector2 ClampToBoundsExtents(Vector2 pos, Vector2 extents)
        {
            Rect b = new Rect(_bounds.anchoredPosition, _bounds.sizeDelta);

            pos.x = Mathf.Clamp(pos.x, b.x + extents.x, b.x + b.width - extents.x);
            pos.y = Mathf.Clamp(pos.y, b.y + extents.y, b.y + b.height - extents.y);
            return pos;
        }

        /// <summary>
        /// Clamps both axes only when the box pokes out of any side, and reports whether it did.
        /// </summary>
        public bool ClampToBoundsExtents(Vector2 pos, Vector2 extents, out Vector2 newPos)
        {
            Rect b = new Rect(_bounds.anchoredPosition, _bounds.sizeDelta);

            if (pos.x < b.x + extents.x || pos.x > b.x + b.width - extents.x || pos.y < b.y + extents.y || pos.y > b.y + b.height - extents.y)
            {
                pos.x = Mathf.Clamp(pos.x, b.x + extents.x, b.x + b.width - extents.x);
                pos.y = Mathf.Clamp(pos.y, b.y + extents.y, b.y + b.height - extents.y);
                newPos = pos;
                return true;
            }
            else
            {
                newPos = pos;
                return false;
            }
        }

        public bool IsCrossingBounds(Vector2 pos, Vector2 extents, Rect bounds)
        {
            // Strict comparisons, so a box exactly touching an edge does not count as crossing.
            return pos.x - extents.x < bounds.x || pos.x + extents.x > bounds.x + bounds.width || pos.y - extents.y < bounds.y || pos.y + extents.y > bounds.y + bounds.height;
        }

        /// <summary>
        /// Tests only the chosen side of the given rect; All tests every side.
        /// </summary>
        public bool IsCrossingBounds(Vector2 pos, Vector2 extents, Rect bounds, ClampDirection clampDirection)
        {
            switch (clampDirection)
            {
                case ClampDirection.All:
                    return IsCrossingBounds(pos, extents, bounds);
                case ClampDirection.Up:
                    return pos.y + extents.y > bounds.y + bounds.height;
                case ClampDirection.Down:
                    return pos.y - extents.y < bounds.y;
                case ClampDirection.Left:
                    return pos.x - extents.x < bounds.x;
                case ClampDirection.Right:
                    return pos.x + extents.x > bounds.x + bounds.width;
                default:
                    break;

            }

            return false;
        }

        /// <summary>
        /// Same check against the _bounds rect built as in ClampToBoundsExtents.
        /// </summary>
        public bool IsCrossingBounds(Vector2 pos, Vector2 extents, ClampDirection clampDirection)
        {
            var b = new Rect(_bounds.anchoredPosition, _bounds.sizeDelta);
            switch (clampDirection)
            {
                case ClampDirection.All:
                    return IsCrossingBounds(pos, extents, b);
                case ClampDirection.Up:
                    return pos.y + extents.y > b.y + b.height;
                case ClampDirection.Down:
                    return pos.y - extents.y < b.y;
                case ClampDirection.Left:
                    return pos.x - extents.x < b.x;
                case ClampDirection.Right:
                    return pos.x + extents.x > b.x + b.width;
                default:
                    break;

            }

            return false;
        }

        /// <summary>
        /// Takes the full box size, not extents, and clamps against the canvas rect from 0 to
        /// sizeDelta. A 200x100 box on 1920x1080 keeps its centre within x 100..1820 and y
        /// 50..1030.
        /// </summary>
        public Vector2 ClampToScreen(Vector2 pos, Vector2 size)
        {
            pos.y = Mathf.Clamp(pos.y, size.y / 2, _rect.sizeDelta.y - size.y / 2);
            pos.x = Mathf.Clamp(pos.x, size.x / 2, _rect.sizeDelta.x - size.x / 2);
            return pos;
        }

        public Vector2 WorldToScreenPosition(Vector3 world, bool clamp = true) => ViewportToScreenPosition(_camera.camera.activeCamera.WorldToViewportPoint(world), clamp);

        // Convert a Viewport position to ui screen space
        public Vector2 ViewportToScreenPosition(Vector3 p, bool clamp = true)
        {
            if (clamp)
            {
                p.x = Mathf.Clamp01(p.x);
                p.y = Mathf.Clamp01(p.y);
            }

            // Scales viewport 0..1 by the canvas size componentwise and drops z. Viewport
            // (0.25,0.5) on 1920x1080 becomes (480,540).
            return (Vector2)p * _rect.sizeDelta;
        }

        /// <summary>
        /// Reverses the scaling into viewport space for the UI camera. It then sets z to the canvas
        /// rect's world z, so the returned point lies in the canvas plane rather than at the
        /// camera's near plane.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector2 pos)
        {
            pos = pos / _rect.sizeDelta;
            Vector3 world = _UICamera.ViewportToWorldPoint(pos);
            world.z = _rect.position.z;
            return world;
        }
    }
}
