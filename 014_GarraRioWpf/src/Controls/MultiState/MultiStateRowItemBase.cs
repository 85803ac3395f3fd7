/*
 * A list-box row that acts like a button. A left press captures the mouse and sets IsPressed.
 * While the button stays down, mouse moves switch IsPressed on or off depending on whether the
 * pointer is inside the row's bounds. Releasing while pressed raises the bubbling Click event and
 * then runs the bound command, or selects the row when no command is set. The command's CanExecute
 * result is tracked through a CanExecuteChangedEventManager subscription and copied into
 * IsEnabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Design;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Controls.MultiState
{
	internal class MultiStateRowItemBase : ListBoxItem, ICommandSource
	{
		protected static readonly Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>();

		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
			ExpressionExtensions.GetPropertyNameFromTypedExpression<MultiStateRowItemBase>(o => o.Command),
			typeof(object), typeof(MultiStateRowItemBase),
			new FrameworkPropertyMetadata(null, OnCommandChanged));

		public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
			ExpressionExtensions.GetPropertyNameFromTypedExpression<MultiStateRowItemBase>(o => o.CommandParameter),
			typeof(object), typeof(MultiStateRowItemBase));

		public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register(
			ExpressionExtensions.GetPropertyNameFromTypedExpression<MultiStateRowItemBase>(o => o.CommandTarget),
			typeof(IInputElement), typeof(MultiStateRowItemBase),
			new FrameworkPropertyMetadata(null));

		public static readonly RoutedEvent ClickEvent =
			EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
				typeof(MultiStateRowItemBase));

		/// <summary>
		/// Outside code can only read IsPressed; setting it needs this key, which only code in the
		/// same assembly can reach.
		/// </summary>
		internal static readonly DependencyPropertyKey IsPressedPropertyKey =
			DependencyProperty.RegisterReadOnly(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<MultiStateRowItemBase>(o => o.IsPressed),
				typeof(bool), typeof(MultiStateRowItemBase),
				new FrameworkPropertyMetadata(false, OnIsPressedChanged));

		public static readonly DependencyProperty IsPressedProperty
			= IsPressedPropertyKey.DependencyProperty;

		/// <summary>
		/// Holds the last CanExecute result. It starts true, so the first false result really
		/// changes IsEnabled.
		/// </summary>
		private bool _commandCanExecute = true;

		public ICommand Command
		{
			get => (ICommand) GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		public object CommandParameter
		{
			get => GetValue(CommandParameterProperty);
			set => SetValue(CommandParameterProperty, value);
		}

		public IInputElement CommandTarget
		{
			get => (IInputElement) GetValue(CommandTargetProperty);
			set => SetValue(CommandTargetProperty, value);
		}

		private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((MultiStateRowItemBase) d).OnCommandChanged((ICommand) e.OldValue, (ICommand) e.NewValue);
		}

		/// <summary>
		/// The old command is unhooked first, so only the current command's CanExecuteChanged
		/// drives the state. When the new command is null, the update inside UnhookCommand already
		/// sees Command as null and re-enables the row.
		/// </summary>
		private void OnCommandChanged(ICommand oldCommand, ICommand newCommand)
		{
			if (oldCommand != null)
				UnhookCommand(oldCommand);

			if (newCommand is null)
				return;

			HookCommand(newCommand);
		}

		private void UnhookCommand(ICommand command)
		{
			CanExecuteChangedEventManager.RemoveHandler(command, OnCanExecuteChanged);
			UpdateCanExecute();
		}

		private void HookCommand(ICommand command)
		{
			CanExecuteChangedEventManager.AddHandler(command, OnCanExecuteChanged);
			UpdateCanExecute();
		}

		private void OnCanExecuteChanged(object sender, EventArgs e)
		{
			UpdateCanExecute();
		}

		private void UpdateCanExecute()
		{
			// A null command counts as executable, which keeps the row enabled.
			CanExecute = (Command == null) || CanExecuteCommandSource(this);
		}

		private bool CanExecute
		{
			get => _commandCanExecute;

			set
			{
				// IsEnabled is written only when the result flips, so a value set elsewhere stays
				// until the next real change.
				if (value == CanExecute)
				{
					return;
				}

				_commandCanExecute = value;

				IsEnabled = value;
			}
		}

		private static bool CanExecuteCommandSource(ICommandSource commandSource)
		{
			ICommand command = commandSource.Command;

			if (command is null)
				return false;

			object commandParameter = commandSource.CommandParameter;
			IInputElement commandTarget = commandSource.CommandTarget;

			// Plain commands get only the parameter. Routed commands also need a target, which
			// falls back to this row when CommandTarget is null.
			if (!(command is RoutedCommand routed))
				return command.CanExecute(commandParameter);

			if (commandTarget is null)
				commandTarget = commandSource as IInputElement;
			return routed.CanExecute(commandParameter, commandTarget);
		}

		public event RoutedEventHandler Click
		{
			add => AddHandler(ClickEvent, value);
			remove => RemoveHandler(ClickEvent, value);
		}

		/// <summary>
		/// Click handlers run before the command executes.
		/// </summary>
		protected virtual void OnClick()
		{
			RaiseEvent(new RoutedEventArgs(ClickEvent, this));
			ExecuteCommandSource(this);
		}

		/// <summary>
		/// CanExecute is checked again right before Execute, so a command that became unavailable
		/// since the last update is skipped.
		/// </summary>
		private static void ExecuteCommandSource(ICommandSource commandSource)
		{
			ICommand command = commandSource.Command;
			if (command is null)
				return;

			object commandParameter = commandSource.CommandParameter;
			IInputElement commandTarget = commandSource.CommandTarget;
			if (command is RoutedCommand routed)
			{
				if (commandTarget is null)
					commandTarget = commandSource as IInputElement;

				if (routed.CanExecute(commandParameter, commandTarget))
					routed.Execute(commandParameter, commandTarget);
			}
			else
			{
				if (command.CanExecute(commandParameter))
					command.Execute(commandParameter);
			}
		}

		private static void OnIsPressedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		public bool IsPressed
		{
			get => (bool) (GetValue(IsPressedProperty) ?? false);
			protected set => SetValue(IsPressedPropertyKey, value);
		}

		/// <summary>
		/// Marking the event handled keeps the ListBoxItem from selecting on press; selection
		/// happens on release instead. If capture fails, IsPressed is not set.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			e.Handled = true;
			Focus();
			if (e.ButtonState == MouseButtonState.Pressed)
			{
				CaptureMouse();

				if (!IsMouseCaptured)
					return;

				if (e.ButtonState == MouseButtonState.Pressed)
				{
					if (IsPressed)
						return;
					SetIsPressed(true);
				}
				else
				{
					ReleaseMouseCapture();
				}
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			e.Handled = true;
			// IsPressed is read before the capture is released, because releasing raises
			// OnLostMouseCapture, which clears IsPressed.
			var pressed = IsPressed;
			if (IsMouseCaptured)
			{
				ReleaseMouseCapture();

				if (pressed)
				{
					OnClick();
					// With no command bound, a completed click selects the row.
					if (Command is null)
						IsSelected = true;
				}
			}
		}

		/// <summary>
		/// The base handling is skipped, so right-button presses neither select the row nor bubble
		/// as unhandled.
		/// </summary>
		protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
		{
			e.Handled = true;
		}

		protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e)
		{
			e.Handled = true;
		}

		protected override void OnLostMouseCapture(MouseEventArgs e)
		{
			e.Handled = true;
			// Only the row's own loss of capture clears the pressed state; capture events that
			// bubble up from children are ignored.
			if (!Equals(e.OriginalSource, this))
				return;
			SetIsPressed(false);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// The pointer is tracked only while this row holds capture and the left button is
			// still down.
			if (!IsMouseCaptured
				|| (Mouse.PrimaryDevice.LeftButton != MouseButtonState.Pressed))
				return;

			UpdateIsPressed();
		}

		private void UpdateIsPressed()
		{
			var mousePosition = Mouse.PrimaryDevice.GetPosition(this);
			// The bounds are inclusive and in local coordinates. With ActualWidth 100, X = 100
			// counts as inside and X = 100.5 as outside.
			if ((mousePosition.X >= 0.0)
				&& (mousePosition.X <= ActualWidth)
				&& (mousePosition.Y >= 0.0)
				&& (mousePosition.Y <= ActualHeight))
			{
				if (IsPressed)
					return;
				SetIsPressed(true);
			}
			else
			{
				if (!IsPressed)
					return;
				SetIsPressed(false);
			}
		}

		/// <summary>
		/// Clearing the value instead of setting false lets the metadata default of false apply
		/// again.
		/// </summary>
		private void SetIsPressed(bool pressed)
		{
			if (pressed)
				SetValue(IsPressedPropertyKey, true);
			else
				ClearValue(IsPressedPropertyKey);
		}
	}
}
