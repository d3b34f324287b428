/*
 * Checks that DistanceTint writes global distance and background gradient textures from
 * time-ranged entries at the current game time. Entry builds an entry whose gradients have a
 * single key, so every row of a texture holds one colour. The test sets the game time, steps the
 * host and reads pixels back.
 */
using System.Collections.Generic;
using ObvoLin.TimeManagement;
using ObvoLin.Visual;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class VisualTests : HostTest
    {
        static Gradient Flat(Color c)
        {
            var g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(c, 0) }, new[] { new GradientAlphaKey(1, 0) });
            return g;
        }

        static DistanceTintData.Entry Entry(int fromHour, int toHour, Color distance, Color background)
        {
            var e = new DistanceTintData.Entry();
            Host.SetField(e, "_from", new GameTime(fromHour, 0, 0));
            Host.SetField(e, "_to", new GameTime(toHour, 0, 0));
            Host.SetField(e, "_distanceGradient", Flat(distance));
            Host.SetField(e, "_backgroundGradient", Flat(background));
            return e;
        }

        [Fact]
        public void DistanceTintFillsItsGradientsFromTheDataAtTheGameTime()
        {
            var data = ScriptableObject.CreateInstance<DistanceTintData>();
            var entries = new TimedData<DistanceTintData.Entry>();
            Host.SetField(entries, "_data", new List<DistanceTintData.Entry> { Entry(12, 18, Color.red, Color.black), Entry(18, 24, Color.blue, Color.white) });
            Host.SetField(data, "_entries", entries);
            // 15:00 is three of the six hours into the red/black entry. The colours are expected
            // halfway toward the next entry's blue and white: (0.5, 0, 0.5) and mid grey.
            TimeManager.SetGameTime(new GameTime(15, 0, 0), true, 0);
            var go = new GameObject("camera");
            go.SetActive(false);
            Host.SetField(go.AddComponent<DistanceTintBehaviour>(), "_tint", data);
            DistanceTint.Init(go);
            DistanceTint.SetGradientTransition(data, 0.2f);
            Host.Run(0.3f, 0.1f);
            var distance = (Texture2D)Shader.GetGlobalTexture("_DistanceTintTexture");
            Assert.Equal(new Color(0.5f, 0, 0.5f, 1), distance.GetPixel(0, 64));
            // The texture already holds this colour while the camera object is inactive, and
            // activating the object keeps it.
            go.SetActive(true);

            var background = (Texture2D)Shader.GetGlobalTexture("_BakgroundGradientTint");
            Assert.True(DistanceTint.IsGloballyEnabled());
            Assert.Equal(new Color(0.5f, 0, 0.5f, 1), distance.GetPixel(0, 64));
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), background.GetPixel(0, 200));

            // 19:30 is 1.5 of 6 hours into the blue entry, so the colour is a quarter of the way
            // toward the first entry's red. At 10:00, before either range, it is plain red.
            TimeManager.SetGameTime(new GameTime(19, 30, 0), true, 0);
            Host.Step(0.1f);
            Assert.Equal(new Color(0.25f, 0, 0.75f, 1), distance.GetPixel(0, 0));
            TimeManager.SetGameTime(new GameTime(10, 0, 0), true, 0);
            Host.Step(0.1f);
            Assert.Equal(Color.red, distance.GetPixel(0, 127));
        }
    }
}
