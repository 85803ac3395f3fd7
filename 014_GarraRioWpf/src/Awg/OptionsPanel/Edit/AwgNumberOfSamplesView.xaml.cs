/*
 * Code-behind for the number of samples edit view; its constructor loads the XAML, and no other
 * setup or event handling happens here.
 */
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Edit
{
    /// <summary>
    /// Interaction logic for AwgNumberOfSamplesView.xaml
    /// </summary>
    internal sealed partial class AwgNumberOfSamplesView : UserControl
    {
        public AwgNumberOfSamplesView()
        {
            InitializeComponent();
        }
    }
}
