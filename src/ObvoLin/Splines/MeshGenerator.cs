/*
 * Builds a flat ribbon mesh along a spline: each sample across the chosen range becomes a pair of
 * vertices on either side of the curve, and consecutive pairs are joined by two triangles.
 * GeneratePlaneMesh fixes the order: it writes the vertex and index counts into the settings,
 * sizes the arrays from them, fills positions, normals, UVs and optional colors, fills indices,
 * then replaces the mesh contents. Width and color combine the settings with the spline's own
 * values at each sample.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Splines;

namespace ObvoLin.Splines
{
    public static class MeshGenerator
    {
        public enum TextureMode { Stretch, Infinite }
        public enum RotationMode { Path, Local_Up }
        public enum UVMode { Normal, FlipY }
        public enum ColorMode { None, VertexColor }

        /// <summary>
        /// vertexCount and indexCount are outputs, overwritten on every GeneratePlaneMesh call.
        /// </summary>
        public class MeshSettings
        {
            public float width = 1f;
            public Vector2 range = new Vector2(0f, 1f);
            public int segments;
            public int vertexCount;
            public int indexCount;
            public RotationMode rotationMode = RotationMode.Path;
            public TextureMode texMode = TextureMode.Infinite;
            public UVMode uvMode = UVMode.Normal;
            public float texturePerUnit = 1f;
            public float UVStartOffset;
            public Vector3 localOffset;
            public float rotationOffset = 0f;
            public bool fadeEnds = false;
            public float fadeDistance = 1f;
            public ColorMode colorMode = ColorMode.None;
            public Color color = Color.white;
        }

        private struct VertexData
        {
            public Vector3[] positions;
            public Vector3[] normal;
            public Vector2[] texture;
            public Color[] colors;
            public int[] indices;
        }

        public static void GeneratePlaneMesh(PPSplineContainer spline, Mesh mesh, MeshSettings settings)
        {
            GetVertexAndIndexCountPlane(ref settings);
            VertexData data = new VertexData()
            {
                positions = new Vector3[settings.vertexCount],
                normal = new Vector3[settings.vertexCount],
                texture = new Vector2[settings.vertexCount],
                indices = new int[settings.indexCount],
                colors = settings.fadeEnds || settings.colorMode == ColorMode.VertexColor ? new Color[settings.vertexCount] : null,
            };

            GenerateVertexDataPlane(spline, ref data, ref settings);
            GenerateIndexDataPlane(spline, ref data, ref settings);

            // Clear comes first and triangles follow vertices because Unity checks indices against
            // the current vertex count; tangents come last as they depend on the normals and UVs.
            mesh.Clear();
            mesh.vertices = data.positions;
            mesh.normals = data.normal;
            mesh.uv = data.texture;
            mesh.triangles = data.indices;
            mesh.colors = settings.fadeEnds || settings.colorMode == ColorMode.VertexColor ? data.colors : null;
            mesh.RecalculateTangents();
        }

        private static void GetVertexAndIndexCountPlane(ref MeshSettings settings)
        {
            // For example, 4 segments give 10 vertices and 24 indices.
            settings.vertexCount = 2 + settings.segments * 2;
            settings.indexCount = settings.segments * 6;
        }

        private static void GenerateVertexDataPlane(PPSplineContainer spline, ref VertexData data, ref MeshSettings settings)
        {
            Vector2 range = settings.range;

            float segmentsF = settings.segments;
            float splineLength = spline.spline.GetLength();

            float startLength = range.x * splineLength;
            float endLength = range.y * splineLength;

            bool closedSpline = spline.spline.Closed && settings.texMode == TextureMode.Stretch;
            // A closed spline in Stretch mode skips the end pair because the last segment wraps to
            // pair zero; every other case samples it.
            int count = settings.segments + (closedSpline ? 0 : 1);

            for (int i = 0; i < count; i++)
            {
                // With range (0, 1) and 4 segments, t runs 0, 0.25, 0.5, 0.75, 1; closed splines
                // wrap ntime so 1 becomes 0, open ones clamp it. segments must be positive, as it
                // is the divisor.
                float t = math.lerp(range.x, range.y, i / segmentsF);
                float ntime = spline.spline.Closed? math.frac(t): math.clamp(t, 0f, 1f);

                float3 pos, forward, up;
                SplineUtility.Evaluate(spline.spline, ntime, out pos, out forward, out up);

                //HACK, the evaluate isnt working at the end of an open spline, so just recalc
                float dot = math.lengthsq(forward);
                // A zero or NaN tangent would normalize to NaN, so it is resampled a tiny step
                // inside [0, 1].
                if(dot == 0f || float.IsNaN(dot))
                {
                    forward = SplineUtility.EvaluateTangent(spline.spline, math.clamp(ntime + 0.0001f * (ntime < 1f ? 1f : -1f), 0f, 1f));
                }

                forward = math.normalize(forward);

                Vector3 pos3 = pos;
                Vector3 up3 = up;
                Vector3 forward3 = forward;

                float width = spline.EvaluateWidth(ntime);

                //Apply Rotation, about the path's own tangent
                up3 = Quaternion.AngleAxis(settings.rotationOffset, forward3) * up3;
                forward3 = Quaternion.AngleAxis(settings.rotationOffset, forward3) * forward3;

                //Calculate right
                Vector3 right;
                // Path lays the ribbon across the curve, Local_Up stands it along up; the
                // half-width is settings.width times the spline's width, so 2 and 1.5 put each
                // edge 1.5 units out.
                if (settings.rotationMode == RotationMode.Path)
                {
                    Vector3 normal = Vector3.Cross(up3, forward3);
                    right = normal.normalized * settings.width * width * 0.5f;
                }
                else //RotationMode.Local_Up
                {
                    right = up3.normalized * settings.width * width * 0.5f;
                }
                Vector3 localPos = pos3;

                //vertex data
                int ind = i * 2;
                // Pair i sits at 2i (offset by +right) and 2i+1 (offset by -right).
                data.positions[ind] = settings.localOffset + localPos + right;
                data.positions[ind + 1] = settings.localOffset + localPos - right;

                data.normal[ind] = data.normal[ind + 1] = up3.normalized;

                float uvY = 0f;
                // With a 20-unit spline and texturePerUnit 2, t = 0.5 gives 5, one repeat per 2
                // units; Stretch uses t directly.
                if (settings.texMode == TextureMode.Infinite) {
                    uvY = settings.UVStartOffset + t * (splineLength / settings.texturePerUnit);
                }
                else //TextureMode.Stretch
                {
                    uvY = settings.UVStartOffset + t;
                }
                // The along-path coordinate goes in U, the across one in V; FlipY swaps which edge
                // gets 0.
                data.texture[ind] = new Vector2(uvY, settings.uvMode == UVMode.Normal ? 0 : 1);
                data.texture[ind + 1] = new Vector2(uvY, settings.uvMode == UVMode.Normal ? 1 : 0);

                //colors
                if(settings.fadeEnds || settings.colorMode == ColorMode.VertexColor)
                {
                    float dist = splineLength * t;
                    float fade = 1f;
                    if(settings.fadeEnds)
                    {
                        // With length 10, range (0, 1) and fadeDistance 2, distances 1, 5 and 9
                        // give alphas 0.5, 1 and 0.5.
                        if (dist <= startLength + settings.fadeDistance)
                        {
                            fade = math.clamp((dist - startLength) / settings.fadeDistance, 0f, 1f);
                        }
                        else
                        {
                            fade = math.clamp((endLength - dist) / settings.fadeDistance, 0f, 1f);
                        }
                    }


                    // Without VertexColor the color is white, so only alpha varies.
                    Color c = settings.colorMode == ColorMode.VertexColor ? settings.color * spline.EvaluateColor(ntime) : Color.white;
                    c.a *= fade;

                    data.colors[ind] = c;
                    data.colors[ind + 1] = c;
                }
            }
        }

        private static void GenerateIndexDataPlane(PPSplineContainer spline, ref VertexData data, ref MeshSettings settings)
        {
            // Must match the vertex pass, which skipped the end pair under the same condition.
            bool closedSpline = spline.spline.Closed && settings.texMode == TextureMode.Stretch;

            for (int i = 0; i < settings.segments; i++)
            {
                int z = i * 6;
                // x - 2 is the near pair of this segment and y its far pair; y equals x except on
                // the closing segment, where it wraps to pair zero.
                int x = 2 + i * 2;
                int y = 2 + i * 2;

                //If we're closing the circle, we want to "wrap" around
                if (closedSpline && i == settings.segments-1)
                {
                    // Points the closing segment's far edge at the first vertex pair so the loop
                    // has no seam.
                    y = 0;
                }

                // Segment i gives triangles (2i+2, 2i, 2i+1) and (2i+3, 2i+2, 2i+1); on the
                // closing segment 2i+2 and 2i+3 become 0 and 1.
                data.indices[z] = y;
                data.indices[z + 1] = x - 2;
                data.indices[z + 2] = x - 1;

                data.indices[z + 3] = y + 1;
                data.indices[z + 4] = y;
                data.indices[z + 5] = x - 1;
            }
        }
    }
}
