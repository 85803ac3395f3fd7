namespace GarraRio.Wpf.OptionsPanel
{
    using System.Windows;
    using System.Windows.Controls;
    using GarraRio.ViewModels;
    
    
    /// <summary>
    /// Interaction logic for TriggerOptionsPanelView
    /// </summary>
    internal sealed partial class TriggerOptionsPanelView : OptionPanelControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerOptionsPanelView"/> class.
        /// </summary>
        public TriggerOptionsPanelView()
        {
            // InitializeComponent loads the XAML layout and wires its named elements; it must run
            // before any of those elements are touched.
            this.InitializeComponent();
        }
    }
}
