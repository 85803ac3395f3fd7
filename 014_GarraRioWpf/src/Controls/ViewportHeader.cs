namespace GarraRio.Wpf.Controls;

using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// Header for a viewport, with a text and a close button.
/// </summary>
internal sealed class ViewportHeader : Button
{
    /// <summary>
    /// <see cref="DependencyProperty"/> for <see cref="IsSelected"/>.
    /// </summary>
    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(p => p.IsSelected),
        typeof(bool),
        typeof(ViewportHeader),
        new PropertyMetadata(false));

    /// <summary>
    /// <see cref="DependencyProperty"/> for <see cref="IsVisualSelected"/>.
    /// </summary>
    public static readonly DependencyProperty IsVisualSelectedProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(p => p.IsVisualSelected),
        typeof(bool),
        typeof(ViewportHeader),
        new PropertyMetadata(false));

    /// <summary>
    /// <see cref="DependencyProperty"/> for <see cref="HeaderName"/>.
    /// </summary>
    public static readonly DependencyProperty HeaderNameProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(p => p.HeaderName),
        typeof(string),
        typeof(ViewportHeader),
        new PropertyMetadata(GarraRio.ViewportPopupStrings.replaymanager));

    /// <summary>
    /// <see cref="DependencyProperty"/> for <see cref="HeaderIconVisibility"/>.
    /// </summary>
    public static readonly DependencyProperty HeaderIconVisibilityProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(p => p.HeaderIconVisibility),
        typeof(Visibility),
        typeof(ViewportHeader),
        new PropertyMetadata(Visibility.Hidden));

    /// <summary>
    /// <see cref="DependencyProperty"/> for <see cref="HeaderIconResourceId"/>.
    /// </summary>
    public static readonly DependencyProperty HeaderIconResourceIdProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(p => p.HeaderIconResourceId),
        typeof(string),
        typeof(ViewportHeader),
        new PropertyMetadata((object)null));

    /// <summary>
    /// <see cref="DependencyProperty"/> for <see cref="HeaderIconOverrideColor"/>.
    /// </summary>
    public static readonly DependencyProperty HeaderIconOverrideColorProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(p => p.HeaderIconOverrideColor),
        typeof(Color?),
        typeof(ViewportHeader),
        new PropertyMetadata(null));

    /// <summary>
    /// <see cref="DependencyProperty"/> for <see cref="CloseCommand"/>.
    /// </summary>
    public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(p => p.CloseCommand),
        typeof(ICommand),
        typeof(ViewportHeader));

    /// <summary>
    /// <see cref="DependencyProperty"/> for <see cref="SelectCommand"/>.
    /// </summary>
    public static readonly DependencyProperty SelectCommandProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(p => p.SelectCommand),
        typeof(ICommand),
        typeof(ViewportHeader));

    /// <summary>
    /// Gets or sets a value indicating whether the viewport is selected.
    /// </summary>
    public bool IsSelected
    {
        // The default is false. Nothing in this class sets it, so the value comes from bindings or
        // from a template.
        get => (bool)this.GetValue(IsSelectedProperty);
        set => this.SetValue(IsSelectedProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the viewport is visually selected.
    /// </summary>
    public bool IsVisualSelected
    {
        // This is a separate flag from IsSelected, so the visual highlight can differ from the
        // selection state. It also defaults to false.
        get => (bool)this.GetValue(IsVisualSelectedProperty);
        set => this.SetValue(IsVisualSelectedProperty, value);
    }

    /// <summary>
    /// Gets or sets the header name.
    /// </summary>
    public string HeaderName
    {
        // Defaults to the localized replaymanager resource string, which is read once when the
        // class is registered.
        get => (string)this.GetValue(HeaderNameProperty);
        set => this.SetValue(HeaderNameProperty, value);
    }

    /// <summary>
    /// Gets or sets the visibility of the header icon.
    /// </summary>
    public Visibility HeaderIconVisibility
    {
        // The default is Hidden, not Collapsed, so the icon keeps its layout space even when it is
        // not shown.
        get => (Visibility)this.GetValue(HeaderIconVisibilityProperty);
        set => this.SetValue(HeaderIconVisibilityProperty, value);
    }

    /// <summary>
    /// Gets or sets the header icon resource id.
    /// </summary>
    public string HeaderIconResourceId
    {
        // Defaults to null, which means no icon resource is named. Resolving this id is left to
        // the template.
        get => (string)this.GetValue(HeaderIconResourceIdProperty);
        set => this.SetValue(HeaderIconResourceIdProperty, value);
    }

    /// <summary>
    /// Gets or sets the override color of the header icon. Currently only applies for non-vector graphics.
    /// </summary>
    public Color? HeaderIconOverrideColor
    {
        // Null means no override is applied. The property is registered as Color? with a null
        // default, so null is a valid stored value.
        get => (Color?)this.GetValue(HeaderIconOverrideColorProperty);
        set => this.SetValue(HeaderIconOverrideColorProperty, value);
    }

    /// <summary>
    /// Gets or sets the close command.
    /// </summary>
    public ICommand CloseCommand
    {
        // Registered without metadata, so the default is null. The template is responsible for
        // handling a header that has no close command.
        get => (ICommand)this.GetValue(CloseCommandProperty);
        set => this.SetValue(CloseCommandProperty, value);
    }

    /// <summary>
    /// Gets or sets the select command.
    /// </summary>
    public ICommand SelectCommand
    {
        // Also defaults to null. It is separate from the Button's own Command property, so a click
        // and a selection can be bound to different commands.
        get => (ICommand)this.GetValue(SelectCommandProperty);
        set => this.SetValue(SelectCommandProperty, value);
    }
}
