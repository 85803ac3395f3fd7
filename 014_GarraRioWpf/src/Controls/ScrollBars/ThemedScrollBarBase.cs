/*
 * Provides a themed scroll bar control that keeps Value between Minimum and Maximum and enables or
 * disables its up and down commands as Value moves. A change to Minimum or Maximum copies the new
 * bound into a private mirror field and re-coerces Value. Coercion clamps the value, copies it to
 * its own mirror field, and asks any RelayCommand up or down command to raise CanExecuteChanged.
 * Those notifications reach handlers that copy CanExecute into UpCommandCanExecute and
 * DownCommandCanExecute, and each assigned command also gets a RepeatInputService.
 * CanExecuteChanged subscriptions are dropped on Unloaded and restored on Loaded, and the UpClick
 * and DownClick events build RelayCommands whose can-execute tests read the mirror fields.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using ConverterSupport;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.RepeatInput;

#nullable enable

namespace GarraRio.Wpf.Controls.ScrollBars
{
	internal abstract partial class ThemedScrollBarBase : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// The commands currently subscribed to. They stay set after Unloaded so HandleLoaded can
		/// subscribe to them again.
		/// </summary>
		private ICommand? upCommand;
		private ICommand? downCommand;

		/// <summary>
		/// The key is protected, so only derived classes can set Orientation. The default is
		/// Horizontal.
		/// </summary>
		protected static readonly DependencyPropertyKey OrientationPropertyKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(sb => sb.Orientation), typeof(System.Windows.Controls.Orientation), typeof(ThemedScrollBarBase), new UIPropertyMetadata(System.Windows.Controls.Orientation.Horizontal));
		/// <summary>
		/// Identifies whether the ScrollBar is horizontal or vertical.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty = OrientationPropertyKey.DependencyProperty;
		public System.Windows.Controls.Orientation Orientation
		{
			get => (System.Windows.Controls.Orientation)GetValue(OrientationProperty);
			protected set => SetValue(OrientationPropertyKey, value);
		}

		/// <summary>
		/// Mirror of Minimum, read by the DownClick can-execute test.
		/// </summary>
		private double _minimum;

		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(sb => sb.Minimum), typeof(double), typeof(ThemedScrollBarBase), new PropertyMetadata(0d, OnMinimumChanged));
		private static void OnMinimumChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var sb = (ThemedScrollBarBase)sender;
			// Stored before coercing, because coercion raises CanExecuteChanged and the
			// can-execute tests read this field rather than the property.
			sb._minimum = (double)e.NewValue;
			// Value is clamped into the new range, which also refreshes its mirror field.
			sb.CoerceValue(ValueProperty);
			UpdateChildButtonCanExecuteProps(sb);
		}
		public double Minimum
		{
			get => (double)GetValue(MinimumProperty);
			set => SetValue(MinimumProperty, value);
		}

		/// <summary>
		/// Mirror of Maximum, read by the UpClick can-execute test.
		/// </summary>
		private double _maximum;

		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(sb => sb.Maximum), typeof(double), typeof(ThemedScrollBarBase), new PropertyMetadata(0d, OnMaximumChanged));
		private static void OnMaximumChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var sb = (ThemedScrollBarBase)sender;
			sb._maximum = (double)e.NewValue;
			sb.CoerceValue(ValueProperty);
			UpdateChildButtonCanExecuteProps(sb);
		}
		public double Maximum
		{
			get => (double)GetValue(MaximumProperty);
			set => SetValue(MaximumProperty, value);
		}

		/// <summary>
		/// Mirror of Value, refreshed only inside OnCoerceValue. It matches the property default of
		/// 0 until the first coercion.
		/// </summary>
		private double _value;

		/// <summary>
		/// AffectsParentMeasure makes the parent re-measure when Value changes. The changed
		/// callback is empty because all the work happens during coercion.
		/// </summary>
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(sb => sb.Value), typeof(double), typeof(ThemedScrollBarBase), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsParentMeasure, (s, e) => { }, OnCoerceValue));

		private static object? OnCoerceValue(DependencyObject sender, object o)
		{
			if (o is double value) {
				var @this = sender as ThemedScrollBarBase;
				if (@this is not null) {
					// Minimum is applied last, so if Minimum exceeds Maximum the result is
					// Minimum. Example: Minimum 0, Maximum 10 and value 15 give Min(10, 15) = 10,
					// then Max(10, 0) = 10. Minimum 5, Maximum 2 and value 3 give 2, then 5.
					value = Math.Max(Math.Min(@this.Maximum, value), @this.Minimum);
					@this._value = value;
					// Runs on every coercion, including those where the value stays the same, so
					// command states also follow changes to the bounds.
					UpdateChildButtonCanExecuteProps(@this);
					return value;
				}
			}
			return 0;
		}
		public double Value
		{
			get => (double)GetValue(ValueProperty);
			set => SetValue(ValueProperty, value);
		}
		/// <summary>
		/// Only stored. Nothing here clamps it or reacts to its changes.
		/// </summary>
		public static readonly DependencyProperty ViewportSizeProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(sb => sb.ViewportSize), typeof(double), typeof(ThemedScrollBarBase), new PropertyMetadata(0d));
		public double ViewportSize
		{
			get => (double)GetValue(ViewportSizeProperty);
			set => SetValue(ViewportSizeProperty, value);
		}

		/// <summary>
		/// Protected, so instances come only from derived classes such as VerticalThemedScrollBar.
		/// </summary>
		protected ThemedScrollBarBase()
		{
			Loaded += HandleLoaded;
			Unloaded += HandleUnloaded;
		}

		/// <summary>
		/// Reattaches the CanExecuteChanged handlers that HandleUnloaded removed, so a control that
		/// is loaded again tracks its commands again. Each handler is removed first, so a command
		/// set before the first load (which subscribed already) is not subscribed twice.
		/// </summary>
		private void HandleLoaded(object sender, RoutedEventArgs e)
		{
			if (upCommand is not null) {
				upCommand.CanExecuteChanged -= HandleUpCanExecuteChanged;
				upCommand.CanExecuteChanged += HandleUpCanExecuteChanged;
			}
			if (downCommand is not null) {
				downCommand.CanExecuteChanged -= HandleDownCanExecuteChanged;
				downCommand.CanExecuteChanged += HandleDownCanExecuteChanged;
			}
		}
		/// <summary>
		/// Reads CanExecute with a null parameter. With no command, the button state becomes false.
		/// </summary>
		private void HandleUpCanExecuteChanged(object? sender, EventArgs e) => UpCommandCanExecute = upCommand?.CanExecute(null) ?? false;

		private void HandleDownCanExecuteChanged(object? sender, EventArgs e) => DownCommandCanExecute = downCommand?.CanExecute(null) ?? false;

		/// <summary>
		/// Only unsubscribes. The command fields and repeat services are kept so a later Loaded can
		/// resubscribe.
		/// </summary>
		private void HandleUnloaded(object sender, RoutedEventArgs e)
		{
			if (upCommand is not null) {
				upCommand.CanExecuteChanged -= HandleUpCanExecuteChanged;
			}
			if (downCommand is not null) {
				downCommand.CanExecuteChanged -= HandleDownCanExecuteChanged;
			}
		}

		public static readonly DependencyProperty UpCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(sb => sb.UpCommand), typeof(ICommand), typeof(ThemedScrollBarBase), new PropertyMetadata(OnUpCommandChanged));
		public ICommand? UpCommand
		{
			get => (ICommand?)GetValue(UpCommandProperty);
			set => SetValue(UpCommandProperty, value);
		}
		private static void OnUpCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is ThemedScrollBarBase scrollBar) {
				scrollBar.HandleUpCommandChanged();
			}
		}
		/// <summary>
		/// Detaches from the previous command and disposes its repeat service before taking the new
		/// one, so a replaced command no longer updates UpCommandCanExecute. The current CanExecute
		/// is read at once, so the button state is correct without waiting for a notification.
		/// </summary>
		private void HandleUpCommandChanged()
		{
			if (upCommand is not null) {
				upCommand.CanExecuteChanged -= HandleUpCanExecuteChanged;
				UpRepeatService?.Dispose();
			}

			if (UpCommand is not null) {
				upCommand = UpCommand;
				upCommand.CanExecuteChanged += HandleUpCanExecuteChanged;
				UpRepeatService = new RepeatInputService(upCommand);
				UpCommandCanExecute = upCommand.CanExecute(null);
			}
		}

		public static readonly DependencyProperty DownCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(sb => sb.DownCommand), typeof(ICommand), typeof(ThemedScrollBarBase), new PropertyMetadata(OnDownCommandChanged));
		public ICommand? DownCommand
		{
			get => (ICommand?)GetValue(DownCommandProperty);
			set => SetValue(DownCommandProperty, value);
		}

		private static void OnDownCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is ThemedScrollBarBase scrollBar) {
				scrollBar.HandleDownCommandChanged();
			}
		}
		/// <summary>
		/// Same steps as HandleUpCommandChanged, applied to the down command, its repeat service
		/// and DownCommandCanExecute.
		/// </summary>
		private void HandleDownCommandChanged()
		{
			if (downCommand is not null) {
				downCommand.CanExecuteChanged -= HandleDownCanExecuteChanged;
				DownRepeatService?.Dispose();
			}

			if (DownCommand is not null) {
				downCommand = DownCommand;
				downCommand.CanExecuteChanged += HandleDownCanExecuteChanged;
				DownRepeatService = new RepeatInputService(downCommand);
				DownCommandCanExecute = downCommand.CanExecute(null);
			}
		}

		/// <summary>
		/// Only RelayCommand instances are told to raise the event. Other ICommand implementations
		/// must raise CanExecuteChanged themselves for the button states to follow Value.
		/// </summary>
		private static void UpdateChildButtonCanExecuteProps(ThemedScrollBarBase sb)
		{
			if (sb.DownCommand is RelayCommand downRelayCommand) {
				downRelayCommand.RaiseCanExecuteChanged();
			}
			if (sb.UpCommand is RelayCommand upRelayCommand) {
				upRelayCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Set only by the command-change handlers, and null until a command is assigned.
		/// </summary>
		public static readonly DependencyProperty UpRepeatServiceProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(sb => sb.UpRepeatService), typeof(RepeatInputService), typeof(ThemedScrollBarBase), new PropertyMetadata(null));
		public RepeatInputService UpRepeatService
		{
			get => (RepeatInputService)GetValue(UpRepeatServiceProperty);
			private set => SetValue(UpRepeatServiceProperty, value);
		}

		public static readonly DependencyProperty DownRepeatServiceProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(sb => sb.DownRepeatService), typeof(RepeatInputService), typeof(ThemedScrollBarBase), new PropertyMetadata(null));
		public RepeatInputService DownRepeatService
		{
			get => (RepeatInputService)GetValue(DownRepeatServiceProperty);
			private set => SetValue(DownRepeatServiceProperty, value);
		}

		/// <summary>
		/// The name is read from a lambda over UpDownGroup, while the owner registered is this
		/// class. The default is true, so the buttons start enabled before any command reports.
		/// </summary>
		public static readonly DependencyProperty UpCommandCanExecuteProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(g => g.UpCommandCanExecute), typeof(bool), typeof(ThemedScrollBarBase), new PropertyMetadata(true));
		public bool UpCommandCanExecute
		{
			get => (bool)GetValue(UpCommandCanExecuteProperty);
			set => SetValue(UpCommandCanExecuteProperty, value);
		}

		public static readonly DependencyProperty DownCommandCanExecuteProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(g => g.DownCommandCanExecute), typeof(bool), typeof(ThemedScrollBarBase), new PropertyMetadata(true));
		public bool DownCommandCanExecute
		{
			get => (bool)GetValue(DownCommandCanExecuteProperty);
			set => SetValue(DownCommandCanExecuteProperty, value);
		}

		public event RoutedEventHandler UpClick
		{
			// Each add replaces UpCommand, so only the latest handler is kept, and remove clears
			// the command whichever handler is passed. Example: with Minimum 0, Maximum 100 and
			// Value 100 the test is 100 < 100, which is false, so the up command reports that it
			// cannot execute.
			add => UpCommand = new RelayCommand(value, () => _value < _maximum);
			remove => UpCommand = null;
		}
		public event RoutedEventHandler DownClick
		{
			// Enabled while Value is above Minimum. With Value 0 and Minimum 0 the test is 0 > 0,
			// which is false, so the down command is disabled.
			add => DownCommand = new RelayCommand(value, () => _value > _minimum);
			remove => DownCommand = null;
		}
	}

	/// <summary>
	/// Differs from the base only by setting the protected Orientation to Vertical in its
	/// constructor.
	/// </summary>
	internal sealed class VerticalThemedScrollBar : ThemedScrollBarBase
	{
		public VerticalThemedScrollBar()
		{
			Orientation = System.Windows.Controls.Orientation.Vertical;
		}
	}
}
