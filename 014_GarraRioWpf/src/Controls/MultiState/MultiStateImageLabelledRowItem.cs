/*
 * Shows a row item whose label text is looked up by resource id through Localizer and refreshed
 * when the culture changes, together with dependency properties that describe an optional image
 * and where the label and image sit. The culture subscription is kept in Subscriptions. It is made
 * in the constructor, made again on Loaded and on every LabelResourceId change, and cleared on
 * Unloaded. SubscribeLocalizer clears before it adds, so at most one subscription is held at a
 * time. LabelString is read-only to outside code and is written only by CreateLabel.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.MultiState
{
    internal sealed class MultiStateImageLabelledRowItem : MultiStateRowItemBase, IDisposable
    {
        /// <summary>
        /// Each registration below takes its name from a typed lambda over the matching CLR
        /// property rather than from a string literal. This flag defaults to false.
        /// </summary>
        public static DependencyProperty HasLabelProperty = DependencyProperty.Register(
            ((Expression<Func<MultiStateImageLabelledRowItem, Object>>)
            (o => o.HasLabel)).GetPropertyNameFromTypedExpression(),
            typeof(Boolean),
            typeof(MultiStateImageLabelledRowItem),
            new PropertyMetadata(false));

        /// <summary>
        /// Defaults to null. Each change runs OnLabelResourceIdChanged, which resubscribes and,
        /// once the item is loaded, rebuilds LabelString.
        /// </summary>
        public static readonly DependencyProperty LabelResourceIdProperty = DependencyProperty.Register(
            ((Expression<Func<MultiStateImageLabelledRowItem, Object>>)
            (o => o.LabelResourceId)).GetPropertyNameFromTypedExpression(),
            typeof(String),
            typeof(MultiStateImageLabelledRowItem),
            new PropertyMetadata(null, OnLabelResourceIdChanged));

        /// <summary>
        /// Holds the Localizer.CultureChanged subscription. Clear empties the set but leaves it
        /// usable again, while Dispose ends it for good.
        /// </summary>
        protected readonly CompositeDisposable Subscriptions = new CompositeDisposable();

        /// <summary>
        /// This is a read-only property: any code can read LabelString, but only code holding this
        /// key can write it, which here means the protected setter. The value stays String.Empty
        /// until CreateLabel first runs.
        /// </summary>
        public static readonly DependencyPropertyKey LabelStringPropertyKey = DependencyProperty.RegisterReadOnly(
            ((Expression<Func<MultiStateImageLabelledRowItem, Object>>)
            (o => o.LabelString)).GetPropertyNameFromTypedExpression(),
            typeof(String),
            typeof(MultiStateImageLabelledRowItem),
            new FrameworkPropertyMetadata(String.Empty));
        /// <summary>
        /// This is the public handle used for reading and binding, and it cannot be used to set the
        /// value.
        /// </summary>
        public static DependencyProperty LabelStringProperty = LabelStringPropertyKey.DependencyProperty;

        /// <summary>
        /// By default the label docks at the bottom, while the image (ImageLocationProperty) docks
        /// at the top.
        /// </summary>
        public static readonly DependencyProperty LabelLocationProperty = DependencyProperty.Register(
            ((Expression<Func<MultiStateImageLabelledRowItem, Object>>)
            (o => o.LabelLocation)).GetPropertyNameFromTypedExpression(),
            typeof(Dock),
            typeof(MultiStateImageLabelledRowItem),
            new FrameworkPropertyMetadata(Dock.Bottom));

        public static readonly DependencyProperty LabelVerticalAlignmentProperty = DependencyProperty.Register(
            ((Expression<Func<MultiStateImageLabelledRowItem, Object>>)
            (o => o.LabelVerticalAlignment)).GetPropertyNameFromTypedExpression(),
            typeof(VerticalAlignment),
            typeof(MultiStateImageLabelledRowItem),
            new FrameworkPropertyMetadata(VerticalAlignment.Center));

        public static readonly DependencyProperty LabelHorizontalAlignmentProperty = DependencyProperty.Register(
            ((Expression<Func<MultiStateImageLabelledRowItem, Object>>)
            (o => o.LabelHorizontalAlignment)).GetPropertyNameFromTypedExpression(),
            typeof(HorizontalAlignment),
            typeof(MultiStateImageLabelledRowItem),
            new FrameworkPropertyMetadata(HorizontalAlignment.Center));

        public static DependencyProperty HasImageProperty = DependencyProperty.Register(
            ((Expression<Func<MultiStateImageLabelledRowItem, Object>>)
            (o => o.HasImage)).GetPropertyNameFromTypedExpression(),
            typeof(Boolean),
            typeof(MultiStateImageLabelledRowItem),
            new PropertyMetadata(false));

        public static readonly DependencyProperty ImageLocationProperty = DependencyProperty.Register(
            ((Expression<Func<MultiStateImageLabelledRowItem, Object>>)
            (o => o.ImageLocation)).GetPropertyNameFromTypedExpression(),
            typeof(Dock),
            typeof(MultiStateImageLabelledRowItem),
            new FrameworkPropertyMetadata(Dock.Top));

        /// <summary>
        /// The default is the literal "Empty", not null or String.Empty.
        /// </summary>
        public static readonly DependencyProperty IconResourceIdProperty = DependencyProperty.Register(
            ((Expression<Func<MultiStateImageLabelledRowItem, Object>>)
            (o => o.IconResourceId)).GetPropertyNameFromTypedExpression(),
            typeof(String),
            typeof(MultiStateImageLabelledRowItem),
            new PropertyMetadata("Empty"));

        /// <summary>
        /// Defaults to true, unlike HasLabel and HasImage, which default to false.
        /// </summary>
        public static readonly DependencyProperty IsInvertedProperty = DependencyProperty.Register(
            ((Expression<Func<MultiStateImageLabelledRowItem, Object>>)
            (o => o.IsInverted)).GetPropertyNameFromTypedExpression(),
            typeof(Boolean),
            typeof(MultiStateImageLabelledRowItem),
            new PropertyMetadata(true));

        /// <summary>
        /// Together with ImageHeightProperty, this gives a 30 by 30 image unless overridden.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
            ((Expression<Func<MultiStateImageLabelledRowItem, Object>>)
            (o => o.ImageWidth)).GetPropertyNameFromTypedExpression(),
            typeof(Double),
            typeof(MultiStateImageLabelledRowItem),
            new FrameworkPropertyMetadata(30.0));

        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register(
            ((Expression<Func<MultiStateImageLabelledRowItem, Object>>)
            (o => o.ImageHeight)).GetPropertyNameFromTypedExpression(),
            typeof(Double),
            typeof(MultiStateImageLabelledRowItem),
            new FrameworkPropertyMetadata(30.0));

        /// <summary>
        /// Thickness takes its values as left, top, right, bottom, so the default margin is 20 on
        /// the left and 2 on every other side.
        /// </summary>
        public static readonly DependencyProperty ImageMarginProperty = DependencyProperty.Register(
            ((Expression<Func<MultiStateImageLabelledRowItem, Object>>)
            (o => o.ImageMargin)).GetPropertyNameFromTypedExpression(),
            typeof(Thickness),
            typeof(MultiStateImageLabelledRowItem),
            new FrameworkPropertyMetadata(new Thickness(20, 2, 2, 2)));

        public MultiStateImageLabelledRowItem()
        {
            // Subscribing at construction means a culture change before the first Loaded still
            // rebuilds LabelString.
            SubscribeLocalizer();

            // Unloaded drops the subscription and Loaded restores it, so an item taken out of the
            // tree and put back keeps following culture changes.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(Object sender, RoutedEventArgs e)
        {
            // Clear drops the culture subscription but leaves the set usable; the next Loaded
            // subscribes again.
            Subscriptions.Clear();
        }

        private void OnLoaded(Object sender, RoutedEventArgs e)
        {
            // The item resubscribes first and then reads the label once, so a culture change made
            // while it was unloaded is still picked up.
            SubscribeLocalizer();
            CreateLabel();
        }

        public Boolean HasLabel
        {
            get => (Boolean)GetValue(HasLabelProperty);
            set => SetValue(HasLabelProperty, value);
        }

        public String LabelResourceId
        {
            get => (String)GetValue(LabelResourceIdProperty);
            set => SetValue(LabelResourceIdProperty, value);
        }

        public String LabelString
        {
            get => (String)GetValue(LabelStringProperty);
            // Writes go through LabelStringPropertyKey, because the public LabelStringProperty
            // cannot set a read-only property.
            protected set => SetValue(LabelStringPropertyKey, value);
        }

        public Dock LabelLocation
        {
            get => (Dock)GetValue(LabelLocationProperty);
            set => SetValue(LabelLocationProperty, value);
        }

        public VerticalAlignment LabelVerticalAlignment
        {
            get => (VerticalAlignment)GetValue(LabelVerticalAlignmentProperty);
            set => SetValue(LabelVerticalAlignmentProperty, value);
        }

        public HorizontalAlignment LabelHorizontalAlignment
        {
            get => (HorizontalAlignment)GetValue(LabelHorizontalAlignmentProperty);
            set => SetValue(LabelHorizontalAlignmentProperty, value);
        }

        public Boolean HasImage
        {
            get => (Boolean)GetValue(HasImageProperty);
            set => SetValue(HasImageProperty, value);
        }

        public String IconResourceId
        {
            get => (String)GetValue(IconResourceIdProperty);
            set => SetValue(IconResourceIdProperty, value);
        }

        public Boolean IsInverted
        {
            get => (Boolean)GetValue(IsInvertedProperty);
            set => SetValue(IsInvertedProperty, value);
        }

        public Dock ImageLocation
        {
            get => (Dock)GetValue(ImageLocationProperty);
            set => SetValue(ImageLocationProperty, value);
        }

        public Double ImageWidth
        {
            get => (Double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        public Double ImageHeight
        {
            get => (Double)GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }

        public Thickness ImageMargin
        {
            get => (Thickness)GetValue(ImageMarginProperty);
            set => SetValue(ImageMarginProperty, value);
        }

        protected static void OnLabelResourceIdChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The static callback ignores any sender that is not of this type.
            if (!(sender is MultiStateImageLabelledRowItem self))
            {
                return;
            }
            self.SubscribeLocalizer();
            // Before load, only the subscription is refreshed, and OnLoaded builds the label
            // later.
            if (self.IsLoaded)
            {
                self.CreateLabel();
            }
        }

        protected void SubscribeLocalizer()
        {
            // Clearing first stops repeated calls from the constructor, Loaded and each
            // LabelResourceId change from stacking subscriptions, which would run CreateLabel
            // several times per culture change.
            Subscriptions.Clear();

            // No ObserveOn is applied, so UpdateLabel runs on whichever thread CultureChanged
            // emits on.
            Subscriptions.Add(Localizer.CultureChanged.Subscribe(UpdateLabel));
        }

        private void UpdateLabel(CultureInfo obj)
        {
            // The culture argument is unused, and CreateLabel simply asks Localizer again.
            CreateLabel();
        }

        private void CreateLabel()
        {
            // The current LabelResourceId is passed as it is, even while it is still null.
            LabelString = Localizer.GetString(LabelResourceId);
        }

        public void Dispose()
        {
            // After Dispose, CompositeDisposable disposes anything later added to it straight
            // away, so a later Loaded or LabelResourceId change leaves no live subscription.
            Subscriptions?.Dispose();
        }
    }
}
