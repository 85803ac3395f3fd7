/*
 * A click handler marks the routed event handled and raises ClosePopupRequest; with no subscriber
 * attached, the raise is skipped.
 */
namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.BasicTab
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    internal sealed partial class SignalGeneratorWaveTypeChoiceView : UserControl
    {
        public event Action ClosePopupRequest;

        public SignalGeneratorWaveTypeChoiceView()
        {
            InitializeComponent();
        }

        void ButtonBase_OnClick(
            object sender,
            RoutedEventArgs e)
        {
            // Marking the click handled stops it bubbling further to ancestor elements' handlers.
            e.Handled = true;
            ClosePopupRequest?.Invoke();
        }
    }
}
