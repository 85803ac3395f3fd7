namespace GarraRio.Wpf.OptionsPanel {
    using System.Windows;
    using System.Windows.Controls;
    using GarraRio.ViewModels;
    
    
    /// <summary>
    /// Interaction logic for TriggerOptionsPanelHorizontalCategoryView.xaml
    /// </summary>
    internal sealed partial class TriggerOptionsPanelHorizontalCategoryView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerOptionsPanelHorizontalCategoryView"/> class.
        /// </summary>
        public TriggerOptionsPanelHorizontalCategoryView() {
            // Loads the XAML markup for this category; named elements and bindings declared there
            // do not exist until this call returns.
            this.InitializeComponent();
        }
    }
}
