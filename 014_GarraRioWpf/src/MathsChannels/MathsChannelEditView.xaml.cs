/*
 * Code-behind for a user control whose layout is defined in XAML; the constructor builds that
 * layout through InitializeComponent.
 */
namespace GarraRio.Wpf.MathsChannels
{
    using System.Windows.Controls;
    using System.Windows.Input;

    internal sealed partial class MathsChannelEditView : UserControl
    {
        public MathsChannelEditView()
        {
            this.InitializeComponent();
        }

        private void UnitResetButtonClick(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
