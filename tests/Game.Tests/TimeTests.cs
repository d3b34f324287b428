/*
 * Checks how the time manager turns real seconds into game time, and when it advances its shader
 * time.
 */
using ObvoLin.TimeManagement;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TimeTests : HostTest
    {
        [Fact]
        public void GameTimeAdvances24GameSecondsPerRealSecond()
        {
            TimeManager.Init();
            TimeManager.SetGameTime(new GameTime(12, 0, 0), true, 0);

            // 10 real seconds at 24 game seconds each make 240, or four minutes, so 12:00:00
            // becomes 12:04:00.
            TimeManager.IncrementGameTime(10f, true);
            Assert.Equal(new GameTime(12, 4, 0), TimeManager.currentGameTime);
            Assert.Equal(new GameTime(12, 0, 0), TimeManager.previousGameTime);
            Assert.Equal(new Vector4(90.5f, 1810, 3620, 5430), Shader.GetGlobalVector("_GoshDarnGameTime"));
            // With false, the previous time is expected to match the current one afterwards, and
            // the delta is 5 × 24 = 120 game seconds.
            TimeManager.IncrementGameTime(5f, false);
            Assert.Equal(TimeManager.previousGameTime, TimeManager.currentGameTime);
            Assert.Equal(120f, TimeManager.deltaGameTime.seconds);

            // In UpdateMode.None half a second passes without timeSinceLevelLoad moving. Once the
            // mode is MainLoop, the next update adds the full 0.5.
            TimeManager.currentUpdateMode = UpdateMode.None;
            float loaded = TimeManager.timeSinceLevelLoad;
            Host.Step(0.5f);
            TimeManager.UpdateShaderTime();
            Assert.Equal(loaded, TimeManager.timeSinceLevelLoad);
            TimeManager.currentUpdateMode = UpdateMode.MainLoop;
            TimeManager.UpdateShaderTime();
            Assert.Equal(loaded + 0.5f, TimeManager.timeSinceLevelLoad);
        }
    }
}
