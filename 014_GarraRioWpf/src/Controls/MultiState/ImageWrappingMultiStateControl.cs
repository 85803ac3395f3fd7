/*
 * Builds one image button for each string in ItemsSource and keeps the chosen string in
 * SelectedItem. RefreshState runs on every visibility change. It drops the old buttons and icons,
 * then for each string makes a ThemedImage through GetIcon and places it in a MultiStateButton.
 * Each button's IsSelected is bound to SelectedItem through StringMatchConverter, and a click
 * writes that button's string back to SelectedItem. Each icon's CurrentState is bound to four
 * properties of its host button. A change of IconState is also pushed onto every icon in the
 * images list.
 */
using ConverterSupport;
using GarraRio.Wpf.Controls.Buttons;
using GarraRio.Wpf.Helpers.Definitions;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.Themes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Controls.MultiState {
    internal sealed class ImageWrappingMultiStateControl : WrappingMultiStateControl {
        /// <summary>
        /// Looked up once for each instance; TryFindResource gives null when the key is missing,
        /// and the buttons then get no explicit style.
        /// </summary>
        private readonly Style multiStateButtonStyle =
            (Style) Application.Current.TryFindResource( StringVault.GetString( 55796 ) );

        public static readonly DependencyProperty SelectedItemProperty;
        public static readonly DependencyProperty ResourceIdBaseProperty;
        public static readonly DependencyProperty IconHeightProperty;
        public static readonly DependencyProperty IconWidthProperty;
        public static readonly DependencyProperty IconStateProperty;
        /// <summary>
        /// The icons of this instance's buttons; each instance holds its own list.
        /// </summary>
        private readonly IList<ThemedImage> images = new List<ThemedImage>();
        /// <summary>
        /// Shared by all instances; its ControlHeight gives the default icon height and width and
        /// each button's MinHeight.
        /// </summary>
        private static readonly Dimensions dimensions;

        static ImageWrappingMultiStateControl() {
            // Created before the registrations below because the IconHeight and IconWidth defaults
            // read its ControlHeight.
            dimensions = new Dimensions();
            SelectedItemProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ImageWrappingMultiStateControl>(
                    control => control.SelectedItem ),
                typeof( string ), typeof( ImageWrappingMultiStateControl ), new PropertyMetadata( null ) );
            // With the empty default, GetIcon returns a bare ThemedImage that has no resource id
            // or size.
            ResourceIdBaseProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ImageWrappingMultiStateControl>(
                    control => control.ResourceIdBase ),
                typeof( string ), typeof( ImageWrappingMultiStateControl ), new PropertyMetadata( string.Empty ) );
            IconHeightProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ImageWrappingMultiStateControl>(
                    control => control.IconHeight ),
                typeof( int ), typeof( ImageWrappingMultiStateControl ),
                new PropertyMetadata( dimensions.ControlHeight ) );
            // Width also defaults to ControlHeight, so with the default values each icon is
            // square.
            IconWidthProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ImageWrappingMultiStateControl>(
                    control => control.IconWidth ),
                typeof( int ), typeof( ImageWrappingMultiStateControl ),
                new PropertyMetadata( dimensions.ControlHeight ) );
            // Only IconState has a change callback; changes to IconHeight, IconWidth or
            // ResourceIdBase reach the icons only when RefreshState rebuilds them.
            IconStateProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ImageWrappingMultiStateControl>(
                    control => control.IconState ),
                typeof( ThemedIconState ), typeof( ImageWrappingMultiStateControl ),
                new PropertyMetadata( (ThemedIconState) IntLookup.GetInt( 0 ), OnIconPropertyChanged ) );
        }

        public ImageWrappingMultiStateControl() {
            // Rebuilds on every visibility change, whether the control is shown or hidden, so the
            // buttons pick up the current ItemsSource and icon settings.
            IsVisibleChanged += ( sender, args ) => RefreshState( true );
        }

        public string SelectedItem {
            get => (string) GetValue( SelectedItemProperty );
            set => SetValue( SelectedItemProperty, value );
        }

        public string ResourceIdBase {
            get => (string) GetValue( ResourceIdBaseProperty );
            set => SetValue( ResourceIdBaseProperty, value );
        }

        public int IconHeight {
            get => (int) GetValue( IconHeightProperty );
            set => SetValue( IconHeightProperty, value );
        }

        public int IconWidth {
            get => (int) GetValue( IconWidthProperty );
            set => SetValue( IconWidthProperty, value );
        }

        public ThemedIconState IconState {
            get => (ThemedIconState) GetValue( IconStateProperty );
            set => SetValue( IconStateProperty, value );
        }

        /// <summary>
        /// Applies the new state to every icon of the instance whose IconState changed.
        /// </summary>
        private static void OnIconPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs args ) {
            // Does nothing when the new value is not a ThemedIconState.
            if( !( sender is ImageWrappingMultiStateControl control ) || !( args.NewValue is ThemedIconState newValue ) )
                return;
            using( var enumerator = control.images.GetEnumerator() ) {
                while( enumerator.MoveNext() ) {
                    // SetCurrentValue keeps the MultiBinding set up in RefreshState, so this value
                    // holds only until that binding updates CurrentState again.
                    enumerator.Current.SetCurrentValue( ThemedImageBase.CurrentStateProperty, newValue );
                }
            }
        }

        /// <summary>
        /// Rebuilds every button from scratch; force is ignored.
        /// </summary>
        public override void RefreshState( bool force = true ) {
            ClearItems();
            // Cleared so that OnIconPropertyChanged reaches only the icons built in this pass.
            images.Clear();
            var list = new List<string>();
            // A null source, or one that is not an IEnumerable<string>, leaves the list empty, so
            // no buttons are built.
            var enumerable = ItemsSource as IEnumerable<string>;
            if( enumerable != null ) {
                list = enumerable.ToList();
            }

            // Counter passed to each MultiStateButton; it starts at 0 and rises by one per string,
            // so three strings give 0, 1 and 2.
            var tabIndex = 0;
            foreach( var item in list ) {
                ThemedImage newIcon = GetIcon( ResourceIdBase, item );
                images.Add( newIcon );
                var button = new MultiStateButton( tabIndex++ ) {
                    Style = multiStateButtonStyle,
                    Content = newIcon,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    MinHeight = dimensions.ControlHeight
                };
                // FindAncestor resolves to the enclosing ImageWrappingMultiStateControl once the
                // button is in its tree; StringMatchConverter compares the bound value against
                // this button's string, which is passed as the parameter.
                var selectedBinding = new Binding {
                    RelativeSource = new RelativeSource( RelativeSourceMode.FindAncestor,
                        typeof( ImageWrappingMultiStateControl ), 1 ),
                    Path = new PropertyPath( StringVault.GetString( 55585 ), Array.Empty<object>() ),
                    Converter = new StringMatchConverter(),
                    ConverterParameter = item
                };
                BindingOperations.SetBinding( button, SelectedButton.IsSelectedProperty, selectedBinding );
                // The icon state is worked out from four values on the button that hosts the icon;
                // MultiStateButtonIconStateConverter reads them in this order.
                var iconStateBinding = new MultiBinding {
                    Converter = new MultiStateButtonIconStateConverter()
                };
                // The icon is the button's Content, so the nearest MultiStateButton above the icon
                // is the button built in this same pass.
                var binding1 = new Binding {
                    RelativeSource = new RelativeSource( RelativeSourceMode.FindAncestor,
                        typeof( MultiStateButton ), 1 ),
                    Path = new PropertyPath( StringVault.GetString( 55558 ), Array.Empty<object>() )
                };
                var binding2 = new Binding {
                    RelativeSource = new RelativeSource( RelativeSourceMode.FindAncestor,
                        typeof( MultiStateButton ), 1 ),
                    Path = new PropertyPath( StringVault.GetString( 55790 ), Array.Empty<object>() )
                };
                var binding3 = new Binding {
                    RelativeSource = new RelativeSource( RelativeSourceMode.FindAncestor,
                        typeof( MultiStateButton ), 1 ),
                    Path = new PropertyPath( StringVault.GetString( 55601 ), Array.Empty<object>() )
                };
                var binding4 = new Binding {
                    RelativeSource = new RelativeSource( RelativeSourceMode.FindAncestor,
                        typeof( MultiStateButton ), 1 ),
                    Path = new PropertyPath( StringVault.GetString( 55664 ), Array.Empty<object>() )
                };
                // Index 0 gates the other three; the converter then checks index 2, then index 3,
                // then index 1.
                iconStateBinding.Bindings.Add( binding1 );
                iconStateBinding.Bindings.Add( binding2 );
                iconStateBinding.Bindings.Add( binding3 );
                iconStateBinding.Bindings.Add( binding4 );
                BindingOperations.SetBinding( newIcon, ThemedImageBase.CurrentStateProperty, iconStateBinding );
                // Each foreach iteration has its own item variable, so each button writes its own
                // string rather than the last one.
                button.Click += ( sender, args ) => SelectedItem = item;
                AddChild( button );
            }
        }

        /// <summary>
        /// The new icon takes the IconHeight, IconWidth and IconState current at build time; later
        /// IconState changes reach it only through OnIconPropertyChanged.
        /// </summary>
        private ThemedImage GetIcon( string resourceIdBase, string item ) {
            if( string.IsNullOrEmpty( ResourceIdBase ) ) {
                return new ThemedImage();
            }

            // Every occurrence of the vault placeholder in the base id is replaced by the item
            // string to form this icon's resource id.
            var text = resourceIdBase.Replace( StringVault.GetString( 55544 ), item );
            return new ThemedImage {
                IconResourceId = text,
                Height = IconHeight,
                Width = IconWidth,
                CurrentState = IconState
            };
        }
    }
}
