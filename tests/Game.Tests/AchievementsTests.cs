/*
 * Checks that unlocking achievements through an AchievementLookup saves the Local-platform ones to
 * a JSON file, and that a new lookup loads them back.
 */
using System.Collections.Generic;
using System.IO;
using ObvoLin.Achievements;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AchievementsTests : HostTest
    {
        /// <summary>
        /// Builds one achievement per platform; OnCreated gets i + 1, which the saved JSON shows as
        /// the IDs.
        /// </summary>
        static AchievementLookup CreateLookup(params Platform[] platforms)
        {
            var list = new List<AchievementData>();
            for (int i = 0; i < platforms.Length; i++)
            {
                var a = ScriptableObject.CreateInstance<AchievementData>();
                a.OnCreated(i + 1);
                Host.SetField(a, "_platform", platforms[i]);
                list.Add(a);
            }
            var lookup = ScriptableObject.CreateInstance<AchievementLookup>();
            Host.SetField(lookup, "_achievements", list);
            lookup.Initialize();
            return lookup;
        }

        [Fact]
        public void UnlockIsSavedByTheLocalBackEndAndLoadedBack()
        {
            // A new folder for each run keeps this save file apart from other tests.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "MelvaTorTests", System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Application.persistentDataPath);
            var lookup = CreateLookup(Platform.Local, Platform.Local | Platform.Steam, Platform.Steam);

            // Only the first unlock returns true; the Steam-only third returns false here.
            Assert.True(lookup.achievements[1].Unlock());
            Assert.False(lookup.achievements[1].Unlock());
            Assert.False(lookup.achievements[2].Unlock());
            // Whitespace is stripped so that formatting does not matter; only the two Local
            // achievements are written.
            string json = File.ReadAllText(Path.Combine(Application.persistentDataPath, "achievements.hgd"));
            Assert.Equal("{\"Data\":[{\"ID\":1,\"U\":false},{\"ID\":2,\"U\":true}]}", json.Replace(" ", "").Replace("\n", "").Replace("\r", ""));

            // Three Local or Steam platforms are given, yet ID 3 stays locked because the file has
            // no entry for it.
            var reloaded = CreateLookup(Platform.Local, Platform.Local, Platform.Steam);
            reloaded.LoadAchievements();
            Assert.Equal(new[] { false, true, false }, reloaded.achievements.ConvertAll(a => a.isUnlocked));
        }
    }
}
