/*
 * Keeps FMOD event instances positioned on moving objects and wraps the common ways of starting
 * events. A hidden, lazily created singleton holds a list of attachments. The Attach methods add
 * or update an entry and set its first 3D attributes at once. Update then re-sends position and
 * rigid-body velocity every frame until the instance stops, becomes invalid or loses its
 * transform. The Play helpers create an instance, set its position, parameters or start time,
 * start it and release it, so FMOD frees each instance once it stops.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

namespace ObvoLin.Audio
{
    /// <summary>
    /// An empty menu path hides the component from Add Component, because the Instance property
    /// creates it from code.
    /// </summary>
    [AddComponentMenu("")]
    /// <summary>Handles operations on FMOD that require a MonoBehaviour.</summary>
    public class FMODManager : MonoBehaviour
    {
        /// <summary>Keeps track of GameObjects the sounds should be attached to.</summary>
        private class AttachedInstance
        {
            public EventInstance instance;
            public IAudioTransformScaler transform;
            public Rigidbody rigidBody;
            public Rigidbody2D rigidBody2D;

            /// <summary>
            /// Casting to UnityEngine.Object makes != use Unity's destroyed-object check. A scaler
            /// that is not a Unity object casts to null and counts as invalid, and its underlying
            /// Transform must also still exist.
            /// </summary>
            public bool transformValid => transform as UnityEngine.Object != null && transform.transform;
        }
        /// <summary>
        /// The capacity of 128 only presizes the list; it grows past that as needed.
        /// </summary>
        private List<AttachedInstance> attachedInstances = new List<AttachedInstance>(128);

        #region Singleton
        private static FMODManager instance;

        private static FMODManager Instance
        {
            get
            {
                // The manager is created on first access. Any FMODManager components already in
                // the scene are destroyed first, so only the new hidden one remains.
                if (instance == null)
                {
                    // destroy all other FMODManagers
                    FMODManager[] managers = FindObjectsOfType(typeof(FMODManager)) as FMODManager[];
                    foreach (FMODManager manager in managers)
                    {
                        if (managers != null)
                        {
                            DestroyImmediate(manager);
                        }
                    }

                    GameObject managerObject = new GameObject("ObvoLin.Audio.FMODManager");
                    instance = managerObject.AddComponent<FMODManager>();

                    if (Application.isPlaying)
                    {
                        // DontDestroyOnLoad applies only in play mode, so it is skipped while
                        // editing.
                        DontDestroyOnLoad(managerObject);
                    }

                    // HideAndDontSave keeps the object out of the hierarchy and out of saved
                    // scenes.
                    managerObject.hideFlags = HideFlags.HideAndDontSave;
                }

                return instance;
            }
        }
        #endregion

        private void Update()
        {
            // Skips all work while the FMOD Studio system is not valid.
            if (FMODUnity.RuntimeManager.StudioSystem.isValid())
            {
                for (int i = 0; i < attachedInstances.Count; i++)
                {
                    FMOD.Studio.PLAYBACK_STATE state = FMOD.Studio.PLAYBACK_STATE.STOPPED;
                    attachedInstances[i].instance.getPlaybackState(out state);

                    if (!attachedInstances[i].instance.isValid() || 
                        state == FMOD.Studio.PLAYBACK_STATE.STOPPED || !attachedInstances[i].transformValid)
                    {
                        // Removing at i and stepping i back makes the next pass check the item
                        // that slid into slot i. Without the step back, that item would be skipped
                        // for a frame.
                        attachedInstances.RemoveAt(i);
                        i--;
                    }
                    else
                    {
                        // A Rigidbody tests false when absent or destroyed. 2D and body-less
                        // attachments therefore use the Rigidbody2D overload, which also accepts
                        // null.
                        if (attachedInstances[i].rigidBody)
                        {
                            attachedInstances[i].instance.set3DAttributes(
                                To3DAttributes(attachedInstances[i].transform, attachedInstances[i].rigidBody));
                        }
                        else
                        {
                            attachedInstances[i].instance.set3DAttributes(
                                To3DAttributes(attachedInstances[i].transform, attachedInstances[i].rigidBody2D));
                        }
                    }
                }
            }
        }

        public static void AttachInstanceToGameObject(FMOD.Studio.EventInstance instance, IAudioTransformScaler transform, Rigidbody rigidBody)
        {
            // Matching on the handle lets a repeated attach of the same instance update its entry
            // instead of adding a duplicate.
            var attachment = Instance.attachedInstances.Find((x) => x.instance.handle == instance.handle);
            if (attachment == null)
            {
                attachment = new AttachedInstance();
                Instance.attachedInstances.Add(attachment);
            }
            // Setting the attributes now places the sound correctly before its first Update pass.
            instance.set3DAttributes(To3DAttributes(transform, rigidBody));
            attachment.transform = transform;
            attachment.instance = instance;
            attachment.rigidBody = rigidBody;
            // Clearing the 2D body makes Update take the 3D velocity path.
            attachment.rigidBody2D = null;
        }

        public static void AttachInstanceToGameObject(FMOD.Studio.EventInstance instance, IAudioTransformScaler transform, Rigidbody2D rigidBody2D)
        {
            var attachment = Instance.attachedInstances.Find((x) => x.instance.handle == instance.handle);
            if (attachment == null)
            {
                attachment = new AttachedInstance();
                Instance.attachedInstances.Add(attachment);
            }
            instance.set3DAttributes(To3DAttributes(transform, rigidBody2D));
            attachment.transform = transform;
            attachment.instance = instance;
            attachment.rigidBody2D = rigidBody2D;
            // Likewise, clearing the 3D body makes Update take the 2D velocity path.
            attachment.rigidBody = null;
        }

        /// <summary>Detached an instance from its game object.</summary>
        public static void DetachInstanceFromGameObject(FMOD.Studio.EventInstance instance)
        {
            FMODManager manager = Instance;
            for (int i = 0; i < manager.attachedInstances.Count; i++)
            {
                // Stops at the first match, since the attach methods keep one entry per handle.
                if (manager.attachedInstances[i].instance.handle == instance.handle)
                {
                    manager.attachedInstances.RemoveAt(i);
                    break;
                }
            }
        }

        public static FMOD.ATTRIBUTES_3D To3DAttributes(IAudioTransformScaler transform, Rigidbody rigidbody = null)
        {
            // The position includes the scaler's z offset from FMODManagerUtils. Velocity keeps
            // its default unless a body is given.
            FMOD.ATTRIBUTES_3D _3DAttr = FMODManagerUtils.To3DAttributes(transform);
            if (rigidbody)
            {
                _3DAttr.velocity = rigidbody.velocity.ToFMODVector();
            }

            return _3DAttr;
        }

        public static FMOD.ATTRIBUTES_3D To3DAttributes(IAudioTransformScaler transform, Rigidbody2D rigidbody)
        {
            FMOD.ATTRIBUTES_3D _3DAttr = FMODManagerUtils.To3DAttributes(transform);
            if (rigidbody)
            {
                // A 2D body has no z motion, so the z velocity is 0.
                FMOD.VECTOR vec = new FMOD.VECTOR();
                vec.x = rigidbody.velocity.x;
                vec.y = rigidbody.velocity.y;
                vec.z = 0;
                _3DAttr.velocity = vec;
            }

            return _3DAttr;
        }

        /// <summary>Plays an event and attaches it to a gameObject.</summary>
        public static EventInstance PlayAttached(string eventName, GameObject gameObject)
        {
            return PlayAttached(RuntimeManager.PathToGUID(eventName), gameObject);
        }


        /// <summary>Plays an event and attaches it to a gameObject.</summary>
        public static EventInstance PlayAttached(EventReference eventName, GameObject gameObject)
        {
            return PlayAttached(eventName.Guid, gameObject);
        }

        /// <summary>Plays an event and attaches it to a gameObject.</summary>
        public static EventInstance PlayAttached(FMOD.GUID guid, GameObject gameObject)
        {
            EventInstance ev = FMODUnity.RuntimeManager.CreateInstance(guid);
            // Attaches through FMODUnity.RuntimeManager's own tracking with a plain Transform, not
            // through this class's list.
            RuntimeManager.AttachInstanceToGameObject(ev, gameObject.transform, gameObject.GetComponent<Rigidbody>());
            ev.start();
            // Releasing right after start lets FMOD destroy the instance once it stops. The
            // returned handle then stops being valid.
            ev.release();
            return ev;
        }

        void OnDestroy()
        {
            // Clearing the static field lets the next Instance access build a new manager.
            instance = null;
        }

        public static void PlayOneShot(string path, string paramName, float paramValue, Vector3 position = new Vector3())
        {
            try
            {
                // PathToGUID throws EventNotFoundException for an unknown path. The exception is
                // caught and logged as a warning instead of propagating.
                PlayOneShot(RuntimeManager.PathToGUID(path), paramName, paramValue, position);
            }
            catch (FMODUnity.EventNotFoundException)
            {
                UnityEngine.Debug.LogWarning("[FMOD] Event not found: " + path);
            }
        }

        public static void PlayOneShot(EventReference path, string paramName, float paramValue, Vector3 position = new Vector3())
        {
            EventInstance instance = FMODUnity.RuntimeManager.CreateInstance(path);
            // Uses FMODUnity's conversion, so unlike the scale overloads no ZScaleDistance offset
            // is added to z.
            instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(position));
            instance.setParameterByName(paramName, paramValue, false);
            instance.start();
            instance.release();
        }
        
        public static EventInstance Play(EventReference path, float startTime, Vector3 position = new Vector3())
        {
            EventInstance instance = FMODUnity.RuntimeManager.CreateInstance(path);
            instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(position));
            // startTime is in seconds and the timeline in milliseconds, so 1.25 becomes 1250. It
            // is set before start so playback begins there.
            instance.setTimelinePosition(Mathf.RoundToInt(startTime * 1000));
            instance.start();
            instance.release();
            return instance;
        }

        public static EventInstance PlayAttached(EventReference path, float startTime, Transform g)
        {
            EventInstance instance = FMODUnity.RuntimeManager.CreateInstance(path);
            RuntimeManager.AttachInstanceToGameObject(instance, g, g.GetComponent<Rigidbody>());
            instance.setTimelinePosition(Mathf.RoundToInt(startTime * 1000));
            instance.start();
            instance.release();
            return instance;
        }

        public static void PlayOneShot(string path, float scale, Vector3 position = new Vector3())
        {
            try
            {
                PlayOneShot(RuntimeManager.PathToGUID(path), scale, position);
            }
            catch (FMODUnity.EventNotFoundException)
            {
                UnityEngine.Debug.LogWarning("[FMOD] Event not found: " + path);
            }
        }

        public static void PlayOneShot(FMOD.GUID guid, float scale, Vector3 position = new Vector3())
        {
            EventInstance instance = FMODUnity.RuntimeManager.CreateInstance(guid);
            // FMODManagerUtils adds ZScaleDistance times scale to z here.
            instance.set3DAttributes(FMODManagerUtils.To3DAttributes(position, scale));
            instance.start();
            instance.release();
        }
        public static void PlayOneShot(FMOD.GUID guid, string paramName, float paramValue, Vector3 position = new Vector3())
        {
            EventInstance instance = FMODUnity.RuntimeManager.CreateInstance(guid);
            instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(position));
            instance.setParameterByName(paramName, paramValue, false);
            instance.start();
            instance.release();
        }


        public static void PlayOneShotAttached(string path, IAudioTransformScaler gameObject)
        {
            try
            {
                PlayOneShotAttached(RuntimeManager.PathToGUID(path), gameObject);
            }
            catch (FMODUnity.EventNotFoundException)
            {
                UnityEngine.Debug.LogWarning("[FMOD] Event not found: " + path);
            }
        }


        public static void PlayOneShotAttached(FMOD.GUID guid, IAudioTransformScaler gameObject)
        {
            EventInstance instance = FMODUnity.RuntimeManager.CreateInstance(guid);
            // GetComponent returns null when there is no Rigidbody. In that case only position and
            // orientation are tracked.
            FMODManager.AttachInstanceToGameObject(instance, gameObject, gameObject.transform.GetComponent<Rigidbody>());
            instance.start();
            instance.release();
        }

        /// <summary>
        /// Reads the field rather than the Instance property, so checking it never creates a
        /// manager.
        /// </summary>
        public static bool IsInitialized => instance != null && FMODUnity.RuntimeManager.IsInitialized;
    }
}
