/*
 * Code-behind for the offset edit view, limited to loading its XAML in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Edit
{
    /// <summary>
    /// Interaction logic for AwgOffsetView.xaml
    /// </summary>
    internal sealed partial class AwgOffsetView : UserControl
    {
        public AwgOffsetView()
        {
            InitializeComponent();
        }
    }
}
