/*
 * Loads the sampling layout and opens a calculator popup when either of two controls gets a
 * left-button press.
 */
using System.Windows.Input;

namespace GarraRio.Wpf.Timebase;

internal sealed partial class TimebaseSampleConfigView
{
	public TimebaseSampleConfigView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// A true result from ShowPopup marks the tunnelling press handled, so child controls never
	/// receive it.
	/// </summary>
	private void MaxSamplesUserControlMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		e.Handled = MaxSamplesCalculator.ShowPopup();
	}

	private void SampleRateUserControlMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		e.Handled = SampleRateCalculator.ShowPopup();
	}
}
