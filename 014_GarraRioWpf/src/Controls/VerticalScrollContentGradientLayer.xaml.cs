namespace GarraRio.Wpf.Controls;

using Velbebex.MVVM.Extensions;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for VerticalScrollContentGradientLayer.xaml
/// </summary>
internal sealed partial class VerticalScrollContentGradientLayer : UserControl
{
    /// <summary>
    /// Registered without metadata, so the value defaults to 0.0 and has no change callback.
    /// Anything that draws TopGradient from it must bind to it.
    /// </summary>
    public static DependencyProperty TopGradientDistanceProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<VerticalScrollContentGradientLayer>(p => p.TopGradientDistance),
        typeof(double),
        typeof(VerticalScrollContentGradientLayer));
    /// <summary>
    /// Same registration as the top distance: the default is 0.0 and a change runs no code here. It
    /// is meant for bindings from BottomGradient.
    /// </summary>
    public static DependencyProperty BottomGradientDistanceProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<VerticalScrollContentGradientLayer>(p => p.BottomGradientDistance),
        typeof(double),
        typeof(VerticalScrollContentGradientLayer));

    /// <summary>
    /// Gets and sets the distance to the top of the content.
    /// </summary>
    public double TopGradientDistance
    {
        // The unboxing cast holds because the property is registered as double. Setting a value of
        // any other type through SetValue throws.
        get => (double)this.GetValue(TopGradientDistanceProperty);
        set => this.SetValue(TopGradientDistanceProperty, value);
    }

    /// <summary>
    /// Gets and sets the distance to the bottom of the content.
    /// </summary>
    public double BottomGradientDistance
    {
        get => (double)this.GetValue(BottomGradientDistanceProperty);
        set => this.SetValue(BottomGradientDistanceProperty, value);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VerticalScrollContentGradientLayer"/> class.
    /// </summary>
    public VerticalScrollContentGradientLayer() : base()
    {
        // This creates GradientLayer, TopGradient and BottomGradient from the XAML. Their heights
        // and fills are left to the XAML and its bindings.
        this.InitializeComponent();
    }
}
