/*
 * Builds one button per string in ItemsSource, each holding a TextBlock whose text and font size
 * are computed by multi-bindings from the nearest button's attached width and the "Medium" font
 * resource. Selection runs both ways through SelectedItem: a click writes the button's item into
 * it, and every button's IsSelected is bound back to it by string equality. RefreshState tears
 * down and rebuilds all buttons. It runs each time the control becomes visible and, between Loaded
 * and Unloaded, on every culture change reported by a localizer that all instances share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ConverterSupport;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using GarraRio.Wpf.Controls.Buttons;
using GarraRio.Wpf.Helpers.Converters;
using GarraRio.Wpf.Helpers.Definitions;

namespace GarraRio.Wpf.Controls.MultiState;

internal sealed class TextWrappingMultiStateControl : WrappingMultiStateControl
{
    /// <summary>
    /// The culture subscription exists only from Loaded to Unloaded, so a control that is reloaded
    /// after unloading subscribes again.
    /// </summary>
    public TextWrappingMultiStateControl()
    {
        this.IsVisibleChanged += OnIsVisibleChanged;
        Loaded += Control_Loaded;
        Unloaded += Control_Unloaded;
    }

    #region figures
        
        
    /// <summary>The selected item, shown as selected among the buttons of the control</summary>
    public string SelectedItem
    {
        get { return (string)GetValue(SelectedItemProperty); }
        set { SetValue(SelectedItemProperty, value); }
    }

    /// <summary>Using a DependencyProperty as the backing store for SelectedItem.</summary>
    public static readonly DependencyProperty SelectedItemProperty =
        DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<TextWrappingMultiStateControl>((c) => c.SelectedItem),
            typeof(string),
            typeof(TextWrappingMultiStateControl));

    /// <summary>The base resource Id from which the localized text of each item is looked up</summary>
    public string ResourceIdBase
    {
        get { return (string)GetValue(ResourceIdBaseProperty); }
        set { SetValue(ResourceIdBaseProperty, value); }
    }

    /// <summary>Using a DependencyProperty as the backing store for ResourceIdBase.  This enables animation, styling, binding, etc...</summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "There is no real benefit to separating out the ResourceIdBaseProperty declaration into another file")]
    public new static readonly DependencyProperty ResourceIdBaseProperty =
        DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<TextWrappingMultiStateControl>((c) => c.ResourceIdBase),
            typeof(string),
            typeof(TextWrappingMultiStateControl),
            new PropertyMetadata(string.Empty));

    /// <summary>
    /// Assigned in the static constructor, which runs before any instance exists, so Control_Loaded
    /// and GetLocalizedString can rely on it.
    /// </summary>
    private static readonly Localizer localizer;
    private IDisposable cultureChangedSubscription;

    #endregion

    #region methods

    private void Control_Loaded(object sender, RoutedEventArgs e)
    {
        // Rebuilding on culture change re-runs the resource lookups, so each button's text is
        // fetched again in the new culture.
        this.cultureChangedSubscription = localizer.CultureChanged.Subscribe(_ => this.RefreshState());

    }

    private void Control_Unloaded(object sender, RoutedEventArgs e)
    {
        // The subscription is null until the first Loaded, hence the null-conditional dispose.
        this.cultureChangedSubscription?.Dispose();
    }

    /// <summary>
    /// Looked up once per instance at construction; TryFindResource yields null when the key is
    /// absent, and that null is what the buttons then receive as their Style.
    /// </summary>
    private readonly Style normalStyle = (Style)Application.Current.TryFindResource("NormalMultiState");

    /// <summary>
    /// Its ControlHeight becomes the MinHeight of every button created in RefreshState.
    /// </summary>
    private readonly Dimensions dims = new Dimensions();

    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // NewValue is a boxed bool, so only a change to visible triggers a rebuild; hiding the
        // control leaves the buttons as they are.
        if (e.NewValue is not true)
        {
            return;
        }

        this.RefreshState();
    }

    static TextWrappingMultiStateControl()
    {
        localizer = VelbebexIoC.Default.Resolve<Localizer>(nameof(Localizer));
    }

    public override void RefreshState(bool copyEvents = true)
    {
        // Clear out before re-adding all
        this.ClearItems();

        var itemList = new List<string>();

        // Ignore potential errors on the cast
        if (this.ItemsSource is IEnumerable<string> items)
        {
            itemList = items.ToList();
        }

        var itemIndex = 0;

        // Give each button a name and a content
        foreach (var item in itemList)
        {
            // With the default empty ResourceIdBase, the item string is displayed as is. Otherwise
            // the displayed text is a localizer lookup: for example, base "Mode.[item]" with item
            // "Fast" looks up "Mode.Fast".
            var resourceId = string.IsNullOrEmpty(this.ResourceIdBase)
                             ? item
                             : TextWrappingMultiStateControl.GetLocalizedString(ResourceIdBase, item);

            var textBlock = new TextBlock
            { 
                VerticalAlignment = VerticalAlignment.Center, 
                HorizontalAlignment = HorizontalAlignment.Stretch,
                TextAlignment = TextAlignment.Center,
                TextTrimming = TextTrimming.WordEllipsis,
              
            };

            // Values arrive by position: the TextBlock itself (for its typeface), the Medium font
            // size, the ancestor button's width, and the height-offset resource, which
            // EllipsisTextConverter reads as its minimum font size. The display text travels as
            // ConverterParameter, and the converter returns it whole or trimmed with an ellipsis.
            var multiTextBinding = new MultiBinding();

            multiTextBinding.Converter = new EllipsisTextConverter();
            multiTextBinding.ConverterParameter = resourceId;

            multiTextBinding.Bindings.Add(
                new Binding()
                {
                    RelativeSource = RelativeSource.Self
                });

            multiTextBinding.Bindings.Add(
                new Binding()
                {
                    Source = Application.Current.FindResource("Medium"),
                    Path = new PropertyPath(Fonts.FontSizeResource)
                });

            // This ancestor lookup only resolves once the TextBlock sits inside a MultiStateButton
            // in the visual tree, which happens after AddChild below.
            multiTextBinding.Bindings.Add(
                new Binding()
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(MultiStateButton), 1),
                    Path = new PropertyPath(TopLevelItems.AttachedElementWidthProperty)
                });

            multiTextBinding.Bindings.Add(
                new Binding()
                {
                    Source = Application.Current.FindResource("Medium"),
                    Path = new PropertyPath(Fonts.ControlHeightOffsetResource)
                });

            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, multiTextBinding);

            // Uses the same sources as the text binding plus a path on the TextBlock itself in
            // fourth position, so TextWidthToFontSizeConverter receives five values in this order:
            // self, font size, button width, that property, height offset.
            var multiFontSizeBinding = new MultiBinding();

            // Convert the available width to a font size
            multiFontSizeBinding.Converter = new TextWidthToFontSizeConverter();

            var relativeSelf = new Binding
                               {
                                   RelativeSource = RelativeSource.Self
                               };

            multiFontSizeBinding.Bindings.Add(relativeSelf);

            // Get the FontSize
            multiFontSizeBinding.Bindings.Add(
                new Binding()
                {
                    Source = Application.Current.FindResource("Medium"),
                    Path = new PropertyPath(Fonts.FontSizeResource)
                });

            multiFontSizeBinding.Bindings.Add(
                new Binding()
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(MultiStateButton), 1),
                    Path = new PropertyPath(TopLevelItems.AttachedElementWidthProperty)
                });

            multiFontSizeBinding.Bindings.Add(
                new Binding()
                {
                    RelativeSource = RelativeSource.Self,
                    Path = new PropertyPath("UnreadablePath")
                });

            var heightToFontSizeBinding = new Binding()
                                          {
                                              Source = Application.Current.FindResource("Medium"),
                                              Path = new PropertyPath(Fonts.ControlHeightOffsetResource)
                                          };

            multiFontSizeBinding.Bindings.Add(heightToFontSizeBinding);

            BindingOperations.SetBinding(textBlock, TextBlock.FontSizeProperty, multiFontSizeBinding);

            // Create a simple button
            var button = new MultiStateButton(itemIndex++)
                         {
                             Style = this.normalStyle,
                             Content = textBlock,
                             HorizontalContentAlignment = HorizontalAlignment.Stretch,
                             VerticalContentAlignment = VerticalAlignment.Stretch,
                             MinHeight = this.dims.ControlHeight
                         };

            // IsSelected is true only when SelectedItem equals this button's item under ordinal
            // ==. A null SelectedItem deselects every button, and duplicate items in the source
            // are all shown as selected together.
            var isSelectedBinding = new Binding()
                                    {
                                        RelativeSource = new RelativeSource(
                                            RelativeSourceMode.FindAncestor,
                                            typeof(TextWrappingMultiStateControl),
                                            1),
                                        Path = new PropertyPath(TextWrappingMultiStateControl.SelectedItemProperty),
                                        Converter = new StringMatchConverter(),
                                        ConverterParameter = item
                                    };

            BindingOperations.SetBinding(button, SelectedButton.IsSelectedProperty, isSelectedBinding);

            // When clicked, update the SelectedItem
            button.Click += (o, e) => this.SelectedItem = item;

            this.AddChild(button);
        }
    }

    #endregion

    /// <summary>
    /// Every "[item]" occurrence is replaced. A base without the placeholder is passed unchanged,
    /// so all items look up the same resource.
    /// </summary>
    private static string GetLocalizedString(string resourceIdBase, string item)
    {
        var resourceId = resourceIdBase.Replace("[item]", item);
        return localizer.GetString(resourceId);
    }
}
