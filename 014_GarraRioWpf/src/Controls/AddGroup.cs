using ConverterSupport;
using Velbebex.MVVM.Extensions;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.Controls
{
	/// <summary>
	/// A basic add-group view that sits directly underneath the ScopeList, with the Add group button above it.
	/// </summary>
	/// <seealso cref="System.Windows.Controls.ContentControl" />
	internal sealed class AddGroup : ContentControl
	{
		#region Member Variables

		/// <summary>
		/// Must match the x:Name of the button in the control's template, or the lookup finds no
		/// button.
		/// </summary>
		private const string UpButtonName = "UpButton";

		// Used for querying if the UpCommand can execute
		private TouchCommandBehavior _upButtonCommand;

		#endregion

		#region DependencyProperties

		/// The container control to assign the command to
		/// <see cref="P:GarraRio.Wpf.Controls.AddGroup.ContainerControl" />
		public static readonly DependencyProperty ContainerControlProperty
			= DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<AddGroup>(_ => _.ContainerControl),
				typeof(UserControl), typeof(AddGroup));

		public UserControl ContainerControl
		{
			get => (UserControl)GetValue(ContainerControlProperty);
			set => SetValue(ContainerControlProperty, value);
		}


		/// For automation tests, this must be a unique name
		/// <see cref="P:GarraRio.Wpf.Controls.AddGroup.UpButtonAutomationId" />
		public static readonly DependencyProperty UpButtonAutomationIdProperty
			= DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<AddGroup>(_ => _.UpButtonAutomationId),
				typeof(string), typeof(AddGroup));

		public string UpButtonAutomationId
		{
			get => (string)GetValue(UpButtonAutomationIdProperty);
			set => SetValue(UpButtonAutomationIdProperty, value);
		}


		/// The UpCommand to invoke when the up-button is presssed
		/// <see cref="P:GarraRio.Wpf.Controls.AddGroup.UpCommand" />
		public static readonly DependencyProperty UpCommandProperty
			= DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<AddGroup>(_ => _.UpCommand),
				typeof(ICommand), typeof(AddGroup),
				new PropertyMetadata(OnCommandChanged));

		public ICommand UpCommand
		{
			get => (ICommand)GetValue(UpCommandProperty);
			set => SetValue(UpCommandProperty, value);
		}


		/// The parameter which is passed to the UpCommand
		/// <see cref="P:GarraRio.Wpf.Controls.AddGroup.UpCommandParameter" />
		public static readonly DependencyProperty UpCommandParameterProperty
			= DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<AddGroup>(_ => _.UpCommandParameter),
				typeof(object), typeof(AddGroup));

		public object UpCommandParameter
		{
			get => GetValue(UpCommandParameterProperty);
			set => SetValue(UpCommandParameterProperty, value);
		}


		/// <summary>
		/// The corner radius of the visual border around the whole view
		/// <see cref="P:GarraRio.Wpf.Controls.AddGroup.CornerRadius" />
		public static readonly DependencyProperty CornerRadiusProperty
			= DependencyProperty.Register(
				ExpressionExtensions.GetPropertyNameFromTypedExpression<AddGroup>(_ => _.CornerRadius),
				typeof(CornerRadius), typeof(AddGroup),
				new UIPropertyMetadata(new CornerRadius(CornerRadii.CornerRadiusLarge)));

		public CornerRadius CornerRadius
		{
			get => (CornerRadius)GetValue(CornerRadiusProperty);
			set => SetValue(CornerRadiusProperty, value);
		}

		#endregion


		/// <summary>
		/// Each non-null command replaces the previous behaviour, disposing the old one first so
		/// the button never carries two sets of handlers.
		/// </summary>
		private static void OnCommandChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			// A null command leaves any existing behaviour in place; it is not disposed here.
			if (e.NewValue == null)
			{
				return;
			}

			var addGroup = (AddGroup)source;

			// The search runs over the visual tree, so a command set before the template is
			// applied may not find the button.
			var upButton = VisualTreeSearch.FindDescendantByName<Button>(addGroup, UpButtonName);

			addGroup._upButtonCommand?.Dispose();
			// The lambdas read UpCommand and UpCommandParameter at each use, so a later parameter
			// change takes effect without rebuilding the behaviour.
			addGroup._upButtonCommand
				= new TouchCommandBehavior(upButton,
										   () => addGroup.UpCommand,
										   () => addGroup.UpCommandParameter);
			addGroup._upButtonCommand.SubscribeHandlers();
		}

		/// <summary>
		/// Throws if no command has ever been set, because the behaviour field is still null.
		/// </summary>
		public void ReleaseUpCommandBinding()
		{
			_upButtonCommand.Dispose();
		}
	}
}
