/*
 * Lists the offsets that zeroing applied to each channel. Continue finishes the dialog and keeps
 * them; Cancel writes each result's previous offset back to the model channel with the same name,
 * then finishes.
 */
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Messaging;
using Velbebex.GarraRio;
using Velbebex.ViewModels.Dialogs;

namespace Velbebex.ViewModels.Dialogs.ZeroOffset
{
    /// <summary>
    /// Shows the offsets the zeroing set. Continue keeps them; Cancel puts the channels' earlier offsets back.
    /// Either finishes the dialog.
    /// </summary>
    public sealed partial class ZeroOffsetResultsViewModel : MessageViewModelBase
    {
        private readonly ScopeModel _model;

        public ZeroOffsetResultsViewModel(ScopeModel model, IReadOnlyList<ZeroOffsetResult> results)
            : base(null, MessageType.Information)
        {
            _model = model;
            Results = results;
            // Keeps the new offsets by finishing; the model is left unchanged.
            Continue = new RelayCommand(() => HasFinished = true);
            // Cancel is only available while the dialog has not finished.
            Cancel = new RelayCommand(Undo, () => !HasFinished);
        }

        public IReadOnlyList<ZeroOffsetResult> Results { get; }

        public ICommand Continue { get; }

        public ICommand Cancel { get; }

        private void Undo()
        {
            if (HasFinished)
            {
                return;
            }

            foreach (var result in Results)
            {
                // First throws InvalidOperationException when no model channel has the result's
                // name, so the remaining offsets are not restored.
                _model.Channels.First(channel => channel.Name == result.ChannelName).Offset = result.PreviousOffset;
            }

            // Set only after all offsets are restored, so a repeated Undo returns early.
            HasFinished = true;
        }
    }
}
