/*
 * Declares three bindable properties for a user control that shows a title, a list of display type
 * names and the chosen display type. The class declares no methods, so everything it does is
 * through XAML bindings against these properties.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls
{
	internal class PacketDisplayFormatControl : UserControl
	{
		public static DependencyProperty TitleResourceIdProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PacketDisplayFormatControl>(c => c.TitleResourceId), typeof(string), typeof(PacketDisplayFormatControl), new PropertyMetadata());

		public string TitleResourceId
		{
			get => (string)GetValue(TitleResourceIdProperty);
			set => SetValue(TitleResourceIdProperty, value);
		}

		/// <summary>
		/// Defaults to null, so there are no choices until a collection is bound. Because it is an
		/// ObservableCollection, item lists bound to it can follow adds and removals.
		/// </summary>
		public static readonly DependencyProperty AvailableDisplayTypesProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PacketDisplayFormatControl>(c => c.AvailableDisplayTypes), typeof(ObservableCollection<string>), typeof(PacketDisplayFormatControl), new PropertyMetadata(null));

		public ObservableCollection<string> AvailableDisplayTypes
		{
			get => (ObservableCollection<string>)GetValue(AvailableDisplayTypesProperty);
			set => SetValue(AvailableDisplayTypesProperty, value);
		}

		/// <summary>
		/// Registered with BindsTwoWayByDefault, so a binding on DisplayType with no explicit Mode
		/// writes the user's choice back to its source. The value is null until one is set.
		/// </summary>
		public static readonly DependencyProperty DisplayTypeProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PacketDisplayFormatControl>(c => c.DisplayType), typeof(string), typeof(PacketDisplayFormatControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public string DisplayType
		{
			get => (string)GetValue(DisplayTypeProperty);
			set => SetValue(DisplayTypeProperty, value);
		}
	}
}
