/*
 * Wraps one value in a dependency object so that a binding can target it: the static constructor
 * registers a single dependency property of type object, owned by BindableValue, and the Value
 * accessor reads and writes through it.
 */
using System.Linq.Expressions;
using System.Windows;

using Velbebex.MVVM.Extensions;

namespace ConverterSupport
{
    internal sealed class BindableValue : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty;
        public object Value
        {
            get
            {
                return GetValue(BindableValue.ValueProperty);
            }
            set
            {
                SetValue(BindableValue.ValueProperty, value);
            }
        }

        static BindableValue()
        {
            System.Linq.Expressions.ParameterExpression parameter = System.Linq.Expressions.Expression.Parameter(typeof(BindableValue), nameof(BindableValue));
            var property = System.Linq.Expressions.Expression.Property(parameter, typeof(BindableValue).GetMethod("get_Value"));
            var parameters = new[] { parameter };
            // The registered name comes from a typed lambda that reads Value, passed through the
            // extension method, rather than from a string literal.
            BindableValue.ValueProperty = System.Windows.DependencyProperty.Register(System.Linq.Expressions.Expression.Lambda<System.Func<BindableValue, object>>(property, parameters).GetPropertyNameFromTypedExpression(), typeof(object), typeof(BindableValue));
        }
    }
}
