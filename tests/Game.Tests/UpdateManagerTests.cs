/*
 * Checks that SceneUpdateManager starts and updates its listeners in ExecutionOrder attribute
 * order, not in hierarchy order. Listeners found under a root object are placed in the manager's
 * private lists. An update before DoStart is expected to log nothing. A listener that is disabled
 * during DoStart gets no start entry but is updated once it is enabled again.
 */
using System.Collections.Generic;
using ObvoLin.UpdateManager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class UpdateManagerTests : HostTest
    {
        /// <summary>
        /// Static, so every listener writes to one shared log; each test clears it first because it
        /// persists between tests.
        /// </summary>
        static readonly List<string> log = new List<string>();

        class Plain : MonoBehaviour, IRequireStart, IRequireUpdate
        {
            public void GameStart(ILevel level) => log.Add("start " + name);
            public void GameUpdate() => log.Add(name);
        }

        /// <summary>
        /// Plain has no attribute, so -10 puts Early before it and 5 puts Late after it.
        /// </summary>
        [ExecutionOrder(-10)]
        class Early : Plain { }

        [ExecutionOrder(5)]
        class Late : Plain { }

        [Fact]
        public void SceneUpdateManagerCallsListenersInExecutionOrder()
        {
            log.Clear();
            var root = new GameObject("level");
            var manager = root.AddComponent<SceneUpdateManager>();
            new GameObject("late").AddComponent<Late>().transform.SetParent(root.transform);
            new GameObject("plain").AddComponent<Plain>().transform.SetParent(root.transform);
            new GameObject("early").AddComponent<Early>().transform.SetParent(root.transform);
            var off = new GameObject("off").AddComponent<Plain>();
            off.transform.SetParent(root.transform);
            off.enabled = false;
            foreach (string list in new[] { "Awake", "FixedUpdate", "LateUpdate", "Focus", "WillUnload", "SceneReference" })
                Host.SetField(manager, "m_require" + list + "Comps", new List<Component>());
            Host.SetField(manager, "m_requireStartComps", SceneUpdateManager.FindGameLogicInterfaces<IRequireStart>(root));
            Host.SetField(manager, "m_requireUpdateComps", SceneUpdateManager.FindGameLogicInterfaces<IRequireUpdate>(root));
            manager.Init();

            manager.DoUpdate();
            Assert.Empty(log);
            // Off is still disabled here, so it gets no start. Once enabled, it updates after
            // plain and before late, in hierarchy order among listeners without an attribute.
            manager.DoStart(null);
            off.enabled = true;
            manager.DoUpdate();
            Assert.Equal(new[] { "start early", "start plain", "start late", "early", "plain", "off", "late" }, log);
        }
    }
}
