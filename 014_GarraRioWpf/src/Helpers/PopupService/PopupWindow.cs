/*
 * Implements a WPF popup window whose minimized, maximized, closed, selected, grabbed and locked
 * states are dependency properties. The read-only ones change only through private setters. Each
 * state change fires a static callback, which raises the matching .NET event; for minimize,
 * maximize, restore, open and close it then also runs the matching ICommand. The window's
 * requested position lives in _displacedX/_displacedY and is pushed to the window by
 * UpdatePosition, which also raises Moved. Title-label mouse handling, the title buttons and the
 * public Minimize/Maximize/Restore/Close methods all funnel into these same state setters. The
 * _resizePending flag, cleared on the next render size change, stops a new state change from
 * starting while a size change is still being applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ConverterSupport;
using Velbebex.Common.Types;
using NorleFen.Resources;
using NorleFen.UI.UIMessages;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.WPF.Extensions;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.MainView;
using Point = Velbebex.Common.Types.Drawing.Point;

// ReSharper disable All

#pragma warning disable CA1416
#pragma warning disable CA1416

namespace GarraRio.Wpf.Helpers.PopupService
{
    internal sealed partial class PopupWindow : Window, IPopupWindow, IPopupSize, IDisposable
    {
        public IPopupPosition PointerTip { get; set; }

        #region HasTitleBar

        /// <summary>
        /// Get or set a value indicating whether the popup has a title bar
        /// </summary>
        public static readonly DependencyProperty HasTitleBarProperty =
            DependencyProperty.Register(
                nameof(HasTitleBar),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        /// <summary>
        /// Get or set a value indicating whether the popup has a title bar
        /// </summary>
        public bool HasTitleBar
        {
            get => (bool)GetValue(HasTitleBarProperty);
            set => SetValue(HasTitleBarProperty, value);
        }

        #endregion

        #region TitleString

        /// <summary>
        /// Identifies the <see cref="TitleString" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleStringProperty =
            DependencyProperty.Register(
                nameof(TitleString),
                typeof(string),
                typeof(PopupWindow),
                null);

        /// <summary>
        /// Gets or sets the localized title of the popup
        /// </summary>
        public string TitleString
        {
            get => (string)GetValue(TitleStringProperty);
            set => SetValue(TitleStringProperty, value);
        }

        #endregion

        #region HasPointer

        /// <summary>
        /// Get or set a value indicating whether the popup has a pointer to the parent
        /// </summary>
        public static readonly DependencyProperty HasPointerProperty =
            DependencyProperty.Register(
                nameof(HasPointer),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        /// <summary>
        /// Get or set a value indicating whether the popup has a pointer to the parent
        /// </summary>
        public bool HasPointer
        {
            get => (bool)GetValue(HasPointerProperty);
            set => SetValue(HasPointerProperty, value);
        }

        #endregion

        #region Body

        /// <summary>
        /// Gets or sets the contents of the popup
        /// </summary>
        public static readonly DependencyProperty BodyProperty =
            DependencyProperty.Register(
                nameof(Body),
                typeof(FrameworkElement),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure,
                    BodyPropertyChangedCallback));

        private static void BodyPropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
        }

        /// <summary>
        /// Gets or sets the contents of the popup
        /// </summary>
        public FrameworkElement Body
        {
            get => (FrameworkElement)GetValue(BodyProperty);
            set => SetValue(BodyProperty, value);
        }

        /// <summary>
        /// Exposes the same element as the Body dependency property, typed as object for the
        /// interface.
        /// </summary>
        object IPopupWindow.Body => Body;

        #endregion

        #region CanMinimize

        /// <summary>
        /// Identifies the <see cref="CanMinimize" /> property.
        /// </summary>
        public static readonly DependencyProperty CanMinimizeProperty =
            DependencyProperty.Register(
                nameof(CanMinimize),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure,
                    OnCanMinimizeChanged));

        /// <summary>
        /// Gets or sets a value that indicates whether or not the window should have a minimize button
        /// </summary>
        public bool CanMinimize
        {
            get => (bool)GetValue(CanMinimizeProperty);
            set => SetValue(CanMinimizeProperty, value);
        }

        /// <summary>
        /// Runs when CanMinimize changes, including the assignment made in the constructor. Any
        /// change other than turning it on while already minimized goes through Restore. That call
        /// also reapplies the minimum sizes and the original resize mode, even when the window is
        /// neither minimized nor maximized.
        /// </summary>
        private static void OnCanMinimizeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var popup = dependencyObject as PopupWindow;
            if (popup == null || !(e.NewValue is bool)) return;

            if ((bool)e.NewValue && popup.IsMinimized)
                popup.Minimize();
            else
                popup.Restore();
        }

        #endregion

        #region IsMinimized

        /// <summary>
        /// Identifies the <see cref="IsMinimized" /> property.
        /// </summary>
        public static readonly DependencyPropertyKey IsMinimizedKey =
            DependencyProperty.RegisterReadOnly(
                nameof(IsMinimized),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure,
                    OnIsMinimizedChanged));

        /// <summary>
        /// Identifies the <see cref="IsMinimized" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMinimizedProperty =
            IsMinimizedKey.DependencyProperty;

        /// <summary>
        /// Gets a value that indicates whether or not the popup is minimized
        /// </summary>
        [ReadOnly(true)]
        public bool IsMinimized => (bool)GetValue(IsMinimizedProperty);

        /// <summary>
        /// IsMinimized is registered read-only, so only code holding the key can write it; the
        /// return value is always true.
        /// </summary>
        private bool SetIsMinimized(bool value)
        {
            SetValue(IsMinimizedKey, value);
            return true;
        }

        /// <summary>
        /// Raises Minimized or Restored only while CanMinimize is true, so with minimizing disabled
        /// a change of IsMinimized is silent. Restored is shared with the maximize path and so
        /// reports leaving either state.
        /// </summary>
        private static void OnIsMinimizedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var popup = dependencyObject as PopupWindow;
            if (popup == null || !popup.CanMinimize) return;
            if (!(e.NewValue is bool)) return;

            if ((bool)e.NewValue)
                popup.OnMinimized();
            else
                popup.OnRestored();
        }

        #endregion

        #region MinimizedCommand

        /// <summary>
        /// Identifies the <see cref="MinimizedCommand" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimizedCommandProperty =
            DependencyProperty.Register(
                nameof(MinimizedCommand),
                typeof(ICommand),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(null, OnMinimizedCommandChanged));

        /// <summary>
        /// Gets or sets the ICommand to invoke when the value of <see cref="IsMinimized" /> changes to true
        /// </summary>
        public ICommand MinimizedCommand
        {
            get => (ICommand)GetValue(MinimizedCommandProperty);
            set => SetValue(MinimizedCommandProperty, value);
        }
        public event Action Minimized;

        private static void OnMinimizedCommandChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The handler is copied to a local before the null check, so it cannot become null between
        /// check and call. After the event, MinimizedCommand runs with a null parameter if one is
        /// set.
        /// </summary>
        private void OnMinimized()
        {
            var handler = Minimized;
            if (handler != null) handler();

            var command = MinimizedCommand;
            if (command == null) return;
            command.Execute(null);
        }

        #endregion

        #region RestoreButtonVisible

        /// <summary>
        /// Identifies the <see cref="RestoreButtonVisible" /> property.
        /// </summary>
        public static readonly DependencyProperty RestoreButtonVisibleProperty =
            DependencyProperty.Register(
                nameof(RestoreButtonVisible),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure,
                    OnRestoreButtonVisibleChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the restore button is visible
        /// </summary>
        public bool RestoreButtonVisible
        {
            get => (bool)GetValue(RestoreButtonVisibleProperty);
            set => SetValue(RestoreButtonVisibleProperty, value);
        }

        private static void OnRestoreButtonVisibleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region RestoredCommand

        /// <summary>
        /// Identifies the <see cref="RestoredCommand" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty RestoredCommandProperty =
            DependencyProperty.Register(
                nameof(RestoredCommand),
                typeof(ICommand),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(null, OnRestoredCommandChanged));

        /// <summary>
        /// Gets or sets the ICommand to invoke when the value of <see cref="IsMinimized" />
        /// or <see cref="IsMaximized" /> changes to false
        /// </summary>
        public ICommand RestoredCommand
        {
            get => (ICommand)GetValue(RestoredCommandProperty);
            set => SetValue(RestoredCommandProperty, value);
        }
        public event Action Restored;

        private static void OnRestoredCommandChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Same order as OnMinimized: the Restored event first, then RestoredCommand with a null
        /// parameter.
        /// </summary>
        private void OnRestored()
        {
            var handler = Restored;
            if (handler != null) handler();

            var command = RestoredCommand;
            if (command == null) return;
            command.Execute(null);
        }

        #endregion

        #region CanMaximize

        /// <summary>
        /// Identifies the <see cref="CanMaximize" /> property.
        /// </summary>
        public static readonly DependencyProperty CanMaximizeProperty =
            DependencyProperty.Register(
                nameof(CanMaximize),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure,
                    OnCanMaximizeChanged));

        /// <summary>
        /// Gets or sets a value that indicates whether or not the window should have a maximize button
        /// </summary>
        public bool CanMaximize
        {
            get => (bool)GetValue(CanMaximizeProperty);
            set => SetValue(CanMaximizeProperty, value);
        }

        /// <summary>
        /// Mirrors OnCanMinimizeChanged for the maximize state: any change other than turning it on
        /// while already maximized goes through Restore.
        /// </summary>
        private static void OnCanMaximizeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var popup = dependencyObject as PopupWindow;
            if (popup == null || !(e.NewValue is bool)) return;

            if ((bool)e.NewValue && popup.IsMaximized)
                popup.Maximize();
            else
                popup.Restore();
        }

        #endregion

        #region MaximizeButtonVisible

        /// <summary>
        /// Identifies the <see cref="MaximizeButtonVisible" /> property.
        /// </summary>
        public static readonly DependencyProperty MaximizeButtonVisibleProperty =
            DependencyProperty.Register(
                nameof(MaximizeButtonVisible),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure,
                    OnMaximizeButtonVisibleChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the maximize button is visible
        /// </summary>
        public bool MaximizeButtonVisible
        {
            get => (bool)GetValue(MaximizeButtonVisibleProperty);
            set => SetValue(MaximizeButtonVisibleProperty, value);
        }

        private static void OnMaximizeButtonVisibleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region IsMaximized

        /// <summary>
        /// Identifies the <see cref="IsMaximized" /> property.
        /// </summary>
        public static readonly DependencyPropertyKey IsMaximizedKey =
            DependencyProperty.RegisterReadOnly(
                nameof(IsMaximized),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure,
                    OnIsMaximizedChanged));

        /// <summary>
        /// Identifies the <see cref="IsMaximized" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMaximizedProperty =
            IsMaximizedKey.DependencyProperty;

        /// <summary>
        /// Gets a value that indicates whether or not the popup is maximized
        /// </summary>
        [ReadOnly(true)]
        public bool IsMaximized => (bool)GetValue(IsMaximizedProperty);

        /// <summary>
        /// Writes through the read-only key; the change callback below raises Maximized or
        /// Restored.
        /// </summary>
        private void SetIsMaximized(bool value)
        {
            SetValue(IsMaximizedKey, value);
        }

        /// <summary>
        /// Raises events only while CanMaximize is true. Restore from maximized clears IsMaximized,
        /// so it lands here and raises Restored.
        /// </summary>
        private static void OnIsMaximizedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var popup = dependencyObject as PopupWindow;
            if (popup == null || !popup.CanMaximize) return;
            if (!(e.NewValue is bool)) return;

            if ((bool)e.NewValue)
                popup.OnMaximized();
            else
                popup.OnRestored();
        }

        #endregion

        #region MaximizedCommand

        /// <summary>
        /// Identifies the <see cref="MaximizedCommand" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximizedCommandProperty =
            DependencyProperty.Register(
                nameof(MaximizedCommand),
                typeof(ICommand),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(null, OnMaximizedCommandChanged));

        /// <summary>
        /// Gets or sets the ICommand to invoke when the value of <see cref="IsMaximized" /> changes to true
        /// </summary>
        public ICommand MaximizedCommand
        {
            get => (ICommand)GetValue(MaximizedCommandProperty);
            set => SetValue(MaximizedCommandProperty, value);
        }
        public event Action Maximized;

        private static void OnMaximizedCommandChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Raises Maximized, then runs MaximizedCommand with a null parameter if one is set.
        /// </summary>
        private void OnMaximized()
        {
            var handler = Maximized;
            if (handler != null) handler();

            var command = MaximizedCommand;
            if (command == null) return;
            command.Execute(null);
        }

        #endregion

        #region CanClose

        /// <summary>
        /// Identifies the <see cref="CanClose" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanCloseProperty =
            DependencyProperty.Register(
                nameof(CanClose),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(
                    true,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnCanCloseChanged));

        /// <summary>
        /// Gets or sets a value that indicates whether or not the window can be closed
        /// </summary>
        public bool CanClose
        {
            get => (bool)GetValue(CanCloseProperty);
            set => SetValue(CanCloseProperty, value);
        }

        private static void OnCanCloseChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region ClosePopsDown

        /// <summary>
        /// Identifies the <see cref="ClosePopsDown" /> property.
        /// </summary>
        public static readonly DependencyProperty ClosePopsDownProperty =
            DependencyProperty.Register(
                nameof(ClosePopsDown),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(
                    true,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnClosePopsDownChanged));

        /// <summary>
        /// Gets or sets a value that indicates whether a popper should be popped down when it is closed
        /// </summary>
        public bool ClosePopsDown
        {
            get => (bool)GetValue(ClosePopsDownProperty);
            set => SetValue(ClosePopsDownProperty, value);
        }

        private static void OnClosePopsDownChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region IsClosed

        /// <summary>
        /// Identifies the <see cref="IsClosed" /> property.
        /// </summary>
        public static readonly DependencyPropertyKey IsClosedKey =
            DependencyProperty.RegisterReadOnly(
                nameof(IsClosed),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(
                    true,
                    OnIsClosedChanged));

        /// <summary>
        /// Identifies the <see cref="IsClosed" /> property.
        /// </summary>
        public static readonly DependencyProperty IsClosedProperty =
            IsClosedKey.DependencyProperty;

        /// <summary>
        /// Gets a value that indicates whether or not the popup is closed
        /// </summary>
        [ReadOnly(true)]
        public bool IsClosed => (bool)GetValue(IsClosedProperty);

        /// <summary>
        /// IsClosed defaults to true, so the first real transition is to false, made on the
        /// window's first activation.
        /// </summary>
        private void SetIsClosed(bool value)
        {
            SetValue(IsClosedKey, value);
        }

        /// <summary>
        /// Runs when IsClosed changes. On true, if ClosePopsDown is set, it hands the popup to the
        /// shared service's PopDown, then raises Closed and runs ClosedCommand. On false, it raises
        /// Opened and runs OpenedCommand. Because the callback is static, it reaches the service
        /// through the static _popupService field.
        /// </summary>
        private static void OnIsClosedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var popup = dependencyObject as PopupWindow;
            if (popup == null || !(e.NewValue is bool)) return;

            if ((bool)e.NewValue)
            {
                if (popup.ClosePopsDown)
                {
                    _popupService.PopDown(popup);
                }
                popup.OnClosed();
                return;
            }
            popup.PopupOpened();
        }

        #endregion

        #region ClosedCommand

        /// <summary>
        /// Identifies the <see cref="ClosedCommand" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ClosedCommandProperty =
            DependencyProperty.Register(
                nameof(ClosedCommand),
                typeof(ICommand),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(null, OnClosedCommandChanged));

        /// <summary>
        /// Gets or sets the ICommand to invoke when the popup is closed
        /// </summary>
        public ICommand ClosedCommand
        {
            get => (ICommand)GetValue(ClosedCommandProperty);
            set => SetValue(ClosedCommandProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="OpenedCommand" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty OpenedCommandProperty =
            DependencyProperty.Register(
                nameof(OpenedCommand),
                typeof(ICommand),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(null, OnOpenedCommandChanged));

        /// <summary>
        /// Gets or sets the ICommand to invoke when the popup is opened
        /// </summary>
        public ICommand OpenedCommand
        {
            get => (ICommand)GetValue(OpenedCommandProperty);
            set => SetValue(OpenedCommandProperty, value);
        }
        /// <summary>
        /// Hides Window.Closed: this event reports IsClosed turning true, which Close can do
        /// without closing the native window. The constructor subscribes to base.Closed for the
        /// real window close.
        /// </summary>
        public new event Action Closed;

        private static void OnClosedCommandChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnOpenedCommandChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        private void OnClosed()
        {
            var handler = Closed;
            if (handler != null) handler();

            var command = ClosedCommand;
            if (command == null) return;
            command.Execute(null);
        }

        public event Action Opened;

        /// <summary>
        /// Called when IsClosed turns false: raises Opened, then runs OpenedCommand with a null
        /// parameter.
        /// </summary>
        private void PopupOpened()
        {
            var handler = Opened;
            if (handler != null) handler();

            var command = OpenedCommand;
            if (command == null) return;
            command.Execute(null);
        }
        #endregion

        #region Moved

        /// <summary>
        /// UpdatePosition supplies two points. The first is the top-left of the display area, read
        /// before repositioning. The second is the new requested position, truncated to whole
        /// numbers.
        /// </summary>
        public event Action<Point, Point> Moved;

        private void OnMoved(Point oldLocation, Point newLocation)
        {
            var handler = Moved;
            if (handler == null) return;
            handler(oldLocation, newLocation);
        }

        #endregion


        #region CanSelect

        /// <summary>
        /// Identifies the <see cref="CanSelect" /> property.
        /// </summary>
        public static readonly DependencyProperty CanSelectProperty =
            DependencyProperty.Register(
                nameof(CanSelect),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(
                    true,
                    CanSelectPropertyChangedCallback));

        /// <summary>
        /// Identifies the <see cref="IsSelected" /> dependency property.
        /// </summary>
        public static DependencyPropertyKey IsSelectedKey =
            DependencyProperty.RegisterReadOnly(
                nameof(IsSelected),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(
                    false,
                    IsSelectedPropertyChangedCallback));

        /// <summary>
        /// Identifies the <see cref="IsSelected" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            IsSelectedKey.DependencyProperty;

        /// <summary>
        /// Gets or sets a value that indicates whether or not the popup can be selected
        /// </summary>
        /// <value>
        /// The can be selected.
        /// </value>
        public bool CanSelect
        {
            get => (bool)GetValue(CanSelectProperty);
            set => SetValue(CanSelectProperty, value);
        }

        /// <summary>
        /// Gets a value that indicates whether or not the popup is selected
        /// </summary>
        /// <value>
        /// The selected.
        /// </value>
        [ReadOnly(true)]
        public bool IsSelected => (bool)GetValue(IsSelectedProperty);

        /// <summary>
        /// Set on a single left click on the title and cleared on mouse-up; the drag code in
        /// TitleLabelOnMouseMove only moves the window while it is true.
        /// </summary>
        private void SetIsSelected(bool value)
        {
            SetValue(IsSelectedKey, value);
        }

        private static void CanSelectPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void IsSelectedPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region CanGrab

        /// <summary>
        /// Identifies the <see cref="CanGrab" /> property.
        /// </summary>
        public static readonly DependencyProperty CanGrabProperty =
            DependencyProperty.Register(
                nameof(CanGrab),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(true, CanGrabPropertyChangedCallback));

        /// <summary>
        /// Identifies the <see cref="IsGrabbed" /> property.
        /// </summary>
        public static readonly DependencyPropertyKey IsGrabbedKey =
            DependencyProperty.RegisterReadOnly(
                nameof(IsGrabbed),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(false, IsGrabbedPropertyChangedCallback));

        /// <summary>
        /// Identifies the <see cref="IsGrabbed" /> property.
        /// </summary>
        public static readonly DependencyProperty IsGrabbedProperty =
            IsGrabbedKey.DependencyProperty;

        public bool CanGrab
        {
            get => (bool)GetValue(CanGrabProperty);
            set => SetValue(CanGrabProperty, value);
        }

        [ReadOnly(true)]
        public bool IsGrabbed => (bool)GetValue(IsGrabbedProperty);

        /// <summary>
        /// Set by the first drag move and cleared on mouse-up or when a drag pulls the window out
        /// of the maximized state.
        /// </summary>
        private void SetIsGrabbed(bool value)
        {
            SetValue(IsGrabbedKey, value);
        }

        private static void CanGrabPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Raises Grabbed on true and Released on false; unlike the minimize and maximize
        /// callbacks, it does not consult CanGrab.
        /// </summary>
        private static void IsGrabbedPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var popup = dependencyObject as PopupWindow;
            if (popup == null || !(e.NewValue is bool)) return;

            if ((bool)e.NewValue)
                popup.OnGrabbed();
            else
                popup.OnReleased();
        }

        /// <summary>
        /// Occurs when the popup is grabbed by its title bar
        /// </summary>
        public event Action Grabbed;

        private void OnGrabbed()
        {
            var handler = Grabbed;
            if (handler == null) return;
            handler();
        }

        /// <summary>
        /// Occurs when the popup is released from being grabbed
        /// </summary>
        public event Action Released;

        private void OnReleased()
        {
            var handler = Released;
            if (handler == null) return;
            handler();
        }

        #endregion

        #region CanLock

        /// <summary>
        /// Identifies the <see cref="CanLock" /> property.
        /// </summary>
        public static readonly DependencyProperty CanLockProperty =
            DependencyProperty.Register(
                nameof(CanLock),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(true, CanLockPropertyChangedCallback));

        /// <summary>
        /// Identifies the <see cref="IsLocked" /> property.
        /// </summary>
        public static readonly DependencyPropertyKey IsLockedKey =
            DependencyProperty.RegisterReadOnly(
                nameof(IsLocked),
                typeof(bool),
                typeof(PopupWindow),
                new FrameworkPropertyMetadata(false, IsLockedPropertyChangedCallback));

        /// <summary>
        /// Identifies the <see cref="IsLocked" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsLockedProperty =
            IsLockedKey.DependencyProperty;

        /// <summary>
        /// Can the popup be locked (it always shows when another popup is hidden).
        /// </summary>
        public bool CanLock
        {
            get => (bool)GetValue(CanLockProperty);
            set => SetValue(CanLockProperty, value);
        }

        /// <summary>
        /// Is the popup locked (it always shows when another popup is hidden).
        /// </summary>
        [ReadOnly(true)]
        public bool IsLocked => (bool)GetValue(IsLockedProperty);

        /// <summary>
        /// Only LockOn and LockOff write this, and both return early when CanLock is false.
        /// </summary>
        private void SetIsLocked(bool value)
        {
            SetValue(IsLockedKey, value);
        }

        private static void CanLockPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Raises LockedOn for true and LockedOff for false; the callback only fires when the value
        /// actually changes.
        /// </summary>
        private static void IsLockedPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var popup = dependencyObject as PopupWindow;
            if (popup == null || !(e.NewValue is bool)) return;

            if ((bool)e.NewValue)
                popup.OnLockedOn();
            else
                popup.OnLockedOff();
        }

        #endregion


        /// <summary>
        /// Occurs when the popup is locked on
        /// </summary>
        public event Action LockedOn;

        private void OnLockedOn()
        {
            var handler = LockedOn;
            if (handler == null) return;
            handler();
        }

        /// <summary>
        /// Occurs when the popup is locked off
        /// </summary>
        public event Action LockedOff;

        private void OnLockedOff()
        {
            var handler = LockedOff;
            if (handler == null) return;
            handler();
        }

        /// <summary>
        /// Resolved from the IoC container for each new window; Close uses it to show the Yes/No
        /// prompt.
        /// </summary>
        private readonly IMessageService _messageService = VelbebexIoC.Default.Resolve<IMessageService>(PerScopeResourceKeys.WpfMessageService);

        /// <summary>
        /// Static readonly, so it is resolved once, when the type is first initialized; the as-cast
        /// yields null if the view is not a MainWindow.
        /// </summary>
        private static readonly MainWindow MainWindow = VelbebexIoC.Default.Resolve<IViewLocator>(PanelIds.MainWindow).MainView as MainWindow;

        /// <summary>
        /// Static so that the static OnIsClosedChanged callback can reach it; the as-cast yields
        /// null if the registered service is not a WindowPopupService.
        /// </summary>
        private static readonly WindowPopupService _popupService = VelbebexIoC.Default.Resolve<IPopupService>(PanelIds.MainWindow) as WindowPopupService;

        /// <summary>
        /// Win32 WM_MOUSELEAVE message id, matched in OnHookProc.
        /// </summary>
        private const int WM_MOUSELEAVE = 0x02A3;

        /// <summary>
        /// The ResizeMode chosen from settings, captured at the end of the constructor. Restore and
        /// mouse-up put it back after maximize or minimize switched to NoResize.
        /// </summary>
        private readonly ResizeMode _originalResizeMode;
        /// <summary>
        /// The parent control of the first position in the settings, or null when there are no
        /// positions; ResolveHostContainer uses it to pick the screen.
        /// </summary>
        private readonly IPopupParent _parent;
        private readonly string _areYouResourceId;
        /// <summary>
        /// The value of <see cref="MinWidth"/> that was set.
        /// </summary>
        private readonly double? _minWidth;
        /// <summary>
        /// The value of <see cref="MinHeight"/> that was set.
        /// </summary>
        private readonly double? _minHeight;
        /// <summary>
        /// True when the settings gave an initial size. Restore from minimized then sets
        /// SizeToContent back to Manual, so that size is kept rather than refitted to content.
        /// </summary>
        private readonly bool _hasInitialSize;

        /// <summary>
        /// Close shows the are-you-sure prompt only when both this flag and
        /// _areYouSureAlwaysRequired are true.
        /// </summary>
        private readonly bool _areYouSureRequired;
        private readonly bool _areYouSureAlwaysRequired;
        /// <summary>
        /// When true, MoveIfRightAligned shifts the window by the width change so its right edge
        /// stays put.
        /// </summary>
        private readonly bool _keepWindowRightAligned;

        /// <summary>
        /// Bounds to go back to when leaving maximized or minimized. Maximize and Minimize save
        /// them, and a drag out of the maximized state rewrites X and Y.
        /// </summary>
        private System.Windows.Rect _restoreBounds;
        /// <summary>
        /// Window bounds captured at every left press on the title. If a drag ends with Top above
        /// zero, these pre-drag bounds become the maximized window's restore bounds.
        /// </summary>
        private System.Windows.Rect _mouseDownBounds;
        /// <summary>
        /// Press point in TitleLabel coordinates. Drag moves subtract it so the spot that was
        /// grabbed stays under the pointer.
        /// </summary>
        private double _originX;
        private double _originY;
        /// <summary>
        /// Requested position last passed to MoveTo; MoveBy and drag moves are relative to these
        /// values, not to Left and Top.
        /// </summary>
        private double _displacedX;
        private double _displacedY;
        /// <summary>
        /// Whether the pointer is over the title label. It lets enter and leave change the cursor
        /// override once each, and lets mouse-up act only on a release over the label.
        /// </summary>
        private bool _mouseIsOverTitleLabel;
        /// <summary>
        /// Set just before a size change and cleared in OnRenderSizeChanged; while it is true,
        /// Maximize, Minimize and Restore return without doing anything.
        /// </summary>
        private bool _resizePending;
        private PopupIdentifiers _identifiers;
        private readonly Guid _guid;

        /// <summary>
        /// Gives each new popup a fresh Guid; the other constructor lets a caller supply one.
        /// </summary>
        public PopupWindow(IPopupSettings settings) : this(Guid.NewGuid(), settings) { }

        public PopupWindow(Guid guid, IPopupSettings settings)
        {
            // Identifiers are assigned before InitializeComponent; ToString and the close prompt's
            // title depend on them.
            Identifiers = settings.PopupIdentifiers;
            _guid = guid;
            InitializeComponent();
            // Setting CanMinimize or CanMaximize to a new value fires its change callback, which
            // calls Restore. The resize mode and minimum sizes from settings are applied further
            // down, after these calls.
            CanMinimize = settings.CanMinimize;
            CanMaximize = settings.CanMaximize;
            CanClose = settings.CanClose;
            ClosePopsDown = settings.ClosePopsDown;
            HasTitleBar = settings.HasTitleBar;
            CanGrab = settings.CanGrab;
            CanLock = settings.CanLock;
            _areYouSureRequired = settings.AreYouSure;
            _areYouResourceId = settings.AreYouSureResourceId;
            _areYouSureAlwaysRequired = settings.AreYouSureDisplayAgain;
            IPopupPosition position = settings.Positions.FirstOrDefault();
            _parent = position?.ParentControl;
            _keepWindowRightAligned = settings.KeepWindowRightAligned;
            // A popup that should not activate when shown stays in Normal state and cannot be
            // maximized. ShowActivated false keeps it from taking focus when it first appears.
            if (!settings.ActivateWhenShowing)
            {
                WindowState = WindowState.Normal;
                CanMaximize = false;
                ShowActivated = false;
            }

            // The message hook needs the HWND, which only exists once the source is initialized.
            SourceInitialized += PopupWindow_SourceInitialized;
            var dependencySettings = settings as DependencyPropertyPopupSettings;
            // Chooses where the title comes from. A DependencyPropertyPopupSettings with a
            // callback sets up TitleString itself. Otherwise, a resource-id title is bound from
            // LocalizedData's Title into TitleString. A plain title goes to Window.Title instead.
            if (settings.TitleIsResourceId || dependencySettings?.PropertyChangedCallback != null)
            {
                if (dependencySettings?.PropertyChangedCallback != null)
                {
                    dependencySettings.PropertyChangedCallback(this, TitleStringProperty);
                }
                else
                {
                    SetBinding(TitleStringProperty, new Binding(nameof(settings.Title))
                    {
                        Source = new LocalizedData(settings.Title)
                    });
                }
            }
            else
            {
                Title = settings.Title;
            }
            // The settings' CloseCommand becomes ClosedCommand, run when IsClosed turns true.
            ClosedCommand = settings.CloseCommand;
            _minHeight = settings.MinimumHeight;
            _minWidth = settings.MinimumWidth;
            // Only minimums given in the settings are applied; null leaves the window's own
            // values.
            SetMinimumSizeFromSettings();
            // A resizable popup gets a resize grip; otherwise resizing is turned off.
            if (!settings.CanResize)
            {
                ResizeMode = ResizeMode.NoResize;
            }
            else
            {
                ResizeMode = ResizeMode.CanResizeWithGrip;
            }
            _hasInitialSize = false;
            // With an initial size, SizeToContent is set to Manual first, so the explicit Height
            // and Width are not replaced by the content size.
            Velbebex.Common.Types.Drawing.Size? size = settings.InitialSize;
            if (size.HasValue)
            {
                SizeToContent = SizeToContent.Manual;
                Height = settings.InitialSize.Value.Height;
                Width = settings.InitialSize.Value.Width;
                _hasInitialSize = true;
            }

            // The window starts neither maximized nor minimized, so the restore button starts
            // hidden; the maximize button shows only when maximizing is allowed.
            if (CanMaximize)
            {
                MaximizeButtonVisible = true;
                RestoreButtonVisible = false;
            }
            else
            {
                MaximizeButtonVisible = false;
                RestoreButtonVisible = false;
            }

            // Places the new window at the top-left of its screen's working area, shrunk by the
            // 10-unit margin. The clamped device-pixel point is converted back to WPF units. For
            // example, with the working area at (0,0) and a scale of 1.5, the margin gives
            // (15,15), which becomes (10,10) before MoveTo.
            ShowInTaskbar = false;
            Point point = ClampToDisplayBounds(Point.Empty, null);
            System.Windows.Point origin = ScreenToWindowPoint(point);
            MoveTo(origin.X, origin.Y);
            // Watches BodyContentControl.Content so that Body is cleared once the control has no
            // content.
            DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(ContentControl))
                .AddValueChanged(BodyContentControl, ClearBodyOnNoContent);
            // AddValueChanged keeps a strong reference to the handler, so the subscription is
            // removed when the native window closes.
            base.Closed += (s, e) => DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(ContentControl))
                .RemoveValueChanged(BodyContentControl, ClearBodyOnNoContent);
            // The first activation flips IsClosed to false; the handler then unsubscribes itself.
            Activated += PopupWindow_Activated;
            // Captured last, after ResizeMode has been set from settings, so Restore and mouse-up
            // return to the configured mode.
            _originalResizeMode = ResizeMode;
        }

        #region Location

        /// <summary>
        /// Converts a device-pixel point to WPF units by inverting the matrix from GetDpiMatrix. If
        /// that matrix scales by 1.25, (250,125) becomes (200,100). Matrix.Invert throws when the
        /// matrix cannot be inverted.
        /// </summary>
        public System.Windows.Point ScreenToWindowPoint(Point location)
        {
            System.Windows.Media.Matrix matrix = WindowPlacementHelper.GetDpiMatrix(this);
            matrix.Invert();
            return matrix.Transform(new System.Windows.Point(location.X, location.Y));

        }
        /// <summary>
        /// Called from the constructor and at the end of Restore; Minimize sets both minimums to
        /// zero, and this puts the configured ones back.
        /// </summary>
        private void SetMinimumSizeFromSettings()
        {
            if (_minWidth != null)
                MinWidth = _minWidth.Value;
            if (_minHeight != null)
                MinHeight = _minHeight.Value;
        }

        /// <summary>
        /// The double sizes are truncated toward zero, so a Width of 300.7 reports 300.
        /// </summary>
        int IPopupSize.Width => (int)(Width);
        int IPopupSize.Height => (int)(Height);

        /// <summary>
        /// Produces the type name, " - " and the identifiers' text; Close removes "GarraRio.UI."
        /// from this string when building the prompt title.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name + " - " + Identifiers;
        }

        #endregion

        #region States

        public void Maximize()
        {
            // Uses the current Left, Top, Width and Height as the restore bounds.
            MaximizeWithinBounds(null);
        }
        public void MaximizeWithinBounds(System.Windows.Rect? overrideRestore)
        {
            // Returns early when maximizing is not allowed, when the window is already maximized,
            // or while a size change is pending. When minimized, the bounds saved by Minimize are
            // kept, because the current size is the shrunk one.
            if (!CanMaximize || IsMaximized || _resizePending) return;
            if (!IsMinimized)
            {
                _restoreBounds = (overrideRestore != null ? overrideRestore.GetValueOrDefault() : new System.Windows.Rect(Left, Top, Width, Height));
            }
            // Resizing is turned off while maximized; Restore puts back _originalResizeMode.
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.Manual;
            ResizeToMaximized();
            MaximizeButtonVisible = false;
            RestoreButtonVisible = true;
            // Clearing minimized before setting maximized means that, coming from minimized,
            // Restored fires (if CanMinimize) and then Maximized.
            SetIsMinimized(false);
            SetIsMaximized(true);
        }

        private void ResizeToMaximized()
        {
            // Moves to (0,0) and sizes the window to SystemParameters.WorkArea, the primary
            // display's work area.
            MoveTo(0d, 0d);
            double width = SystemParameters.WorkArea.Width;
            double height = SystemParameters.WorkArea.Height;
            // When the size already matches, no render size change will follow to clear
            // _resizePending, so it returns before setting the flag.
            if (Width == width && Height == height) return;

            _resizePending = true;
            Width = width;
            Height = height;
        }

        public void Minimize()
        {
            // Returns early when minimizing is not allowed, when already minimized, or while a
            // size change is pending. IsMaximized is left as it is, so Restore can go back to
            // maximized afterwards.
            if (!CanMinimize || IsMinimized || _resizePending) return;
            var maximized = IsMaximized;

            // A maximized window keeps its pre-maximize restore bounds rather than saving the full
            // work-area size.
            if (!maximized)
            {
                _restoreBounds = new System.Windows.Rect(Left, Top, Width, Height);
            }
            _resizePending = true;
            // The minimums are zeroed so that SizeToContent.WidthAndHeight can shrink the window
            // below the configured minimum size.
            MinWidth = 0;
            MinHeight = 0;
            MaximizeButtonVisible = CanMaximize;
            RestoreButtonVisible = false;
            SetIsMinimized(true);
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeToMinimized();

            // A window minimized from maximized is moved to where it stood before being maximized.
            if (maximized)
            {
                MoveTo(_restoreBounds.Left, _restoreBounds.Top);
            }
        }

        private void ResizeToMinimized()
        {
            // Only the left edge is clamped, to the left of the virtual screen that spans all
            // monitors.
            if (Left < SystemParameters.VirtualScreenLeft)
            {
                Left = SystemParameters.VirtualScreenLeft;
            }
        }

        public void Restore()
        {
            // While a size change is pending, nothing is done, including the final reapplication
            // of minimums and resize mode.
            if (_resizePending) return;
            if (IsMinimized)
            {
                // Leaving minimized: the position is left as is and only the size changes back.
                SetIsMinimized(false);
                if (_hasInitialSize)
                {
                    SizeToContent = SizeToContent.Manual;
                }
                // The window was maximized before it was minimized, so it goes back to the full
                // work area and keeps IsMaximized.
                if (IsMaximized)
                {
                    MaximizeButtonVisible = false;
                    RestoreButtonVisible = true;
                    ResizeToMaximized();
                }
                else
                {
                    MaximizeButtonVisible = CanMaximize;
                    RestoreButtonVisible = false;
                    _resizePending = true;
                    // Goes back to the width and height from before minimizing, at the current
                    // location.
                    Width = _restoreBounds.Width;
                    Height = _restoreBounds.Height;
                }
            }
            else if (IsMaximized)
            {
                // Leaving maximized: the window is moved and resized first, and the flags are
                // cleared afterwards, so Restored is raised after the new bounds are set.
                MaximizeButtonVisible = CanMaximize;
                RestoreButtonVisible = false;
                _resizePending = true;
                MoveTo(_restoreBounds.Left, _restoreBounds.Top);
                Width = _restoreBounds.Width;
                Height = _restoreBounds.Height;
                SetIsMaximized(false);
                SetIsMinimized(false);
            }
            // Runs on every path that reaches here, including when the window was in neither
            // state.
            SetMinimumSizeFromSettings();
            ResizeMode = _originalResizeMode;
        }

        public void LockOn()
        {
            // Does nothing when CanLock is false; otherwise the IsLocked change raises LockedOn.
            if (!CanLock) return;

            SetIsLocked(true);
        }

        public void LockOff()
        {
            // Does nothing when CanLock is false; otherwise the IsLocked change raises LockedOff.
            if (!CanLock) return;

            SetIsLocked(false);
        }

        public new void Close()
        {
            // Hides Window.Close. It does nothing when CanClose is false or the popup is already
            // closed. It never closes the native window; it only sets IsClosed, possibly after a
            // prompt, which triggers PopDown and Closed.
            if (!CanClose || IsClosed) return;

            // The prompt title is the language text followed by ToString with "GarraRio.UI."
            // removed.
            var title = I18nManager.GetLanguageForTitleAndButtons() + ToString().Replace("GarraRio.UI.", "");
            if (_areYouSureRequired && _areYouSureAlwaysRequired)
            {
                 // Asks Yes/No through the message service using the configured resource id; the
                 // answer goes to OnAreYouDone, which closes only on yes.
                 _messageService.ShowMessage(
                                        Velbebex.Common.Types.Messaging.MessageType.YesNo,
                                        title,
                                        _areYouResourceId,
                                        _areYouSureAlwaysRequired,
                                        new Action<bool>(OnAreYouDone));
            }
            else
                SetIsClosed(true);
        }

        public void CloseWindow()
        {
            // Closes the native window directly, skipping CanClose, the prompt and the IsClosed
            // state.
            base.Close();
        }

        #endregion

        #region Location

        public void MoveBy(int horizontal, int vertical)
        {
            // The integer overloads convert to double and call the private versions, which work
            // relative to the stored requested position.
            MoveBy((double)horizontal, (double)vertical);
        }

        public void MoveTo(int x, int y)
        {
            MoveTo((double)x, (double)y);
        }

        /// <summary>
        /// Gets the top frame element of what this popup is parented to (maybe any parent,
        /// depends on the settings passed to this popup).
        /// </summary>
        /// <returns></returns>
        private FrameworkElement GetParentTopFrameElement()
        {
            // Returns null when there is no parent or the parent is not a PopupParent.
            PopupParent popupParent = _parent as PopupParent;
            return popupParent?.FrameworkElement;
        }


        internal ScreenInfo ResolveHostContainer()
        {
            // Picks the screen in this order: the one holding the parent's top element, then the
            // one holding this window, then the first screen listed.
            ScreenCollection screens = ScreenEnumerator.GetScreens();
            FrameworkElement parentTopFrame = GetParentTopFrameElement();
            if (parentTopFrame != null)
            {
                var parentScreen = screens.GetElementScreen(parentTopFrame);
                if (parentScreen != null)
                    return parentScreen;
            }
            var ownScreen = screens.GetElementScreen(this);
            if (ownScreen != null)
                return ownScreen;

            return screens[0];
        }

        /// <summary>
        /// Gets the device transform of the display at the given screen location
        /// </summary>
        /// <param name="location">The top left corner of the screen area.</param>
        /// <returns></returns>
        public System.Windows.Media.Matrix GetDeviceTransform(System.Drawing.Point location)
        {
            // A temporary HwndSource placed at the location reports the transform of the display
            // there. It is disposed in finally, and Identity is returned when it has no
            // composition target.
            var parameters = new HwndSourceParameters
            {
                PositionX = location.X,
                PositionY = location.Y
            };
            var source = new HwndSource(parameters);
            try
            {
                System.Windows.Media.Matrix? matrix = source.CompositionTarget?.TransformToDevice;
                return matrix ?? System.Windows.Media.Matrix.Identity;
            }
            finally
            {
                source.Dispose();
            }
        }

        /// <summary>
        /// Keeps the given location within the working area of the display that hosts the popup.
        /// </summary>
        /// <param name="origin">The origin.</param>
        /// <param name="size">The size.</param>
        /// <returns>A corrected point</returns>
        public Point ClampToDisplayBounds(Point origin, Velbebex.Common.Types.Drawing.Size? size = null)
        {
            // Worked case: a working area of (0,0,1920,1040) at scale 1.5 shrinks by 15 per side
            // to 15..1905 by 15..1025.
            System.Drawing.Rectangle safeScreenArea = ResolveHostContainer().WorkingArea;
            System.Windows.Media.Matrix matrix = GetDeviceTransform(safeScreenArea.Location);
            // A negative Inflate shrinks every side, here by 10 WPF units converted to device
            // pixels.
            safeScreenArea.Inflate((int)(-10d * matrix.M11), (int)(-10d * matrix.M22));
            double x = origin.X;
            double y = origin.Y;
            // The popup size is converted to device pixels; the size argument overrides the
            // window's own Width and Height.
            double width = matrix.M11 * (size?.Width ?? Width);
            double height = matrix.M22 * (size?.Height ?? Height);

            // Validate final Top
            if (y < safeScreenArea.Top)
            {
                y = safeScreenArea.Top;
            }
            // A 300-unit-high window (450 pixels) at y=900 overflows 1025, so y becomes 575.
            // Math.Max keeps the top edge on screen when the window is taller than the area.
            if (y + height > safeScreenArea.Bottom)
            {
                y = Math.Max(safeScreenArea.Bottom - height, safeScreenArea.Top);
            }

            // Validate final Left
            if (x < safeScreenArea.Left)
            {
                x = safeScreenArea.Left;
            }
            if (x + width > safeScreenArea.Right)
            {
                // Likewise a 400-unit-wide window (600 pixels) at x=1500 becomes 1305.
                x = Math.Max(safeScreenArea.Right - width, safeScreenArea.Left);
            }

            // The clamped coordinates are truncated to whole device pixels.
            return new Point((int)x, (int)y);
        }

        public void Relocate()
        {
            // Pushes the stored requested position to the window again, for example after its
            // screen or size has changed.
            UpdatePosition();
        }
        #endregion

        #region Location

        public PopupIdentifiers Identifiers
        {
            get => _identifiers;
            // Only the constructor sets the identifiers.
            private set => _identifiers = value;
        }

        public Guid Guid => _guid;

        public new bool IsVisible
        {
            get => base.IsVisible;

            // Setting false collapses the window rather than hiding it; the getter reports the
            // base window's visibility.
            set => Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion

        private void TitleLabelOnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Mouse.OverrideCursor applies to the whole application, so the flag makes sure the
            // leave handler clears exactly the override set here.
            if (!_mouseIsOverTitleLabel)
            {
                _mouseIsOverTitleLabel = true;
                if (CanSelect)
                {
                    System.Windows.Input.Mouse.OverrideCursor = Cursors.Hand;
                }
                e.Handled = true;
            }
        }

        private void TitleLabelOnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_mouseIsOverTitleLabel)
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
                _mouseIsOverTitleLabel = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Acts on left presses only. A single click selects the popup, records the press point,
        /// activates the window and shows the move cursor when dragging is allowed. A double click
        /// toggles maximize or minimize.
        /// </summary>
        private void TitleLabelOnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Recorded on every left press; mouse-up uses these bounds if a drag ends at the
                // top of the screen.
                _mouseDownBounds = new System.Windows.Rect(Left, Top, Width, Height);
                if (e.ClickCount == 1)
                {
                    if (CanSelect)
                    {
                        SetIsSelected(true);
                        var clickPoint = e.GetPosition(TitleLabel);
                        _originX = clickPoint.X;
                        _originY = clickPoint.Y;
                        Activate();
                        if (CanGrab && !IsMaximized)
                        {
                            System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeAll;
                        }
                    }
                }
                else if (e.ClickCount == 2)
                {
                    // A double click is ignored while a drag is in progress.
                    if (!IsGrabbed)
                    {
                        if (CanSelect)
                        {
                            // The popup stays selected only when it cannot minimize; otherwise it
                            // is deselected and PopOut sets the cursor from the pointer position.
                            SetIsSelected(!CanMinimize);
                            if (!IsSelected)
                            {
                                PopOut(e);
                            }
                            else
                            {
                                if (CanGrab && !IsMaximized)
                                {
                                    System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeAll;
                                }
                            }
                        }
                        // Maximizable windows toggle between maximized and restored; others toggle
                        // minimized. For example, with CanMaximize false and the window not
                        // minimized, Minimize is called, which returns at once if CanMinimize is
                        // also false.
                        if (CanMaximize)
                        {
                            if (IsMaximized)
                                Restore();
                            else
                                Maximize();
                        }
                        else if (IsMinimized)
                        {
                            Restore();
                        }
                        else
                        {
                            Minimize();
                        }
                    }
                }
            }
        }

        private void TitleLabelOnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Acts only on a left release while the pointer is flagged as over the title label.
            if (e.LeftButton == MouseButtonState.Released && _mouseIsOverTitleLabel)
            {
                if (CanSelect)
                {
                    SetIsSelected(false);
                    if (IsGrabbed && CanGrab)
                    {
                        // Ends the drag by releasing the capture. IsGrabbed false raises Released,
                        // and a window whose Top ended above zero is maximized with its pre-drag
                        // bounds as the restore bounds.
                        Mouse.Capture(TitleLabel, CaptureMode.None);
                        SetIsGrabbed(false);
                        if (Top < 0)
                        {
                            MaximizeWithinBounds(_mouseDownBounds);
                        }
                    }

                    // PopOut shows the hand cursor when the pointer is still over the label, and
                    // otherwise clears the override.
                    PopOut(e);
                }
            }
            // Runs on every mouse-up; a minimized window keeps NoResize.
            if (!IsMinimized)
                ResizeMode = _originalResizeMode;
        }

        private void TitleLabelOnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;

            // Dragging needs a left button held, CanSelect and CanGrab, and a selection made by
            // the preceding press.
            if (!CanSelect || !CanGrab) return;
            if (!IsSelected) return;

            // Dragging a maximized window restores it once the pointer has moved more than 17
            // units in X or Y from the press point.
            if (IsMaximized)
            {
                System.Windows.Point currentPoint = e.GetPosition(TitleLabel);

                var origin = new System.Windows.Point(_originX, _originY);
                var delta = (currentPoint - origin);

                if (Math.Abs(delta.X) > 17 || Math.Abs(delta.Y) > 17)
                {
                    System.Windows.Point position = e.GetPosition(this);
                    // The restored window is placed so the pointer keeps the same fraction across
                    // its width. For example, with ActualWidth 1000 and pointer x 250 the fraction
                    // is 0.25; for a 600-wide restore at screen x 250, X becomes 250 - 150 = 100.
                    double pointerFraction = position.X / ActualWidth;
                    _restoreBounds.Y = 0;
                    System.Windows.Point point = PointToScreen(position);
                    _restoreBounds.X = (point.X - _restoreBounds.Width * pointerFraction);
                    Restore();
                    SetIsGrabbed(false);
                    SetIsSelected(false);
                }
                return;
            }

            // The first qualifying move starts the grab and captures the mouse to the label, so
            // moves keep arriving when the pointer leaves it.
            if (!IsGrabbed)
            {
                SetIsGrabbed(true);
                Mouse.Capture(TitleLabel, CaptureMode.Element);
            }
            System.Windows.Point dragPoint = e.GetPosition(TitleLabel);
            // The pointer's offset from the press point moves the window by that amount. With
            // origin (40,10), stored position (200,100) and pointer (55,12), the window moves to
            // (215,102); since the label moves with it, the next reading is again near the origin.
            double left = _displacedX + dragPoint.X - _originX;
            double top = _displacedY + dragPoint.Y - _originY;
            MoveTo(left, top);
        }

        private void LockButtonOnClick(object sender, RoutedEventArgs e)
        {
            // Toggles the lock; both calls do nothing when CanLock is false.
            if (IsLocked)
            {
                LockOff();
            }
            else
            {
                LockOn();
            }
        }

        private void MinimizeButtonOnClick(object sender, RoutedEventArgs e)
        {
            // Toggles between minimized and restored through the guarded public methods.
            if (IsMinimized)
            {
                Restore();
            }
            else
            {
                Minimize();
            }
        }

        private void CloseButtonOnClick(object sender, RoutedEventArgs e)
        {
            // Goes through the popup's own Close, so CanClose and the prompt apply.
            Close();
        }

        private void PopupWindow_Activated(object sender, EventArgs e)
        {
            // Unsubscribes first, so only the first activation marks the popup open and raises
            // Opened.
            Activated -= PopupWindow_Activated;

            SetIsClosed(false);
        }

        private void PopOut(System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Point position = e.GetPosition(TitleLabel);
            // Shows the hand cursor only when CanSelect is set and the pointer lies inside the
            // label's bounds, checked in both X and Y; otherwise the override is cleared.
            if (CanSelect && position.X >= 0 && position.X <= TitleLabel.ActualWidth)
            {
                if (position.Y <= TitleLabel.ActualHeight && position.Y >= 0)
                {
                    System.Windows.Input.Mouse.OverrideCursor = Cursors.Hand;
                    return;
                }
            }
            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        private void MoveBy(double horizontal, double vertical)
        {
            // The move is relative to the stored requested position, not to Left and Top.
            MoveTo(_displacedX + horizontal, _displacedY + vertical);
        }

        private void MoveTo(double x, double y)
        {
            // Stores the requested position before applying it; later moves and Relocate start
            // from these values.
            _displacedX = x;
            _displacedY = y;
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            // The display area is read before SetPosition, so Moved receives its top-left as the
            // first point. The position is applied with the current ActualWidth and ActualHeight.
            Velbebex.Common.Types.Drawing.Rectangle displayArea = WindowPlacementHelper.GetDisplayArea(this);
            WindowPlacementHelper.SetPosition(this, _displacedX, _displacedY, ActualWidth, ActualHeight);
            OnMoved(displayArea.TopLeft, new Point((int)_displacedX, (int)_displacedY));
        }


        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // The window's size change has now been applied, so Maximize, Minimize and Restore are
            // allowed again; the flag is cleared before the base handling.
            _resizePending = false;
            base.OnRenderSizeChanged(sizeInfo);
        }

        public void Dispose()
        {
            // Detaches the activation handler, clears the owner and sets Topmost, then closes the
            // native window directly, skipping CanClose and the prompt.
            Activated -= PopupWindow_Activated;
            Owner = null;
            Topmost = true;
            CloseWindow();
        }

        private void MaximizeButtonOnClick(object sender, RoutedEventArgs e)
        {
            // Toggles between maximized and restored through the guarded public methods.
            if (IsMaximized)
            {
                Restore();
            }
            else
            {
                Maximize();
            }
        }

        private void RestoreButtonOnClick(object sender, RoutedEventArgs e)
        {
            Restore();
        }

        private IntPtr OnHookProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // When the window receives WM_MOUSELEAVE while it holds the mouse capture itself, the
            // capture is released. The message is never marked handled, so normal processing
            // continues.
            if (msg == WM_MOUSELEAVE)
            {
                if (Mouse.Captured != null)
                {
                    if (Mouse.Captured.Equals(this))
                    {
                        Mouse.Capture(null);
                    }
                }
            }
            return IntPtr.Zero;
        }

        private void PopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ApplyWindowFlags();
        }

        private void ApplyWindowFlags()
        {
            // Reads the window's current flags and adds ToolWindow, leaving the other flags as
            // they are.
            WindowFlags flags = WindowExtensions.GetWindowFlags(this);
            flags |= WindowFlags.ToolWindow;
            WindowExtensions.SetWindowFlags(this, flags);
        }

        private void PopupWindow_SourceInitialized(object sender, EventArgs e)
        {
            // Attaches OnHookProc to the window's HwndSource once its handle exists; nothing is
            // attached if no source is found.
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source?.AddHook(OnHookProc);
        }

        /// <summary>
        /// Clears <see cref="Body"/> when the body content control has no content.
        /// </summary>
        private void ClearBodyOnNoContent(object sender, EventArgs e)
        {
            // Runs on each change of BodyContentControl.Content, but only clears Body once no
            // content is left.
            if (BodyContentControl.HasContent) return;

            Body = null;
        }

        private void MoveIfRightAligned(object sender, SizeChangedEventArgs arguments)
        {
            if (_keepWindowRightAligned)
            {
                // Moves the window by the width change so the right edge stays fixed. A window
                // shrinking from 400 to 350 moves right by 50; one that grows moves left.
                MoveBy((int)(arguments.PreviousSize.Width - arguments.NewSize.Width), 0);
                
            }
        }
        #region Are You Sure

        private void OnAreYouDone(bool youAre)
        {
            // Only a yes answer closes the popup. SetIsClosed runs through the synchronizer on the
            // main thread, because dependency properties must be set on the thread that owns the
            // window.
            if (youAre == false) return;
            {
                VelbebexIoC.Default.Resolve<ISynchronizer>(PerScopeResourceKeys.Synchronizer).InvokeOnMainThread(
                    () => SetIsClosed(true));
            }
        }

        #endregion

    }
}
