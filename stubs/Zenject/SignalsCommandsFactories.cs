// Stand-in for Zenject 4.x (DI container): signals with nested triggers (a trigger fires the signal
// class it is nested in), commands whose handler is resolved each time Execute runs, and factories
// that run their binding (new object or prefab copy, injected with the Create arguments).
using System;
using System.Collections.Generic;

namespace Zenject
{
    /// <summary>
    /// Triggers of two-parameter signals have no Fire and no link to their signal in this stub,
    /// unlike Zenject, whose TriggerBase fires its signal with both arguments.
    /// </summary>
    internal static class TriggerLookup
    {
        // A trigger class is declared inside its signal class; the signal is the container's one of that type.
        public static T SignalFor<T>(DiContainer container, Type triggerType) where T : class
        {
            var signalType = triggerType.DeclaringType;
            if (signalType == null || !typeof(T).IsAssignableFrom(signalType))
            {
                throw new ZenjectException(DiContainer.Describe(triggerType) + " must be declared inside its signal class");
            }
            return (T)container.Resolve(signalType);
        }
    }

    public class Signal
    {
        public event Action Event;

        public abstract class TriggerBase
        {
            private Signal _signal;

            [Inject]
            private void BindToSignal(DiContainer container)
            {
                _signal = TriggerLookup.SignalFor<Signal>(container, GetType());
            }

            public void Fire()
            {
                _signal.Event?.Invoke();
            }
        }
    }

    public class Signal<TParam1>
    {
        public event Action<TParam1> Event;

        public abstract class TriggerBase
        {
            private Signal<TParam1> _signal;

            [Inject]
            private void BindToSignal(DiContainer container)
            {
                _signal = TriggerLookup.SignalFor<Signal<TParam1>>(container, GetType());
            }

            public void Fire(TParam1 p1)
            {
                _signal.Event?.Invoke(p1);
            }
        }
    }

    public class Signal<TParam1, TParam2>
    {
        public event Action<TParam1, TParam2> Event;

        public abstract class TriggerBase
        {
        }
    }

    public class Signal<TParam1, TParam2, TParam3>
    {
        public event Action<TParam1, TParam2, TParam3> Event;

        public abstract class TriggerBase
        {
            private Signal<TParam1, TParam2, TParam3> _signal;

            [Inject]
            private void BindToSignal(DiContainer container)
            {
                _signal = TriggerLookup.SignalFor<Signal<TParam1, TParam2, TParam3>>(container, GetType());
            }

            public void Fire(TParam1 p1, TParam2 p2, TParam3 p3)
            {
                _signal.Event?.Invoke(p1, p2, p3);
            }
        }
    }

    public class Command<TParam1>
    {
        private Func<Action<TParam1>> _handler;

        internal void SetHandler(Func<Action<TParam1>> handler)
        {
            _handler = handler;
        }

        public void Execute(TParam1 p1)
        {
            if (_handler == null)
            {
                throw new ZenjectException(GetType().Name + " has no handler: bind it with BindCommand<..>().To<Handler>(h => h.Method)");
            }
            _handler()(p1);
        }
    }

    public class Command<TParam1, TParam2>
    {
        private Func<Action<TParam1, TParam2>> _handler;

        internal void SetHandler(Func<Action<TParam1, TParam2>> handler)
        {
            _handler = handler;
        }

        public void Execute(TParam1 p1, TParam2 p2)
        {
            if (_handler == null)
            {
                throw new ZenjectException(GetType().Name + " has no handler: bind it with BindCommand<..>().To<Handler>(h => h.Method)");
            }
            _handler()(p1, p2);
        }
    }

    public abstract class FactoryBase
    {
        [Inject]
        private DiContainer _container;

        // Set by BindFactory; a factory bound with a plain Bind makes new objects of its value type.
        internal BindInfo ValueInfo;

        internal object CreateValue(Type valueType, params TypeValuePair[] args)
        {
            if (_container == null)
            {
                throw new ZenjectException(GetType().Name + " was not made by a container");
            }
            return _container.Create(ValueInfo ?? new BindInfo { Concrete = valueType }, new List<TypeValuePair>(args), null);
        }

        internal static TypeValuePair Arg<T>(T value)
        {
            return new TypeValuePair { Type = typeof(T), Value = value };
        }
    }

    public class Factory<TValue> : FactoryBase
    {
        public TValue Create()
        {
            return (TValue)CreateValue(typeof(TValue));
        }
    }

    public class Factory<TParam1, TValue> : FactoryBase
    {
        public TValue Create(TParam1 p1)
        {
            return (TValue)CreateValue(typeof(TValue), Arg(p1));
        }
    }

    public class Factory<TParam1, TParam2, TValue> : FactoryBase
    {
        public TValue Create(TParam1 p1, TParam2 p2)
        {
            return (TValue)CreateValue(typeof(TValue), Arg(p1), Arg(p2));
        }
    }

    public class Factory<TParam1, TParam2, TParam3, TValue> : FactoryBase
    {
        public TValue Create(TParam1 p1, TParam2 p2, TParam3 p3)
        {
            return (TValue)CreateValue(typeof(TValue), Arg(p1), Arg(p2), Arg(p3));
        }
    }
}
