using System;
using System.Collections.Concurrent;

namespace Velbebex
{
    /// <summary>
    /// The program's service container: each interface is registered once, either as a
    /// singleton (one instance, made on first resolve, by its parameterless constructor or a
    /// factory) or as multi-instance (a new instance at every resolve).
    /// </summary>
    public sealed class SimpleIoC
    {
        private readonly ConcurrentDictionary<Type, Func<object[], object>> _registrations =
            new ConcurrentDictionary<Type, Func<object[], object>>();

        private SimpleIoC()
        {
        }

        public static SimpleIoC Current { get; } = new SimpleIoC();

        public static void RegisterSingleton<TInterface, TImplementation>() where TImplementation : TInterface
        {
            var instance = new Lazy<object>(() => Create(typeof(TImplementation), null));
            Current._registrations[typeof(TInterface)] = overloads => instance.Value;
        }

        /// <summary>Registers a singleton made by <paramref name="factory"/> on first resolve.</summary>
        public static void RegisterSingleton<TInterface>(Func<SimpleIoC, object[], TInterface> factory)
        {
            object[] firstOverloads = null;
            var instance = new Lazy<object>(() => factory(Current, firstOverloads));
            Current._registrations[typeof(TInterface)] = overloads =>
            {
                firstOverloads = firstOverloads ?? overloads;
                return instance.Value;
            };
        }

        public static void RegisterMultiInstance<TInterface, TImplementation>() where TImplementation : TInterface
        {
            Current._registrations[typeof(TInterface)] = overloads => Create(typeof(TImplementation), overloads);
        }

        /// <param name="overloads">Constructor arguments for a multi-instance type.</param>
        public T Resolve<T>(params object[] overloads)
        {
            Func<object[], object> registration;
            if (!_registrations.TryGetValue(typeof(T), out registration))
                throw new InvalidOperationException("No type is registered for " + typeof(T).FullName + ".");
            return (T)registration(overloads);
        }

        public bool CanResolve<T>()
        {
            return _registrations.ContainsKey(typeof(T));
        }

        private static object Create(Type type, object[] arguments)
        {
            return arguments == null || arguments.Length == 0
                ? Activator.CreateInstance(type, true)
                : Activator.CreateInstance(type, arguments);
        }
    }
}
