/*
 * Code-behind that keeps m_viewModel in step with the DataContext and passes mouse presses on the
 * hysteresis calculator container to ShowPopup.
 */
using Velbebex.ViewModels.Measurements;
using System.Windows;
using System.Windows.Input;
using static GarraRio.Wpf.Measurements.MeasurementEditSettings.MeasurementEditViewBase;

namespace GarraRio.Wpf.Measurements {
    internal sealed partial class MeasurementEditSettingsView {
        #region Constructors

        public MeasurementEditSettingsView() {
            InitializeComponent();
            this.DataContextChanged+= OnDataContextChanged;
        }

        public MeasurementEditSettingsView(MeasurementEditSettingsViewModel context) : this()
        {
            m_viewModel = context;
            // Setting DataContext raises DataContextChanged, whose handler assigns m_viewModel
            // again.
            this.DataContext = m_viewModel;
        }

        private void PreviewMouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            // When ShowPopup returns true, the press is marked handled and goes no further.
            e.Handled = MeasurementEditSettingsHysteresisCalculator.ShowPopup();
        }

        #endregion

        #region Fields

        private MeasurementEditSettingsViewModel m_viewModel;

        #endregion

        #region Event handling

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // A DataContext of any other type leaves m_viewModel null.
            m_viewModel = e.NewValue as MeasurementEditSettingsViewModel;
        }
        #endregion
    }
}
