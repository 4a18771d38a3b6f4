// Stand-in for Zenject 4.x (DI container): the container that holds the bindings and really resolves
// them: constructor, field, property and method injection ([Inject] on non-public members and base
// classes too), identifiers, WhenInjectedInto conditions, AsSingle shared per concrete type,
// List<T> of every match, parent containers, prefab instantiation with injection of the whole copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Zenject
{
    internal enum CreateKind
    {
        New,
        Instance,
        Prefab,
        NewGameObject
    }

    internal enum Scope
    {
        Transient,
        Single,
        Cached
    }

    internal sealed class TypeValuePair
    {
        public Type Type;
        public object Value;
    }

    // How one binding makes its object; shared by the contracts of one Bind statement.
    internal sealed class BindInfo
    {
        public Type Concrete;
        public CreateKind Kind = CreateKind.New;
        public object Instance;
        public UnityEngine.Object Prefab;
        public string GameObjectName;
        public Scope Scope = Scope.Transient;
        public bool NonLazy;
        /// <summary>
        /// No binder here sets this, since ConcreteBinder has no WithId, unlike Zenject's; so every
        /// binding keeps a null Id, and a member marked [Inject(Id = ...)] of any type but
        /// DiContainer matches no binding and fails to resolve unless it is optional.
        /// </summary>
        public object Id;
        public Type WhenInjectedInto;
        public Action<object> OnCreated;
        public BindInfo FactoryValue;
        public bool HasCached;
        public object Cached;
    }

    internal sealed class Binding
    {
        public Type Contract;
        public BindInfo Info;
    }

    internal sealed class InjectContext
    {
        public Type MemberType;
        public object Id;
        public Type ObjectType;
        public bool Optional;
    }

    public class DiContainer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, InjectableInfo> InfoCache = new Dictionary<Type, InjectableInfo>();
        private static readonly List<Type> Constructing = new List<Type>();
        private static int _depth;

        private readonly DiContainer _parent;
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly Dictionary<SingletonKey, object> _singletons = new Dictionary<SingletonKey, object>();
        private readonly HashSet<object> _injected = new HashSet<object>(ReferenceEqualityComparer.Instance);

        // Where new GameObjects made by this container's bindings are put (the context's transform, or the scene root).
        internal Transform DefaultParent;

        public DiContainer()
        {
        }

        public DiContainer(DiContainer parent)
        {
            _parent = parent;
        }

        // ---- binding ----

        public ConcreteBinder Bind<TContract>()
        {
            return BindTypes(typeof(TContract), typeof(TContract));
        }

        public ConcreteBinder Rebind<TContract>()
        {
            Unbind<TContract>();
            return Bind<TContract>();
        }

        public void Unbind<TContract>()
        {
            _bindings.RemoveAll(b => b.Contract == typeof(TContract) && b.Info.Id == null);
        }

        public ConcreteBinder BindInstance<TContract>(TContract instance)
        {
            return Bind<TContract>().FromInstance(instance);
        }

        public ConcreteBinder BindAllInterfacesAndSelf<T>()
        {
            var contracts = new List<Type> { typeof(T) };
            contracts.AddRange(typeof(T).GetInterfaces());
            return BindTypes(typeof(T), contracts.ToArray());
        }

        public ConcreteBinder BindSignal<TSignal>()
        {
            return Bind<TSignal>().AsSingle();
        }

        public ConcreteBinder BindTrigger<TTrigger>()
        {
            return Bind<TTrigger>().AsSingle();
        }

        public CommandBinder<TCommand, TParam1> BindCommand<TCommand, TParam1>() where TCommand : Command<TParam1>
        {
            return new CommandBinder<TCommand, TParam1>(this, BindCached(typeof(TCommand)));
        }

        public CommandBinder<TCommand, TParam1, TParam2> BindCommand<TCommand, TParam1, TParam2>() where TCommand : Command<TParam1, TParam2>
        {
            return new CommandBinder<TCommand, TParam1, TParam2>(this, BindCached(typeof(TCommand)));
        }

        public FactoryBinder BindFactory<TValue, TFactory>() where TFactory : Factory<TValue>
        {
            return BindFactoryCore(typeof(TFactory), typeof(TValue));
        }

        public FactoryBinder BindFactory<TParam1, TValue, TFactory>() where TFactory : Factory<TParam1, TValue>
        {
            return BindFactoryCore(typeof(TFactory), typeof(TValue));
        }

        public FactoryBinder BindFactory<TParam1, TParam2, TValue, TFactory>() where TFactory : Factory<TParam1, TParam2, TValue>
        {
            return BindFactoryCore(typeof(TFactory), typeof(TValue));
        }

        public FactoryBinder BindFactory<TParam1, TParam2, TParam3, TValue, TFactory>() where TFactory : Factory<TParam1, TParam2, TParam3, TValue>
        {
            return BindFactoryCore(typeof(TFactory), typeof(TValue));
        }

        public void Install<TInstaller>() where TInstaller : Installer
        {
            Instantiate<TInstaller>().InstallBindings();
        }

        internal ConcreteBinder BindTypes(Type concrete, params Type[] contracts)
        {
            var info = new BindInfo { Concrete = concrete };
            foreach (var contract in contracts)
            {
                _bindings.Add(new Binding { Contract = contract, Info = info });
            }
            return new ConcreteBinder(info, contracts);
        }

        private BindInfo BindCached(Type type)
        {
            var info = BindTypes(type, type).Info;
            info.Scope = Scope.Cached;
            return info;
        }

        private FactoryBinder BindFactoryCore(Type factoryType, Type valueType)
        {
            var valueInfo = new BindInfo { Concrete = valueType };
            var info = BindCached(factoryType);
            info.FactoryValue = valueInfo;
            info.OnCreated = f => ((FactoryBase)f).ValueInfo = valueInfo;
            return new FactoryBinder(valueInfo);
        }

        // ---- resolving (host-facing) ----

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            return ResolveCore(new InjectContext { MemberType = type });
        }

        public void Inject(object injectable)
        {
            _injected.Add(injectable);
            InjectMembers(injectable, new List<TypeValuePair>());
        }

        public T Instantiate<T>(params object[] extraArgs)
        {
            return (T)Create(new BindInfo { Concrete = typeof(T) }, Pairs(extraArgs), null);
        }

        private static List<TypeValuePair> Pairs(object[] args)
        {
            return (args ?? new object[0]).Select(a =>
            {
                if (a == null)
                {
                    throw new ZenjectException("Extra arguments passed to Instantiate cannot be null (their type is unknown)");
                }
                return new TypeValuePair { Type = a.GetType(), Value = a };
            }).ToList();
        }

        // ---- resolving (internal) ----

        internal object ResolveCore(InjectContext ctx)
        {
            object value;
            if (!TryResolveCore(ctx, out value))
            {
                throw new ZenjectException("Unable to resolve " + Describe(ctx.MemberType)
                    + (ctx.Id != null ? " with id '" + ctx.Id + "'" : "")
                    + (ctx.ObjectType != null ? " while building " + Describe(ctx.ObjectType) : "")
                    + ": no binding for it in this container or its parents"
                    + (Constructing.Count > 0 ? " (constructing " + string.Join(" -> ", Constructing.Select(Describe)) + ")" : ""));
            }
            return value;
        }

        internal bool TryResolveCore(InjectContext ctx, out object value)
        {
            value = null;
            if (ctx.MemberType == typeof(DiContainer))
            {
                value = this;
                return true;
            }
            for (var c = this; c != null; c = c._parent)
            {
                var matches = c._bindings.Where(b => b.Contract == ctx.MemberType && Matches(b.Info, ctx)).ToList();
                if (matches.Count > 1)
                {
                    // A binding whose condition picked this consumer wins over the general ones.
                    var conditional = matches.Where(b => b.Info.WhenInjectedInto != null).ToList();
                    if (conditional.Count != 1)
                    {
                        throw new ZenjectException("Found " + matches.Count + " bindings for " + Describe(ctx.MemberType)
                            + (ctx.ObjectType != null ? " while building " + Describe(ctx.ObjectType) : "") + " where one was expected");
                    }
                    matches = conditional;
                }
                if (matches.Count == 1)
                {
                    value = c.GetInstance(matches[0].Info, null);
                    return true;
                }
            }
            var type = ctx.MemberType;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                var itemCtx = new InjectContext { MemberType = type.GetGenericArguments()[0], Id = ctx.Id, ObjectType = ctx.ObjectType };
                foreach (var m in AllMatches(itemCtx))
                {
                    list.Add(m.Item1.GetInstance(m.Item2.Info, null));
                }
                value = list;
                return list.Count > 0 || ctx.Optional;
            }
            return false;
        }

        private IEnumerable<Tuple<DiContainer, Binding>> AllMatches(InjectContext ctx)
        {
            for (var c = this; c != null; c = c._parent)
            {
                foreach (var b in c._bindings.Where(b => b.Contract == ctx.MemberType && Matches(b.Info, ctx)).ToList())
                {
                    yield return Tuple.Create(c, b);
                }
            }
        }

        private static bool Matches(BindInfo info, InjectContext ctx)
        {
            return Equals(info.Id, ctx.Id)
                && (info.WhenInjectedInto == null || (ctx.ObjectType != null && info.WhenInjectedInto.IsAssignableFrom(ctx.ObjectType)));
        }

        // Every local, unconditional binding of a lifecycle interface, in binding order, each object once.
        internal List<T> ResolveAllLocal<T>()
        {
            var result = new List<T>();
            foreach (var b in _bindings.Where(b => b.Contract == typeof(T) && b.Info.Id == null && b.Info.WhenInjectedInto == null).ToList())
            {
                var obj = (T)GetInstance(b.Info, null);
                if (obj != null && !result.Any(r => ReferenceEquals(r, obj)))
                {
                    result.Add(obj);
                }
            }
            return result;
        }

        internal void InjectBoundInstances()
        {
            foreach (var info in _bindings.Select(b => b.Info).Where(i => i.Kind == CreateKind.Instance).Distinct().ToList())
            {
                InjectOnce(info.Instance);
            }
        }

        internal void ResolveNonLazy()
        {
            foreach (var info in _bindings.Select(b => b.Info).Where(i => i.NonLazy).Distinct().ToList())
            {
                GetInstance(info, null);
            }
        }

        // The prefab objects named by this container's and its parents' bindings: templates, not scene objects.
        internal List<GameObject> PrefabTemplates()
        {
            var result = new List<GameObject>();
            for (var c = this; c != null; c = c._parent)
            {
                foreach (var info in c._bindings.Select(b => b.Info))
                {
                    foreach (var prefab in new[] { info.Prefab, info.FactoryValue?.Prefab })
                    {
                        var go = prefab as GameObject ?? (prefab as Component)?.gameObject;
                        if (go != null)
                        {
                            result.Add(go);
                        }
                    }
                }
            }
            return result;
        }

        internal void InjectOnce(object obj)
        {
            if (obj != null && _injected.Add(obj))
            {
                InjectMembers(obj, new List<TypeValuePair>());
            }
        }

        // ---- making objects ----

        internal object GetInstance(BindInfo info, List<TypeValuePair> args)
        {
            if (info.Kind == CreateKind.Instance)
            {
                InjectOnce(info.Instance);
                return info.Instance;
            }
            if (info.Scope == Scope.Single)
            {
                var key = new SingletonKey(info.Concrete, info.Kind, info.Prefab);
                object existing;
                if (_singletons.TryGetValue(key, out existing))
                {
                    return existing;
                }
                return Create(info, args, o => _singletons[key] = o);
            }
            if (info.Scope == Scope.Cached)
            {
                if (info.HasCached)
                {
                    return info.Cached;
                }
                return Create(info, args, o =>
                {
                    info.HasCached = true;
                    info.Cached = o;
                });
            }
            return Create(info, args, null);
        }

        // Makes a new object for the binding; `register` stores it before its members are injected, so
        // field-injected cycles between singletons resolve.
        internal object Create(BindInfo info, List<TypeValuePair> args, Action<object> register)
        {
            args = args ?? new List<TypeValuePair>();
            var type = info.Concrete;
            if (_depth > 200)
            {
                throw new ZenjectException("Resolution nested too deep while building " + Describe(type) + " (circular dependency?)");
            }
            _depth++;
            try
            {
                object result;
                if (info.Kind == CreateKind.Prefab)
                {
                    result = CreateFromPrefab(info, args, register);
                }
                else if (info.Kind == CreateKind.NewGameObject)
                {
                    var go = new GameObject(info.GameObjectName ?? type.Name);
                    go.SetActive(false);
                    if (DefaultParent != null)
                    {
                        go.transform.SetParent(DefaultParent, false);
                    }
                    result = go.AddComponent(type);
                    register?.Invoke(result);
                    InjectMembers(result, args);
                    go.SetActive(true);
                }
                else
                {
                    if (type == null || type.IsAbstract || type.IsInterface)
                    {
                        throw new ZenjectException("Cannot create " + Describe(type) + ": it is abstract; bind it with To<Concrete>()");
                    }
                    if (typeof(Component).IsAssignableFrom(type))
                    {
                        throw new ZenjectException("Cannot create the component " + Describe(type) + " with new: bind it FromPrefab, FromGameObject or FromInstance");
                    }
                    result = Construct(type, args);
                    register?.Invoke(result);
                    InjectMembers(result, args);
                }
                if (args.Count > 0)
                {
                    throw new ZenjectException("Unused arguments (" + string.Join(", ", args.Select(a => Describe(a.Type))) + ") while building " + Describe(type));
                }
                info.OnCreated?.Invoke(result);
                return result;
            }
            finally
            {
                _depth--;
            }
        }

        private object CreateFromPrefab(BindInfo info, List<TypeValuePair> args, Action<object> register)
        {
            var template = info.Prefab as GameObject ?? (info.Prefab as Component)?.gameObject;
            if (template == null)
            {
                throw new ZenjectException("Cannot instantiate a null prefab for " + Describe(info.Concrete));
            }
            // The copy is made inactive, injected, then activated, so its Awake/OnEnable see the injected members.
            var wasActive = template.activeSelf;
            if (wasActive)
            {
                template.SetActive(false);
            }
            GameObject copy;
            try
            {
                copy = DefaultParent != null ? UnityEngine.Object.Instantiate(template, DefaultParent) : UnityEngine.Object.Instantiate(template);
            }
            finally
            {
                if (wasActive)
                {
                    template.SetActive(true);
                }
            }
            if (info.GameObjectName != null)
            {
                copy.name = info.GameObjectName;
            }
            object main = copy;
            if (info.Concrete != typeof(GameObject))
            {
                main = copy.GetComponentInChildren(info.Concrete, true);
                if (main == null)
                {
                    UnityEngine.Object.DestroyImmediate(copy);
                    throw new ZenjectException("The prefab '" + template.name + "' has no " + Describe(info.Concrete) + " component");
                }
            }
            register?.Invoke(main);
            foreach (var mb in copy.GetComponentsInChildren<MonoBehaviour>(true))
            {
                _injected.Add(mb);
                InjectMembers(mb, ReferenceEquals(mb, main) ? args : new List<TypeValuePair>());
            }
            copy.SetActive(true);
            return main;
        }

        private object Construct(Type type, List<TypeValuePair> args)
        {
            var info = GetInfo(type);
            if (info.Constructor == null)
            {
                return Activator.CreateInstance(type);
            }
            if (Constructing.Contains(type))
            {
                throw new ZenjectException("Circular dependency in constructors: "
                    + string.Join(" -> ", Constructing.SkipWhile(t => t != type).Concat(new[] { type }).Select(Describe)));
            }
            Constructing.Add(type);
            object[] values;
            try
            {
                values = info.Constructor.GetParameters().Select(p => ResolveParameter(p, type, args)).ToArray();
            }
            finally
            {
                Constructing.RemoveAt(Constructing.Count - 1);
            }
            try
            {
                return info.Constructor.Invoke(values);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private void InjectMembers(object obj, List<TypeValuePair> args)
        {
            var type = obj.GetType();
            var info = GetInfo(type);
            foreach (var field in info.Fields)
            {
                var attr = field.GetCustomAttribute<InjectAttribute>();
                object value;
                if (ResolveMember(field.FieldType, attr, false, type, args, out value))
                {
                    field.SetValue(obj, value);
                }
            }
            foreach (var prop in info.Properties)
            {
                var attr = prop.GetCustomAttribute<InjectAttribute>();
                object value;
                if (ResolveMember(prop.PropertyType, attr, false, type, args, out value))
                {
                    if (prop.SetMethod != null)
                    {
                        prop.SetValue(obj, value);
                    }
                    else
                    {
                        prop.DeclaringType.GetField("<" + prop.Name + ">k__BackingField", Members)?.SetValue(obj, value);
                    }
                }
            }
            foreach (var method in info.Methods)
            {
                var values = method.GetParameters().Select(p => ResolveParameter(p, type, args)).ToArray();
                try
                {
                    method.Invoke(obj, values);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }
        }

        private object ResolveParameter(ParameterInfo p, Type objectType, List<TypeValuePair> args)
        {
            object value;
            var attr = p.GetCustomAttribute<InjectAttribute>();
            if (ResolveMember(p.ParameterType, attr, p.HasDefaultValue, objectType, args, out value))
            {
                return value;
            }
            if (p.HasDefaultValue && !(p.DefaultValue is DBNull))
            {
                return p.DefaultValue;
            }
            return p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
        }

        // Extra arguments are taken first (by type), then the containers are asked. False when an optional
        // member finds nothing (it keeps its default).
        private bool ResolveMember(Type memberType, InjectAttribute attr, bool hasDefault, Type objectType, List<TypeValuePair> args, out object value)
        {
            var id = attr?.Id;
            if (id == null)
            {
                var index = args.FindIndex(a => memberType.IsAssignableFrom(a.Type));
                if (index >= 0)
                {
                    value = args[index].Value;
                    args.RemoveAt(index);
                    return true;
                }
            }
            var ctx = new InjectContext { MemberType = memberType, Id = id, ObjectType = objectType, Optional = attr is InjectOptionalAttribute || hasDefault };
            if (ctx.Optional)
            {
                return TryResolveCore(ctx, out value);
            }
            value = ResolveCore(ctx);
            return true;
        }

        private static InjectableInfo GetInfo(Type type)
        {
            InjectableInfo info;
            lock (InfoCache)
            {
                if (InfoCache.TryGetValue(type, out info))
                {
                    return info;
                }
            }
            info = new InjectableInfo();
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (var t in chain)
            {
                info.Fields.AddRange(t.GetFields(Members).Where(f => f.IsDefined(typeof(InjectAttribute), true)));
                info.Properties.AddRange(t.GetProperties(Members).Where(p => p.IsDefined(typeof(InjectAttribute), true)));
                info.Methods.AddRange(t.GetMethods(Members).Where(m => m.IsDefined(typeof(InjectAttribute), true)));
            }
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var publicCtors = ctors.Where(c => c.IsPublic).ToArray();
            info.Constructor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                ?? (publicCtors.Length > 0 ? publicCtors : ctors).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            lock (InfoCache)
            {
                InfoCache[type] = info;
            }
            return info;
        }

        internal static string Describe(Type type)
        {
            if (type == null)
            {
                return "(no type)";
            }
            if (!type.IsGenericType)
            {
                return type.FullName ?? type.Name;
            }
            var name = type.GetGenericTypeDefinition().FullName ?? type.Name;
            var tick = name.IndexOf('`');
            return (tick >= 0 ? name.Substring(0, tick) : name) + "<" + string.Join(", ", type.GetGenericArguments().Select(Describe)) + ">";
        }

        private sealed class InjectableInfo
        {
            public ConstructorInfo Constructor;
            public readonly List<FieldInfo> Fields = new List<FieldInfo>();
            public readonly List<PropertyInfo> Properties = new List<PropertyInfo>();
            public readonly List<MethodInfo> Methods = new List<MethodInfo>();
        }

        // AsSingle shares one object per concrete type and way of making it, across all bindings of a container.
        private sealed class SingletonKey
        {
            private readonly Type _type;
            private readonly CreateKind _kind;
            private readonly object _source;

            public SingletonKey(Type type, CreateKind kind, object source)
            {
                _type = type;
                _kind = kind;
                _source = source;
            }

            public override bool Equals(object obj)
            {
                var other = obj as SingletonKey;
                return other != null && other._type == _type && other._kind == _kind && ReferenceEquals(other._source, _source);
            }

            public override int GetHashCode()
            {
                return (_type?.GetHashCode() ?? 0) * 31 + (int)_kind;
            }
        }
    }
}
