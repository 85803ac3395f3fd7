/*
 * Code-behind for a time-limit logging view that only loads its XAML and inherits everything else
 * from its base view.
 */
using System.Windows;
using Velbebex.ViewModels.Measurements;

namespace GarraRio.Wpf.Measurements;

/// <summary>
///     Interaction logic for MeasurementLoggingTimeLimitView.xaml
/// </summary>
internal partial class MeasurementLoggingTimeLimitView : MeasurementLoggingLimitBaseView
{
    public MeasurementLoggingTimeLimitView() =>
        InitializeComponent();
}
