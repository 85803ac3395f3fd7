namespace GarraRio.Wpf.OptionsPanel {
    using System.Windows;
    using System.Windows.Controls;
    using GarraRio.ViewModels;
    
    
    /// <summary>
    /// Interaction logic for WaveformNavigatorOptionsPanelView.xaml
    /// </summary>
    internal sealed partial class WaveformNavigatorOptionsPanelView : OptionPanelControl {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformNavigatorOptionsPanelView"/> class.
        /// </summary>
        public WaveformNavigatorOptionsPanelView() {
            // InitializeComponent builds the navigator controls from the markup; it must run
            // before any of those controls are touched.
            this.InitializeComponent();
        }
    }
}
