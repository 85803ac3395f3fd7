/*
 * Shows the vehicle details section only when the application is in automotive mode and the
 * extended vehicle details feature is on, and collapses it otherwise. The decision is made once,
 * at the first Loaded event.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Common.Types.Oem;
using Velbebex.Services.FeatureFlagging;

namespace GarraRio.Wpf.SaveFileProcess
{
    /// <summary>
    /// Represents the interaction logic of <see cref="SaveVehicleDetailsView"/> class.
    /// </summary>
    internal sealed partial class SaveVehicleDetailsView : UserControl
    {
        public SaveVehicleDetailsView()
        {
            this.InitializeComponent();
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unhooking here means later Loaded events keep the first result.
            this.Loaded -= OnLoaded;

            // A non-empty flag value decides through FeatureFlag.IsEnabled; an empty one falls
            // back to AppFeatures.FeatureSupported, both given false as the second argument.
            bool isExtendedVehicleDetailsEnabled = FeatureFlag.GetValue(FeatureFlag.ExtendedVehicleDetails) != string.Empty
                ? FeatureFlag.IsEnabled(FeatureFlag.ExtendedVehicleDetails, false)
                : AppFeatures.FeatureSupported(FeatureFlag.ExtendedVehicleDetails, false);
            
            // Collapsed takes the control out of layout entirely, unlike Hidden.
            this.Visibility = AutomotiveModeManager.IsAutomotive && isExtendedVehicleDetailsEnabled ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
