/*
 * Base user control for measurement edit views, carrying a HeaderResourceId string dependency
 * property that defaults to an empty string.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Measurements.MeasurementEditSettings
{
	internal class MeasurementEditViewBase : UserControl
	{
		/// <summary>
		/// The registered name is taken from the property expression, so it matches the
		/// HeaderResourceId CLR wrapper.
		/// </summary>
		public static readonly DependencyProperty HeaderResourceIdProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<MeasurementEditViewBase>(view => view.HeaderResourceId), typeof(string), typeof(MeasurementEditViewBase), new PropertyMetadata(string.Empty));

		public string HeaderResourceId
		{
			get
			{
				return (string)GetValue(HeaderResourceIdProperty);
			}
			set
			{
				SetValue(HeaderResourceIdProperty, value);
			}
		}
	}
}
