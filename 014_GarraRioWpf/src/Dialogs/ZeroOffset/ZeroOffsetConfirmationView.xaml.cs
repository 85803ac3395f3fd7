/*
 * Confirmation dialog bound to its view model. It closes with a true result once the view model
 * reports finished, and calls the view model's Cancel command when dismissed. The registration
 * with the view model is kept in a disposable set that is cleared when the window unloads.
 */
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.ZeroOffset;
using GarraRio.Wpf.Controls;
using System.Reactive.Disposables;
using System.Windows;

namespace GarraRio.Wpf.Dialogs.ZeroOffset;


internal sealed partial class ZeroOffsetConfirmationView : DismissableDialogWindow
{
    private readonly ZeroOffsetConfirmationViewModel viewModel;
    private readonly CompositeDisposable disposables = new();
    private bool hasClosed;

    public ZeroOffsetConfirmationView(ZeroOffsetConfirmationViewModel viewModel)
    {
        this.viewModel = viewModel;
        this.InitializeComponent();

        ContinueButton.Focus();
        this.DataContext = this.viewModel;

        // Clearing the set disposes the view model registration once the window leaves the visual
        // tree.
        this.Unloaded += (_, _) => this.disposables.Clear();

        this.disposables.Add(this.viewModel.AttachMethodUp(() => viewModel.HasFinished, this.CloseWindow));
    }

    private void CloseWindow(bool hasFinished)
    {
        if (hasFinished)
        {
            // A repeated finished signal returns here, so Close is not called a second time.
            if (this.hasClosed)
            {
                return;
            }

            this.hasClosed = true;
            this.DialogResult = true;
            this.Close();
        }
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();

        this.viewModel.Cancel.Execute(null);
    }
}
