/*
 * Results dialog with the same lifecycle as the confirmation dialog. It closes with a true result
 * once the view model's HasFinished reports true, and calls Cancel on dismissal. The view model
 * registration is stored in a disposable set that is cleared on Unloaded.
 */
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.ZeroOffset;
using GarraRio.Wpf.Controls;
using System.Reactive.Disposables;
using System.Windows;

namespace GarraRio.Wpf.Dialogs.ZeroOffset;

/// <summary>
/// Interaction logic for ZeroOffsetResultsView.xaml
/// </summary>
internal sealed partial class ZeroOffsetResultsView : DismissableDialogWindow
{
    private readonly ZeroOffsetResultsViewModel viewModel;
    private readonly CompositeDisposable disposables = new();
    private bool hasClosed;

    public ZeroOffsetResultsView(ZeroOffsetResultsViewModel viewModel)
    {
        this.InitializeComponent();

        // The field and DataContext receive the same view model in one assignment.
        this.DataContext = this.viewModel = viewModel;

        this.ContinueButton.Focus();

        this.disposables.Add(this.viewModel.AttachMethodUp(() => viewModel.HasFinished, this.CloseWindow));

        this.Unloaded += (_, _) => this.disposables.Clear();
    }

    private void CloseWindow(bool hasFinished)
    {
        // A false value leaves the window open; only true closes it.
        if (hasFinished)
        {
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

        // Dismissal is passed to the view model's Cancel command with a null parameter.
        this.viewModel.Cancel.Execute(null);
    }
}
