// Stand-in for the engine's player loop: MonoBehaviour messages found by reflection (any visibility, like Unity),
// and the activation/enable transitions (Awake, OnEnable, Start, OnDisable, OnDestroy).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> _methods = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            return _methods.GetOrAdd((type, name, argCount), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == key.Item2 && m.GetParameters().Length == key.Item3 && !m.IsGenericMethodDefinition)
                        {
                            return m;
                        }
                    }
                }
                return null;
            });
        }

        internal static bool Has(Object target, string name)
        {
            return FindMethod(target.GetType(), name, 0) != null;
        }

        internal static object Call(Object target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static bool CallMessage(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 1);
            if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                Call(mb, name, value);
                return true;
            }
            m = FindMethod(mb.GetType(), name, 0);
            if (m != null)
            {
                Call(mb, name);
                return true;
            }
            return false;
        }

        static void Awake(MonoBehaviour mb)
        {
            if (!mb._awoken)
            {
                mb._awoken = true;
                Call(mb, "Awake");
            }
        }

        static void Sync(MonoBehaviour mb)
        {
            if (mb._destroyed || mb._gameObject == null)
            {
                return;
            }
            bool active = mb._gameObject.activeInHierarchy;
            if (active)
            {
                Awake(mb);
            }
            if (mb._destroyed)
            {
                return;
            }
            bool on = active && mb._enabled && mb._gameObject.activeInHierarchy;
            if (on && !mb._onEnableCalled)
            {
                mb._onEnableCalled = true;
                Call(mb, "OnEnable");
            }
            else if (!on && mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                Call(mb, "OnDisable");
            }
            if (!mb._gameObject.activeInHierarchy)
            {
                Coroutines.Stop(mb, c => true);
            }
        }

        internal static List<MonoBehaviour> Snapshot(GameObject go)
        {
            return go.SelfAndDescendants(true).SelectMany(g => g._components.OfType<MonoBehaviour>()).ToList();
        }

        internal static void Apply(List<MonoBehaviour> behaviours)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                Sync(mb);
            }
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                EngineHost.Register(mb);
                Sync(mb);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb._gameObject != null && !mb._destroyed)
            {
                Sync(mb);
            }
        }

        internal static void RunStart(MonoBehaviour mb)
        {
            mb._started = true;
            object r = Call(mb, "Start");
            if (r is IEnumerator e && !mb._destroyed && mb.isActiveAndEnabled)
            {
                Coroutines.Start(mb, e);
            }
        }

        internal static void ScriptableCreated(ScriptableObject so)
        {
            EngineHost.Register(so);
            Call(so, "Awake");
            Call(so, "OnEnable");
        }

        internal static void DestroyBehaviour(MonoBehaviour mb)
        {
            if (mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                Call(mb, "OnDisable");
            }
            Coroutines.Stop(mb, c => true);
            if (mb._awoken)
            {
                Call(mb, "OnDestroy");
            }
        }
    }
}
