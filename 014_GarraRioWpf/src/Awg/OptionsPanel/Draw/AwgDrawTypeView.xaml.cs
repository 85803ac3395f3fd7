/*
 * Code-behind for the draw type options view; it only loads its XAML and has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Draw
{
    /// <summary>
    /// Interaction logic for AwgDrawTypeView.xaml
    /// </summary>
    internal sealed partial class AwgDrawTypeView : UserControl
    {
        public AwgDrawTypeView()
        {
            InitializeComponent();
        }
    }
}
