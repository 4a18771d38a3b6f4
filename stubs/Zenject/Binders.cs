// Stand-in for Zenject 4.x (DI container): the fluent binders returned by Bind/BindInstance/
// BindFactory/BindCommand; each call records how the binding makes its object.
using System;
using System.Linq;

namespace Zenject
{
    /// <summary>
    /// This binder lacks WithId, FromMethod, FromResolve and AsCached, which Zenject's binders
    /// offer; the methods it does have only set fields on the BindInfo shared by the statement's
    /// contracts, and the container reads those fields when it resolves.
    /// </summary>
    public class ConcreteBinder
    {
        internal readonly BindInfo Info;
        private readonly Type[] _contracts;

        internal ConcreteBinder(BindInfo info, Type[] contracts)
        {
            Info = info;
            _contracts = contracts;
        }

        public ConcreteBinder To<TConcrete>()
        {
            var concrete = typeof(TConcrete);
            var wrong = _contracts.FirstOrDefault(c => !c.IsAssignableFrom(concrete));
            if (wrong != null)
            {
                throw new ZenjectException(DiContainer.Describe(concrete) + " cannot be bound to " + DiContainer.Describe(wrong));
            }
            Info.Concrete = concrete;
            return this;
        }

        public ConcreteBinder FromInstance(object instance)
        {
            if (instance != null)
            {
                var wrong = _contracts.FirstOrDefault(c => !c.IsInstanceOfType(instance));
                if (wrong != null)
                {
                    throw new ZenjectException("The instance of " + DiContainer.Describe(instance.GetType()) + " is not a " + DiContainer.Describe(wrong));
                }
                Info.Concrete = instance.GetType();
            }
            Info.Kind = CreateKind.Instance;
            Info.Instance = instance;
            return this;
        }

        public ConcreteBinder FromPrefab(UnityEngine.Object prefab)
        {
            Info.Kind = CreateKind.Prefab;
            Info.Prefab = prefab;
            return this;
        }

        public ConcreteBinder FromGameObject()
        {
            Info.Kind = CreateKind.NewGameObject;
            return this;
        }

        public ConcreteBinder WithGameObjectName(string gameObjectName)
        {
            Info.GameObjectName = gameObjectName;
            return this;
        }

        public ConcreteBinder AsSingle()
        {
            Info.Scope = Scope.Single;
            return this;
        }

        public ConcreteBinder AsTransient()
        {
            Info.Scope = Scope.Transient;
            return this;
        }

        public ConcreteBinder NonLazy()
        {
            Info.NonLazy = true;
            return this;
        }

        public ConcreteBinder WhenInjectedInto<T>()
        {
            Info.WhenInjectedInto = typeof(T);
            return this;
        }
    }

    // Says how a factory makes each new value (new object by default).
    public class FactoryBinder
    {
        private readonly BindInfo _valueInfo;

        internal FactoryBinder(BindInfo valueInfo)
        {
            _valueInfo = valueInfo;
        }

        /// <summary>
        /// This is the only creation choice offered here, while Zenject's factory binders have
        /// others such as FromMethod and FromResolve, so a factory built on this stub makes either
        /// new objects or prefab copies.
        /// </summary>
        public FactoryBinder FromPrefab(UnityEngine.Object prefab)
        {
            _valueInfo.Kind = CreateKind.Prefab;
            _valueInfo.Prefab = prefab;
            return this;
        }
    }

    // Scope of a command handler: AsSingle shares the container's single instance of the handler type.
    public class ScopeBinder
    {
        private readonly BindInfo _info;

        internal ScopeBinder(BindInfo info)
        {
            _info = info;
        }

        public ScopeBinder AsSingle()
        {
            _info.Scope = Scope.Single;
            return this;
        }
    }

    public class CommandBinder<TCommand, TParam1> where TCommand : Command<TParam1>
    {
        private readonly DiContainer _container;
        private readonly BindInfo _commandInfo;

        internal CommandBinder(DiContainer container, BindInfo commandInfo)
        {
            _container = container;
            _commandInfo = commandInfo;
        }

        public ScopeBinder To<THandler>(Func<THandler, Action<TParam1>> methodGetter)
        {
            var handlerInfo = new BindInfo { Concrete = typeof(THandler) };
            var container = _container;
            _commandInfo.OnCreated = c => ((TCommand)c).SetHandler(() => methodGetter((THandler)container.GetInstance(handlerInfo, null)));
            return new ScopeBinder(handlerInfo);
        }
    }

    public class CommandBinder<TCommand, TParam1, TParam2> where TCommand : Command<TParam1, TParam2>
    {
        private readonly DiContainer _container;
        private readonly BindInfo _commandInfo;

        internal CommandBinder(DiContainer container, BindInfo commandInfo)
        {
            _container = container;
            _commandInfo = commandInfo;
        }

        public ScopeBinder To<THandler>(Func<THandler, Action<TParam1, TParam2>> methodGetter)
        {
            var handlerInfo = new BindInfo { Concrete = typeof(THandler) };
            var container = _container;
            _commandInfo.OnCreated = c => ((TCommand)c).SetHandler(() => methodGetter((THandler)container.GetInstance(handlerInfo, null)));
            return new ScopeBinder(handlerInfo);
        }
    }
}
