using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Velbebex.MVVM.Extensions;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// Ties a view's method to a property of its view model.
    /// </summary>
    public static class ViewModelBaseExtensions
    {
        /// <summary>
        /// Calls <paramref name="method"/> with the property's new value each time
        /// <paramref name="source"/> reports that the property changed (or that every property
        /// did, as <see cref="ViewModelBase.Invalidate"/> does). Disposing the result stops it.
        /// </summary>
        public static IDisposable AttachMethodUp<TSource, TProperty>(this TSource source, Expression<Func<TProperty>> property, Action<TProperty> method)
            where TSource : INotifyPropertyChanged
        {
            string name = ExpressionExtensions.GetPropertyNameFromExpression(property);
            Func<TProperty> read = property.Compile();
            void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                {
                    method(read());
                }
            }

            source.PropertyChanged += OnPropertyChanged;
            return System.Reactive.Disposables.Disposable.Create(() => source.PropertyChanged -= OnPropertyChanged);
        }
    }
}
