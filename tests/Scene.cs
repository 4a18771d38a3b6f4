using System;
using System.Reflection;
using SeldeTra.History;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using static SeldeTra.Tests.App;

namespace SeldeTra.Tests
{
    // Stands for what a scene or prefab holds but the tests build in code: its objects' serialized fields, set or read
    // by name, and its child objects. (Not named Scene: that would hide UnityEngine.SceneManagement.Scene in the tests.)
    public static class SceneParts
    {
        public static T Get<T>(object owner, string field) => (T)Field(owner, field).GetValue(owner);

        public static void Set(object owner, string field, object value) => Field(owner, field).SetValue(owner, value);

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

        // A new UI object under the parent (none: a root object).
        public static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent?.transform, false);
            return child;
        }

        private static Transform _prefabs;

        // Opens the app (its scene is not written), then puts in it what the scene holds: the installer on a SceneContext
        // and the given scene views, each view field wired to a screen-sized child holding that view (a field whose view has
        // a Factory is a prefab, kept under an inactive holder out of the scene); the launch listener passes launch args on to the main view.
        public static GameObject OpenApp<TInstaller>(DiContainer container, SeldeTraettings app, params Type[] views) where TInstaller : MonoInstaller
        {
            container.Resolve<LaunchAppCommand>().Execute(app, null);
            Until(() => Loaded(app.AppScene));
            var scene = new GameObject("Scene", typeof(RectTransform));
            scene.SetActive(false);
            _prefabs = new GameObject("Prefabs").transform;
            _prefabs.gameObject.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(_prefabs.gameObject);
            var installer = scene.AddComponent<TInstaller>();
            Wire(installer, 0);
            var listener = (QuavaVioLaunchListener)View(typeof(QuavaVioLaunchListener), scene.transform, 0);
            foreach (var view in views) View(view, scene.transform, 0);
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
    }
}
