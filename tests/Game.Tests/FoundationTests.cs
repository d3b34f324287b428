/*
 * Checks the base utilities: an event object and its listener component, JSON saving through a
 * background save task and loading it back, 2D and 3D geometry helpers, and a LeanPool that
 * recycles GameObjects. Each check builds its objects directly, without a scene, and reads the
 * results back through assertions.
 */
using System.IO;
using DentedPixel;
using ObvoLin;
using ObvoLin.Events;
using ObvoLin.Save;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    public class FoundationTests : HostTest
    {
        /// <summary>
        /// Serializable slot with a private [SerializeField] field behind a property, so the round
        /// trip shows JsonUtility writing and reading private serialized fields as well as public
        /// ones.
        /// </summary>
        [System.Serializable]
        public class SlotData
        {
            public int level;
            public string name;
            [SerializeField] private float _health;
            public float health { get => _health; set => _health = value; }
        }

        [Fact]
        public void EventObjectTriggerReachesTheListenersUnityEvent()
        {
            var evt = ScriptableObject.CreateInstance<EventObject>();
            var go = new GameObject("listener");
            go.SetActive(false);
            var listener = go.AddComponent<EventObjectListener>();
            var onEvent = new UnityEvent();
            int calls = 0;
            onEvent.AddListener(() => calls++);
            Host.SetField(listener, "_event", evt);
            Host.SetField(listener, "_onEvent", onEvent);
            // Activated only after the event and UnityEvent are set, so the listener is switched
            // on with both in place.
            go.SetActive(true);

            evt.TriggerEvent();
            // A disabled listener still receives the second trigger, which brings the count to 2.
            listener.enabled = false;
            evt.TriggerEvent();
            Assert.Equal(2, calls);

            // Destroy is deferred to the end of the frame, so a step is needed before the
            // destroyed listener stops receiving triggers.
            Object.Destroy(go);
            Host.Step(0.1f);
            evt.TriggerEvent();
            Assert.Equal(2, calls);
        }

        [Fact]
        public void SaveTaskWritesJsonThatLoadTaskReadsBack()
        {
            // A fresh folder under the temp path for each run, so saves from other runs cannot be
            // read back here.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "MelvaTorTests", System.Guid.NewGuid().ToString("N"));
            // Slot -2 is expected to resolve to the folder ending in Slot_0 and a separator.
            string folder = SaveUtility.pathFromSlotS(-2);
            Assert.EndsWith("Slot_0" + Path.DirectorySeparatorChar, folder);
            SaveUtility.Directory_Create(folder);
            var data = new SlotData { level = 3, name = "forest", health = 7.5f };

            var save = new SaveTask(folder + "save.hgd", JsonUtility.ToJson(data));
            save.Start();
            // The save runs in the background, so the check polls isDone, sleeping 1 ms between
            // checks, before reading the file.
            while (!save.isDone)
                System.Threading.Thread.Sleep(1);

            // The default object's level of 1 must be replaced by the stored 3, showing that
            // loaded values win over defaults.
            var loaded = SaveUtility.LoadData(folder + "save.hgd", true, new SlotData { level = 1 }).loadedResult;
            Assert.Equal(3, loaded.level);
            Assert.Equal("forest", loaded.name);
            Assert.Equal(7.5f, loaded.health);

            var untouched = new SlotData { level = 9 };
            // A missing file returns false and leaves the passed object as it was, with level
            // still 9.
            Assert.False(SaveUtility.LoadData(folder + "missing.hgd", untouched));
            Assert.Equal(9, untouched.level);
            SaveUtility.Directory_Delete(Application.persistentDataPath, true);
        }

        [Fact]
        public void GeometryIntersectsSegmentsAndFindsClosestPoints()
        {
            // The horizontal segment from (0,0) to (2,0) and the vertical one at x 1 cross at
            // (1,0).
            Assert.True(Geometry.FindIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(1, -1), new Vector2(1, 1), out Vector2 hit));
            Assert.Equal(new Vector2(1, 0), hit);
            // The segments miss, yet hit still receives (3,0), where the two lines meet beyond the
            // first segment's end.
            Assert.False(Geometry.FindIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(3, -1), new Vector2(3, 1), out hit));
            Assert.Equal(new Vector2(3, 0), hit);
            Assert.False(Geometry.FindIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(0, 1), new Vector2(2, 1), out hit));
            // Collinear segments that do not overlap, from 0 to 2 and from 3 to 5, report no
            // intersection through the overload that also gives closest points.
            Assert.False(Geometry.FindIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(3, 0), new Vector2(5, 0), out bool meet, out hit, out Vector2 close1, out Vector2 close2));
            Assert.Equal(new Vector2(-2, -1), Geometry.ForcePointInsideRectangle(new Rect(-4, -4, 4, 4), Vector2.down, new Vector2(-2, 3)));

            // (1,5) projects onto the segment at (1,0); (3,1) projects past its end and is clamped
            // to (2,0).
            Assert.Equal(new Vector3(1, 0, 0), Geometry.GetClosestPoint(Vector3.zero, new Vector3(2, 0, 0), new Vector3(1, 5, 0)));
            Assert.Equal(new Vector3(2, 0, 0), Geometry.GetClosestPoint(Vector3.zero, new Vector3(2, 0, 0), new Vector3(3, 1, 0)));
            // With the third argument as control point, t 0.5 gives 0.25·(0,0) + 0.5·(1,2) +
            // 0.25·(2,0) = (1,1).
            Assert.Equal(new Vector3(1, 1, 0), Geometry.BezierQuad(Vector3.zero, new Vector3(2, 0, 0), new Vector3(1, 2, 0), 0.5f));
        }

        [Fact]
        public void PoolHandsOutFreeInstancesThenTheOldest()
        {
            var prefab = new GameObject("traveller");
            var pool = new LeanPool();
            // init creates two inactive instances of the prefab.
            var items = pool.init(prefab, 2);
            Assert.All(items, i => Assert.False(i.activeSelf));

            var first = pool.retrieve();
            var second = pool.retrieve();
            Assert.Same(items[0], first);
            Assert.Same(items[1], second);
            // With both instances taken, the next retrieve hands out the oldest one taken, which
            // is the first.
            Assert.Same(first, pool.retrieve());

            // giveup deactivates the instance; the next retrieve returns it as a free instance and
            // activates it again.
            pool.giveup(second);
            Assert.False(second.activeSelf);
            Assert.Same(second, pool.retrieve());
            Assert.True(second.activeSelf);
            // With none free again, retrieval goes back to the oldest taken, first and then
            // second.
            Assert.Same(first, pool.retrieve());
            Assert.Same(second, pool.retrieve());
        }

        [Fact]
        public void PoolFromActiveInstancesHandsOutTheOldestTaken()
        {
            var items = new[] { new GameObject("a"), new GameObject("b") };
            var pool = new LeanPool();
            // init from existing objects keeps them as given; retrieval follows the array's order.
            pool.init(items);
            Assert.Same(items[0], pool.retrieve());
            Assert.Same(items[1], pool.retrieve());
        }
    }
}
