/*
 * Code-behind for a view that sets its own visibility once, on its first Loaded event, from the
 * automotive mode flag and a test-condition feature setting.
 */
using Velbebex.Common.Types.Oem;
using Velbebex.Services.FeatureFlagging;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.VehicleDetails
{
    /// <summary>
    /// Interaction logic for VehicleDetailsPropertiesView.xaml
    /// </summary>
    internal sealed partial class VehicleDetailsPropertiesView
    {
        public VehicleDetailsPropertiesView()
        {
            this.InitializeComponent();
            
            this.Loaded += this.OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Detaching first makes the check run only once, so later Loaded events keep the first
            // result.
            this.Loaded -= this.OnLoaded;
            
            // Check if test condition is enabled by feature flag
            bool isTestConditionEnabled = FeatureFlag.GetValue(STRINGS.TEST_CONDITION) != string.Empty 
                ? FeatureFlag.IsEnabled(STRINGS.TEST_CONDITION, false) 
                : AppFeatures.FeatureSupported(STRINGS.TEST_CONDITION, false);
            
            // Visible only in automotive mode with the test condition off; a non-empty feature
            // value lets the feature flag decide, otherwise the application feature check does.
            bool shouldBeVisible = AutomotiveModeManager.IsAutomotive && !isTestConditionEnabled;
            this.Visibility = shouldBeVisible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
