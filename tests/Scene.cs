using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Common.RewardOverlay.Installers;
using SeldeTra.History;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;
using static SeldeTra.Tests.App;

namespace SeldeTra.Tests
{
    // Stands for what a scene or prefab holds but the tests build in code: its objects' serialized fields, set or read
    // by name, and its child objects. (Not named Scene: that would hide UnityEngine.SceneManagement.Scene in the tests.)
    public static class SceneParts
    {
        public static T Get<T>(object owner, string field) => (T)Field(owner, field).GetValue(owner);

        public static void Set(object owner, string field, object value) => Field(owner, field).SetValue(owner, value);

        private static Transform _prefabs;

        // The field of that name on the object's type, else on its nearest base type that has one.
        private static FieldInfo Field(object owner, string field)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null) return info;
            }
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        // Opens the app (its scene is not written), then puts in it what the scene holds: the installer on a SceneContext
        // and the given scene views, each view field wired to a screen-sized child holding that view (a field whose view has
        // a Factory is a prefab, kept under an inactive holder out of the scene); the launch listener passes launch args on to the main view.
        public static GameObject OpenApp<TInstaller>(DiContainer container, SeldeTraSettings app, params Type[] views) where TInstaller : MonoInstaller =>
            OpenApp<TInstaller>(container, app, null, views);

        // The same, holds (if given) putting in the prefabs' art before the context runs.
        public static GameObject OpenApp<TInstaller>(DiContainer container, SeldeTraSettings app, Action<TInstaller> holds, params Type[] views) where TInstaller : MonoInstaller
        {
            container.Resolve<LaunchAppCommand>().Execute(app, null);
            Until(() => Loaded(app.AppScene));
            var scene = new GameObject("Scene", typeof(RectTransform));
            scene.SetActive(false);
            _prefabs = new GameObject("Prefabs").transform;
            _prefabs.gameObject.SetActive(false);
            Object.DontDestroyOnLoad(_prefabs.gameObject);
            var installer = scene.AddComponent<TInstaller>();
            Wire(installer, 0);
            var listener = (QuavaVioLaunchListener)View(typeof(QuavaVioLaunchListener), scene.transform, 0);
            foreach (var view in views) View(view, scene.transform, 0);
            holds?.Invoke(installer);
            var context = scene.AddComponent<SceneContext>();
            context.Installers.Add(installer);
            context.Run();
            scene.SetActive(true);
            var main = Get<Component>(installer, "_mainView");
            Get<QuavaVioLaunchListener.LauchArgsEvent>(listener, "_onSceneLoadedWithArgs")
                .AddListener(args => main.GetType().GetMethod("OnLoadedAppWithArgs").Invoke(main, new object[] { args }));
            EngineHost.Tick();
            return scene;
        }

        private static Component View(Type type, Transform parent, int depth)
        {
            type = type == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : type == typeof(Graphic) ? typeof(RawImage) : type;
            var go = Child((type.GetNestedType("Factory") != null ? _prefabs : parent).gameObject, type.Name);
            ((RectTransform)go.transform).sizeDelta = new Vector2(1080, 1920);
            var view = go.GetComponent(type) ?? go.AddComponent(type);
            Wire(view, depth);
            return view;
        }

        public static void Wire(object view, int depth)
        {
            for (var type = view.GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var t = field.FieldType;
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)) || field.GetValue(view) != null || depth > 5) continue;
                    if (t == typeof(GameObject)) field.SetValue(view, View(typeof(Transform), ((Component)view).transform, depth + 1).gameObject);
                    else if (typeof(Component).IsAssignableFrom(t)) field.SetValue(view, View(t, ((Component)view).transform, depth + 1));
                    else if (typeof(ScriptableObject).IsAssignableFrom(t)) { var asset = ScriptableObject.CreateInstance(t); field.SetValue(view, asset); Wire(asset, depth + 1); }
                    else if (t.IsArray) field.SetValue(view, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsClass && t != typeof(string) && t.GetConstructor(Type.EmptyTypes) != null) field.SetValue(view, Activator.CreateInstance(t));
                }
            }
        }

        // The rewards installer's reward view prefabs, their parts put in as the prefabs hold them.
        public static void RewardViews(params string[] views)
        {
            var installer = Resources.Load<RewardGlobalInstaller>("RewardGlobalInstaller");
            foreach (var view in views) Wire(Get<Component>(installer, view), 0);
        }

        public static T In<T>(GameObject scene) where T : Component => scene.GetComponentsInChildren<T>(true).First();

        // The character message scene as it holds its view, built in it once it has loaded (again after each unload).
        public static CharacterMessageView Messages()
        {
            var name = Resources.Load<AppSettings>("AppSettings").CharacterMessageScene;
            Until(() => Loaded(name));
            Assert.True(Loaded(name), "no character message is shown");
            var scene = SceneManager.GetSceneByName(name);
            var view = scene.GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<CharacterMessageView>()).FirstOrDefault();
            if (view != null) return view;
            var root = new GameObject(name, typeof(RectTransform));
            root.SetActive(false);
            view = (CharacterMessageView)View(typeof(CharacterMessageView), root.transform, 0);
            SceneManager.MoveGameObjectToScene(root, scene);
            root.AddComponent<SceneContext>().Run();
            root.SetActive(true);
            return view;
        }

        // The player reads the dialogue shown and moves on with the view's button; returns what was read.
        public static string Dismiss()
        {
            var view = Messages();
            var text = Get<TMP_Text>(view, "_text").text;
            Get<Button>(view, "_nextButton").onClick.Invoke();
            return text;
        }

        // A new UI object under the parent (none: a root object).
        public static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent?.transform, false);
            return child;
        }

        // Stands for the scene's objects: the component on an object of its own, each unset serialized reference a
        // component on a child object (filled the same way), arrays empty, serializable settings made.
        public static T Make<T>(Transform parent = null) where T : Component => (T)Make(typeof(T), parent, 0);

        private static Component Make(Type type, Transform parent, int depth)
        {
            var go = Child(parent?.gameObject, type.Name);
            if (parent == null) go.SetActive(false);
            return Fill(go.GetComponent(type) ?? go.AddComponent(type), depth);
        }

        public static T Fill<T>(T component, int depth)
        {
            for (var type = component.GetType(); type.Assembly == typeof(AppController).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    .Where(f => f.GetValue(component) == null || f.GetValue(component) is Object o && o == null))
                {
                    var t = field.FieldType;
                    // An abstract type (TMP_Text) is held as its first concrete kind.
                    var made = t.IsAbstract ? t.Assembly.GetTypes().FirstOrDefault(s => s.IsSubclassOf(t) && !s.IsAbstract) : t;
                    if (typeof(Component).IsAssignableFrom(t) && made != null && depth < 4) field.SetValue(component, Make(made, field.Name.EndsWith("Prefab") ? Prefabs() : (component as Component).transform, depth + 1));
                    else if (typeof(ScriptableObject).IsAssignableFrom(t)) field.SetValue(component, Fill(ScriptableObject.CreateInstance(t), depth));
                    else if (t.IsArray) field.SetValue(component, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute)) && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                        field.SetValue(component, Activator.CreateInstance(t));
                }
            }
            return component;
        }

        // A prefab is in no scene: under an inactive holder, so it runs nothing itself.
        private static Transform Prefabs()
        {
            var holder = new GameObject("[Prefabs]");
            holder.SetActive(false);
            Object.DontDestroyOnLoad(holder);
            return holder.transform;
        }

        // The scene's SceneContext injects its objects, then they wake.
        public static void RunScene(params Component[] roots)
        {
            var scene = new GameObject("SceneContext");
            scene.SetActive(false);
            SceneManager.MoveGameObjectToScene(scene, roots[0].gameObject.scene);
            scene.AddComponent<SceneContext>().Installers.AddRange(roots.OfType<MonoInstaller>());
            scene.SetActive(true);
            foreach (var root in roots) root.gameObject.SetActive(true);
            EngineHost.Tick();
        }
    }
}
