// The program's start: what the engine does when it opens the first scene. It loads the settings assets, builds the
// ProjectContext (the GlobalInstaller and the ScriptableObject installers it holds), runs the frame loop and prints the
// log. `dotnet run --project start [frames | <seconds>s]` stops after that many frames or seconds (default 30 s).
// The stand-in game server is started on the port of the BackendSettings asset unless one already answers there.
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Common.Signals;
using GalnoRex;
using GalnoRex.Signals;
using Newtonsoft.Json.Linq;
using SeldeTra.Stubs.GameServer;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace SeldeTra.Start
{
    public static class Program
    {
        private const float FrameTime = 1f / 60f;

        // The ScriptableObject installers the ProjectContext holds, in its order (the settings overrides' installer is not
        // built: README, "Left out").
        public static readonly string[] ScriptableObjectInstallers =
        {
            "QuavaVioGlobalInstaller", "HistoryInstaller", "LocalizationInstaller", "MitezaInstaller",
            "AnalyticsSignalsInstaller", "TrophyGlobalInstaller", "RepositoryInstaller", "HelpshiftInstaller",
            "ForHireGlobalInstaller", "EpisodeListenerGlobalInstaller", "RewardOverlayGlobalInstaller",
            "RewardGlobalInstaller",
        };

        public static void Main(string[] args)
        {
            string limit = args.Length > 0 ? args[0] : "30s";
            double seconds = limit.EndsWith("s") ? double.Parse(limit.TrimEnd('s')) : double.MaxValue;
            long frames = limit.EndsWith("s") ? long.MaxValue : long.Parse(limit);

            using (StartServerUnlessRunning())
            {
                // Rejections nothing handles are printed, as the engine prints uncaught exceptions.
                RSG.Promise.UnhandledException += (sender, e) => UnityEngine.Debug.LogException(e.Exception);
                var container = BuildContext().Container;
                // The app's milestones, beside what the code logs itself.
                container.Resolve<AppDidInitializeSignal>().Event += () => UnityEngine.Debug.Log("AppDidInitialize");
                container.Resolve<LoggedInSignal>().Event += () => UnityEngine.Debug.Log("LoggedIn");
                container.Resolve<QuavaVioDidLaunchSignal>().Event += app => UnityEngine.Debug.Log("QuavaVioDidLaunch: " + app.name);
                container.Resolve<AppDidStartSignal>().Event += () => UnityEngine.Debug.Log("AppDidStart");
                var clock = Stopwatch.StartNew();
                for (long frame = 0; frame < frames && clock.Elapsed.TotalSeconds < seconds && !EngineHost.IsQuitting; frame++)
                {
                    EngineHost.Tick(FrameTime);
                    Thread.Sleep(TimeSpan.FromSeconds(FrameTime));
                }
            }
        }

        // Builds the ProjectContext as the engine does from its prefab: the GlobalInstaller with its serialized fields from
        // the asset "GlobalInstaller", then the ScriptableObject installer assets (those whose class is in the build).
        public static ProjectContext BuildContext()
        {
            var globalInstaller = new GameObject("GlobalInstaller").AddComponent<GlobalInstaller>();
            JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("GlobalInstaller").text, globalInstaller);
            EngineHost.FillSerializedDefaults(globalInstaller);
            StandInPrefabs(globalInstaller);
            var game = typeof(GlobalInstaller).Assembly;
            var installers = ScriptableObjectInstallers
                .Select(name => (ScriptableObjectInstaller)Resources.Load(name,
                    game.GetTypes().First(t => t.Name == name && typeof(ScriptableObjectInstaller).IsAssignableFrom(t))))
                .ToList();
            installers.ForEach(StandInPrefabs);
            return ProjectContext.Create(new MonoInstaller[] { globalInstaller }, installers);
        }

        // A prefab is the asset "Prefabs/<Name>" (the field's name): its components by type name, each with its fields.
        // An empty prefab field gets that prefab, or without the asset a blank one holding only the field's component; an
        // empty slot of a prefab list likewise, named by the field and the slot's index.
        private static void StandInPrefabs(object holder)
        {
            var game = typeof(GlobalInstaller).Assembly;
            for (var type = holder.GetType(); type != null && type.Assembly == game; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(holder);
                    string name = field.Name.TrimStart('_');
                    name = char.ToUpperInvariant(name[0]) + name.Substring(1);
                    if (IsPrefab(field.FieldType) && value as Object == null)
                    {
                        field.SetValue(holder, Prefab(name, field.FieldType));
                    }
                    else if (value is Array slots && IsPrefab(field.FieldType.GetElementType()))
                    {
                        for (var i = 0; i < slots.Length; i++)
                        {
                            if (slots.GetValue(i) as Object == null)
                            {
                                slots.SetValue(Prefab(name + i, field.FieldType.GetElementType()), i);
                            }
                        }
                    }
                    else if (value != null && field.FieldType.Assembly == game && field.FieldType.IsClass && field.FieldType.IsDefined(typeof(SerializableAttribute)))
                    {
                        StandInPrefabs(value);
                    }
                }
            }
        }

        private static bool IsPrefab(Type type) => type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);

        private static Object Prefab(string name, Type type)
        {
            var prefab = new GameObject(name);
            prefab.transform.SetParent(Prefabs(), false);
            var asset = Resources.Load<TextAsset>("Prefabs/" + prefab.name);
            var components = asset == null ? new JObject() : JObject.Parse(asset.text);
            if (type != typeof(GameObject) && type != typeof(Transform) && components[type.Name] == null)
            {
                components.AddFirst(new JProperty(type.Name, new JObject()));
            }
            foreach (var entry in components.Properties())
            {
                var component = prefab.AddComponent(AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .First(t => t.Name == entry.Name && typeof(Component).IsAssignableFrom(t)));
                JsonUtility.FromJsonOverwrite(entry.Value.ToString(), component);
                EngineHost.FillSerializedDefaults(component);
                BlankAssets(component);
            }
            return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
        }

        // A prefab is in no scene: it sits under an inactive holder, so it runs nothing itself, and its copies come out active.
        private static Transform _prefabs;

        private static Transform Prefabs()
        {
            if (_prefabs == null)
            {
                var holder = new GameObject("[Prefabs]");
                holder.SetActive(false);
                Object.DontDestroyOnLoad(holder);
                _prefabs = holder.transform;
            }
            return _prefabs;
        }

        // Art is a blank placeholder: the asset fields of a blank prefab's component (mixer groups...) get blank assets.
        private static void BlankAssets(Component component)
        {
            for (var type = component.GetType(); type != null && type.Assembly == typeof(GlobalInstaller).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var t = field.FieldType;
                    if (typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject)
                        && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null && field.GetValue(component) as Object == null)
                    {
                        var asset = (Object)Activator.CreateInstance(t);
                        asset.name = field.Name.TrimStart('_');
                        field.SetValue(component, asset);
                    }
                }
            }
        }

        // The stand-in game server on the BackendSettings port, unless a server answers there already.
        private static IDisposable StartServerUnlessRunning()
        {
            int port = new Uri(Resources.Load<BackendSettings>("BackendSettings").BackendUrl).Port;
            try
            {
                using (new TcpClient("127.0.0.1", port))
                {
                    return null;
                }
            }
            catch (SocketException)
            {
                var server = new GameServer(port);
                server.Start();
                UnityEngine.Debug.Log("Game server at " + server.BaseUrl);
                return server;
            }
        }
    }
}
