/*
 * Extends the image button with a localized text label whose layout is described by further
 * dependency properties. The label text flows one way: LabelResourceId is looked up through a
 * shared Localizer and the result is written to the read-only LabelString when the id changes,
 * when the control loads, or when the localizer reports a culture change. The culture subscription
 * lives in Disposable. SubscribeToLocalizer clears and replaces it on construction, on load and on
 * each id change, and unloading clears it so an unloaded button stops reacting. Most layout
 * properties are read-only registrations with protected keys, so subclasses fix them in their
 * constructors.
 */
using JetBrains.Annotations;
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Definitions;
using Velbebex.Services.Definitions.Buttons;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal abstract class ImageLabelledButton : ImageButton
    {
        /// <summary>
        /// Resolved once when the type is initialized and shared by every instance, so the
        /// container must be able to supply a Localizer before the first button of any derived type
        /// is created.
        /// </summary>
        protected static Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>();

        /// <summary>
        /// LabelString Dependency Property Key
        /// </summary>
        protected static readonly DependencyPropertyKey LabelStringPropertyKey = DependencyProperty.RegisterReadOnly(
            ( (Expression<Func<ImageLabelledButton, object>>) (o => o.LabelString)).GetPropertyNameFromTypedExpression(),
            typeof( string),
            typeof( ImageLabelledButton),
            new FrameworkPropertyMetadata( "")
        );

        protected static readonly DependencyPropertyKey LabelLocationPropertyKey = DependencyProperty.RegisterReadOnly(
            ( (Expression<Func<ImageLabelledButton, object>>) (o => o.LabelLocation)).GetPropertyNameFromTypedExpression(),
            typeof( Dock),
            typeof( ImageLabelledButton),
            new FrameworkPropertyMetadata( Dock.Right)
        );

        protected static readonly DependencyPropertyKey LabelVerticalAlignmentPropertyKey = DependencyProperty.RegisterReadOnly(
            ( (Expression<Func<ImageLabelledButton, object>>) (o => o.LabelVerticalAlignment)).GetPropertyNameFromTypedExpression(),
            typeof( VerticalAlignment),
            typeof( ImageLabelledButton),
            new FrameworkPropertyMetadata( VerticalAlignment.Center)
        );

        protected static readonly DependencyPropertyKey LabelHorizontalAlignmentPropertyKey = DependencyProperty.RegisterReadOnly(
            ( (Expression<Func<ImageLabelledButton, object>>) (o => o.LabelHorizontalAlignment)).GetPropertyNameFromTypedExpression(),
            typeof( HorizontalAlignment),
            typeof( ImageLabelledButton),
            new FrameworkPropertyMetadata( HorizontalAlignment.Left)
        );

        /// <summary>
        /// Defaults to positive infinity, WPF's usual value for an unbounded maximum; the table
        /// button lowers it to 57.
        /// </summary>
        protected static readonly DependencyPropertyKey LabelMaxWidthPropertyKey = DependencyProperty.RegisterReadOnly(
            ( (Expression<Func<ImageLabelledButton, object>>) (o => o.LabelMaxWidth)).GetPropertyNameFromTypedExpression(),
            typeof( double),
            typeof( ImageLabelledButton),
            new FrameworkPropertyMetadata( double.PositiveInfinity)
        );

        /// <summary>
        /// Defaults to the extra-small font size; the table button raises it to Fonts.Medium.
        /// </summary>
        protected static readonly DependencyPropertyKey LabelFontSizePropertyKey = DependencyProperty.RegisterReadOnly(
            ( (Expression<Func<ImageLabelledButton, object>>) (o => o.LabelFontSize)).GetPropertyNameFromTypedExpression(),
            typeof( double),
            typeof( ImageLabelledButton),
            new FrameworkPropertyMetadata( Fonts.ExtraSmall)
        );

        /// <summary>
        /// Holds the culture-change subscription. Clear, rather than Dispose, is used on it so the
        /// same container can take a new subscription after the control is loaded again. Clearing
        /// also disposes anything a subclass has added here.
        /// </summary>
        protected readonly CompositeDisposable Disposable = new CompositeDisposable();

        protected static readonly DependencyPropertyKey ImageLocationPropertyKey = DependencyProperty.RegisterReadOnly(
            ( (Expression<Func<ImageLabelledButton, object>>) (o => o.ImageLocation)).GetPropertyNameFromTypedExpression(),
            typeof( Dock),
            typeof( ImageLabelledButton),
            new FrameworkPropertyMetadata( Dock.Left)
        );

        public static readonly DependencyProperty ImageLocationProperty = ImageLocationPropertyKey.DependencyProperty;


        /// <summary>
        /// Dependency property for the height of the label box
        /// </summary>
        public static readonly DependencyProperty LabelHeightProperty = DependencyProperty.Register(
            ( (Expression<Func<ImageLabelledButton, object>>) (o => o.LabelHeight)).GetPropertyNameFromTypedExpression(),
            typeof( double),
            typeof( ImageLabelledButton),
            new FrameworkPropertyMetadata( (double) ImageAndIconButtons.LabelHeight)
        );

        public static readonly DependencyProperty LabelFontSizeProperty = LabelFontSizePropertyKey.DependencyProperty;

        /// <summary>
        /// This is the only label property with a change callback: setting the id, for example from
        /// XAML, resubscribes to the localizer and refreshes LabelString at once instead of waiting
        /// for Loaded.
        /// </summary>
        [UsedImplicitly]
        [System.Reflection.Obfuscation( Exclude = true, ApplyToMembers = true, Feature = "all", StripAfterObfuscation = false)]
        public static readonly DependencyProperty LabelResourceIdProperty = DependencyProperty.Register(
            ( (Expression<Func<ImageLabelledButton, object>>) (o => o.LabelResourceId)).GetPropertyNameFromTypedExpression(),
            typeof( string),
            typeof( ImageLabelledButton),
            new PropertyMetadata( "{}", OnLabelResourceIdChanged)
        );

        /// <summary>
        /// Public view of the read-only label text; it can be bound to, and within this class only
        /// UpdateLabel writes it, through the key.
        /// </summary>
        [UsedImplicitly]
        [System.Reflection.Obfuscation( Exclude = true, ApplyToMembers = true, Feature = "all", StripAfterObfuscation = false)]
        public static DependencyProperty LabelStringProperty = LabelStringPropertyKey.DependencyProperty;

        public static readonly DependencyProperty LabelLocationProperty = LabelLocationPropertyKey.DependencyProperty;

        public static readonly DependencyProperty LabelVerticalAlignmentProperty = LabelVerticalAlignmentPropertyKey.DependencyProperty;

        public static readonly DependencyProperty LabelHorizontalAlignmentProperty = LabelHorizontalAlignmentPropertyKey.DependencyProperty;

        public static readonly DependencyProperty LabelMarginProperty = DependencyProperty.Register(
            ( (Expression<Func<ImageLabelledButton, object>>) (o => o.LabelMargin)).GetPropertyNameFromTypedExpression(),
            typeof( Thickness),
            typeof( ImageLabelledButton),
            new FrameworkPropertyMetadata( new Thickness( 5))
        );

        public static readonly DependencyProperty LabelMaxWidthProperty = LabelMaxWidthPropertyKey.DependencyProperty;

        public static readonly DependencyProperty LabelTextTrimmingProperty = DependencyProperty.Register(
	        ( (Expression<Func<ImageLabelledButton, object>>) (o => o.LabelTextTrimming)).GetPropertyNameFromTypedExpression(),
	        typeof( TextTrimming),
	        typeof( ImageLabelledButton),
	        new FrameworkPropertyMetadata( TextTrimming.None)
        );

        public static readonly DependencyProperty LabelVisibilityProperty = DependencyProperty.Register(
	        ( (Expression<Func<ImageLabelledButton, object>>) (o => o.LabelVisibility)).GetPropertyNameFromTypedExpression(),
	        typeof( Visibility),
	        typeof( ImageLabelledButton),
	        new UIPropertyMetadata( Visibility.Visible)
        );

		[UsedImplicitly]
		public TextTrimming LabelTextTrimming
		{
			get => (TextTrimming) GetValue( LabelTextTrimmingProperty);
			set => SetValue( LabelTextTrimmingProperty, value);
		}

		[UsedImplicitly]
		[System.Reflection.Obfuscation( Exclude = true, ApplyToMembers = true, Feature = "all", StripAfterObfuscation = false)]
		public string LabelResourceId
		{
			get => (string) GetValue( LabelResourceIdProperty);
			set => SetValue( LabelResourceIdProperty, value);
		}

		[UsedImplicitly]
		public string LabelString
		{
			get => (string) GetValue( LabelStringProperty);
			protected set => SetValue( LabelStringPropertyKey, value);
		}

		public Dock LabelLocation
		{
			get => (Dock) GetValue( LabelLocationProperty);
			protected set => SetValue( LabelLocationPropertyKey, value);
		}

		public VerticalAlignment LabelVerticalAlignment
		{
			get => (VerticalAlignment) GetValue( LabelVerticalAlignmentProperty);
			protected set => SetValue( LabelVerticalAlignmentPropertyKey, value);
		}

		public HorizontalAlignment LabelHorizontalAlignment
		{
			get => (HorizontalAlignment) GetValue( LabelHorizontalAlignmentProperty);
			protected set => SetValue( LabelHorizontalAlignmentPropertyKey, value);
		}

		/// <summary>
		/// The public setter writes through the key, so code holding a button can change this value
		/// although the property is registered read-only.
		/// </summary>
		public double LabelMaxWidth
		{
			get => (double) GetValue( LabelMaxWidthProperty);
			set => SetValue( LabelMaxWidthPropertyKey, value);
		}

		public double LabelHeight
		{
			get => (double) GetValue( LabelHeightProperty);
			set => SetValue( LabelHeightProperty, value);
		}

		public double LabelFontSize
		{
			get => (double) GetValue( LabelFontSizeProperty);
			protected set => SetValue( LabelFontSizePropertyKey, value);
		}

		public Thickness LabelMargin
		{
			get => (Thickness) GetValue( LabelMarginProperty);
			set => SetValue( LabelMarginProperty, value);
		}

		public Visibility LabelVisibility
		{
			get => (Visibility) GetValue( LabelVisibilityProperty);
			set => SetValue( LabelVisibilityProperty, value);
		}

		public Dock ImageLocation
		{
			get => (Dock) GetValue( ImageLocationProperty);
			protected set => SetValue( ImageLocationPropertyKey, value);
		}

		/// <summary>
		/// Subscribes immediately so the label tracks culture changes even before the first Loaded
		/// event. Loaded and Unloaded then renew and drop the subscription as the control enters
		/// and leaves the visual tree, which can happen more than once.
		/// </summary>
		protected ImageLabelledButton()
		{
			SubscribeToLocalizer();

			Loaded += OnLoaded;
			Unloaded += OnUnloaded;

            BorderThickness = new Thickness( 0);
		}

		[System.Reflection.Obfuscation( Exclude = true, ApplyToMembers = true, Feature = "all", StripAfterObfuscation = false)]
		private void OnUnloaded( object sender, RoutedEventArgs e)
		{
			// Disposes the culture subscription so an unloaded button no longer updates its label;
			// OnLoaded creates a new one if the control returns.
			Disposable.Clear();
		}

		private static void OnLabelResourceIdChanged( DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			var renderer = sender as ImageLabelledButton;

			// Ignores senders of any other type; past this check renderer and obj are the same
			// reference.
			if( !( sender is ImageLabelledButton obj))
			{
				return;
			}

			obj.SubscribeToLocalizer();

			renderer?.UpdateLabel();
		}

		private void OnLoaded( object sender, RoutedEventArgs routedEventArgs)
		{
			// Renews the subscription cleared by OnUnloaded and refreshes the text, which also
			// picks up a culture change that happened while the control was unloaded.
			SubscribeToLocalizer();
			UpdateLabel();
		}

		protected void SubscribeToLocalizer()
		{
			// Clearing first keeps one culture subscription per button even though this runs on
			// construction, on every load and on every resource id change.
			Disposable.Clear();

			// The handler ignores the culture argument and just looks the id up again.
			var changes = Localizer.CultureChanged.Subscribe( info => { UpdateLabel();});

			Disposable.Add( changes);
		}

		private void UpdateLabel()
		{
			// Looks the current LabelResourceId up in the Localizer and stores the result, so
			// LabelString is only as current as the last id change, load or culture notification.
			LabelString = Localizer.GetString( LabelResourceId);
		}
    }
}
