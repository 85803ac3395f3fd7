/*
 * Contract for a modal dialog that exposes a balance config and can be cancelled.
 */
using System.Windows.Forms;
using PropshaftBalancing.Config.Interfaces;

internal interface IBalanceDialog
{
    IBalanceConfig Config { get; }

    DialogResult ShowDialog(IWin32Window owner);

    void Cancel();
}
