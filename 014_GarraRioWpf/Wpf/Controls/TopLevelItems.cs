using System.Windows;

namespace GarraRio.Wpf.Controls.MultiState
{
    /// <summary>
    /// The width a button of a multi-state row has to show its text in; the theme's button style sets
    /// it from the button's own width, and the text-fitting bindings read it.
    /// </summary>
    internal static class TopLevelItems
    {
        public static readonly DependencyProperty AttachedElementWidthProperty = DependencyProperty.RegisterAttached(
            "AttachedElementWidth", typeof(double), typeof(TopLevelItems), new FrameworkPropertyMetadata(double.NaN));

        public static double GetAttachedElementWidth(DependencyObject element) => (double)element.GetValue(AttachedElementWidthProperty);

        public static void SetAttachedElementWidth(DependencyObject element, double value) => element.SetValue(AttachedElementWidthProperty, value);
    }
}
