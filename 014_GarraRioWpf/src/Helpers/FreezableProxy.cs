/*
 * Holds two arbitrary object values, Data0 and Data1, as dependency properties on a Freezable, so
 * they take part in WPF property-system features such as bindings. The static constructor
 * registers both properties before any instance exists. It takes each registered name from a
 * hand-built property expression rather than from a literal. CreateInstanceCore lets Freezable
 * cloning create new instances.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using ConverterSupport;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Helpers
{
    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once UnusedAutoPropertyAccessor.Global
    internal sealed class FreezableProxy : Freezable
    {
        /// <inheritdoc />
        protected override Freezable CreateInstanceCore()
        {
            // Freezable requires this override; cloning uses it to get an empty instance before
            // copying values.
            return new FreezableProxy();
        }

        public static readonly DependencyProperty Data0Property;

        public static readonly DependencyProperty Data1Property;

        public object Data0
        {
            get => GetValue(Data0Property);
            set => SetValue(Data0Property, value);
        }

        static FreezableProxy()
        {
            // Builds the expression p => p.Data0 from the getter method and passes it to
            // GetPropertyNameFromTypedExpression to get the registered name.
            ParameterExpression parameter = System.Linq.Expressions.Expression.Parameter(typeof(FreezableProxy), StringVault.GetString(5177));
            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
// ReSharper disable once AssignNullToNotNullAttribute
            MemberExpression property = System.Linq.Expressions.Expression.Property(parameter, typeof(FreezableProxy).GetMethod("get_Data0"));
            Data0Property = DependencyProperty.Register(
                // ReSharper disable once AssignNullToNotNullAttribute
                ExpressionExtensions.GetPropertyNameFromTypedExpression<FreezableProxy>(System.Linq.Expressions.Expression.Lambda<Func<FreezableProxy, object>>(property, parameter)),
                typeof(object),
                typeof(FreezableProxy),
                new PropertyMetadata()
            );
            parameter = System.Linq.Expressions.Expression.Parameter(typeof(FreezableProxy), StringVault.GetString(5177));
            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
            property = System.Linq.Expressions.Expression.Property(parameter, typeof(FreezableProxy).GetMethod("get_Data1"));
            // Data1 is registered the same way, reusing the variables. Both properties are typed
            // object with default metadata, so any value is accepted and the default is null.
            Data1Property = DependencyProperty.Register(
                // ReSharper disable once AssignNullToNotNullAttribute
                ExpressionExtensions.GetPropertyNameFromTypedExpression<FreezableProxy>(System.Linq.Expressions.Expression.Lambda<Func<FreezableProxy, object>>(property, parameter)),
                typeof(object),
                typeof(FreezableProxy),
                new PropertyMetadata()
            );
        }

        public object Data1
        {
            get => GetValue(Data1Property);
            set => SetValue(Data1Property, value);
        }
    }
}
