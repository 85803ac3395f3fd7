/*
 * Code-behind for the normalise edit options view, which does nothing beyond loading its XAML
 * layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.Awg.OptionsPanel.Edit
{
    /// <summary>
    /// Interaction logic for AwgNormaliseView.xaml
    /// </summary>
    internal sealed partial class AwgNormaliseView : UserControl
    {
        public AwgNormaliseView()
        {
            InitializeComponent();
        }
    }
}
