/*
 * Checks that a culling group, fed by a camera component, reports a sphere's visibility as the
 * camera or the sphere moves and as the sphere is turned off and on. Both helpers build their
 * object inactive, set its private fields through Host.SetField, and only then activate it, so
 * each component starts with its camera, group and radius already in place. Host.Step advances
 * time so that each move shows up in the sphere's flags and in its OnVisible and OnInvisible
 * counts.
 */
using ObvoLin.Culling;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CullingTests : HostTest
    {
        /// <summary>An orthographic camera at z -10 culling the group.</summary>
        static GameObject CullingCamera(CullingGroupData group)
        {
            var camGo = new GameObject("camera");
            // Kept inactive until the camera and group fields below are set, so the component is
            // only switched on once both are in place.
            camGo.SetActive(false);
            camGo.transform.position = new Vector3(0, 0, -10);
            var cam = camGo.AddComponent<Camera>();
            cam.orthographic = true;
            var culling = camGo.AddComponent<CullingGroupCameraComponent>();
            Host.SetField(culling, "_camera", cam);
            Host.SetField(culling, "_groups", new[] { group });
            camGo.SetActive(true);
            return camGo;
        }

        static CullingSphere Sphere(CullingGroupData group)
        {
            var go = new GameObject("sphere");
            go.SetActive(false);
            var sphere = go.AddComponent<CullingSphere>();
            Host.SetField(sphere, "_group", group);
            Host.SetField(sphere, "_radius", 1f);
            go.SetActive(true);
            return sphere;
        }

        [Fact]
        public void SphereGetsVisibleAndInvisibleEventsAsTheCameraMoves()
        {
            var group = ScriptableObject.CreateInstance<CullingGroupData>();
            var camGo = CullingCamera(group);

            var sphere = Sphere(group);
            var go = sphere.gameObject;
            int visible = 0, invisible = 0;
            sphere.OnVisible.AddListener(() => visible++);
            sphere.OnInvisible.AddListener(() => invisible++);

            // At the origin, with radius 1, the sphere lies in the camera's view, so the first
            // step marks it visible and raises the first visible event.
            Host.Step(0.1f);
            Assert.True(sphere.isVisible && sphere.hasBecomeVisible);
            // Moving the camera to x 20 leaves the sphere at the origin 20 units to its side, out
            // of view.
            camGo.transform.position = new Vector3(20, 0, -10);
            Host.Step(0.1f);
            Assert.False(sphere.isVisible);
            Assert.True(sphere.wasVisible && sphere.hasBecomeInvisible);
            // Moving the sphere to x 19 brings it back in view, so the counts are two visible
            // events and one invisible.
            go.transform.position = new Vector3(19, 0, 0);
            Host.Step(0.1f);
            Assert.Equal((2, 1), (visible, invisible));

            // Disabling raises the invisible event at once, with no step in between.
            sphere.SetEnabled(false);
            Assert.Equal(2, invisible);
            Assert.False(sphere.isVisible);
            Host.Step(0.1f);
            // Re-enabled while still in view, the sphere gets a third visible event after one
            // step.
            sphere.SetEnabled(true);
            Host.Step(0.1f);
            Assert.Equal(3, visible);
        }

        [Fact]
        public void SphereEnabledBeforeTheCameraIsCulledOnceTheCameraWakes()
        {
            var group = ScriptableObject.CreateInstance<CullingGroupData>();
            var sphere = Sphere(group);

            // The camera is built after the sphere is already active; one step is still enough for
            // the sphere to become visible.
            CullingCamera(group);
            Host.Step(0.1f);
            Assert.True(sphere.isVisible && sphere.hasBecomeVisible);
        }
    }
}
