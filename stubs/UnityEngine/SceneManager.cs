// Stand-in for UnityEngine.SceneManagement: scenes loaded by name (empty: scenes are not written), the active
// scene, Single/Additive loading that completes on the next frame, and the sceneLoaded/Unloaded events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        public int Handle;
        public string Name;
        public int BuildIndex;
        public bool IsLoaded;
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int _handle;

        internal Scene(int handle)
        {
            _handle = handle;
        }

        internal SceneData Data => SceneManager.Find(_handle);

        public string name => Data?.Name;
        public bool isLoaded => Data != null && Data.IsLoaded;

        public bool IsValid()
        {
            return Data != null;
        }

        /// <summary>
        /// Matching root objects are returned for any handle, even when the scene is unloaded or
        /// invalid, where Unity throws an ArgumentException because the scene is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            int h = _handle;
            return EngineHost.LiveGameObjects().Where(g => g.transform.parent == null && g._scene._handle == h).ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;
        public static bool operator !=(Scene a, Scene b) => a._handle != b._handle;
        public bool Equals(Scene other) => _handle == other._handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => _handle;
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        const int DontDestroyHandle = -1000;
        static readonly List<SceneData> _scenes = new List<SceneData>();
        static readonly List<Action> _pending = new List<Action>();
        static readonly object _lock = new object();
        // Build settings stand-in: scene names get build indices in the order they are first loaded ("Main" is 0).
        static readonly List<string> _buildNames = new List<string>();
        static int _nextHandle = 1;
        static int _active;
        static SceneData _dontDestroy;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;


        public static int sceneCount => _scenes.Count(s => s.IsLoaded);

        internal static SceneData Find(int handle)
        {
            if (handle == DontDestroyHandle)
            {
                return _dontDestroy;
            }
            return _scenes.FirstOrDefault(s => s.Handle == handle);
        }

        /// <summary>
        /// Any name is accepted and added to the build list the first time it is loaded, so loading
        /// a name that was never registered succeeds here and gets the next build index, where
        /// Unity logs an error that the scene is not in the build settings and loads nothing.
        /// </summary>
        static SceneData Create(string name)
        {
            if (!_buildNames.Contains(name))
            {
                _buildNames.Add(name);
            }
            int index = _buildNames.IndexOf(name);
            var d = new SceneData { Handle = _nextHandle++, Name = name, BuildIndex = index, IsLoaded = true };
            _scenes.Add(d);
            return d;
        }

        public static Scene GetActiveScene()
        {
            if (!_scenes.Any(s => s.IsLoaded))
            {
                // The scene the player opens first; the start loads the real first scene by name.
                _active = Create(_buildNames.Count > 0 ? _buildNames[0] : "Main").Handle;
            }
            return new Scene(_active);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene._handle == DontDestroyHandle)
            {
                return false;
            }
            Scene old = GetActiveScene();
            _active = scene._handle;
            if (old != scene)
            {
                activeSceneChanged?.Invoke(old, scene);
            }
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(_scenes.Where(s => s.IsLoaded).ElementAt(index).Handle);
        }

        public static Scene GetSceneByName(string name)
        {
            SceneData d = _scenes.FirstOrDefault(s => s.IsLoaded && (s.Name == name || s.Name == System.IO.Path.GetFileNameWithoutExtension(name ?? "")));
            return new Scene(d?.Handle ?? 0);
        }

        static string NameOf(int index)
        {
            if (index < 0 || index >= _buildNames.Count)
            {
                throw new ArgumentException("Scene with build index " + index + " is not in the build settings.");
            }
            return _buildNames[index];
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Queue(sceneName, mode, new AsyncOperation());
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            LoadScene(NameOf(sceneBuildIndex), mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Queue(sceneName, mode, op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            return LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        }

        [Obsolete("Use UnloadSceneAsync")]
        public static bool UnloadScene(string sceneName)
        {
            Scene s = GetSceneByName(sceneName);
            if (!s.IsValid())
            {
                return false;
            }
            Unload(s.Data);
            return true;
        }

        /// <summary>
        /// A child object or an unloaded scene is ignored here without any message, where Unity
        /// reports an error because only root objects can be moved into a valid, loaded scene.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null || !scene.isLoaded)
            {
                return;
            }
            foreach (GameObject g in go.SelfAndDescendants(true))
            {
                g._scene = scene;
            }
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            if (_dontDestroy == null)
            {
                _dontDestroy = new SceneData { Handle = DontDestroyHandle, Name = "DontDestroyOnLoad", BuildIndex = -1, IsLoaded = true };
            }
            foreach (GameObject g in root.SelfAndDescendants(true))
            {
                g._scene = new Scene(DontDestroyHandle);
            }
        }

        static void Queue(string sceneName, LoadSceneMode mode, AsyncOperation op)
        {
            GetActiveScene();
            lock (_lock)
            {
                _pending.Add(() => Queue2(sceneName, mode, op));
            }
        }

        static void Queue2(string sceneName, LoadSceneMode mode, AsyncOperation op)
        {
            if (!op.allowSceneActivation)
            {
                // Held at 90% until the caller allows activation.
                op.SetProgress(0.9f);
                lock (_lock)
                {
                    _pending.Add(() => Queue2(sceneName, mode, op));
                }
                return;
            }
            Load(sceneName, mode);
            op.Complete();
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(sceneName ?? "");
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData d in _scenes.Where(s => s.IsLoaded).ToList())
                {
                    Unload(d, false);
                }
            }
            SceneData created = Create(name);
            if (mode == LoadSceneMode.Single)
            {
                Scene old = new Scene(_active);
                _active = created.Handle;
                activeSceneChanged?.Invoke(old, new Scene(created.Handle));
            }
            Debug.Log("Scene loaded: " + name + " (" + mode + ")");
            sceneLoaded?.Invoke(new Scene(created.Handle), mode);
        }

        static void Unload(SceneData d, bool reassignActive = true)
        {
            if (d == null || !d.IsLoaded)
            {
                return;
            }
            var scene = new Scene(d.Handle);
            foreach (GameObject go in scene.GetRootGameObjects())
            {
                EngineHost.DestroyNow(go);
            }
            d.IsLoaded = false;
            if (reassignActive && d.Handle == _active)
            {
                SceneData next = _scenes.FirstOrDefault(x => x.IsLoaded);
                if (next != null)
                {
                    _active = next.Handle;
                    activeSceneChanged?.Invoke(scene, new Scene(next.Handle));
                }
            }
            sceneUnloaded?.Invoke(scene);
        }

        internal static void ProcessPending()
        {
            List<Action> work;
            lock (_lock)
            {
                work = _pending.ToList();
                _pending.Clear();
            }
            foreach (Action a in work)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void ResetAll()
        {
            lock (_lock)
            {
                _pending.Clear();
            }
            _scenes.Clear();
            _buildNames.Clear();
            _dontDestroy = null;
            _active = 0;
        }
    }
}
