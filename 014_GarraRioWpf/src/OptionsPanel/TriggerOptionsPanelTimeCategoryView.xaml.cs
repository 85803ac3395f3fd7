namespace GarraRio.Wpf.OptionsPanel {
    using System.Windows;
    using System.Windows.Controls;
    using GarraRio.ViewModels;
    
    
    /// <summary>
    /// Interaction logic for TriggerOptionsPanelTimeCategoryView.xaml
    /// </summary>
    internal sealed partial class TriggerOptionsPanelTimeCategoryView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerOptionsPanelTimeCategoryView"/> class.
        /// </summary>
        public TriggerOptionsPanelTimeCategoryView() {
            // Loads the XAML markup for this category; named elements and bindings declared there
            // do not exist until this call returns.
            this.InitializeComponent();
        }
    }
}
