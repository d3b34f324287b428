/*
 * Draws a UI ribbon along a quadratic Bezier curve from this graphic's origin toward a target
 * transform, stopping short of it by a radius. GetPoints turns the target's position into the
 * curve's end point and control point. RebuildMesh samples the curve into a strip of vertex pairs
 * and sends it straight to the CanvasRenderer, and OnDrawGizmosSelected traces the same curve in
 * the editor. In play mode the mesh changes only when an outside caller runs DoUpdate while the
 * target is marked as changed; in edit mode LateUpdate calls it every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ObvoLin.DialogSystem
{
    [RequireComponent(typeof(CanvasRenderer), typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class TalkingBubbleArrow : Graphic
    {   
        /// <summary>
        /// Number of samples along the curve; each sample adds two vertices, and each pair of
        /// neighbouring samples forms one quad.
        /// </summary>
        [SerializeField] int _sections = 40;
        /// <summary>
        /// Scales how far the control point bows sideways, as a fraction of the curve's length.
        /// </summary>
        [SerializeField, Range(0f, 1f)] float _midMulti = 0.5f;
        /// <summary>
        /// Half the ribbon's width: vertices sit this far on either side of the curve.
        /// </summary>
        [SerializeField] float _width = 1f;
 
        [SerializeField] RectTransform _target = default;
        [SerializeField] Sprite _sprite = default;
        /// <summary>
        /// Gap left between the curve's end and the target; the bubble sets it each frame from the
        /// actor's screen radius.
        /// </summary>
        [SerializeField] float _radius = 0f;

        Mesh _mesh;

        List<Vector3> _verts = new List<Vector3>();
        List<Vector2> _uvs = new List<Vector2>();
        List<int> _indices = new List<int>();

        protected override void OnEnable()
        {
            RebuildMesh();
            base.OnEnable();
        }

        private void LateUpdate()
        {
            if(!Application.isPlaying) { DoUpdate(); }
        }

        public void SetRadius(float r) { _radius = r; }

        public void DoUpdate()
        {
            if(enabled)
            {
                if(_target.hasChanged) RebuildMesh();
            }
        }

        private void RebuildMesh()
        {
            // With 40 sections there are 80 vertices, and ResizeLists builds 39 quads, which is
            // 234 indices.
            int numVerts = _sections * 2;
            int numTris = _sections * 6;

            //Create lists for the mesh if they don't exists
            if (_mesh == null) _mesh = new Mesh();
            //Resize the array size to minimize gc
            if (_verts.Count != numVerts || _indices.Count != numTris) ResizeLists(numVerts);
            Vector2 mid, end;
            //Get control points for the bezier curve
            GetPoints(out mid, out end);
            Vector2 prevPoint = Vector2.zero;
            for(int i=0; i<_sections; i++)
            {
                //Current and next point of the bezier curve
                float prog = i / (_sections - 1f);
                float nextProg = (i + 1f) / (_sections - 1f);
                //Index in the vertex buffer
                int index = i * 2;
                // Vertex pair i sits at the previous sample point, pushed along the normal of the
                // segment toward the next sample, so each pair lies across the curve's local
                // direction.
                Vector2 p = Geometry.BezierQuad(Vector2.zero, end, mid, nextProg);
                Vector2 p2 = p - prevPoint;
                Vector2 dir = new Vector2(p2.y, -p2.x).normalized;
                _verts[index] = prevPoint + dir * _width;
                _verts[index + 1] = prevPoint - dir * _width;

                // u runs from 0 to 1 along the curve and v is 0 on one edge and 1 on the other, so
                // the sprite stretches along the ribbon.
                _uvs[index] = new Vector2(prog, 0f);
                _uvs[index + 1] = new Vector2(prog, 1f);

                prevPoint = p;
            }

            _mesh.SetVertices(_verts);

            _mesh.SetIndices(_indices, MeshTopology.Triangles, 0, true, 0);
            _mesh.SetUVs(0, _uvs);

            // Material, sprite texture and tint go straight to the CanvasRenderer together with
            // the mesh.
            canvasRenderer.SetMesh(_mesh);
            canvasRenderer.materialCount = 1;
            canvasRenderer.SetMaterial(m_Material, _sprite.texture);
            canvasRenderer.SetColor(color);
        }
        private void ResizeLists(int numVerts)
        {
            _verts.Clear();
            for(int i=0; i<numVerts; i++) _verts.Add(Vector3.zero);
            _uvs.Clear();
            for(int i=0; i<numVerts; i++) _uvs.Add(Vector2.zero);
            _indices.Clear();
            // Each step joins pair i to pair i+1 with two triangles that share the edge from num+1
            // to num+2.
            for(int i=0; i<_sections-1; i++)
            {
                int num = i * 2;
                _indices.Add(num);
                _indices.Add(num + 1);
                _indices.Add(num + 2);

                _indices.Add(num + 2);
                _indices.Add(num + 1);
                _indices.Add(num + 3);
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(rectTransform.position, _target.position);
            // The circle's radius converts _radius through the target's transform scale.
            Vector2 r = _target.TransformPoint(new Vector2(_radius, 0f)) - _target.position;
            Gizmos.DrawWireSphere(_target.position, r.x);


            Vector2 mid, end;
            //Get control points for the bezier curve
            GetPoints(out mid, out end);
            Gizmos.color = Color.blue;
            Vector2 prevPoint = Vector2.zero;
            for(int i=0; i<_sections; i++)
            {
                //Current point of the bezier curve
                float prog = i / (_sections - 1f);
                Vector2 p = Geometry.BezierQuad(Vector2.zero, end, mid, prog);

                Gizmos.DrawLine(rectTransform.TransformPoint(prevPoint), rectTransform.TransformPoint(p));
                prevPoint = p;
            }
        }

        /// <summary>
        /// mid is the curve's control point and end its end point; Geometry.BezierQuad takes the
        /// end point before the control point.
        /// </summary>
        private void GetPoints(out Vector2 mid, out Vector2 end)
        {
            // Works in this graphic's local space, where the curve starts at the origin.
            Vector2 tip = rectTransform.InverseTransformPoint(_target.position);

            //Get the mid point
            bool invert = tip.x > 0f;
            // The perpendicular is mirrored by the sign of the tip's x, so a target straight to
            // the left or right makes the curve bow toward negative y in both cases.
            Vector2 right = new Vector2(tip.y, -tip.x).normalized;
            // Example: a tip of (100, 0) with _midMulti 0.5 gives a control point of (50, -50).
            Vector2 ctrlPoint = tip / 2f + (invert ? right : -right) * (tip.magnitude * _midMulti);

            // The end is pulled back from the tip by _radius along the control-to-tip direction;
            // continuing the example with _radius 20, the end is about (85.9, -14.1).
            end = tip - ((tip - ctrlPoint).normalized * _radius);
            invert = tip.x > 0f;
            right = new Vector2(end.y, -end.x).normalized;
            // The control point is then computed again from the shortened end, so the bow is
            // relative to the length actually drawn.
            mid = end / 2f + (invert ? right : -right) * (end.magnitude * _midMulti);
        }
    }
}
