// Stand-in for FMOD for Unity's RuntimeManager: systems, events by GUID/path (an unknown one throws EventNotFoundException), one-shots, attached instances, buses, VCAs, reference-counted banks; each frame (UnityEngine.Host frame callback) it moves attached instances and runs the studio update on unscaled time (events and sound keys are defined through FMOD.Studio.StudioHost).
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        private class AttachedInstance
        {
            public EventInstance instance;
            public Transform transform;
            public Rigidbody rigidBody;
            public Rigidbody2D rigidBody2D;

            /// <summary>Where the instance sits now: at the transform, with the 2D body's velocity if it has one, else the 3D body's.</summary>
            public ATTRIBUTES_3D Attributes()
            {
                if (rigidBody2D)
                    return RuntimeUtils.To3DAttributes(transform, rigidBody2D);
                return RuntimeUtils.To3DAttributes(transform, rigidBody);
            }
        }

        private static readonly List<AttachedInstance> s_attached = new List<AttachedInstance>();
        private static readonly Dictionary<string, int> s_bankRefs = new Dictionary<string, int>();

        static RuntimeManager()
        {
            UnityEngine.Host.AddFrameCallback(Update);
        }

        public static FMOD.Studio.System StudioSystem => StudioHost.s_studio;

        public static FMOD.System CoreSystem => StudioHost.s_core;

        public static bool IsInitialized => StudioSystem.isValid();

        public static EventDescription GetEventDescription(EventReference eventReference)
        {
            return GetEventDescription(eventReference.Guid);
        }

        public static EventInstance CreateInstance(EventReference eventReference)
        {
            return CreateInstance(eventReference.Guid);
        }

        public static EventInstance CreateInstance(GUID guid)
        {
            GetEventDescription(guid).createInstance(out EventInstance instance);
            return instance;
        }

        public static void PlayOneShot(EventReference eventReference, Vector3 position = new Vector3())
        {
            EventInstance instance = CreateInstance(eventReference);
            instance.set3DAttributes(position.To3DAttributes());
            instance.start();
            instance.release();
        }

        public static void PlayOneShotAttached(GUID guid, GameObject gameObject)
        {
            EventInstance instance = CreateInstance(guid);
            AttachInstanceToGameObject(instance, gameObject.transform, gameObject.GetComponent<Rigidbody>());
            instance.start();
            instance.release();
        }

        /// <summary>The GUID of a registered event path; an unknown path throws EventNotFoundException.</summary>
        public static GUID PathToGUID(string path)
        {
            // Only paths registered through StudioHost.RegisterEvent are found here. A "{...}"
            // GUID string is looked up as a path, so it throws unless it was registered under that
            // exact text. FMOD for Unity parses such a string as a GUID.
            if (!StudioHost.s_paths.TryGetValue(path, out GUID guid))
                throw new EventNotFoundException(path);
            return guid;
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform)
        {
            Attach(instance, transform, null, null);
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
        {
            Attach(instance, transform, rigidBody, null);
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody2D rigidBody2D)
        {
            Attach(instance, transform, null, rigidBody2D);
        }

        public static void DetachInstanceFromGameObject(EventInstance instance)
        {
            s_attached.RemoveAll(a => a.instance.handle == instance.handle);
        }

        public static Bus GetBus(string path)
        {
            // Any path gets a handle here, made on first use and reused after. FMOD for Unity
            // throws BusNotFoundException for a bus the loaded banks lack.
            return new Bus(StudioHost.BusHandle(path));
        }

        public static VCA GetVCA(string path)
        {
            // Any path gets a handle here, with volume 1 on first use. FMOD for Unity throws
            // VCANotFoundException for a VCA the loaded banks lack.
            return new VCA(StudioHost.VcaHandle(path));
        }

        /// <summary>Counts references: the bank loads on the first, its sample data loading until the next frame.</summary>
        public static void LoadBank(string bankName, bool loadSamples = false)
        {
            if (s_bankRefs.TryGetValue(bankName, out int refs))
            {
                s_bankRefs[bankName] = refs + 1;
                return;
            }
            s_bankRefs.Add(bankName, 1);
            // Any name loads here, and nothing is read from disk. FMOD for Unity throws
            // BankLoadException when the bank cannot be loaded.
            StudioHost.LoadBank(bankName, loadSamples);
        }

        /// <summary>The bank unloads when its last reference goes.</summary>
        public static void UnloadBank(string bankName)
        {
            if (!s_bankRefs.TryGetValue(bankName, out int refs))
                return;
            if (refs > 1)
            {
                s_bankRefs[bankName] = refs - 1;
                return;
            }
            s_bankRefs.Remove(bankName);
            StudioHost.UnloadBank(bankName);
        }

        public static bool AnySampleDataLoading()
        {
            return StudioHost.s_samplesLoading.Count > 0;
        }

        private static EventDescription GetEventDescription(GUID guid)
        {
            if (!StudioHost.s_events.TryGetValue(guid, out EventModel e))
                throw new EventNotFoundException(guid);
            return new EventDescription(e.Handle);
        }

        private static void Attach(EventInstance instance, Transform transform, Rigidbody rigidBody, Rigidbody2D rigidBody2D)
        {
            AttachedInstance a = s_attached.Find(x => x.instance.handle == instance.handle);
            if (a == null)
            {
                a = new AttachedInstance();
                s_attached.Add(a);
            }
            a.instance = instance;
            a.transform = transform;
            a.rigidBody = rigidBody;
            a.rigidBody2D = rigidBody2D;
            instance.set3DAttributes(a.Attributes());
        }

        private static void Update(float deltaTime)
        {
            for (int i = 0; i < s_attached.Count; i++)
            {
                AttachedInstance a = s_attached[i];
                a.instance.getPlaybackState(out PLAYBACK_STATE state);
                if (state == PLAYBACK_STATE.STOPPED || a.transform == null)
                {
                    s_attached.RemoveAt(i);
                    i--;
                }
                else
                {
                    a.instance.set3DAttributes(a.Attributes());
                }
            }
            StudioHost.Update(Time.unscaledDeltaTime);
        }
    }
}
