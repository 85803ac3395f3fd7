namespace GarraRio.Wpf.Controls;

using Velbebex.MVVM.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// Represents a <see cref="UserControl"/> implementation that splits the viewport.
/// </summary>
internal sealed class ViewportSplitter : UserControl
{
    /// <summary>
    /// Represents the <see cref="DependencyProperty"/> implementation for the
    /// <see cref="Length"/>.
    /// </summary>
    public static DependencyProperty LengthProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportSplitter>(p => p.Length),
        typeof(double),
        typeof(ViewportSplitter),
        new PropertyMetadata(3.0));

    /// <summary>
    /// Represents the <see cref="DependencyProperty"/> implementation for the
    /// <see cref="Fill"/>.
    /// </summary>
    public static DependencyProperty FillProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportSplitter>(p => p.Fill),
        typeof(Brush),
        typeof(ViewportSplitter),
        new UIPropertyMetadata(new SolidColorBrush(Colors.Red)));

    /// <summary>
    /// Represents the <see cref="DependencyProperty"/> implementation for the
    /// <see cref="IsHorizontal"/>.
    /// </summary>
    public static DependencyProperty IsHorizontalProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportSplitter>(p => p.IsHorizontal),
        typeof(bool),
        typeof(ViewportSplitter),
        new PropertyMetadata(true));

    /// <summary>
    /// Gets and sets the length of the splitter.
    /// </summary>
    public double Length
    {
        // The default is 3.0. No coercion or validation is registered, so zero or negative values
        // are stored unchanged.
        get => (double)this.GetValue(LengthProperty);
        set => this.SetValue(LengthProperty, value);
    }

    /// <summary>
    /// Gets and sets the fill of the splitter.
    /// </summary>
    public Brush Fill
    {
        // The default is a single red SolidColorBrush that is shared by every splitter which does
        // not set Fill.
        get => (Brush)this.GetValue(FillProperty);
        set => this.SetValue(FillProperty, value);
    }

    /// <summary>
    /// Gets and sets a value indicating whether the splitter is horizontal.
    /// </summary>
    public bool IsHorizontal
    {
        // The default is true. Changing it runs no code in this class, so any reaction to the
        // orientation must happen in a template or binding.
        get => (bool)this.GetValue(IsHorizontalProperty);
        set => this.SetValue(IsHorizontalProperty, value);
    }
}
