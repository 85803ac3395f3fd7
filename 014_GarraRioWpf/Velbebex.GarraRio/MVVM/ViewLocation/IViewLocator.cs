using System;

namespace Velbebex.MVVM.ViewLocation
{
    /// <summary>
    /// Pairs each view model type with the view that shows it, and makes that view.
    /// </summary>
    public interface IViewLocator
    {
        /// <summary>
        /// The program's main window, once it is made.
        /// </summary>
        object MainView { get; set; }

        /// <summary>
        /// Shows <typeparamref name="TViewModel"/> in a <typeparamref name="TView"/>.
        /// </summary>
        void Register<TViewModel, TView>();

        /// <summary>
        /// Makes the view paired with <paramref name="viewModelType"/>; null when none is paired.
        /// </summary>
        object CreateView(Type viewModelType, params object[] arguments);
    }
}
