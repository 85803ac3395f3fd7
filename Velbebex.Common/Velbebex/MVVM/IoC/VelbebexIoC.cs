using System;
using System.Collections.Concurrent;

namespace Velbebex.MVVM.IoC
{
    /// <summary>
    /// The view-model container: an interface is registered to an implementation, made on first
    /// resolve (by its parameterless constructor, or by the registration's factory) and then
    /// shared.
    /// </summary>
    public sealed class VelbebexIoC
    {
        private readonly ConcurrentDictionary<Type, IRegistration> _registrations = new ConcurrentDictionary<Type, IRegistration>();

        public static VelbebexIoC Default { get; } = new VelbebexIoC();

        public Registration<TInterface, TImplementation> Register<TInterface, TImplementation>() where TImplementation : TInterface
        {
            var registration = new Registration<TInterface, TImplementation>();
            _registrations[typeof(TInterface)] = registration;
            return registration;
        }

        public T Resolve<T>()
        {
            IRegistration registration;
            if (!_registrations.TryGetValue(typeof(T), out registration))
                throw new InvalidOperationException("No type is registered for " + typeof(T).FullName + ".");
            return (T)registration.Instance;
        }

        private interface IRegistration
        {
            object Instance { get; }
        }

        public sealed class Registration<TInterface, TImplementation> : IRegistration where TImplementation : TInterface
        {
            private readonly object _sync = new object();
            private Func<Type, TImplementation> _factory = type => (TImplementation)Activator.CreateInstance(typeof(TImplementation), true);
            private object _instance;

            internal Registration()
            {
            }

            /// <summary>Makes the instance with <paramref name="factory"/>, given the registered interface type.</summary>
            public Registration<TInterface, TImplementation> Factory(Func<Type, TImplementation> factory)
            {
                lock (_sync)
                {
                    _factory = factory;
                    _instance = null;
                }
                return this;
            }

            object IRegistration.Instance
            {
                get
                {
                    lock (_sync)
                    {
                        return _instance ?? (_instance = _factory(typeof(TInterface)));
                    }
                }
            }
        }
    }
}
