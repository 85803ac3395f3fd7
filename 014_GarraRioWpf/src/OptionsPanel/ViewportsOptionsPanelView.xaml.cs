namespace GarraRio.Wpf.OptionsPanel {
    using System.Windows;
    using System.Windows.Controls;
    using GarraRio.ViewModels;
    
    
    /// <summary>
    /// Interaction logic for ViewportsOptionsPanelView
    /// </summary>
    internal sealed partial class ViewportsOptionsPanelView : OptionPanelControl {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ViewportsOptionsPanelView"/> class.
        /// </summary>
        public ViewportsOptionsPanelView() {
            // InitializeComponent builds the viewport controls from the markup; it must run before
            // any of those controls are touched.
            this.InitializeComponent();
        }
    }
}
