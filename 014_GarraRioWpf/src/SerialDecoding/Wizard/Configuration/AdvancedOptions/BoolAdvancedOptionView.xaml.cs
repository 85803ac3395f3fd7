/*
 * Code-behind for the boolean option view: it loads its XAML and inherits the header and info icon
 * properties from the base.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// Interaction logic for BoolAdvancedOptionView.xaml
    /// </summary>
    internal partial class BoolAdvancedOptionView : AdvancedOptionViewBase
    {
        public BoolAdvancedOptionView()
        {
            InitializeComponent();
        }
    }
}
