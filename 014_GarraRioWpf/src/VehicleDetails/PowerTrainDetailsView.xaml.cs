/*
 * Declares a bool dependency property, IsValidationRequired, that defaults to false. It is forced
 * back to false once the XAML content has loaded.
 */
using Velbebex.MVVM.Extensions;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.VehicleDetails
{
	internal sealed partial class PowerTrainDetailsView : UserControl
	{
		public static readonly DependencyProperty ValidationProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PowerTrainDetailsView>(view => view.IsValidationRequired), typeof(bool), typeof(PowerTrainDetailsView), new PropertyMetadata(false));

		public bool IsValidationRequired
		{
			get
			{
				return (bool)GetValue(ValidationProperty);
			}
			set
			{
				SetValue(ValidationProperty, value);
			}
		}

		public PowerTrainDetailsView()
		{
			InitializeComponent();
			// This runs after InitializeComponent, so the local false replaces any value set while
			// the XAML was loaded.
			SetValue(ValidationProperty, value: false);
		}
	}
}
