/*
 * Reads and writes JSON save files, either on the calling thread or on a worker thread through
 * ThreadedTask. LoadTask fills an existing object in place, SaveTask writes a prepared string, and
 * SaveUtility builds paths under the persistent data path, manages folders and tells save
 * listeners when saving starts and ends. Initialize sets the shared file extension used in saved
 * file names and creates a hidden GameObject that persists across scenes.
 */
namespace ObvoLin.Save
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    /// <summary>
    /// Loads JSON from a file path into the object given at construction; if the file is missing,
    /// the object is left unchanged.
    /// </summary>
    public class LoadTask<T> : ThreadedTask where T : class
    {
        private string m_dataPath;
        public T loadedResult;

        public LoadTask(string dataPath, T obj)
        {
            m_dataPath = dataPath;
            loadedResult = obj;
        }

        /// <summary>
        /// May run on a worker thread and overwrites loadedResult in place, so callers wait for
        /// isDone before reading it.
        /// </summary>
        protected override void ThreadFunction()
        {
            if (File.Exists(m_dataPath))
            {
                string data = File.ReadAllText(m_dataPath);
                JsonUtility.FromJsonOverwrite(data, loadedResult);
            }
        }

        protected override void OnFinished()
        {

        }
    }

    /// <summary>
    /// Empty component that SaveUtility.Initialize attaches to its hidden GameObject.
    /// </summary>
    public class SaveDummy : MonoBehaviour
    {

    }

    public class SaveTask : ThreadedTask
    {
        private string m_dataPath;
        private string m_data;

        public SaveTask(string dataPath, string data)
        {
            m_dataPath = dataPath;
            m_data = data;
        }

        protected override void ThreadFunction()
        {
            // Replaces any existing file at the path with the whole string.
            File.WriteAllText(m_dataPath, m_data);
        }

        protected override void OnFinished()
        {

        }
    }

    public class SaveUtility
    {
        protected static SaveDummy _dummyGO;
        public static bool isInitialized { get; private set; }

        private static List<ISaveListener> listeners = new List<ISaveListener>();
        /// <summary>
        /// Subclasses override this to change the extension. Initialize copies the instance value
        /// into the static FILE_EXTENSION, so the first instance initialized decides it.
        /// </summary>
        protected virtual string _fileExtension => ".hgd";
        public static string FILE_EXTENSION { get; private set; }

        public static void AddListener(ISaveListener l)
        {
            listeners.Remove(l);
            listeners.Add(l);
        }
        public static void RemoveListener(ISaveListener l)
        {
            listeners.Remove(l);
        }


        public static bool isSavingGame { get; private set; }

        public void Initialize()
        {
            // Only the first call does anything, across all instances, because the flag is static.
            if (isInitialized) return;
            FILE_EXTENSION = _fileExtension;
            _dummyGO = (new GameObject("Save Utils GO")).AddComponent<SaveDummy>();
            // HideAndDontSave keeps the object out of the hierarchy and out of scene saves, and
            // DontDestroyOnLoad keeps it across scene loads.
            _dummyGO.gameObject.hideFlags = HideFlags.HideAndDontSave;
            Object.DontDestroyOnLoad(_dummyGO);
            isInitialized = true;
        }

        
        /// <summary>
        /// Serializes on the calling thread, creates the folder if it is missing, then writes on a
        /// worker thread; as a coroutine it ends once the write is done. The path must end with a
        /// separator: pathFromSlotS(2) plus "save" gives a file named save, with the extension
        /// added, inside Slot_2.
        /// </summary>
        static IEnumerator SaveToDisk<T>(string path, string fileName, T data) where T : class
        {
            string json = JsonUtility.ToJson(data);

            if (!Directory_Exists(path)) Directory_Create(path);

            SaveTask main = new SaveTask(path + fileName + FILE_EXTENSION, json);

            main.Start();
            yield return new WaitUntil(() => main.isDone);
        }

        /// <summary>
        /// The path here is the full file name, with no extension added. With instant set, the load
        /// runs on the calling thread before returning; otherwise the caller polls isDone or yields
        /// WaitFor on the returned task.
        /// </summary>
        public static LoadTask<T> LoadData<T>(string path, bool instant, T result) where T : class
        {
            LoadTask<T> task = new LoadTask<T>(path, result);

            if (instant)
                task.RunInstant();
            else
                task.Start();

            return task;
        }

        /// <summary>
        /// Synchronous variant: returns false when the file is missing; otherwise it overwrites
        /// target from the JSON and returns true.
        /// </summary>
        public static bool LoadData<T>(string path, T target) where T : class
        {
            if (!File.Exists(path))
            {
                return false;
            }
            string data = File.ReadAllText(path);
            JsonUtility.FromJsonOverwrite(data, target);
            return true;
        }

        public static bool Directory_Exists(string path)
        {
            return Directory.Exists(path);
        }

        public static void Directory_Create(string path)
        {
            Directory.CreateDirectory(path);
        }

        public static void Directory_Delete(string path, bool recursive)
        {
            Directory.Delete(path, recursive);
        }

        public static string editorSavePath()
        {
            return Application.persistentDataPath + Path.DirectorySeparatorChar;
        }

        public static string pathFromSlotS(int slot)
        {
            // Negative slots are clamped, so slot -3 maps to the same Slot_0 folder as slot 0; the
            // result ends with a separator.
            if (slot < 0) slot = 0;
            return Application.persistentDataPath + Path.DirectorySeparatorChar + "Slot_" + slot + Path.DirectorySeparatorChar;
        }

        public static string rootPath()
        {
            return Application.persistentDataPath + Path.DirectorySeparatorChar;
        }

        protected static void OnStartSavingGame()
        {
            // Sets the flag before notifying so that listeners already see isSavingGame as true;
            // OnFinishedSavingGame clears it before its own notifications.
            isSavingGame = true;

            for (int i = 0; i < listeners.Count; i++)
            {
                listeners[i].OnStartSavingGame();
            }
        }

        protected static void OnFinishedSavingGame()
        {
            isSavingGame = false;

            for (int i = 0; i < listeners.Count; i++)
            {
                listeners[i].OnFinishedSavingGame();
            }
        }
    }
}
