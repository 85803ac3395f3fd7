/*
 * Toolbar button that owns a context help popup, opens and closes it on click, and closes it again
 * when the user clicks or taps elsewhere or the pointer leaves the main window. The help text,
 * hyperlink id and hyperlink visibility properties reach the popup through change callbacks.
 * Offsets and placement are copied into it once, during initialization. Loading wires the popup's
 * Opened and Closed events; opening captures the mouse on the button's subtree and listens for
 * touch frames, and closing undoes both. The flags popupJustClosed and touchReported are shared by
 * these handlers to tell a closing click from an opening one and touch from mouse input.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;

namespace GarraRio.Wpf.Controls.Buttons
{
    /// <summary>
    ///     A button for use inside toolbar controls that opens a context help panel when clicked
    /// </summary>
    internal sealed partial class ThemedToolTipButton : SelectedButton // don't make this public
    {
        #region Constructor  ---------------------------------------------------------------------------

        public ThemedToolTipButton()
        {
        }

        #endregion

        #region DP : PopupOpenOffset

        /// <summary>
        /// Defaults to false; HandleOpened sets it true and HandleClosed sets it false, so it
        /// follows the popup's open state for anything bound to it.
        /// </summary>
        public static readonly DependencyProperty PopupOpenOffsetProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedToolTipButton>(button => button.PopupOpen), typeof(bool), typeof(ThemedToolTipButton), new PropertyMetadata(false));

        public bool PopupOpen
        {
            get => (bool)GetValue(PopupOpenOffsetProperty);
            set => SetValue(PopupOpenOffsetProperty, value);
        }

        #endregion

        #region DP : PopupHorizontalOffset

        /// <summary>
        /// Read only once, in OnInitialized, and registered without a change callback, so a value
        /// set after initialization does not move the popup.
        /// </summary>
        public static readonly DependencyProperty PopupHorizontalOffsetProperty =
            DependencyProperty.Register
                (
                 ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedToolTipButton>(button => button.PopupHorizontalOffset),
                 typeof(double),
                 typeof(ThemedToolTipButton),
                 new PropertyMetadata()
                );

        public double PopupHorizontalOffset
        {
            get => (double)GetValue(PopupHorizontalOffsetProperty);
            set => SetValue(PopupHorizontalOffsetProperty, value);
        }

        #endregion

        #region DP : PopupVerticalOffset

        /// <summary>
        /// Like the horizontal offset, this is copied into the popup only during initialization and
        /// reaches the placement callback as offset.Y.
        /// </summary>
        public static readonly DependencyProperty PopupVerticalOffsetProperty =
            DependencyProperty.Register
                (
                 ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedToolTipButton>(button => button.PopupVerticalOffset),
                 typeof(double),
                 typeof(ThemedToolTipButton),
                 new PropertyMetadata()
                );

        public double PopupVerticalOffset
        {
            get => (double)GetValue(PopupVerticalOffsetProperty);
            set => SetValue(PopupVerticalOffsetProperty, value);
        }

        #endregion

        #region DP : PopupPlacementMode

        /// <summary>
        /// Defaults to Custom, which makes the popup ask myCustomPopupPlacementCallback for its
        /// position; any other mode bypasses that callback.
        /// </summary>
        public static readonly DependencyProperty PopupPlacementModeProperty =
            DependencyProperty.Register
                (
                 ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedToolTipButton>(button => button.PopupPlacementMode),
                 typeof(PlacementMode),
                 typeof(ThemedToolTipButton),
                 new PropertyMetadata(PlacementMode.Custom)
                );

        public PlacementMode PopupPlacementMode
        {
            get => (PlacementMode)GetValue(PopupPlacementModeProperty);
            set => SetValue(PopupPlacementModeProperty, value);
        }

        #endregion

        #region DP : ButtonIconResourceId

        public static readonly DependencyProperty ButtonIconResourceIdProperty =
            DependencyProperty.Register
                (
                 ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedToolTipButton>(button => button.ButtonIconResourceId),
                 typeof(string),
                 typeof(ThemedToolTipButton),
                 new PropertyMetadata(null)
                );

        public string ButtonIconResourceId
        {
            get => (string)GetValue(ButtonIconResourceIdProperty);
            set => SetValue(ButtonIconResourceIdProperty, value);
        }

        /// <summary>
        /// Change callback registered on HelpTextResourceId: passes the new value to the popup's
        /// HelpId, and a non-string value becomes null through the as cast.
        /// </summary>
        private static void so_HelpTextResourceIdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ThemedToolTipButton control)
            {
                control.contextHelpPopup.HelpId = e.NewValue as string;
            }
        }

        #endregion

        #region DP : HelpTextResourceId

        /// <summary>
        /// Change callbacks run only when the value changes, so while this stays at its null
        /// default the popup's HelpId is never assigned from here.
        /// </summary>
        public static readonly DependencyProperty HelpTextResourceIdProperty =
            DependencyProperty.Register
                (
                 ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedToolTipButton>(button => button.HelpTextResourceId),
                 typeof(string),
                 typeof(ThemedToolTipButton),
                 new PropertyMetadata(null, so_HelpTextResourceIdPropertyChanged)
                );

        public string HelpTextResourceId
        {
            get => (string)GetValue(HelpTextResourceIdProperty);
            set => SetValue(HelpTextResourceIdProperty, value);
        }

        #endregion

        #region DP : HelpHyperlinkResourceId
        /// <summary>
        /// Defaults to an empty string; the popup's HyperlinkId is first assigned only when the
        /// value moves away from that default.
        /// </summary>
        public static readonly DependencyProperty HelpHyperlinkResourceIdProperty =
        DependencyProperty.Register
            (
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedToolTipButton>(button => button.HelpHyperlinkResourceId),
                typeof(string),
                typeof(ThemedToolTipButton),
                new PropertyMetadata("", so_HyperlinkResourceIdPropertyChanged)
            );

        private static void so_HyperlinkResourceIdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ThemedToolTipButton control)
            {
                control.contextHelpPopup.HyperlinkId = e.NewValue as string;
            }
        }

        public string HelpHyperlinkResourceId
        {
            get => (string)GetValue(HelpHyperlinkResourceIdProperty);
            set => SetValue(HelpHyperlinkResourceIdProperty, value);
        }
        #endregion

        #region DP : HelpHyperlinkVisibility

        public static readonly DependencyProperty HelpHyperlinkVisibilityProperty =
            DependencyProperty.Register
                (
                 ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedToolTipButton>(button => button.HelpHyperlinkVisible),
                 typeof(bool),
                 typeof(ThemedToolTipButton),
                 new PropertyMetadata(false, so_HopyperlinkVisibilityPropertyChanged)
                );

        /// <summary>
        /// Unboxes the new value directly, which holds because the property is registered with type
        /// bool.
        /// </summary>
        private static void so_HopyperlinkVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ThemedToolTipButton control)
            {
                control.contextHelpPopup.IsHyperlinkVisible = (bool)e.NewValue;
            }
        }

        public bool HelpHyperlinkVisible
        {
            get => (bool)GetValue(HelpHyperlinkVisibilityProperty);
            set => SetValue(HelpHyperlinkVisibilityProperty, value);
        }

        #endregion

        #region DP : IsInverted

        /// <summary>
        /// Registered without a callback and reset to false in OnInitialized.
        /// </summary>
        public static readonly DependencyProperty IsInvertedProperty =
            DependencyProperty.Register
                (
                 ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedToolTipButton>(button => button.IsInverted),
                 typeof(bool),
                 typeof(ThemedToolTipButton),
                 new PropertyMetadata(false)
                );

        public bool IsInverted
        {
            get => (bool)GetValue(IsInvertedProperty);
            set => SetValue(IsInvertedProperty, value);
        }
        #endregion

        #region init  ----------------------------------------------------------------------------------

        /// <summary>
        /// Runs once the element's initialization has finished, so values assigned before this
        /// point are available to copy into the popup.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            contextHelpPopup.VerticalOffset = this.PopupVerticalOffset;
            contextHelpPopup.HorizontalOffset = this.PopupHorizontalOffset;
            contextHelpPopup.PlacementTarget = this;
            contextHelpPopup.Placement = this.PopupPlacementMode;
            // Only used while Placement is Custom, which is the default of PopupPlacementMode.
            contextHelpPopup.CustomPopupPlacementCallback = myCustomPopupPlacementCallback;

            // handledEventsToo keeps these handlers running even when another handler has already
            // marked the event handled.
            AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(HandleLoaded), handledEventsToo: true);
            AddHandler(FrameworkElement.UnloadedEvent, new RoutedEventHandler(HandleUnloaded), handledEventsToo: true);
            (VelbebexIoC.Default.Resolve<IViewLocator>(ContainerNames.IViewLocator).MainView as Window).MouseLeave += pw_MouseLeave;

            // Overwrites any value applied before initialization, so both flags start out false.
            IsInverted = false; // forced off
            IsSelected = false;
        }

        /// <summary>
        /// Keeps the popup open if the pointer has moved onto the popup itself; otherwise it closes
        /// it and sets popupJustClosed so the next click does not reopen it at once.
        /// </summary>
        private void pw_MouseLeave(object sender, MouseEventArgs e)
        {
            if (contextHelpPopup.IsOpen)
            {
                if (!contextHelpPopup.IsMouseOver)
                {
                    touchReported = false;
                    contextHelpPopup.IsOpen = false;
                    popupJustClosed = true;
                }
            }
        }

        /// <summary>
        /// Puts the popup's top-left corner at the button's right edge, shifted by the popup
        /// offsets; for a 24-wide button and offsets (4, -2) it returns the point (28, -2) with a
        /// horizontal primary axis.
        /// </summary>
        private CustomPopupPlacement[] myCustomPopupPlacementCallback(Size popupSize, Size targetSize, Point offset)
        {
            return new[]
            {
                new CustomPopupPlacement
                    (
                     new Point
                         (targetSize.Width + offset.X, offset.Y),
                     PopupPrimaryAxis.Horizontal
                    )
            };
        }

        /// <summary>
        /// Subscribed on each load and removed on each unload, so reloading the control does not
        /// attach the same handlers twice.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            contextHelpPopup.Opened += HandleOpened;
            contextHelpPopup.Closed += HandleClosed;
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            contextHelpPopup.Opened -= HandleOpened;
            contextHelpPopup.Closed -= HandleClosed;
        }
        #endregion

        #region handling the popup opening  ------------------------------------------------------------

        /// <summary>
        /// Resets touchReported so touch input seen before this opening does not affect how the
        /// popup is dismissed.
        /// </summary>
        private void HandleOpened(object sender, EventArgs e)
        {
            PopupOpen = true;
            touchReported = false;

            // Touch.FrameReported is a static event; removing the handler before adding it keeps a
            // single subscription even if Opened fires again without a matching Closed.
            Touch.FrameReported -= Touch_FrameReported;
            Touch.FrameReported += Touch_FrameReported;
            AddHandler(Mouse.PreviewMouseDownOutsideCapturedElementEvent, new MouseButtonEventHandler(HandleMouseDownOutsideCapturedElement), handledEventsToo: true);
            AddHandler(Mouse.PreviewMouseUpOutsideCapturedElementEvent, new MouseButtonEventHandler(HandleMouseDownOutsideCapturedElement), handledEventsToo: true);
            // Capturing with SubTree routes mouse input to this button, so presses elsewhere
            // arrive as outside-captured-element events that HandleMouseDownOutsideCapturedElement
            // can act on.
            Mouse.Capture(this, CaptureMode.SubTree);
        }

        /// <summary>
        /// Reverses the work of HandleOpened and clears popupJustClosed, so this flag only survives
        /// when it is set after this handler has run.
        /// </summary>
        private void HandleClosed(object sender, EventArgs e)
        {
            touchReported = false;
            Touch.FrameReported -= Touch_FrameReported;
            ReleaseMouseCapture();
            PopupOpen = false;
            popupJustClosed = false;
        }

        /// <summary>
        /// Any touch frame while the popup is open marks the input as touch, which switches
        /// dismissal from the outside-press handler to OnMouseUp.
        /// </summary>
        private void Touch_FrameReported(object sender, TouchFrameEventArgs e)
        {
            touchReported = true;
        }

        /// <summary>
        /// Handles both the press and the release outside the captured subtree; with touch reported
        /// it does nothing and leaves closing to OnMouseUp.
        /// </summary>
        private void HandleMouseDownOutsideCapturedElement(object sender, MouseButtonEventArgs e)
        {
            if (!touchReported)
            {
                if (contextHelpPopup.IsOpen)
                {
                    contextHelpPopup.IsOpen = false;
                    popupJustClosed = true;
                }
            }
        }
        #endregion

        #region handling mouse button up  --------------------------------------------------------------

        /// <summary>
        /// For touch input the popup is closed on mouse up instead, and touchReported is cleared so
        /// later mouse input is handled normally again.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            if (touchReported)
            {
                if (contextHelpPopup.IsOpen)
                {
                    touchReported = false;
                    contextHelpPopup.IsOpen = false;
                    popupJustClosed = true;
                }
            }
        }
        #endregion

        #region handling mouse button click  -----------------------------------------------------------

        /// <summary>
        /// A click that arrives while the popup is closed and popupJustClosed is set is consumed
        /// once, clearing both flags, so the click that dismissed the popup does not reopen it.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            if (!contextHelpPopup.IsOpen)
            {
                if (popupJustClosed)
                {
                    popupJustClosed = false;
                    touchReported = false;
                    return;
                }
            }

            // Toggles the popup, so clicking the button while it is open closes it.
            contextHelpPopup.IsOpen = contextHelpPopup.IsOpen == false;
        }

        #endregion

        #region Fields ---------------------------------------------------------------------------------
        /// <summary>
        /// Set by the paths that close the popup on their own, and cleared by HandleClosed and by
        /// OnClick.
        /// </summary>
        private bool popupJustClosed;
        /// <summary>
        /// Set by Touch_FrameReported and cleared on opening, on closing and by each path that
        /// closes the popup.
        /// </summary>
        private bool touchReported;

        /// <summary>
        /// Created with the button and held for its lifetime; every handler in this class reads or
        /// changes this same instance.
        /// </summary>
        private readonly ContextHelpPopup contextHelpPopup = new ContextHelpPopup();

        #endregion
    }
}
