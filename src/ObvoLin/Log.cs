/*
 * Logging and debug drawing helpers. The warning and error overloads format their message with
 * string.Format and pass it to Debug.LogWarning or Debug.LogError; the EditorOnly variants carry
 * the Conditional attribute, so calls to them, argument evaluation included, are removed from
 * builds without UNITY_EDITOR, while Warning and Error stay in every build. Bounds, Rect and Line
 * draw through Debug.DrawLine, which keeps lines for disappearTime seconds without depth testing.
 * The Gizmos-prefixed methods draw through Gizmos instead, setting Gizmos.color and leaving it set
 * for later gizmo draws.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ObvoLin
{
    public static class Log
    {
        [Conditional("UNITY_EDITOR")]
        public static void WarningEditorOnly(string message, object arg0)
        {
            // message uses composite format placeholders such as {0}; a placeholder index beyond
            // the supplied arguments makes string.Format throw a FormatException.
            Debug.LogWarning(string.Format(message, arg0));
        }
        [Conditional("UNITY_EDITOR")]
        public static void WarningEditorOnly(string message, object arg0, object arg1)
        {
            Debug.LogWarning(string.Format(message, arg0, arg1));
        }
        [Conditional("UNITY_EDITOR")]
        public static void WarningEditorOnly(string message, object arg0, object arg1, object arg2)
        {
            Debug.LogWarning(string.Format(message, arg0, arg1, arg2));
        }
        
        /// <summary>
        /// Not conditional, so these warnings also reach the log in player builds.
        /// </summary>
        public static void Warning(string message, object arg0)
        {
            Debug.LogWarning(string.Format(message, arg0));
        }
        public static void Warning(string message, object arg0, object arg1)
        {
            Debug.LogWarning(string.Format(message, arg0, arg1));
        }
        public static void Warning(string message, object arg0, object arg1, object arg2)
        {
            Debug.LogWarning(string.Format(message, arg0, arg1, arg2));
        }
        
        //Errors
        //==============
        [Conditional("UNITY_EDITOR")]
        public static void ErrorEditorOnly(string message, object arg0)
        {
            // Goes through Debug.LogError, so it shows as an error entry; the call site is dropped
            // outside the editor.
            Debug.LogError(string.Format(message, arg0));
        }
        [Conditional("UNITY_EDITOR")]
        public static void ErrorEditorOnly(string message, object arg0, object arg1)
        {
            Debug.LogError(string.Format(message, arg0, arg1));
        }
        [Conditional("UNITY_EDITOR")]
        public static void ErrorEditorOnly(string message, object arg0, object arg1, object arg2)
        {
            Debug.LogError(string.Format(message, arg0, arg1, arg2));
        }
        
        /// <summary>
        /// Like Warning, these overloads stay in every build.
        /// </summary>
        public static void Error(string message, object arg0)
        {
            Debug.LogError(string.Format(message, arg0));
        }
        public static void Error(string message, object arg0, object arg1)
        {
            Debug.LogError(string.Format(message, arg0, arg1));
        }
        public static void Error(string message, object arg0, object arg1, object arg2)
        {
            Debug.LogError(string.Format(message, arg0, arg1, arg2));
        }

        //Visualizers
        //==========================//
        // Visualizing using Debug.DrawLine
        // Only works in the editor.
        //==========================//
        
        /// <param name="min">Min position of the rectangle bounds.</param>
        /// <param name="max">Max position of the rectangle bounds.</param>
        [Conditional("UNITY_EDITOR")]
        public static void Bounds2(Vector3 min, Vector3 max, Color color, float disappearTime = 10f)
        {
        }
        
        [Conditional("UNITY_EDITOR")]
        public static void Bounds(Vector3 pos, Vector3 extents, Color color, float disappearTime = 10f)
        {
            // The final false turns off depth testing, so the outline shows through geometry;
            // extents.z is ignored, and the rectangle lies parallel to the xy plane at pos.z.
            Debug.DrawLine(pos + new Vector3(-extents.x, -extents.y), pos + new Vector3(-extents.x, extents.y), color, disappearTime, false);
            Debug.DrawLine(pos + new Vector3(-extents.x, extents.y), pos + new Vector3(extents.x, extents.y), color, disappearTime, false);
            Debug.DrawLine(pos + new Vector3(extents.x, extents.y), pos + new Vector3(extents.x, -extents.y), color, disappearTime, false);
            Debug.DrawLine(pos + new Vector3(extents.x, -extents.y), pos + new Vector3(-extents.x, -extents.y), color, disappearTime, false);
        }
        
        /// <param name="posOffset">Offset origin position.</param>
        [Conditional("UNITY_EDITOR")]
        public static void Rect(Vector3 posOffset, Rect rect, Color color, float disappearTime = 10f)
        {
            // rect.position is the rect's minimum corner, so the centre is the offset plus
            // position plus half the size. For a rect at (2,3) of size (4,6) and a zero offset,
            // center = (4,6,0) and extents = (2,3,0), so the outline spans x 2 to 6 and y 3 to 9.
            Vector3 center = posOffset + (Vector3)rect.position  + (Vector3)rect.size / 2;
            Vector3 extents = (Vector3)rect.size / 2;
            
            Debug.DrawLine(center + new Vector3(-extents.x, -extents.y), center + new Vector3(-extents.x, extents.y), color, disappearTime, false);
            Debug.DrawLine(center + new Vector3(-extents.x, extents.y), center + new Vector3(extents.x, extents.y), color, disappearTime, false);
            Debug.DrawLine(center + new Vector3(extents.x, extents.y), center + new Vector3(extents.x, -extents.y), color, disappearTime, false);
            Debug.DrawLine(center + new Vector3(extents.x, -extents.y), center + new Vector3(-extents.x, -extents.y), color, disappearTime, false);
        }
        
        [Conditional("UNITY_EDITOR")]
        public static void Line(Vector3 start, Vector3 end, Color color, float disappearTime = 10f)
        {
            // disappearTime is the duration in seconds, so the default keeps the line on screen
            // for 10 seconds.
            Debug.DrawLine(start, end, color, disappearTime, false);
        }
        
        [Conditional("UNITY_EDITOR")]
        public static void Point(Vector3 point, float size, Color color, float disappearTime = 10f)
        {
        }

        //==========================//
        //==========================//

        //Visualizers - using Gizmos
        //==========================//
        
        [Conditional("UNITY_EDITOR")]
        public static void GizmosBounds(Vector3 pos, Vector3 extents, Color color)
        {
            // Sets Gizmos.color without restoring it, so later gizmo draws in the same callback
            // use this colour too.
            Gizmos.color = color;
            Gizmos.DrawLine(pos + new Vector3(-extents.x, -extents.y), pos + new Vector3(-extents.x, extents.y));
            Gizmos.DrawLine(pos + new Vector3(-extents.x, extents.y), pos + new Vector3(extents.x, extents.y));
            Gizmos.DrawLine(pos + new Vector3(extents.x, extents.y), pos + new Vector3(extents.x, -extents.y));
            Gizmos.DrawLine(pos + new Vector3(extents.x, -extents.y), pos + new Vector3(-extents.x, -extents.y));
        }
        
        /// <param name="posOffset">Offset origin position.</param>
        [Conditional("UNITY_EDITOR")]
        public static void GizmosRect(Vector3 posOffset, Rect rect, Color color)
        {
            Gizmos.color = color;
            
            // Centre and extents come from the same derivation as in Rect above.
            Vector3 center = posOffset + (Vector3)rect.position  + (Vector3)rect.size / 2;
            Vector3 extents = (Vector3)rect.size / 2;
            
            Gizmos.DrawLine(center + new Vector3(-extents.x, -extents.y), center + new Vector3(-extents.x, extents.y));
            Gizmos.DrawLine(center + new Vector3(-extents.x, extents.y), center + new Vector3(extents.x, extents.y));
            Gizmos.DrawLine(center + new Vector3(extents.x, extents.y), center + new Vector3(extents.x, -extents.y));
            Gizmos.DrawLine(center + new Vector3(extents.x, -extents.y), center + new Vector3(-extents.x, -extents.y));
        }
        
        /// <summary>
        /// Point will be drawn as an "X" centered around the specified position.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void GizmosPoint(Vector3 point, float size, Color color)
        {
            Gizmos.color = color;
            // Each arm of the X reaches size along both x and y from point, so the cross covers a
            // square with sides of 2*size.
            Gizmos.DrawLine(point + new Vector3(size, size), point + new Vector3(-size, -size));
            Gizmos.DrawLine(point + new Vector3(-size, size), point + new Vector3(size, -size));
        }

        [Conditional("UNITY_EDITOR")]
        public static void GizmosLine(Vector3 start, Vector3 end, Color color)
        {
            // Like the other Gizmos visualizers here, this leaves Gizmos.color changed after the
            // call.
            Gizmos.color = color;
            Gizmos.DrawLine(start, end);
        }
        //==========================//
        //==========================//
    }
}
