/*
 * Opens the view model's panel when the group display is pressed and then clicked without the
 * pointer leaving in between. A press sets isHovering, mouse leave clears it, and the click
 * handler acts only while it is set. The handler uses the view model taken from data context
 * changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.ViewModels.SignalGenerator;

namespace GarraRio.Wpf.SignalGenerator
{
    internal sealed partial class SignalGeneratorGroupView : UserControl
    {
        private SignalGeneratorGroupViewModel viewModel;
        private bool isHovering;

        public SignalGeneratorGroupView()
        {
            InitializeComponent();
        }

        private void OnGroupDisplayClick(object sender, MouseButtonEventArgs e)
        {
            bool wasHovering = isHovering;
            // Without a preceding press on the display, the click is left unhandled.
            if (!wasHovering) return;

            viewModel.ShowPanel.Execute(null);
            e.Handled = true;
            isHovering = false;
        }

        private void GroupDisplay_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isHovering = true;
        }

        private void GroupDisplay_MouseLeave(object sender, MouseEventArgs e)
        {
            isHovering = false;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = e.NewValue as SignalGeneratorGroupViewModel;
            // Other data contexts keep the earlier view model.
            if (vm == null)
                return;

            viewModel = vm;
        }
    }
}
