using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Velbebex.MVVM.ViewLocation
{
    /// <summary>
    /// Makes the paired view with the constructor that takes the arguments given (usually the view
    /// model); a view with only a parameterless constructor gets the first argument as its
    /// DataContext instead.
    /// </summary>
    public sealed class ViewLocator : IViewLocator
    {
        private readonly ConcurrentDictionary<Type, Type> _views = new ConcurrentDictionary<Type, Type>();

        /// <inheritdoc />
        public object MainView { get; set; }

        /// <inheritdoc />
        public void Register<TViewModel, TView>()
        {
            _views[typeof(TViewModel)] = typeof(TView);
        }

        /// <inheritdoc />
        public object CreateView(Type viewModelType, params object[] arguments)
        {
            if (viewModelType == null || !_views.TryGetValue(viewModelType, out Type viewType))
            {
                return null;
            }

            arguments = arguments ?? Array.Empty<object>();
            var constructor = viewType.GetConstructors().FirstOrDefault(c =>
            {
                var parameters = c.GetParameters();
                return parameters.Length == arguments.Length
                       && parameters.Zip(arguments, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(fits => fits);
            });
            if (constructor != null)
            {
                return constructor.Invoke(arguments);
            }

            object view = Activator.CreateInstance(viewType);
            if (arguments.Length > 0)
            {
                viewType.GetProperty("DataContext")?.SetValue(view, arguments[0]);
            }

            return view;
        }
    }
}
