/*
 * Shows power issues from a PowerIssuesViewModel. The OK button and dismissal both run the model's
 * Acknowledge command and then close the window. Each size change re-centres the window over its
 * owner.
 */
using Velbebex.ViewModels.Dialogs;
using GarraRio.Wpf.Controls;
using System.Windows;

namespace GarraRio.Wpf.Dialogs
{
    /// <summary>
    /// Interaction logic for PowerIssuesView.xaml
    /// </summary>
    internal sealed partial class PowerIssuesView : DismissableDialogWindow
    {
        private readonly PowerIssuesViewModel _model;

        public PowerIssuesView(PowerIssuesViewModel viewModel)
        {
            InitializeComponent();

            DataContext = viewModel;
            _model = viewModel;
        }

        /// <summary>
        /// Both callers pass true; false would leave the dialog open without acknowledging.
        /// </summary>
        private void Acknowledge(bool result)
        {
            if (!result)
            {
                return;
            }

            _model.Acknowledge.Execute(null);
            Close();
        }


        private void OkButtonOnClick(object sender, RoutedEventArgs e)
        {
            Acknowledge(true);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            if (Owner == null)
            {
                return;
            }

            // Centres the new size on the owner: owner Top 100, owner height 600 and dialog height
            // 200 give Top 300.
            Top = Owner.Top + ((Owner.ActualHeight - sizeInfo.NewSize.Height) / 2);
            Left = Owner.Left + ((Owner.ActualWidth - sizeInfo.NewSize.Width) / 2);
        }

        protected override void OnDismiss()
        {
            Acknowledge(true);
        }
    }
}
