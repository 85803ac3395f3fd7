/*
 * A WPF button, derived from ColourImageButton, that shows a localized label and an alternate
 * title text, both looked up through one shared Localizer taken from the IoC container. Setting
 * LabelResourceId resolves its text into the read-only LabelString at once and renews the
 * culture-change subscription. Loaded and every CultureChanged notification re-read both the label
 * and the alternate title for the current culture. The single subscription lives in Subscriptions,
 * which Unloaded disposes while detaching the Loaded and Unloaded handlers. Layout values such as
 * label location, alignments, height, font size and image location are read-only dependency
 * properties written only through their keys, with defaults taken from their metadata.
 */
using System;
using System.Globalization;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons
{
    /// <summary>
    /// Colour image button with a label
    /// </summary>
    internal class ColourImageLabelledButton : ColourImageButton
    {
        /// <summary>
        /// Static, so it is resolved once when the type is first used and shared by every instance;
        /// all GetString calls and the CultureChanged subscription go through it.
        /// </summary>
        protected static Localizer ResourceLocalizer = VelbebexIoC.Default.Resolve<Localizer>();

        #region Sibling Control Size Member Variables

        #region Label String Sibling Dependency Properties

        /// <summary>
        /// Read-only registration: only code holding this protected key can write LabelString. Its
        /// default is an empty string, so the label is empty until LabelResourceId changes or
        /// Loaded runs.
        /// </summary>
        protected static readonly DependencyPropertyKey LabelStringPropertyKey =
            DependencyProperty.RegisterReadOnly( ExpressionExtensions.GetPropertyNameFromTypedExpression<ColourImageLabelledButton>
                                                     ( x => x.LabelString ),
                                                 typeof( String ),
                                                 typeof( ColourImageLabelledButton ),
                                                 new FrameworkPropertyMetadata( string.Empty ) );

        /// <summary>
        /// Defaults to docking the label at the bottom.
        /// </summary>
        protected static readonly DependencyPropertyKey LabelLocationPropertyKey =
            DependencyProperty.RegisterReadOnly( ExpressionExtensions.GetPropertyNameFromTypedExpression<ColourImageLabelledButton>
                                                     ( x => x.LabelLocation ),
                                                 typeof( Dock ),
                                                 typeof( ColourImageLabelledButton ),
                                                 new FrameworkPropertyMetadata( Dock.Bottom ) );

        /// <summary>
        /// Defaults to centring the label vertically.
        /// </summary>
        protected static readonly DependencyPropertyKey LabelVerticalAlignmentPropertyKey =
            DependencyProperty.RegisterReadOnly( ExpressionExtensions.GetPropertyNameFromTypedExpression<ColourImageLabelledButton>
                                                     ( x => x.LabelVerticalAlignment ),
                                                 typeof( VerticalAlignment ),
                                                 typeof( ColourImageLabelledButton ),
                                                 new FrameworkPropertyMetadata( VerticalAlignment.Center ) );

        /// <summary>
        /// Defaults to left-aligning the label.
        /// </summary>
        protected static readonly DependencyPropertyKey LabelHorizontalAlignmentPropertyKey =
            DependencyProperty.RegisterReadOnly( ExpressionExtensions.GetPropertyNameFromTypedExpression<ColourImageLabelledButton>
                                                     ( x => x.LabelHorizontalAlignment ),
                                                 typeof( HorizontalAlignment ),
                                                 typeof( ColourImageLabelledButton ),
                                                 new FrameworkPropertyMetadata( HorizontalAlignment.Left ) );

        /// <summary>
        /// Defaults to NaN; unlike most of these keys, the matching CLR property has a public
        /// setter.
        /// </summary>
        protected static readonly DependencyPropertyKey LabelMaxWidthPropertyKey =
            DependencyProperty.RegisterReadOnly( ExpressionExtensions.GetPropertyNameFromTypedExpression<ColourImageLabelledButton>
                                                     ( x => x.LabelMaxWidth ),
                                                 typeof( double ),
                                                 typeof( ColourImageLabelledButton ),
                                                 new FrameworkPropertyMetadata( double.NaN ) );

        /// <summary>
        /// The cast to double is required because WPF rejects a default value whose type differs
        /// from the registered property type.
        /// </summary>
        protected static readonly DependencyPropertyKey LabelHeightPropertyKey =
            DependencyProperty.RegisterReadOnly( ExpressionExtensions.GetPropertyNameFromTypedExpression<ColourImageLabelledButton>( x => x.LabelHeight ),
                                                 typeof( double ),
                                                 typeof( ColourImageLabelledButton ),
                                                 new FrameworkPropertyMetadata( (double) Velbebex.Services.Definitions.Buttons.ImageAndIconButtons.LabelHeight ) );

        /// <summary>
        /// Defaults to the shared extra-small font size.
        /// </summary>
        protected static readonly DependencyPropertyKey LabelFontSizePropertyKey =
            DependencyProperty.RegisterReadOnly( ExpressionExtensions.GetPropertyNameFromTypedExpression<ColourImageLabelledButton>( control => control.LabelFontSize ),
                                                 typeof( double ),
                                                 typeof( ColourImageLabelledButton ),
                                                 new FrameworkPropertyMetadata( Fonts.ExtraSmall ) );

        /// <summary>
        /// Defaults to docking the image on the left.
        /// </summary>
        protected static readonly DependencyPropertyKey ImageLocationPropertyKey =
            DependencyProperty.RegisterReadOnly( ExpressionExtensions.GetPropertyNameFromTypedExpression<ColourImageLabelledButton>( x => x.ImageLocation ),
                                                 typeof( Dock ),
                                                 typeof( ColourImageLabelledButton ),
                                                 new FrameworkPropertyMetadata( Dock.Left ) );
        #endregion

        /// <summary>
        /// Public read-only handles like this serve GetValue and bindings; WPF throws if SetValue
        /// is called with one of them instead of its key.
        /// </summary>
        public static readonly DependencyProperty LabelHorizontalAlignmentProperty = LabelHorizontalAlignmentPropertyKey.DependencyProperty;
        /// <summary>
        /// An ordinary writable property. Any change to a different value runs
        /// OnLabelResourceIdChanged, which refreshes LabelString straight away rather than waiting
        /// for Loaded.
        /// </summary>
        public static readonly DependencyProperty LabelResourceIdProperty =
            DependencyProperty.Register( ExpressionExtensions.GetPropertyNameFromTypedExpression<ColourImageLabelledButton>( x => x.LabelResourceId ),
                                         typeof( String ),
                                         typeof( ColourImageLabelledButton ),
                                         new PropertyMetadata( string.Empty,
                                                               OnLabelResourceIdChanged ) );
        /// <summary>
        /// Exposes the read-only LabelHeight for reading and binding.
        /// </summary>
        public static readonly DependencyProperty LabelHeightProperty = LabelHeightPropertyKey.DependencyProperty;
        /// <summary>
        /// Writable margin around the label, defaulting to 2 on every side.
        /// </summary>
        public static readonly DependencyProperty LabelMarginProperty =
            DependencyProperty.Register( ExpressionExtensions.GetPropertyNameFromTypedExpression<ColourImageLabelledButton>( x => x.LabelMargin ),
                                         typeof( Thickness ),
                                         typeof( ColourImageLabelledButton ),
                                         new FrameworkPropertyMetadata( new Thickness( 2 ) ) );
        #endregion

        #region Alternate Title Control Size Member Variables
        
        /// <summary>
        /// Has no change callback. If it is changed after Loaded, AlternateTitleTextString keeps
        /// the old text until the next culture change.
        /// </summary>
        public static DependencyProperty AlternateTitleResourceIdProperty =
            DependencyProperty.Register( ExpressionExtensions.GetPropertyNameFromTypedExpression<ColourImageLabelledButton>( x => x.AlternateTitleResourceId ),
                                         typeof( string ),
                                         typeof( ColourImageLabelledButton ),
                                         new PropertyMetadata( string.Empty ) );

        /// <summary>
        /// Defaults to false; nothing in this class reads or writes it.
        /// </summary>
        public static DependencyProperty ShowAlternateTitleProperty =
            DependencyProperty.Register( ExpressionExtensions.GetPropertyNameFromTypedExpression<ColourImageLabelledButton>( x => x.ShowAlternateTitle ),
                                         typeof( bool ),
                                         typeof( ColourImageLabelledButton ),
                                         new PropertyMetadata( false ) );

        /// <summary>
        /// Publicly writable, but UpdateAlternateTitleText overwrites it on Loaded and on each
        /// culture change, so a value set directly lasts only until then.
        /// </summary>
        public static DependencyProperty AlternateTitleTextStringProperty =
            DependencyProperty.Register( ExpressionExtensions.GetPropertyNameFromTypedExpression<ColourImageLabelledButton>( x => x.AlternateTitleTextString ),
                                         typeof( string ),
                                         typeof( ColourImageLabelledButton ),
                                         new PropertyMetadata( string.Empty ) );

        /// <summary>
        /// Written as a double literal to match the registered double type.
        /// </summary>
        public static DependencyProperty AlternateTitleFontSizeProperty =
            DependencyProperty.Register( ExpressionExtensions.GetPropertyNameFromTypedExpression<ColourImageLabelledButton>( x => x.AlternateTitleFontSize ),
                                         typeof( double ),
                                         typeof( ColourImageLabelledButton ),
                                         new PropertyMetadata( 34.0 ) );
        #endregion

        #region Label String Sibling Dependency Properties
        /// <summary>
        /// Public read-only handles for the keys registered above, used by the getters below and by
        /// bindings.
        /// </summary>
        public static readonly DependencyProperty LabelVerticalAlignmentProperty = LabelVerticalAlignmentPropertyKey.DependencyProperty;
        public static DependencyProperty LabelStringProperty = LabelStringPropertyKey.DependencyProperty;
        public static readonly DependencyProperty LabelLocationProperty = LabelLocationPropertyKey.DependencyProperty;
        public static readonly DependencyProperty LabelMaxWidthProperty = LabelMaxWidthPropertyKey.DependencyProperty;
        public static readonly DependencyProperty LabelFontSizeProperty = LabelFontSizePropertyKey.DependencyProperty;
        public static readonly DependencyProperty ImageLocationProperty = ImageLocationPropertyKey.DependencyProperty;
        #endregion

        /// <summary>
        /// Holds the one culture-change subscription. Clear disposes whatever it contains, and
        /// after Dispose any item added to it is disposed immediately.
        /// </summary>
        protected readonly CompositeDisposable Subscriptions = new CompositeDisposable();

        /// <summary>
        /// Subscribes at construction, so culture changes are followed even before the button is
        /// loaded.
        /// </summary>
        public ColourImageLabelledButton()
        {
            this.ResubscribeCultureChanges();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            // Set as a local value, so it takes precedence over a BorderThickness setter in a
            // style.
            BorderThickness = new Thickness( 0.5 );
        }

        #region Public properties

        public String LabelResourceId
        {
            get { return (String) GetValue( LabelResourceIdProperty ); }
            set { SetValue( LabelResourceIdProperty, value ); }
        }

        public String LabelString
        {
            get { return (String) GetValue( LabelStringProperty ); }
            // Writes through the key, because SetValue on the read-only property itself would
            // throw.
            protected set { SetValue( LabelStringPropertyKey, value ); }
        }

        public Dock LabelLocation
        {
            get { return (Dock) GetValue( LabelLocationProperty ); }
            protected set { SetValue( LabelLocationPropertyKey, value ); }
        }

        public VerticalAlignment LabelVerticalAlignment
        {
            get { return (VerticalAlignment) GetValue( LabelVerticalAlignmentProperty ); }
            protected set { SetValue( LabelVerticalAlignmentPropertyKey, value ); }
        }

        public HorizontalAlignment LabelHorizontalAlignment
        {
            get { return (HorizontalAlignment) GetValue( LabelHorizontalAlignmentProperty ); }
            protected set { SetValue( LabelHorizontalAlignmentPropertyKey, value ); }
        }

        public Double LabelHeight
        {
            get { return (Double) GetValue( LabelHeightProperty ); }
            // Public setter that writes through the protected key, so outside code can still
            // change this read-only property.
            set { SetValue( LabelHeightPropertyKey, value ); }
        }

        public Thickness LabelMargin
        {
            get { return (Thickness) GetValue( LabelMarginProperty ); }
            set { SetValue( LabelMarginProperty, value ); }
        }

        public double LabelMaxWidth
        {
            get { return (double) GetValue( LabelMaxWidthProperty ); }
            // Public setter that writes through the protected key, as with LabelHeight.
            set { SetValue( LabelMaxWidthPropertyKey, value ); }
        }

        public double LabelFontSize
        {
            get { return (double) GetValue( LabelFontSizeProperty ); }
            protected set { SetValue( LabelFontSizePropertyKey, value ); }
        }

        public Dock ImageLocation
        {
            get { return (Dock) GetValue( ImageLocationProperty ); }
            protected set { SetValue( ImageLocationPropertyKey, value ); }
        }

        public string AlternateTitleResourceId
        {
            get { return (string)GetValue( AlternateTitleResourceIdProperty ); }
            set { SetValue( AlternateTitleResourceIdProperty, value ); }
        }

        public bool ShowAlternateTitle
        {
            get { return (bool)GetValue( ShowAlternateTitleProperty ); }
            set { SetValue( ShowAlternateTitleProperty, value ); }
        }

        public string AlternateTitleTextString
        {
            get { return (string)GetValue( AlternateTitleTextStringProperty ); }
            set { SetValue( AlternateTitleTextStringProperty, value ); }
        }

        public double AlternateTitleFontSize
        {
            get { return (double)GetValue( AlternateTitleFontSizeProperty ); }
            set { SetValue( AlternateTitleFontSizeProperty, value ); }
        }
        #endregion
        
        #region Private functions

        /// <summary>
        /// Clearing first disposes the previous subscription, so the constructor and each
        /// LabelResourceId change leave exactly one live subscription. After OnUnloaded has
        /// disposed Subscriptions, the new subscription is disposed as soon as it is added.
        /// </summary>
        protected void ResubscribeCultureChanges()
        {
            Subscriptions.Clear();
            
            Subscriptions.Add( ResourceLocalizer.CultureChanged.Subscribe( OnCultureChanged ) );
        }

        /// <summary>
        /// Looks up LabelResourceId in the Localizer's current culture and stores the result
        /// through the protected setter.
        /// </summary>
        private void SetLabelStringCurrentCulture()
        {
            var newLabelText = ResourceLocalizer.GetString( LabelResourceId );
            LabelString = newLabelText;
        }

        /// <summary>
        /// Same lookup as SetLabelStringCurrentCulture, using AlternateTitleResourceId, whose
        /// changes trigger no refresh of their own.
        /// </summary>
        private void UpdateAlternateTitleText()
        {
            var newAlternateTitleText = ResourceLocalizer.GetString( AlternateTitleResourceId );
            AlternateTitleTextString = newAlternateTitleText;
        }

        /// <summary>
        /// Refreshes both texts on load. This covers a culture that changed earlier and an
        /// AlternateTitleResourceId that was set without triggering any update.
        /// </summary>
        private void OnLoaded( object sender, RoutedEventArgs e )
        {
            SetLabelStringCurrentCulture();
            UpdateAlternateTitleText();
        }

        /// <summary>
        /// Example: XAML sets LabelResourceId to a new id during initialisation, so this renews the
        /// subscription and fills LabelString before Loaded, and Loaded then reads it again.
        /// </summary>
        private static void OnLabelResourceIdChanged( DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e )
        {
            // Both casts yield the same reference, so resubscribing and refreshing act on one
            // instance.
            var button = dependencyObject as ColourImageLabelledButton;

            var labelledImageButton = dependencyObject as ColourImageLabelledButton;
            labelledImageButton?.ResubscribeCultureChanges();

            // Returns early when the object is not a ColourImageLabelledButton, after the
            // null-conditional call above has also done nothing.
            if( button == null ) return;

            button.SetLabelStringCurrentCulture();
        }
        /// <summary>
        /// Detaches both handlers and ends the subscription. A later Loaded on the same instance
        /// therefore refreshes nothing, and culture changes are no longer followed.
        /// </summary>
        void OnUnloaded( object sender, RoutedEventArgs e )
        {
            Unloaded -= OnUnloaded;
            Subscriptions.Dispose();
            Loaded -= OnLoaded;
        }

        /// <summary>
        /// Ignores the supplied culture and re-reads both strings from the Localizer.
        /// </summary>
        void OnCultureChanged( CultureInfo _ )
        {
            SetLabelStringCurrentCulture();
            UpdateAlternateTitleText();
        }
        #endregion
    }
}
