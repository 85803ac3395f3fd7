using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls
{
	/// <summary>
	/// A TabItem for use within the OptionsPanel control.
	/// </summary>
	internal sealed class OptionsPanelTabItem : TabItem
	{
		/// <summary>
		/// The resource ID of the icon to display for this tab.
		/// </summary>
		public static readonly DependencyProperty IconResourceIdProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<OptionsPanelTabItem>(c => c.IconResourceId), typeof(string), typeof(OptionsPanelTabItem), new FrameworkPropertyMetadata("Icons.Black.null.png"));

		public string IconResourceId
		{
			get => (string)GetValue(IconResourceIdProperty);
			set => SetValue(IconResourceIdProperty, value);
		}

		/// <summary>
		/// The width of IconResourceId's image.
		/// </summary>
		public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<OptionsPanelTabItem>(c => c.IconWidth), typeof(int), typeof(OptionsPanelTabItem), new FrameworkPropertyMetadata(24));

		public int IconWidth
		{
			get => (int)GetValue(IconWidthProperty);
			set => SetValue(IconWidthProperty, value);
		}

		/// <summary>
		/// The height of IconResourceId's image.
		/// </summary>
		public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<OptionsPanelTabItem>(c => c.IconHeight), typeof(int), typeof(OptionsPanelTabItem), new FrameworkPropertyMetadata(24));

		public int IconHeight
		{
			get => (int)GetValue(IconHeightProperty);
			set => SetValue(IconHeightProperty, value);
		}

		/// <summary>
		/// The resource ID of the label to display for this tab.
		/// </summary>
		public static readonly DependencyProperty LabelResourceIdProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<OptionsPanelTabItem>(c => c.LabelResourceId), typeof(string), typeof(OptionsPanelTabItem), new FrameworkPropertyMetadata(string.Empty));

		public string LabelResourceId
		{
			get => (string)GetValue(LabelResourceIdProperty);
			set => SetValue(LabelResourceIdProperty, value);
		}

		/// <summary>
		/// If truthy, limits the maximum width of the label text. Defaults to positive infinity (no limit).
		/// </summary>
		public static readonly DependencyProperty LabelMaxWidthProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<OptionsPanelTabItem>(c => c.LabelMaxWidth), typeof(double), typeof(OptionsPanelTabItem), new FrameworkPropertyMetadata(double.PositiveInfinity));

		public double LabelMaxWidth
		{
			get => (double)GetValue(LabelMaxWidthProperty);
			set => SetValue(LabelMaxWidthProperty, value);
		}

		/// <summary>
		/// When true, the template is expected to render this tab with inverted colours; this class
		/// only stores the flag.
		/// </summary>
		public static readonly DependencyProperty IsInvertedProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<OptionsPanelTabItem>(c => c.IsInverted), typeof(bool), typeof(OptionsPanelTabItem), new FrameworkPropertyMetadata(false));

		public bool IsInverted
		{
			get => (bool)GetValue(IsInvertedProperty);
			set => SetValue(IsInvertedProperty, value);
		}

		/// <summary>
		/// Selection hooks are attached only when a non-null command is assigned; the command
		/// captured here is the one invoked, so reassigning the property adds a second handler and
		/// both old and new commands keep firing.
		/// </summary>
		public static readonly DependencyProperty TabChangedCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<OptionsPanelTabItem>(c => c.TabChangedCommand), typeof(ICommand), typeof(OptionsPanelTabItem), new PropertyMetadata((d, args) =>
		{
			// The type pattern with an empty property pattern also rejects null.
			if (d is OptionsPanelTabItem { } tabItem && args.NewValue is ICommand command)
			{
				// Watching IsSelected through a property descriptor avoids overriding selection
				// handling; the handler is removed when this item unloads and added again when it
				// loads.
				var descriptor = DependencyPropertyDescriptor
					.FromProperty(TabItem.IsSelectedProperty, typeof(OptionsPanelTabItem));
				EventHandler handler = null;
				descriptor.AddValueChanged(d, handler = (sender, _) =>
					{
						if (sender is OptionsPanelTabItem { } item)
						{
							// Deselection is ignored, so the command fires once per switch, for
							// the newly selected tab only.
							if (item.IsSelected)
							{
								// The parameter is TabLogName, which may be null if it was never
								// set, since it has no default.
								command.Execute(item.TabLogName);
							}
						}
					});
				tabItem.Loaded += (s, e) =>
				{
					descriptor.RemoveValueChanged(d, handler);
					descriptor.AddValueChanged(d, handler);
				};
				tabItem.Unloaded += (s, e) => descriptor.RemoveValueChanged(d, handler);
			}
		}));

		/// <summary>
		/// This command is invoked whenever this tab has been selected. Will be called with a single parameter containing
		/// a string identifying the tab (i.e., TabLogName) that has been selected.
		/// </summary>
		public ICommand TabChangedCommand
		{
			get => (ICommand)GetValue(TabChangedCommandProperty);
			set => SetValue(TabChangedCommandProperty, value);
		}

		/// <summary>
		/// No default value, so TabLogName reads as null until assigned.
		/// </summary>
		public static readonly DependencyProperty TabLogNameProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<OptionsPanelTabItem>(c => c.TabLogName), typeof(string), typeof(OptionsPanelTabItem));

		/// <summary>
		/// A stable name for this tab used for logging purposes.
		/// </summary>
		public string TabLogName
		{
			get => (string)GetValue(TabLogNameProperty);
			set => SetValue(TabLogNameProperty, value);
		}
	}
}
