/*
 * Base user control for advanced-option views that gives derived views three string dependency
 * properties: a header, an info icon resource id, and an info icon visibility value. Each CLR
 * property only wraps GetValue/SetValue, so XAML bindings and styles act on the registered
 * property rather than on a backing field.
 */
using Velbebex.MVVM.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    internal class AdvancedOptionViewBase : UserControl
    {
        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public string InfoIconResourceId
        {
            get => (string)GetValue(InfoIconResourceIdProperty);
            set => SetValue(InfoIconResourceIdProperty, value);
        }

        public string IsInfoIconVisible
        {
            get => (string)GetValue(IsInfoIconVisibleProperty);
            set => SetValue(IsInfoIconVisibleProperty, value);
        }

        /// <summary>
        /// Registered without metadata, so the default is null and a change runs no callback.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty
            .Register(
                nameof(Header),
                typeof(string),
                typeof(AdvancedOptionViewBase));

        public static readonly DependencyProperty InfoIconResourceIdProperty =
            DependencyProperty.Register(
                nameof(InfoIconResourceId),
                typeof(string),
                typeof(AdvancedOptionViewBase));

        public static readonly DependencyProperty IsInfoIconVisibleProperty =
            DependencyProperty.Register(
                nameof(IsInfoIconVisible),
                typeof(string),
                typeof(AdvancedOptionViewBase));
    }
}
