using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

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

        // Stands for the scene's objects: the component on an object of its own, each unset serialized reference a
        // component on a child object (filled the same way), arrays empty, serializable settings made.
        public static T Make<T>(Transform parent = null) where T : Component => (T)Make(typeof(T), parent, 0);

        private static Component Make(Type type, Transform parent, int depth)
        {
            var go = Child(parent?.gameObject, type.Name);
            if (parent == null) go.SetActive(false);
            return Fill(go.GetComponent(type) as Component ?? go.AddComponent(type), depth);
        }

        public static T Fill<T>(T component, int depth)
        {
            for (var type = component.GetType(); type.Assembly == typeof(AppController).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    .Where(f => f.GetValue(component) as object == null || f.GetValue(component) is Object o && o == null))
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
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            context.Installers.AddRange(roots.OfType<MonoInstaller>());
            context.Run();
            foreach (var root in roots) root.gameObject.SetActive(true);
            EngineHost.Tick();
        }
    }
}
