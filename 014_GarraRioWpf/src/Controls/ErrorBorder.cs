/*
 * Extends Border with a brush for the valid state, a brush for the error state and a HasError
 * flag, all as dependency properties so they can be bound or styled. The default brushes are built
 * once in the static constructor from theme colours. Nothing in this class reads HasError or
 * switches between the brushes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.Extensions;
using Velbebex.Services.Themes;

namespace GarraRio.Wpf.Controls
{
    internal sealed class ErrorBorder : Border
    {
        /// <summary>
        /// Static field initializers run before the static constructor body, so these theme colours
        /// are ready when the default brushes are built.
        /// </summary>
        private static readonly Velbebex.Common.Types.Drawing.Color BorderDefault = ThemeArgs.Border.ToResourcedHTMLColour();
        private static readonly Velbebex.Common.Types.Drawing.Color ErrorDefault = ThemeArgs.ValidationError.ToResourcedHTMLColour();
        public static readonly DependencyProperty ValidColorProperty;
        public static readonly DependencyProperty ErrorColorProperty;
        public static readonly DependencyProperty HasErrorProperty;

        public SolidColorBrush ValidColor
        {
            get => (SolidColorBrush)GetValue(ValidColorProperty);
            set => SetValue(ValidColorProperty, value);
        }

        public SolidColorBrush ErrorColor
        {
            get => (SolidColorBrush)GetValue(ErrorColorProperty);
            set => SetValue(ErrorColorProperty, value);
        }

        public bool HasError
        {
            get => (bool)GetValue(HasErrorProperty);
            set => SetValue(HasErrorProperty, value);
        }

        static ErrorBorder()
        {
            // Channels are copied one by one because the theme colour is a Velbebex type and the
            // brush needs a System.Windows.Media.Color. Each registration builds one brush, used
            // as the default by every ErrorBorder.
            ValidColorProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ErrorBorder>(border => border.ValidColor),
                typeof(SolidColorBrush),
                typeof(ErrorBorder),
                new PropertyMetadata(new SolidColorBrush() { Color = new Color() { A = BorderDefault.A, R = BorderDefault.R, G = BorderDefault.G, B = BorderDefault.B } }));

            ErrorColorProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ErrorBorder>(border => border.ErrorColor),
                typeof(SolidColorBrush),
                typeof(ErrorBorder),
                new PropertyMetadata(new SolidColorBrush() { Color = new Color() { A = ErrorDefault.A, R = ErrorDefault.R, G = ErrorDefault.G, B = ErrorDefault.B } }));

            // No metadata is given, so HasError defaults to false.
            HasErrorProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ErrorBorder>(border => border.HasError),
                typeof(bool),
                typeof(ErrorBorder));
        }

        public ErrorBorder()
        {
        }
    }
}
