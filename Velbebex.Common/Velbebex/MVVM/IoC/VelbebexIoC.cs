using System;
using System.Collections.Concurrent;

namespace Velbebex.MVVM.IoC
{
    /// <summary>
    /// The view-model container: an interface is registered to an implementation, made on first
    /// resolve (by its parameterless constructor, or by the registration's factory) and then
    /// shared. A registration also answers to the name of its implementing type; a name that no
    /// registration carries falls back to the interface's registration.
    /// </summary>
    public sealed class VelbebexIoC
    {
        private readonly ConcurrentDictionary<Type, IRegistration> _registrations = new ConcurrentDictionary<Type, IRegistration>();
        private readonly ConcurrentDictionary<Tuple<Type, string>, IRegistration> _named = new ConcurrentDictionary<Tuple<Type, string>, IRegistration>();

        public static VelbebexIoC Default { get; } = new VelbebexIoC();

        /// <summary>Registers <typeparamref name="T"/> as its own implementation.</summary>
        public Registration<T, T> Register<T>() => Register<T, T>();

        public Registration<TInterface, TImplementation> Register<TInterface, TImplementation>() where TImplementation : TInterface
        {
            var registration = new Registration<TInterface, TImplementation>();
            _registrations[typeof(TInterface)] = registration;
            _named[Tuple.Create(typeof(TInterface), typeof(TImplementation).Name)] = registration;
            return registration;
        }

        public bool IsRegistered<T>() => _registrations.ContainsKey(typeof(T));

        public T Resolve<T>() => Resolve<T>(null);

        /// <summary>
        /// The instance registered under <paramref name="name"/>, else the one registered for
        /// <typeparamref name="T"/>.
        /// </summary>
        public T Resolve<T>(string name)
        {
            IRegistration registration;
            if ((name == null || !_named.TryGetValue(Tuple.Create(typeof(T), name), out registration))
                && !_registrations.TryGetValue(typeof(T), out registration))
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
            private Func<Type, TInterface> _factory = type => (TImplementation)Activator.CreateInstance(typeof(TImplementation), true);
            private object _instance;

            internal Registration()
            {
            }

            /// <summary>Makes the instance with <paramref name="factory"/>, given the registered interface type.</summary>
            public Registration<TInterface, TImplementation> Factory(Func<Type, TInterface> factory)
            {
                lock (_sync)
                {
                    _factory = factory;
                    _instance = null;
                }
                return this;
            }

            /// <summary>Makes the instance now rather than on first resolve.</summary>
            public Registration<TInterface, TImplementation> PreCreateInstance()
            {
                _ = ((IRegistration)this).Instance;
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
