/*
 * Code-behind for the binary bit stream options view. After loading its XAML, it subscribes to
 * validation error changes on an AwgBinaryBitStreamViewModel data context. Whenever that view
 * model reports errors, it resets the errors for PeakToPeakVoltage.
 */
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Awg.OptionsPanel.BitStream;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.BitStream
{
    /// <summary>
    /// Interaction logic for AwgBinaryBitStreamView.xaml
    /// </summary>
    internal sealed partial class AwgBinaryBitStreamView : UserControl
    {
        public AwgBinaryBitStreamView()
        {
            InitializeComponent();
        }

        private void OnDataContextChanged(object p, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is AwgBinaryBitStreamViewModel vm)
            {
                vm.ErrorsChanged += ErrorBorder_OnErrorsChanged;
                // The unsubscription is wrapped in a disposable and passed to ShouldDispose, so
                // removing the handler is tied to the view model rather than to this control.
                vm.ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => vm.ErrorsChanged -= ErrorBorder_OnErrorsChanged));
            }
        }

        private void ErrorBorder_OnErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            if (DataContext is AwgBinaryBitStreamViewModel vm && vm.HasErrors)
            {
                vm.ResetErrors(@"PeakToPeakVoltage");
            }
        }
    }
}
