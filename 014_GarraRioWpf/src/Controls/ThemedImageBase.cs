using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.Themes;

namespace GarraRio.Wpf.Controls
{
    internal abstract class ThemedImageBase : Image
    {
        #region Fields

        /// <summary>
        /// Stays null when no subscribe action was given, so unloading then has nothing to undo.
        /// </summary>
        private readonly Action<Action> onCacheChangedUnsubscribe;

        private readonly Action<Action> onCacheChangedSubscribe;

        private bool isSubscribedToCache;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the resource identifier of the icon to display.
        /// </summary>
        public static readonly DependencyProperty IconResourceIdProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageBase>(image => image.IconResourceId),
            typeof(string),
            typeof(ThemedImageBase),
            new PropertyMetadata(default(string), OnIconResourceIdChanged));

        /// <summary>
        /// Defaults to Active. The Inverted flag in this value is overridden by IsInverted when the
        /// image is fetched.
        /// </summary>
        public static readonly DependencyProperty CurrentStateProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageBase>(image => image.CurrentState),
            typeof(ThemedIconState),
            typeof(ThemedImageBase),
            new PropertyMetadata(ThemedIconState.Active, OnCurrentStateChanged));

        /// <summary>
        /// Gets or sets the colour in which this image should be displayed (if it's one of the inverted maps this is ignored).
        /// If this value is null then no recolouring is performed.
        /// </summary>
        public static readonly DependencyProperty PredeterminedColorProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageBase>(image => image.PredeterminedColor),
            typeof(Color?),
            typeof(ThemedImageBase),
            new PropertyMetadata(default(Color?), OnPredeterminedColorChanged));

        public static readonly DependencyProperty IsInvertedProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageBase>(image => image.IsInverted),
            typeof(bool),
            typeof(ThemedImageBase),
            new PropertyMetadata(default(bool), OnIsInvertedChanged));

        /// <summary>
        /// The subscription happens at construction, not on Loaded, so images refresh on cache
        /// changes even before they are shown.
        /// </summary>
        protected ThemedImageBase(Action<Action> onCacheChangedSubscribe, Action<Action> onCacheChangedUnsubscribe)
        {
            // The unsubscribe action is kept only when a subscription was actually made.
            if (onCacheChangedSubscribe != null)
            {
                onCacheChangedSubscribe(RefreshImage);
                this.onCacheChangedUnsubscribe = onCacheChangedUnsubscribe;
                this.onCacheChangedSubscribe = onCacheChangedSubscribe;
                isSubscribedToCache = true;
            }

            // The cache subscription is dropped on Unloaded and restored if the control is
            // loaded again.
            Unloaded += Image_Unloaded;
            Loaded += Image_Loaded;
        }

        #endregion Properties

        #region Bindable Properties

        /// <summary>
        /// Gets or sets the resource identifier of the icon to display.
        /// </summary>
        public string IconResourceId
        {
            get => (string)GetValue(IconResourceIdProperty);
            set => SetValue(IconResourceIdProperty, value);
        }

        public ThemedIconState CurrentState
        {
            get => (ThemedIconState)GetValue(CurrentStateProperty);
            set => SetValue(CurrentStateProperty, value);
        }

        /// <summary>
        /// Gets or sets the colour in which this image should be displayed (if it's one of the inverted maps this is ignored).
        /// If this value is null then no recolouring is performed.
        /// </summary>
        public Color? PredeterminedColor
        {
            get => (Color?)GetValue(PredeterminedColorProperty);
            set => SetValue(PredeterminedColorProperty, value);
        }

        public bool IsInverted
        {
            get => (bool)GetValue(IsInvertedProperty);
            set => SetValue(IsInvertedProperty, value);
        }

        #endregion Bindable Properties

        private void Image_Unloaded(object sender, RoutedEventArgs e)
        {
            // The same RefreshImage method group is passed here as in the constructor, so delegate
            // equality lets the event removal find the handler.
            if (!isSubscribedToCache) return;
            onCacheChangedUnsubscribe?.Invoke(RefreshImage);
            isSubscribedToCache = false;
        }

        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
            if (isSubscribedToCache || onCacheChangedSubscribe == null) return;
            onCacheChangedSubscribe(RefreshImage);
            isSubscribedToCache = true;
            RefreshImage();
        }

        /// <summary>
        /// Caled when <see cref="IconResourceIdProperty"/> changes.
        /// </summary>
        /// <param name="dependencyObject">The <see cref="DependencyObject"/> on which the dependency property changed.</param>
        /// <param name="args">The change event arguments.</param>
        private static void OnIconResourceIdChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (!(dependencyObject is ThemedImageBase image)) return;

            // Each property callback only re-fetches the image; none of them uses the old or new
            // value from the arguments.
            image.RefreshImage();
        }

        /// <summary>
        /// Caled when <see cref="CurrentStateProperty"/> changes.
        /// </summary>
        /// <param name="dependencyObject">The <see cref="DependencyObject"/> on which the dependency property changed.</param>
        /// <param name="args">The change event arguments.</param>
        private static void OnCurrentStateChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (!(dependencyObject is ThemedImageBase image)) return;

            image.RefreshImage();
        }

        /// <summary>
        /// Caled when <see cref="IsInverted"/> changes.
        /// </summary>
        /// <param name="dependencyObject">The <see cref="DependencyObject"/> on which the dependency property changed.</param>
        /// <param name="args">The change event arguments.</param>
        private static void OnIsInvertedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (!(dependencyObject is ThemedImageBase image)) return;

            image.RefreshImage();
        }

        /// <summary>
        /// Caled when <see cref="PredeterminedColorProperty"/> changes.
        /// </summary>
        /// <param name="dependencyObject">The <see cref="DependencyObject"/> on which the dependency property changed.</param>
        /// <param name="args">The change event arguments.</param>
        private static void OnPredeterminedColorChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (!(dependencyObject is ThemedImageBase image)) return;

            image.RefreshImage();
        }

        protected void RefreshImage()
        {
            // Without an id nothing is fetched and the current Source is kept as it is.
            if (IconResourceId == null) return;
            // IsInverted alone decides the Inverted flag. For example, CurrentState
            // Active|Inverted with IsInverted false yields Active, and Active with IsInverted true
            // yields Active|Inverted.
            var state = IsInverted ? CurrentState | ThemedIconState.Inverted : CurrentState & ~ThemedIconState.Inverted;
            Source = GetImage(IconResourceId, state);
        }

        /// <summary>
        /// Implementations choose the cache and colour. The state passed in already has the
        /// Inverted flag set to match IsInverted.
        /// </summary>
        protected abstract BitmapSource GetImage(string iconResourceId, ThemedIconState state);
    }
}
