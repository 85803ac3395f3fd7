using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.GuidedFlow
{
    /// <summary>
    /// A guided flow in the lightbox: one tab a step, gone through with Back and Next. Next goes on only from a
    /// complete step; Finish, on the last step once it is complete, runs the flow's work and ends it. Cancel
    /// ends it with nothing done.
    /// </summary>
    public sealed partial class TabbedLightboxViewModel : ViewModelBase
    {
        private readonly Action _finish;
        private int _selectedIndex;

        public TabbedLightboxViewModel(string titleResourceId, IEnumerable<GuidedFlowStepViewModel> steps, Action finish)
        {
            TitleResourceId = titleResourceId;
            Steps = steps.ToList();
            _finish = finish;
            BackCommand = new RelayCommand(() => SelectedIndex--, () => SelectedIndex > 0);
            NextCommand = new RelayCommand(() => SelectedIndex++, () => SelectedIndex < Steps.Count - 1 && CurrentStep.IsComplete);
            FinishCommand = new RelayCommand(Finish, () => SelectedIndex == Steps.Count - 1 && CurrentStep.IsComplete);
            CancelCommand = new RelayCommand(Dispose);
            PropertyChangedEventHandler onStepChanged = (sender, e) => RaiseCommandsChanged();
            foreach (var step in Steps)
            {
                step.PropertyChanged += onStepChanged;
                ShouldDispose(step);
            }

            Steps[0].OnEntered();
        }

        public string TitleResourceId { get; }

        public IReadOnlyList<GuidedFlowStepViewModel> Steps { get; }

        /// <summary>
        /// The tab shown. Moving forward past a step that is not complete is refused.
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (value < 0 || value >= Steps.Count || Steps.Take(value).Any(step => !step.IsComplete))
                {
                    return;
                }

                if (SetProperty(ref _selectedIndex, value))
                {
                    RaisePropertyChanged(nameof(CurrentStep));
                    CurrentStep.OnEntered();
                    RaiseCommandsChanged();
                }
            }
        }

        public GuidedFlowStepViewModel CurrentStep => Steps[SelectedIndex];

        /// <summary>
        /// True once the flow has finished its work.
        /// </summary>
        public bool Finished { get; private set; }

        public ICommand BackCommand { get; }

        public ICommand NextCommand { get; }

        public ICommand FinishCommand { get; }

        public ICommand CancelCommand { get; }

        private void Finish()
        {
            if (!FinishCommand.CanExecute(null))
            {
                return;
            }

            _finish();
            Finished = true;
            Dispose();
        }

        private void RaiseCommandsChanged()
        {
            foreach (var command in new[] { BackCommand, NextCommand, FinishCommand })
            {
                ((IRelayCommand)command).NotifyCanExecuteChanged();
            }
        }
    }
}
