/*
 * Extends a plain button with a bindable selected flag and an optional repeat-input service, which
 * is started when a mouse button goes down over the button and stopped when one comes up.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.RepeatInput;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal class SelectedButton : Button
    {
        /// <summary>
        /// Registered without metadata, so as a bool it defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<SelectedButton>(x => x.IsSelected),
            typeof(bool), typeof(SelectedButton));
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public static readonly DependencyProperty RepeatServiceProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<SelectedButton>(x => x.RepeatService),
            typeof(RepeatInputService), typeof(SelectedButton));
        public RepeatInputService RepeatService
        {
            get => (RepeatInputService)GetValue(RepeatServiceProperty);
            set => SetValue(RepeatServiceProperty, value);
        }
        
        /// <summary>
        /// The base handler runs first and the service starts after it; with no service set, the
        /// button behaves as an ordinary button.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            RepeatService?.Start();
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            RepeatService?.Stop();
        }
    }
}
