/*
 * Shows a SpinnerViewModel and closes with DialogResult true when HasFinished turns true.
 * Dismissal runs the model's CancelCommand while the model is still live.
 */
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.Dialogs
{
    /// <summary>
    /// Interaction logic for SpinnerView.xaml
    /// </summary>
    internal sealed partial class SpinnerView : DismissableDialogWindow
    {
        private readonly SpinnerViewModel _model;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public SpinnerView(SpinnerViewModel viewModel)
        {
            InitializeComponent();

            _model = viewModel;

            if (_model == null || _model.IsDisposed)
            {
                return;
            }

            DataContext = _model;

            _disposables.Add(_model.AttachMethodUp(() => _model.HasFinished, PropertyHasFinished));
        }

        private bool _closed;

        private void PropertyHasFinished(bool hasFinished)
        {
            // Besides the one-shot _closed guard, a disposed model also stops the close, so a late
            // HasFinished notification after disposal leaves the window open.
            if (!hasFinished || _closed || _model.IsDisposed)
            {
                return;
            }

            _closed = true;

            DialogResult = true;
            Close();
            _disposables.Dispose();
        }

        protected override void OnDismiss()
        {
            base.OnDismiss();
            // base.OnDismiss runs first. CancelCommand may be null, and a null or disposed model
            // skips cancelling entirely.
            if (_model is null || _model.IsDisposed)
            {
                return;
            }

            _model.CancelCommand?.Execute(null);
        }
    }
}
