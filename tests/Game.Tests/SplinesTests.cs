/*
 * Builds spline paths in code and checks distance and position queries and named points. It also
 * checks the ribbon mesh MeshGenerator lays along a path, including width, colour, UV, roll and
 * closed-loop triangle order. Expected vertices are in the path's local space, so the path's y
 * offset of 5 does not appear in them.
 */
using System.Collections.Generic;
using ObvoLin.Splines;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Splines;
using Xunit;

namespace Game.Tests
{
    public class SplinesTests : HostTest
    {
        /// <summary>
        /// A straight path from (0,0,0) to (10,0,0) in local space, moved to y = 5, with tangents
        /// that make the curve advance evenly.
        /// </summary>
        static PPSplineContainer CreatePath()
        {
            var go = new GameObject("path");
            go.transform.position = new Vector3(0, 5, 0);
            var path = go.AddComponent<PPSplineContainer>();
            // Tangents of 10/3 put the control points at 0, 10/3, 20/3 and 10 on x. These are
            // evenly spaced, so the cubic is linear: t = 0.25 lands at x = 2.5, and t is
            // proportional to distance.
            var tangent = new float3(10f / 3f, 0, 0);
            path.Spline = new Spline(new[]
            {
                new BezierKnot(float3.zero, -tangent, tangent, quaternion.identity),
                new BezierKnot(new float3(10, 0, 0), -tangent, tangent, quaternion.identity),
            });
            return path;
        }

        [Fact]
        public void PathGivesDistancesPositionsAndNamedPoints()
        {
            PPSplineContainer path = CreatePath();
            var points = new NamedPointsData();
            Host.SetField(points, "_points", new List<NamedPointsData.NamedPoint> { new NamedPointsData.NamedPoint { Name = "Talk", Position = 0.4f } });
            Host.SetField(path, "_namedPoints", points);

            // Half of the 10-unit length is 5.
            Assert.Equal(5f, path.GetDistanceAlongPath(0.5f), 3);
            Assert.Equal(2.5f, path.Evaluate(0.25f).x, 3);
            // Evaluate returns world positions, hence y = 5 from the object's position.
            Assert.Equal(5f, path.Evaluate(0.25f).y, 3);
            Assert.Equal(7.5f, path.EvaluateAtDistance(7.5f).x, 3);
            // A distance past the 10-unit length is expected to stop at the end point.
            Assert.Equal(10f, path.EvaluateAtDistance(12f).x, 3);
            Assert.Equal(0.4f, path.namedPointsData.GetNormalizedPercentage("Talk", false));
            // With true the lookup ignores case. With false the mismatched case is not found and
            // -1 is returned.
            Assert.Equal(0.4f, path.namedPointsData.GetNormalizedPercentage("talk", true));
            Assert.Equal(-1f, path.namedPointsData.GetNormalizedPercentage("talk", false));
        }

        [Fact]
        public void MeshGeneratorBuildsARibbonAlongThePath()
        {
            PPSplineContainer path = CreatePath();
            // The width curve runs from 1 to 2, and the colours from red to blue, over the path.
            Host.SetField(path, "_width", AnimationCurve.Linear(0, 1, 1, 2));
            Host.SetField(path, "_colors", new List<PPSplineContainer.ColorKey> { new PPSplineContainer.ColorKey { Time = 0, Color = Color.red }, new PPSplineContainer.ColorKey { Time = 1, Color = Color.blue } });
            var mesh = new Mesh();
            var settings = new MeshGenerator.MeshSettings { segments = 2, width = 0.5f, colorMode = MeshGenerator.ColorMode.VertexColor };

            MeshGenerator.GeneratePlaneMesh(path, mesh, settings);

            // Two segments give three pairs of vertices.
            Assert.Equal(6, settings.vertexCount);
            Vector3[] v = mesh.vertices;
            // Each half-width is 0.5 times the width curve, divided by 2: 0.25 at the start, 0.375
            // in the middle where the curve is 1.5, and 0.5 at the end where it is 2.
            Assert.True(v[0] == new Vector3(0, 0, -0.25f));
            Assert.True(v[1] == new Vector3(0, 0, 0.25f));
            Assert.True(v[2] == new Vector3(5, 0, -0.375f));
            Assert.True(v[5] == new Vector3(10, 0, 0.5f));
            // Each segment adds two triangles built from its pair and the previous pair: (2, 0, 1)
            // and (3, 2, 1), then (4, 2, 3) and (5, 4, 3).
            Assert.Equal(new[] { 2, 0, 1, 3, 2, 1, 4, 2, 3, 5, 4, 3 }, mesh.triangles);
            // The u of the middle vertex is its distance along the path, 5.
            Assert.Equal(new Vector2(5, 0), mesh.uv[2]);
            // The middle pair gets the colour halfway between red and blue.
            Assert.Equal(new Color(0.5f, 0, 0.5f, 1), mesh.colors[3]);
        }

        [Fact]
        public void RotationOffsetRollsTheRibbonAboutThePath()
        {
            var mesh = new Mesh();
            // With default settings the half-width here is 0.5. A 90 degree roll moves the
            // sideways offset from z to y, putting the first vertex above the path and the last
            // below it.
            MeshGenerator.GeneratePlaneMesh(CreatePath(), mesh, new MeshGenerator.MeshSettings { segments = 2, rotationOffset = 90 });
            Assert.True(mesh.vertices[0] == new Vector3(0, 0.5f, 0));
            Assert.True(mesh.vertices[5] == new Vector3(10, -0.5f, 0));
        }

        [Fact]
        public void ClosedStretchedRingJoinsItsLastSegmentToTheFirstPair()
        {
            var path = new GameObject("ring").AddComponent<PPSplineContainer>();
            var corners = new[] { new float3(0, 0, 0), new float3(10, 0, 0), new float3(10, 0, 10), new float3(0, 0, 10) };
            // Joins four corners of a 10 by 10 square, with zero tangents, into a closed spline.
            path.Spline = new Spline(System.Array.ConvertAll(corners, p => new BezierKnot(p, float3.zero, float3.zero, quaternion.identity)), true);
            var mesh = new Mesh();
            var settings = new MeshGenerator.MeshSettings { segments = 4, texMode = MeshGenerator.TextureMode.Stretch };

            MeshGenerator.GeneratePlaneMesh(path, mesh, settings);

            // The last segment reuses vertex pairs 0 and 1, in (0, 6, 7) and (1, 0, 7), instead of
            // adding a new pair.
            Assert.Equal(new[] { 2, 0, 1, 3, 2, 1, 4, 2, 3, 5, 4, 3, 6, 4, 5, 7, 6, 5, 0, 6, 7, 1, 0, 7 }, mesh.triangles);
        }
    }
}
