/*
 * Data-source item view whose click marks the event handled and raises ClosePopupRequest for any
 * listener.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>
    /// Interaction logic for SerialDecodingDataSourceItemView.xaml
    /// </summary>
    internal sealed partial class SerialDecodingDataSourceItemView : UserControl
    {
        public event Action ClosePopupRequest;

        public SerialDecodingDataSourceItemView()
        {
            InitializeComponent();
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;


            // Copying the delegate first keeps a handler removed after the null check from causing
            // a null call.
            Action closePopupRequest = ClosePopupRequest;

            if (closePopupRequest == null)
            {
                return;
            }


            closePopupRequest();
        }
    }
}
