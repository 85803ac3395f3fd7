/*
 * Selectable button that carries an integer Index, set through the constructor or the Index
 * property; the parameterless constructor, which XAML instantiation needs, starts it at 1.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal class MultiStateButton : SelectedButton, IIndexedButton
    {
        /// <summary>
        /// No metadata is given, so the registered default is 0; every constructor replaces it.
        /// </summary>
        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register(
            ((Expression<Func<MultiStateButton, object>>) (o => o.Index))
            .GetPropertyNameFromTypedExpression(), typeof(int), typeof(SelectedButton));

        public MultiStateButton( int index)
        {
            Index = index;
        }

        public MultiStateButton() : this( 1) { }

        public int Index
        {
            get => (int) GetValue( IndexProperty);
            set => SetValue( IndexProperty, value);
        }
    }

}
