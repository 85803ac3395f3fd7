using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Measurements {
	/// <summary>
	/// Base view for the logging limit measuremen views
	/// </summary>
	internal class MeasurementLoggingLimitBaseView : UserControl {
		#region Dependency Properties
		/// <summary>
		/// Property id for the toggle resource id
		/// </summary>
		public static readonly DependencyProperty ToggleResourceIdProperty =
			DependencyProperty.Register("ToggleResourceId", typeof(string), typeof(MeasurementLoggingLimitBaseView), new PropertyMetadata(null));

		/// <summary>
		/// Gets/sets the toggle resource id
		/// </summary>
		public string ToggleResourceId {
			// Null by default, so a view that never sets it has no toggle resource id.
			get { return (string)GetValue(ToggleResourceIdProperty); }
			set { SetValue(ToggleResourceIdProperty, value); }
		}

		/// <summary>
		/// Property id for the calculator decimal places
		/// </summary>
		public static readonly DependencyProperty CalculatorDecimalPlacesProperty =
			DependencyProperty.Register("CalculatorDecimalPlaces", typeof(int), typeof(MeasurementLoggingLimitBaseView), new PropertyMetadata(0));

		/// <summary>
		/// Gets/sets the calculator decimal places
		/// </summary>
		public int CalculatorDecimalPlaces {
			// Defaults to 0, so the calculator shows whole numbers unless a derived view sets a
			// count.
			get { return (int)GetValue(CalculatorDecimalPlacesProperty); }
			set { SetValue(CalculatorDecimalPlacesProperty, value); }
		}

		#endregion // Dependency Properties
	}
}
