using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zenject;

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
    
        // An app's scene as its scene file would hold it: the installer on a SceneContext and the given scene views, each
        // unset serialized reference a child holding that component (in the scene, a view made through a Factory or holding
        // one, or a field named ...Prefab, is a prefab: under an inactive holder, its own parts inside it), arrays empty; the
        // context runs (after holds, if given, puts in the prefabs' art), then the scene wakes.
        public static GameObject AppScene<TInstaller>(Action<TInstaller> holds, params Type[] views) where TInstaller : MonoInstaller
        {
            var scene = Child(null, "Scene");
            scene.SetActive(false);
            var prefabs = Child(null, "Prefabs").transform;
            prefabs.gameObject.SetActive(false);
            var installer = scene.AddComponent<TInstaller>();
            Wire(installer, prefabs, 0);
            foreach (var view in views) Wire(scene.AddComponent(view), prefabs, 0);
            holds?.Invoke(installer);
            var context = scene.AddComponent<SceneContext>();
            context.Installers.Add(installer);
            context.Run();
            scene.SetActive(true);
            EngineHost.Tick();
            return scene;
        }

        // A prefab of the project's as it holds its parts: each unset serialized reference a child of its own, arrays empty.
        public static void Prefab(Component prefab) => Wire(prefab, null, 0);

        // A view made through a Factory.
        private static bool Made(Type type) => type.GetNestedType("Factory") != null;

        // The serialized fields of a type and its base types.
        private static System.Collections.Generic.IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField))) yield return field;
                }
            }
        }

        private static void Wire(object owner, Transform prefabs, int depth)
        {
            if (depth < 5)
            {
                foreach (var field in Fields(owner.GetType()).Where(f => f.GetValue(owner) == null))
                {
                    var t = field.FieldType;
                    // An abstract component (TMP_Text, Graphic) is held as its first concrete kind.
                    t = t.IsAbstract ? t.Assembly.GetTypes().First(s => s.IsSubclassOf(t) && !s.IsAbstract) : t;
                    if ((t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) && owner is Component)
                    {
                        var prefab = prefabs != null && (Made(t) || field.Name.EndsWith("Prefab") || Fields(t).Any(f => Made(f.FieldType)));
                        var go = Child((prefab ? prefabs : ((Component)owner).transform).gameObject, field.Name);
                        var component = t == typeof(GameObject) ? null : go.GetComponent(t) ?? go.AddComponent(t);
                        if (component != null) Wire(component, prefab ? null : prefabs, depth + 1);
                        field.SetValue(owner, (object)component ?? go);
                    }
                    else if (typeof(ScriptableObject).IsAssignableFrom(t)) { var asset = ScriptableObject.CreateInstance(t); Wire(asset, prefabs, depth + 1); field.SetValue(owner, asset); }
                    else if (t.IsArray) field.SetValue(owner, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsClass && t != typeof(string) && t.GetConstructor(Type.EmptyTypes) != null) field.SetValue(owner, Activator.CreateInstance(t));
                }
            }
        }
    }
}
