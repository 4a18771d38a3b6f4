// Stand-in for the engine's native host: the frame loop (EngineHost.Tick), object registry, destroy queue,
// application pause/focus and quit messages, the device's input for the frames that follow, and Time / Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly object _lock = new object();
        static readonly List<GameObject> _gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<ScriptableObject> _scriptables = new List<ScriptableObject>();
        static readonly List<(Object obj, float at)> _pendingDestroy = new List<(Object, float)>();
        static string _assetsPath;
        static readonly System.Collections.Concurrent.ConcurrentQueue<Action> _mainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();

        public static string AssetsPath
        {
            get
            {
                if (_assetsPath == null)
                {
                    _assetsPath = Environment.GetEnvironmentVariable("SELDETRA_ASSETS");
                    if (string.IsNullOrEmpty(_assetsPath))
                    {
                        _assetsPath = FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory);
                    }
                }
                return _assetsPath;
            }
        }

        static string FindAssets(string start)
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string p = Path.Combine(dir.FullName, "001_SeldeTra", "Assets");
                if (Directory.Exists(p))
                {
                    return p;
                }
            }
            return null;
        }

        public static bool IsQuitting { get; private set; }

        internal static bool InFrame { get; private set; }

        static int _mainThreadId = Environment.CurrentManagedThreadId;

        internal static bool OnMainThread => Environment.CurrentManagedThreadId == _mainThreadId;

        public static void Tick(float deltaTime = 1f / 60f)
        {
            _mainThreadId = Environment.CurrentManagedThreadId;
            InFrame = true;
            try
            {
                Time.Advance(deltaTime);
                RunMainThreadQueue();
                SceneManager.ProcessPending();
                RunStarts();
                // FixedUpdate runs exactly once per Tick whatever the delta, and Time.deltaTime
                // inside it is the frame's delta. Unity runs FixedUpdate zero or more times per
                // frame in Time.fixedDeltaTime steps and reports fixedDeltaTime there.
                ForEachActive("FixedUpdate");
                RunStarts();
                ForEachActive("Update");
                Coroutines.Run(false);
                ForEachActive("LateUpdate");
                Coroutines.Run(true);
                RunDestroys();
                Input.EndFrame();
            }
            finally
            {
                InFrame = false;
            }
        }

        // What the engine's serializer gives the serialized fields that a loaded asset's data leaves out: a string is "",
        // a [Serializable] class a new instance, whose own fields are filled the same way (to the engine's depth limit).
        public static void FillSerializedDefaults(object target, int depth = 0)
        {
            var contract = (JsonObjectContract)JsonUtility.Settings.ContractResolver.ResolveContract(target.GetType());
            foreach (JsonProperty p in contract.Properties.Where(p => p.Readable && depth < 10))
            {
                Type t = p.PropertyType;
                object value = p.ValueProvider.GetValue(target);
                if (t == typeof(string) && value == null)
                {
                    p.ValueProvider.SetValue(target, "");
                }
                else if (t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
                    && !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    if (value == null)
                    {
                        value = Activator.CreateInstance(t);
                        p.ValueProvider.SetValue(target, value);
                    }
                    FillSerializedDefaults(value, depth + 1);
                }
            }
        }

        // Work handed over from other threads (finished HTTP transfers), run at the start of the next frame.
        internal static void RunOnMainThread(Action action)
        {
            _mainThread.Enqueue(action);
        }

        static void RunMainThreadQueue()
        {
            while (_mainThread.TryDequeue(out Action a))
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

        public static void Reset()
        {
            foreach (GameObject go in LiveGameObjects().Where(g => g.transform.parent == null).ToArray())
            {
                DestroyNow(go);
            }
            lock (_lock)
            {
                _gameObjects.Clear();
                _behaviours.Clear();
                _scriptables.Clear();
                _pendingDestroy.Clear();
            }
            Coroutines.Clear();
            SceneManager.ResetAll();
            Time.ResetAll();
            PlayerPrefs.ResetCache();
            AssetLoader.Clear();
            Input._touches = new Touch[0];
            Input._keys.Clear();
            Input._keysBefore.Clear();
            Array.Clear(Input._mouse, 0, 3);
            Array.Clear(Input._mouseBefore, 0, 3);
            IsQuitting = false;
        }

        // Input state for the frames that follow (the device's touches, keys, mouse and accelerometer).
        public static void SetTouches(params Touch[] touches)
        {
            Input._touches = touches ?? new Touch[0];
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                Input._keys.Add(key);
            }
            else
            {
                Input._keys.Remove(key);
            }
        }

        public static void SetMouse(int button, bool down, Vector3 position)
        {
            Input._mouse[button] = down;
            Input.mousePosition = position;
        }

        public static void SetAcceleration(Vector3 acceleration)
        {
            Input.acceleration = acceleration;
        }

        // The app goes to the background or comes back: the next frame sends focus and pause to the live behaviours.
        public static void SetPaused(bool paused)
        {
            RunOnMainThread(() =>
            {
                // Going: focus lost, then paused; coming back: resumed, then focus.
                foreach (string message in paused ? new[] { "OnApplicationFocus", "OnApplicationPause" } : new[] { "OnApplicationPause", "OnApplicationFocus" })
                {
                    foreach (MonoBehaviour mb in Behaviours())
                    {
                        if (mb._awoken && !mb._destroyed)
                        {
                            Lifecycle.Call(mb, message, message == "OnApplicationPause" ? paused : !paused);
                        }
                    }
                }
            });
        }

        public static void Quit()
        {
            if (IsQuitting)
            {
                return;
            }
            IsQuitting = true;
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb._awoken && !mb._destroyed)
                {
                    Lifecycle.Call(mb, "OnApplicationQuit");
                }
            }
        }

        static MonoBehaviour[] Behaviours()
        {
            lock (_lock)
            {
                return _behaviours.ToArray();
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in Behaviours())
                {
                    if (!mb._started && !mb._destroyed && mb._awoken && mb.isActiveAndEnabled)
                    {
                        any = true;
                        Lifecycle.RunStart(mb);
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        static void ForEachActive(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb._started && !mb._destroyed && mb._onEnableCalled && mb.isActiveAndEnabled && Lifecycle.Has(mb, message))
                {
                    Lifecycle.Call(mb, message);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            lock (_lock)
            {
                _gameObjects.Add(go);
            }
        }

        internal static void Register(MonoBehaviour mb)
        {
            lock (_lock)
            {
                _behaviours.Add(mb);
            }
        }

        internal static void Register(ScriptableObject so)
        {
            lock (_lock)
            {
                _scriptables.Add(so);
            }
        }

        internal static GameObject[] LiveGameObjects()
        {
            lock (_lock)
            {
                return _gameObjects.Where(g => !g._destroyed).ToArray();
            }
        }

        internal static IEnumerable<Object> FindLiveObjects(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                return LiveGameObjects().Where(g => includeInactive || g.activeInHierarchy);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                lock (_lock)
                {
                    return _scriptables.Where(s => !s._destroyed && type.IsInstanceOfType(s)).ToArray();
                }
            }
            return LiveGameObjects()
                .Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g._components)
                .Where(c => !c._destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled || true))
                .ToArray();
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            lock (_lock)
            {
                _pendingDestroy.Add((obj, Time.time + Math.Max(0f, delay)));
            }
        }

        static void RunDestroys()
        {
            List<Object> due;
            lock (_lock)
            {
                due = _pendingDestroy.Where(p => p.at <= Time.time).Select(p => p.obj).ToList();
                _pendingDestroy.RemoveAll(p => p.at <= Time.time);
            }
            foreach (Object o in due)
            {
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        Lifecycle.DestroyBehaviour(mb);
                    }
                    c._destroyed = true;
                    c._gameObject?._components.Remove(c);
                    lock (_lock)
                    {
                        _behaviours.Remove(c as MonoBehaviour);
                    }
                    break;
                case ScriptableObject so:
                    Lifecycle.Call(so, "OnDisable");
                    Lifecycle.Call(so, "OnDestroy");
                    so._destroyed = true;
                    lock (_lock)
                    {
                        _scriptables.Remove(so);
                    }
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = go.SelfAndDescendants(true).ToList();
            List<MonoBehaviour> behaviours = all.SelectMany(g => g._components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb._onEnableCalled)
                {
                    mb._onEnableCalled = false;
                    Lifecycle.Call(mb, "OnDisable");
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                Lifecycle.DestroyBehaviour(mb);
            }
            if (go._transform._parent != null)
            {
                go._transform._parent._children.Remove(go._transform);
                go._transform._parent = null;
            }
            lock (_lock)
            {
                foreach (GameObject g in all)
                {
                    g._destroyed = true;
                    foreach (Component c in g._components)
                    {
                        c._destroyed = true;
                    }
                    _gameObjects.Remove(g);
                }
                foreach (MonoBehaviour mb in behaviours)
                {
                    _behaviours.Remove(mb);
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // No cap applies here, unlike Unity, which limits deltaTime to Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            // This counts simulated frame time, not wall-clock time as in Unity, so it stands
            // still between Ticks and always equals unscaledTime.
            realtimeSinceStartup += dt;
            time += deltaTime;
        }

        internal static void ResetAll()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
