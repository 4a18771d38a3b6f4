using System;
using System.Reflection;
using UnityEngine;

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
    }
}
