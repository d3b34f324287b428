// Stand-in only (not FMOD's API), the host's side of FMOD Studio: RegisterEvent(path, lengthMs, programmerSound, loop, is3D, bus) defines an event as a bank would (GUID from the path; a "snapshot:/" path is a snapshot) and RegisterSound(key, lengthMs, bank) adds a programmer sound key (found by getSoundInfo only while its bank, if given, is loaded).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace FMOD.Studio
{
    public static class StudioHost
    {
        internal static readonly Dictionary<GUID, EventModel> s_events = new Dictionary<GUID, EventModel>();
        internal static readonly Dictionary<IntPtr, EventModel> s_descriptions = new Dictionary<IntPtr, EventModel>();
        internal static readonly Dictionary<string, GUID> s_paths = new Dictionary<string, GUID>();
        internal static readonly Dictionary<IntPtr, InstanceModel> s_instances = new Dictionary<IntPtr, InstanceModel>();
        internal static readonly Dictionary<string, PARAMETER_ID> s_parameterIds = new Dictionary<string, PARAMETER_ID>();
        internal static readonly Dictionary<PARAMETER_ID, float> s_globalParameters = new Dictionary<PARAMETER_ID, float>();
        internal static readonly Dictionary<string, IntPtr> s_busHandles = new Dictionary<string, IntPtr>();
        internal static readonly Dictionary<IntPtr, string> s_busPaths = new Dictionary<IntPtr, string>();
        internal static readonly HashSet<string> s_pausedBuses = new HashSet<string>();
        internal static readonly Dictionary<string, IntPtr> s_vcaHandles = new Dictionary<string, IntPtr>();
        internal static readonly Dictionary<IntPtr, float> s_vcaVolumes = new Dictionary<IntPtr, float>();
        /// <summary>Programmer sound keys: the file name (native UTF-8, as getSoundInfo hands it out) and the bank holding it.</summary>
        internal static readonly Dictionary<string, (IntPtr name, string bank)> s_sounds = new Dictionary<string, (IntPtr, string)>();
        internal static readonly HashSet<string> s_loadedBanks = new HashSet<string>();
        internal static readonly HashSet<string> s_samplesLoading = new HashSet<string>();

        internal static readonly System s_studio = new System(Handles.Next());
        internal static readonly FMOD.System s_core = new FMOD.System(FMOD.System.s_handle);

        /// <summary>Defines (or redefines) an event by path and returns its GUID, which is derived from the path.</summary>
        public static GUID RegisterEvent(string path, int lengthMs, bool programmerSound = false, bool loop = false,
            bool is3D = false, string bus = "bus:/")
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(path));
            var guid = new GUID
            {
                Data1 = BitConverter.ToInt32(hash, 0),
                Data2 = BitConverter.ToInt32(hash, 4),
                Data3 = BitConverter.ToInt32(hash, 8),
                Data4 = BitConverter.ToInt32(hash, 12),
            };
            EventModel e = GetEvent(guid);
            e.Path = path;
            e.Length = lengthMs;
            e.ProgrammerSound = programmerSound;
            e.Loop = loop;
            e.Is3D = is3D;
            e.Bus = e.IsSnapshot ? null : bus;
            s_paths[path] = guid;
            return guid;
        }

        /// <summary>Adds a programmer sound key of the given length; with a bank, it is found only while that bank is loaded.</summary>
        public static void RegisterSound(string key, int lengthMs, string bank = null)
        {
            if (!s_sounds.ContainsKey(key))
                s_sounds[key] = (Marshal.StringToCoTaskMemUTF8(key), bank);
            else
                s_sounds[key] = (s_sounds[key].name, bank);
            FMOD.System.s_files[key] = lengthMs;
        }

        internal static EventModel GetEvent(GUID guid)
        {
            if (!s_events.TryGetValue(guid, out EventModel e))
            {
                e = new EventModel { Handle = Handles.Next(), Bus = "bus:/" };
                s_events.Add(guid, e);
                s_descriptions.Add(e.Handle, e);
            }
            return e;
        }

        internal static InstanceModel FindInstance(IntPtr handle)
        {
            s_instances.TryGetValue(handle, out InstanceModel i);
            return i;
        }

        internal static EventModel FindDescription(IntPtr handle)
        {
            s_descriptions.TryGetValue(handle, out EventModel e);
            return e;
        }

        /// <summary>Every parameter name has one id, handed out on first use.</summary>
        internal static PARAMETER_ID ParameterId(string name)
        {
            if (!s_parameterIds.TryGetValue(name, out PARAMETER_ID id))
            {
                id = new PARAMETER_ID { data1 = (uint)s_parameterIds.Count + 1 };
                s_parameterIds.Add(name, id);
            }
            return id;
        }

        internal static bool IsParameter(PARAMETER_ID id)
        {
            return id.data2 == 0 && id.data1 >= 1 && id.data1 <= s_parameterIds.Count;
        }

        internal static IntPtr BusHandle(string path)
        {
            if (!s_busHandles.TryGetValue(path, out IntPtr h))
            {
                h = Handles.Next();
                s_busHandles.Add(path, h);
                s_busPaths.Add(h, path);
            }
            return h;
        }

        internal static IntPtr VcaHandle(string path)
        {
            if (!s_vcaHandles.TryGetValue(path, out IntPtr h))
            {
                h = Handles.Next();
                s_vcaHandles.Add(path, h);
                s_vcaVolumes.Add(h, 1f);
            }
            return h;
        }

        /// <summary>True if an event routed into eventBus goes through busPath ("bus:/" is the master).</summary>
        internal static bool IsRoutedThrough(string eventBus, string busPath)
        {
            if (eventBus == null)
                return false;
            if (eventBus == busPath)
                return true;
            string prefix = busPath.EndsWith("/", StringComparison.Ordinal) ? busPath : busPath + "/";
            return eventBus.StartsWith(prefix, StringComparison.Ordinal);
        }

        internal static void LoadBank(string bank, bool loadSamples)
        {
            s_loadedBanks.Add(bank);
            if (loadSamples)
                s_samplesLoading.Add(bank);
        }

        internal static void UnloadBank(string bank)
        {
            s_loadedBanks.Remove(bank);
            s_samplesLoading.Remove(bank);
        }

        /// <summary>The studio update: sample data finishes loading, instances advance, released stopped ones are destroyed.</summary>
        internal static void Update(float deltaTime)
        {
            double ms = deltaTime * 1000.0;
            s_samplesLoading.Clear();
            foreach (InstanceModel inst in s_instances.Values.ToArray())
            {
                bool busPaused = s_pausedBuses.Any(b => IsRoutedThrough(inst.Event.Bus, b));
                inst.Advance(ms, busPaused);
                if (inst.Released && inst.State == PLAYBACK_STATE.STOPPED)
                {
                    inst.Destroy();
                    s_instances.Remove(inst.Handle);
                }
            }
        }
    }
}
