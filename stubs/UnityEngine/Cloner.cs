// Stand-in for the engine's Object.Instantiate: deep-clones a GameObject hierarchy with its components (copying
// the fields Unity serializes, references into the cloned hierarchy remapped to the clones), ScriptableObjects and
// plain assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            switch (original)
            {
                case GameObject go:
                    return CloneGameObject(go, parent, worldSpace, position, rotation)._map[go];
                case Component c:
                    return CloneGameObject(c.gameObject, parent, worldSpace, position, rotation)._map[c];
                case ScriptableObject so:
                    var map = new Dictionary<Object, Object>();
                    var clone = (ScriptableObject)Create(so.GetType());
                    map[so] = clone;
                    CopyFields(so, clone, map);
                    clone.name = so.name + "(Clone)";
                    Lifecycle.ScriptableCreated(clone);
                    return clone;
                default:
                    Object copy = original.CloneRaw();
                    copy.name = original.name + "(Clone)";
                    return copy;
            }
        }

        sealed class Result
        {
            public Dictionary<Object, Object> _map;
        }

        static Result CloneGameObject(GameObject src, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component src, Component dst)>();
            var scene = parent != null ? parent.gameObject.scene : SceneManagement.SceneManager.GetActiveScene();
            GameObject root = CloneTree(src, null, map, pairs, scene);
            root.name = src.name + "(Clone)";
            foreach (var p in pairs)
            {
                CopyFields(p.src, p.dst, map);
                if (p.src is Behaviour sb)
                {
                    ((Behaviour)p.dst)._enabled = sb._enabled;
                }
            }
            Transform t = root.transform;
            if (parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
                if (worldSpace && position == null)
                {
                    t.position = src.transform.position;
                    t.rotation = src.transform.rotation;
                }
            }
            if (position != null)
            {
                t.position = position.Value;
                t.rotation = rotation ?? Quaternion.identity;
            }
            Lifecycle.Apply(Lifecycle.Snapshot(root).Select(mb =>
            {
                EngineHost.Register(mb);
                return mb;
            }).ToList());
            map[src] = root;
            return new Result { _map = map };
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs, SceneManagement.Scene scene)
        {
            Transform tr = src.transform is RectTransform ? new RectTransform() : new Transform();
            tr.CopyFrom(src.transform);
            var go = new GameObject(src.name, tr, scene);
            go._activeSelf = src._activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = tr;
            if (parent != null)
            {
                tr._parent = parent;
                parent._children.Add(tr);
            }
            foreach (Component c in src._components.ToArray())
            {
                if (c is Transform || c._destroyed)
                {
                    continue;
                }
                var copy = (Component)Create(c.GetType());
                copy._gameObject = go;
                go._components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform._children.ToArray())
            {
                CloneTree(child.gameObject, tr, map, pairs, scene);
            }
            return go;
        }

        static object Create(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        static bool IsCoreType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        // Unity's rule: public non-readonly fields and [SerializeField] fields, not [NonSerialized]; the engine's
        // own stand-in types copy every field (their state is what the engine would serialize).
        static bool IsSerialized(FieldInfo f, bool engineType)
        {
            if (f.IsStatic || f.IsLiteral || f.IsNotSerialized)
            {
                return false;
            }
            if (engineType)
            {
                return true;
            }
            if (f.IsInitOnly)
            {
                return false;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true);
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && !IsCoreType(t); t = t.BaseType)
            {
                bool engineType = t.Assembly == EngineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f, engineType))
                    {
                        continue;
                    }
                    if (!engineType && !IsSerializableType(f.FieldType))
                    {
                        continue;
                    }
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    f.SetValue(dst, Copy(f.GetValue(src), map, engineType, depth));
                }
            }
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (typeof(UnityEventBase).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.Assembly == EngineAssembly && t.IsValueType)
            {
                return true;
            }
            // Interface and abstract field types fail this check, so [SerializeReference] fields
            // declared with them are skipped, whereas Unity copies them.
            return (t.IsValueType || t.IsClass) && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
        }

        static object Copy(object value, Dictionary<Object, Object> map, bool engineType, int depth)
        {
            switch (value)
            {
                case null:
                    // A null field stays null here, even when it has a [Serializable] class type.
                    // Unity's serializer instead gives the clone a new instance for such a field
                    // unless it is [SerializeReference].
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object c) ? c : o;
                case string _:
                    return value;
                case Delegate _:
                    return null;
                case UnityEventBase e:
                    // The clone gets an empty event, so persistent listeners set on the original
                    // are lost, whereas Unity's Instantiate copies them.
                    return Create(e.GetType());
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(decimal))
            {
                return value;
            }
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    copy.SetValue(Copy(arr.GetValue(i), map, engineType, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                bool delegates = typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0]);
                if (!delegates)
                {
                    foreach (object item in (IList)value)
                    {
                        list.Add(Copy(item, map, engineType, depth + 1));
                    }
                }
                return list;
            }
            if (t.IsValueType)
            {
                return value;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(HashSet<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                // Each copy gets its own set or table (an Animator's parameters), as the engine gives each copy its own.
                return Activator.CreateInstance(t, value);
            }
            if (depth < 10 && IsSerializableType(t))
            {
                object copy = Create(t);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }
}
