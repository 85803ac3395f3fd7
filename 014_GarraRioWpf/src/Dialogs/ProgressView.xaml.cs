/*
 * Shows a ProgressViewModel and closes itself with DialogResult true once the model's HasFinished
 * turns true, which it watches through AttachMethodUp. Dismissing the window instead runs the
 * model's CancelCommand.
 */
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.Dialogs
{
    /// <summary>
    /// Interaction logic for ProgressView.xaml
    /// </summary>
    internal sealed partial class ProgressView : DismissableDialogWindow
    {
        private readonly ProgressViewModel _model;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public ProgressView(ProgressViewModel viewModel)
        {
            InitializeComponent();

            _model = viewModel;
            
            // With a null or disposed model there is no DataContext and no subscription, so the
            // window never closes on its own.
            if (_model == null || _model.IsDisposed)
            {
                return;
            }

            DataContext = _model;

            _disposables.Add(_model.AttachMethodUp(() => _model.HasFinished, PropertyHasFinished));
        }

        /// <summary>
        /// Keeps the close sequence to one run if HasFinished is reported true again.
        /// </summary>
        private bool _closed;

        private void PropertyHasFinished(bool hasFinished)
        {
            if (!hasFinished || _closed)
            {
                return;
            }

            _closed = true;

            DialogResult = true;
            Close();
            // Disposing after Close drops the HasFinished subscription.
            _disposables.Dispose();
        }
        
        protected override void OnDismiss()
        {
            base.OnDismiss();
            if (_model is null || _model.IsDisposed)
            {
                return;
            }

            _model.CancelCommand?.Execute(null);
        }
    }
}
