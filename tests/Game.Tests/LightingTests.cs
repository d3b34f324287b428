/*
 * Builds lights, shadows and a camera in the scene and checks how the light system sorts lights,
 * culls them and publishes them as shader globals. The helpers create components with their
 * private state set before the object is enabled. Xs reads back the x coordinates of a global
 * vector array. Because every light made by AddLight sits on the x axis, its x value identifies
 * it.
 */
using System.Collections.Generic;
using ObvoLin.Lighting;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LightingTests : HostTest
    {
        /// <summary>
        /// Creates a light at (x, 0, 0) with radius 1 and a white tint, switched on through its
        /// private flag.
        /// </summary>
        static Light_PP AddLight(float x, bool important, Light_PP.eLightType type = Light_PP.eLightType.Point)
        {
            var go = new GameObject("light");
            // The object stays inactive until the private transform and on-flag are written, so
            // whatever runs when it is enabled already sees them.
            go.SetActive(false);
            go.transform.position = new Vector3(x, 0, 0);
            var light = go.AddComponent<Light_PP>();
            Host.SetField(light, "m_transform", go.transform);
            Host.SetField(light, "m_isOn", true);
            light.LightType = type;
            light.Important = important;
            light.radius = 1;
            light.tintColor = Color.white;
            go.SetActive(true);
            return light;
        }

        /// <summary>
        /// Uses the same inactive-then-enable pattern for a shadow of radius 1 at (x, 0, 0).
        /// </summary>
        static Shadow AddShadow(float x)
        {
            var go = new GameObject("shadow");
            go.SetActive(false);
            go.transform.position = new Vector3(x, 0, 0);
            var shadow = go.AddComponent<Shadow>();
            Host.SetField(shadow, "m_isOn", true);
            shadow.radius = 1;
            go.SetActive(true);
            return shadow;
        }

        /// <summary>
        /// Returns the x component of the first count entries of a global vector array. A count
        /// larger than the array throws an index error.
        /// </summary>
        static float[] Xs(string name, int count)
        {
            Vector4[] values = Shader.GetGlobalVectorArray(name);
            var xs = new float[count];
            for (int i = 0; i < count; i++)
                xs[i] = values[i].x;
            return xs;
        }

        [Fact]
        public void LightAddedByScriptFollowsItsTransform()
        {
            // No private fields are set here, yet position and bounds still follow the transform
            // at (4, 1, 0), and w of lightPosition is expected to be 0.
            var light = new GameObject("light").AddComponent<Light_PP>();
            light.transform.position = new Vector3(4, 1, 0);
            light.radius = 2;
            Assert.Equal(new Vector4(4, 1, 0, 0), light.lightPosition);
            Assert.Equal(new Vector3(4, 1, 0), light.bounds.center);
        }

        [Fact]
        public void DistanceComparerPutsImportantLightsFirstThenNearest()
        {
            Light_PP near = AddLight(1, false), mid = AddLight(2, true), far = AddLight(3, true);
            var lights = new List<Light_PP> { far, near, mid };
            // With the camera at the origin, the important lights mid (x 2) and far (x 3) come
            // first, nearest first. The unimportant near (x 1) comes last even though it is
            // closest.
            lights.Sort(new LightDistanceComparer { CamPos = Vector3.zero });
            Assert.Equal(new[] { mid, far, near }, lights);
        }

        [Fact]
        public void LightsAndShadowsInViewReachShaderGlobalsInSortedOrder()
        {
            var cam = new GameObject("camera").AddComponent<Camera>();
            cam.orthographic = true;
            cam.transform.position = new Vector3(0, 0, -10);
            // Expected in the shader arrays: near (3) and important (6), both important, then far
            // (2). The light at x 40 is out of view, the light at x 1 is switched off, and the
            // directional sun is published separately.
            Light_PP far = AddLight(2, false), important = AddLight(6, true), near = AddLight(3, true), outside = AddLight(40, true);
            AddLight(1, true).SetOn(false);
            AddShadow(5);
            AddShadow(-1);
            Light_PP sun = AddLight(0, false, Light_PP.eLightType.Directional);
            // After this rotation the published sun direction is expected to have y = 1.
            sun.transform.rotation = Quaternion.AngleAxis(90, Vector3.forward);
            Light_PP.SetAsDirectionalLight(sun);
            LightSystemInternal.AmbientLight = new Color(0.1f, 0.2f, 0.3f, 1);

            LightSystemInternal.UpdateLights(cam);

            Assert.Equal(3f, Shader.GetGlobalFloat("_LightCount"));
            Assert.Equal(new[] { 3f, 6f, 2f }, Xs("_LightPositions", 3));
            Assert.Equal(new[] { 1f, 1f, 1f }, Xs("_LightBounds", 3));
            Assert.True(near.isVisible && far.isVisible && !outside.isVisible && !sun.isVisible);
            Assert.Equal(2f, Shader.GetGlobalFloat("_ShadowCount"));
            // Shadows are ordered nearest to the camera first, so x -1 comes before x 5.
            Assert.Equal(new[] { -1f, 5f }, Xs("_ShadowPositions", 2));
            Vector4 sunDirection = Shader.GetGlobalVector("_DirectionalLightDirection");
            Assert.Equal(1f, sunDirection.y, 4);
            // w is 1 while the directional light is on. Once it is switched off, the whole vector
            // is expected to be zero.
            Assert.Equal(1f, sunDirection.w);
            Assert.Equal(new Vector4(0.1f, 0.2f, 0.3f, 1), Shader.GetGlobalVector("_AmbientLight"));

            // Disabling the component also drops the light: only 3 and 2 remain, and it reports
            // not visible.
            important.enabled = false;
            sun.SetOn(false);
            LightSystemInternal.UpdateLights(cam);
            Assert.Equal(new[] { 3f, 2f }, Xs("_LightPositions", 2));
            Assert.False(important.isVisible);
            Assert.Equal(Vector4.zero, Shader.GetGlobalVector("_DirectionalLightDirection"));
        }
    }
}
