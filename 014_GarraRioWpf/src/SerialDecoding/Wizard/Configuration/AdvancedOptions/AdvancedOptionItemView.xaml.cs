/*
 * Code-behind for a sealed user control that adds no behaviour of its own beyond building its
 * markup-defined content when constructed.
 */
using Velbebex.MVVM.Base;
using System.Windows;
using System.Windows.Controls;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
// ReSharper disable ImplicitlyCapturedClosure

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// Interaction logic for AdvancedOptionItemView.xaml
    /// </summary>
    internal sealed partial class AdvancedOptionItemView : UserControl
    {
        public AdvancedOptionItemView()
        {
            // Builds the control's content from its XAML markup; without this call the control
            // would render empty.
            this.InitializeComponent();
        }
    }
}
