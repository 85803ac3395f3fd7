/*
 * Hosts a content element and hands its popup behaviour to a PopupWindowController. Configuration
 * comes from dependency properties and plain properties on the control. Each DataContext change
 * copies their current values into a new DependencyPropertyPopupSettings and builds a new
 * controller from it, replacing the previous one. The public methods, the unload handler and the
 * two click handlers all forward to whichever controller is current, so most of them need a
 * DataContext change to have happened first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using ConverterSupport;

using Velbebex.MVVM.Extensions;
using Velbebex.Services.PopupService;

using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.Helpers.PopupService
{
    /// <summary>
    /// Interaction logic for PopupWindowContainer.xaml
    /// </summary>
    [System.Windows.Markup.ContentProperty("ContainerControl")]
    [System.ComponentModel.DefaultProperty("ContainerControl")]
    internal sealed partial class PopupWindowContainer : ContentControl
    {
        /// <summary>
        /// Null until the first DataContext change. Each later change replaces it, and property
        /// values changed after a controller is built only reach a controller on the next
        /// DataContext change.
        /// </summary>
        private PopupWindowController popup;

        public PopupWindowContainer() : base()
        {
            // Defaults set in the constructor, so values assigned later from markup or code
            // override them. CanPopOut and CanClose start true, while the other plain bool flags
            // start false.
            this.Positions = new List<IPopupPosition>();
            this.CanPopOut = true;
            this.CanClose = true;

            // Gives the settings an empty string instead of null when no id is ever assigned.
            this.AreYouSureResourceId = string.Empty;

            // Creates the named elements PopupContainer, PopInButton and PopOutButton, which the
            // controller later reaches through lambdas.
            InitializeComponent();
            // The unload handler closes the popup only while HideOnUnload is true.
            this.Unloaded += this.OnWindowUnloaded;

            // The settings are built here rather than in the constructor because the plain
            // properties are assigned after construction, and reading them earlier would only see
            // defaults. This runs on every DataContext change, so each change produces a fresh
            // controller.
            this.DataContextChanged += ( o, e ) =>
            {
                // The popout alignment is narrowed to two values: Right maps to Right, and Left,
                // Center and Stretch all map to Left.
                var settings = new DependencyPropertyPopupSettings()
                {
                    Positions = Positions,
                    Title = this.PopupTitle,
                    TitleIsResourceId = TitleIsResourceId,
                    PropertyChangedCallback = this.WindowConfigurator,
                    CanResize = this.CanResize,
                    CanClose = this.CanClose,
                    CanPopOut = this.CanPopOut,
                    UseParentWidth = this.UseParentWidth,
                    OffsetFromParent = this.OffsetFromParent,
                    InitialSize = this.InitialSize,
                    ShowInitiallyAsPoppedOut = this.ShowInitiallyAsPoppedOut,
                    PopoutButtonHorizontalAlignment = this.PopoutButtonHorizontalAlignment == HorizontalAlignment.Right ? PopoutButtonHorizontalAlignmentEnum.Right : PopoutButtonHorizontalAlignmentEnum.Left,
                    CanMaximize = this.CanMaximize,
                    CanMinimize = this.CanMinimize,
                    MinimumHeight = this.MinHeight,
                    MinimumWidth = this.MinWidth,

                    PopupIdentifiers = this.PopupIdentifier,
                    ActivateWhenShowing = this.ActivateWhenShowing,
                    AreYouSure = this.AreYouSure,
                    AreYouSureResourceId = this.AreYouSureResourceId,
                    AreYouSureDisplayAgain = this.AreYouSureDisplayAgain,

                    CloseCommand = this.CloseCommand,
                    ReduceWidthToFitScreen = this.ReduceWidthToFitScreen,
                    ReduceHeightToFitScreen = this.ReduceHeightToFitScreen,
                    KeepWindowRightAligned = this.KeepWindowRightAligned,
                };

                // The lambdas defer element lookup until the controller calls them. The as-casts
                // yield null if a button is not a FrameworkElement.
                this.popup = new PopupWindowController( settings, () => this.PopupContainer, () => PopInButton as FrameworkElement, () => PopOutButton as FrameworkElement );
            };
        } // ctor

        #region PopupIdentifier

        /// <summary>
        /// Register the DependencyProperty for PopupIdentifier
        /// </summary>
        public static readonly DependencyProperty PopupIdentifierProperty =
            DependencyProperty.Register( nameof( PopupIdentifier ), typeof( PopupIdentifiers ), typeof( PopupWindowContainer ) );

        /// <summary>
        /// Get/Set The PopupIdentifier property
        /// </summary>
        public PopupIdentifiers PopupIdentifier
        {
            get => (PopupIdentifiers)GetValue( PopupIdentifierProperty );
            set => SetValue( PopupIdentifierProperty, value );
        } // PopupIdentifier 'property'

        #endregion

        #region ActivateWhenShowing
        /// <summary>
        /// Register the DependencyProperty for ActivateWhenShowing
        /// </summary>
        public static readonly DependencyProperty ActivateWhenShowingProperty =
            System.Windows.DependencyProperty.Register( nameof( ActivateWhenShowing ), typeof( bool ), typeof( PopupWindowContainer ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Get/Set The ActivateWhenShowing property
        /// </summary>
        public bool ActivateWhenShowing
        {
            // Defaults to true through its registered metadata, unlike the plain bool flags, which
            // default to false.
            get => (bool)GetValue( ActivateWhenShowingProperty );
            set => SetValue( ActivateWhenShowingProperty, value );
        } // ActivateWhenShowing 'property'

        #endregion

        #region PopupWindowBorderBrush

        /// <summary>
        /// Register the DependencyProperty for PopupWindowBorderBrush
        /// </summary>
        public static readonly DependencyProperty PopupWindowBorderBrushProperty =
            DependencyProperty.Register( nameof( PopupWindowBorderBrush ), typeof( Brush ), typeof( PopupWindowContainer ) );

        /// <summary>
        /// Get/Set The PopupWindowBorderBrush property
        /// </summary>
        public Brush PopupWindowBorderBrush
        {
            get => (Brush)GetValue( PopupWindowBorderBrushProperty );
            set => SetValue( PopupWindowBorderBrushProperty, value );
        } // PopupWindowBorderBrush 'property'

        #endregion

        #region Canmaximize 

        /// <summary>
        /// A plain CLR property rather than a dependency property, so it cannot be a binding target
        /// or style setter. Like the plain properties below, it is read only when a DataContext
        /// change builds the settings.
        /// </summary>
        private bool canmaximize;

        public bool CanMaximize
        {
            get => this.canmaximize;
            set => this.canmaximize = value;
        }

        #endregion

        #region Canminimize 

        private bool canminimize;

        public bool CanMinimize
        {
            get => this.canminimize;
            set => this.canminimize = value;
        }

        #endregion

        #region Initialsize 

        private Velbebex.Common.Types.Drawing.Size? initialsize;

        public Velbebex.Common.Types.Drawing.Size? InitialSize
        {
            get => this.initialsize;
            set => this.initialsize = value;
        }

        #endregion

        #region Canresize 

        private bool canresize;

        public bool CanResize
        {
            get => this.canresize;
            set => this.canresize = value;
        }

        #endregion

        #region Canclose 

        private bool canclose;

        public bool CanClose
        {
            get => this.canclose;
            set => this.canclose = value;
        }

        #endregion

        #region Canpopout 

        private bool canpopout;

        public bool CanPopOut
        {
            get => this.canpopout;
            set => this.canpopout = value;
        }

        #endregion

        #region Useparentwidth 

        private bool useparentwidth;

        public bool UseParentWidth
        {
            get => this.useparentwidth;
            set => this.useparentwidth = value;
        }

        #endregion

        #region Offsetfromparent 

        private int offsetfromparent;

        public int OffsetFromParent
        {
            get => this.offsetfromparent;
            set => this.offsetfromparent = value;
        }

        #endregion

        #region Showinitiallyaspoppedout 

        private bool showinitiallyaspoppedout;

        public bool ShowInitiallyAsPoppedOut
        {
            get => this.showinitiallyaspoppedout;
            set => this.showinitiallyaspoppedout = value;
        }

        #endregion

        #region Keepwindowrightaligned 

        private bool keepwindowrightalignedwithparent;

        public bool KeepWindowRightAligned
        {
            get => this.keepwindowrightalignedwithparent;
            set => this.keepwindowrightalignedwithparent = value;
        }

        #endregion

        #region Areyousure

        private bool areyousure;

        public bool AreYouSure
        {
            get => this.areyousure;
            set => this.areyousure = value;
        }

        #endregion

        #region Areyousureresourceid 

        private string areyousureresourceid;

        public string AreYouSureResourceId
        {
            get => this.areyousureresourceid;
            set => this.areyousureresourceid = value;
        }

        #endregion

        #region Areyousuredisplayagain 

        private bool areyousuredisplayagain;

        public bool AreYouSureDisplayAgain
        {
            get => this.areyousuredisplayagain;
            set => this.areyousuredisplayagain = value;
        }

        #endregion

        #region Reducewidthtofitscreen 

        private bool reducewidthtofitscreen;

        public bool ReduceWidthToFitScreen
        {
            get => this.reducewidthtofitscreen;
            set => this.reducewidthtofitscreen = value;
        }

        #endregion

        #region Reduceheighttofitscreen 

        private bool reduceheighttofitscreen;

        public bool ReduceHeightToFitScreen
        {
            get => this.reduceheighttofitscreen;
            set => this.reduceheighttofitscreen = value;
        }

        #endregion

        #region Closecommand

        private ICommand closecommand;

        public ICommand CloseCommand
        {
            get => this.closecommand;
            set => this.closecommand = value;
        }

        #endregion

        #region Windowconfigurator 

        /// <summary>
        /// Passed into the settings as PropertyChangedCallback; the code shown here never invokes
        /// it directly.
        /// </summary>
        private Action<PopupWindow, DependencyProperty> windowconfigurator;

        public Action<PopupWindow, DependencyProperty> WindowConfigurator
        {
            get => this.windowconfigurator;
            set => this.windowconfigurator = value;
        }

        #endregion 

        #region ContainerControl

        /// <summary>
        /// Register the DependencyProperty for ContainerControl
        /// </summary>
        public static readonly DependencyProperty ContainerControlProperty =
            DependencyProperty.Register( nameof( ContainerControl ), typeof( UIElement ), typeof( PopupWindowContainer ),
                new PropertyMetadata( OnContainerControlChanged ) );

        /// <summary>
        /// Acts only on a non-null new value. Setting ContainerControl to null does nothing, so a
        /// previously attached element stays where it is. DetachFromParent is called before
        /// AttachToParent because a WPF element can have only one parent at a time.
        /// </summary>
        private static void OnContainerControlChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            if( e.NewValue != null )
            {
                WindowPopupService.DetachFromParent( e.NewValue as FrameworkElement );
                // If d is not a PopupWindowContainer, null is passed as the parent.
                WindowPopupService.AttachToParent( d is PopupWindowContainer window ? window.PopupContent : null, e.NewValue as FrameworkElement );
            }
        }

        /// <summary>
        /// Get/Set The ContainerControl property
        /// </summary>
        public UIElement ContainerControl
        {
            get => (UIElement)GetValue( ContainerControlProperty );
            set => SetValue( ContainerControlProperty, value );
        } // ContainerControl 'property'

        #endregion

        #region PopupTitle

        /// <summary>
        /// Register the DependencyProperty for PopupTitle
        /// </summary>
        public static readonly DependencyProperty PopupTitleProperty =
            DependencyProperty.Register( nameof( PopupTitle ), typeof( string ), typeof( PopupWindowContainer ) );

        /// <summary>
        /// Get/Set The PopupTitle property
        /// </summary>
        public string PopupTitle
        {
            get => (string)GetValue( PopupTitleProperty );
            set => SetValue( PopupTitleProperty, value );
        } // PopupTitle 'property'

        #endregion

        #region TitleIsResourceId

        /// <summary>
        /// Register the DependencyProperty for TitleIsResourceId
        /// </summary>
        public static readonly DependencyProperty TitleIsResourceIdProperty =
            DependencyProperty.Register( nameof( TitleIsResourceId ), typeof( bool ), typeof( PopupWindowContainer ) );

        /// <summary>
        /// Get/Set The TitleIsResourceId property
        /// </summary>
        public bool TitleIsResourceId
        {
            get => (bool)GetValue( TitleIsResourceIdProperty );
            set => SetValue( TitleIsResourceIdProperty, value );
        } // TitleIsResourceId 'property'

        #endregion

        #region PopoutButtonHorizontalAlignment

        /// <summary>
        /// Register the DependencyProperty for PopoutButtonHorizontalAlignment
        /// </summary>
        public static readonly DependencyProperty PopoutButtonHorizontalAlignmentProperty =
            DependencyProperty.Register( ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindowContainer>( p => p.PopoutButtonHorizontalAlignment ), typeof( HorizontalAlignment ), typeof( PopupWindowContainer ), new PropertyMetadata( HorizontalAlignment.Left ) );

        /// <summary>
        /// Get/Set The PopoutButtonHorizontalAlignment property
        /// </summary>
        public HorizontalAlignment PopoutButtonHorizontalAlignment
        {
            // Defaults to Left through its metadata, which the settings map to
            // PopoutButtonHorizontalAlignmentEnum.Left.
            get => (HorizontalAlignment)GetValue( PopoutButtonHorizontalAlignmentProperty );
            set => SetValue( PopoutButtonHorizontalAlignmentProperty, value );
        } // PopoutButtonHorizontalAlignment 'property'

        #endregion

        #region HideOnUnload

        /// <summary>
        /// Register the DependencyProperty for HideOnUnload
        /// </summary>
        public static readonly DependencyProperty HideOnUnloadProperty =
            DependencyProperty.Register( ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindowContainer>( p => p.HideOnUnload ), typeof( bool ), typeof( PopupWindowContainer ), new PropertyMetadata( true ) );

        /// <summary>
        /// Get/Set The HideOnUnload property
        /// </summary>
        public bool HideOnUnload
        {
            get => (bool)GetValue( HideOnUnloadProperty );
            set => SetValue( HideOnUnloadProperty, value );
        } // HideOnUnload 'property'

        #endregion

        /// <summary>
        /// The same list instance is handed to the settings and to UpdatePosition, so callers can
        /// change its contents and then call UpdatePosition to apply them.
        /// </summary>
        public List<IPopupPosition> Positions { get; set; }

        /// <summary>
        /// Does nothing before the first DataContext change, when no controller exists.
        /// </summary>
        public void UpdatePosition()
        {
            // Reading the field once means the null check and the call both use the same
            // controller.
            var controller = this.popup;
            if( controller == null )
            {
                return;
            }
            controller.UpdatePosition( Positions );
        }

        /// <summary>
        /// Requires a controller to exist. This method, HandleParentClick, ParentClose and the two
        /// click handlers dereference this.popup without a null check, so each needs the
        /// DataContext to have changed at least once.
        /// </summary>
        public void UpdateCloseCommand( ICommand command )
        {
            this.popup.SetCloseCommand( command );
        }

        /// <summary>
        /// Notifies the controller first, then marks the event handled so it stops routing. A null
        /// argument is accepted and only skips the marking step.
        /// </summary>
        public void HandleParentClick( MouseButtonEventArgs e )
        {
            this.popup.ParentClick();
            if( e != null )
            {
                e.Handled = true;
            }
        }

        public void ParentClose()
        {
            this.popup.OnCloseClicked();
        }

        /// <summary>
        /// HideOnUnload defaults to true, so by default unloading takes the same close path as
        /// ParentClose. When it is false, the controller is left untouched.
        /// </summary>
        private void OnWindowUnloaded( object sender, RoutedEventArgs e )
        {
            if( HideOnUnload )
            {
                var controller = this.popup;
                if( controller == null )
                {
                    return;
                }
                controller.OnCloseClicked();
            }
        }

        /// <summary>
        /// Forwards to the current controller; the same precondition applies as in
        /// UpdateCloseCommand.
        /// </summary>
        private void PopOutClick( object sender, RoutedEventArgs e )
        {
            this.popup.OnPopOutClicked();
        }

        private void PopInClick( object sender, RoutedEventArgs e )
        {
            this.popup.OnPopInClicked();
        }
    } // PopupWindowContainer 'class'
}
