using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.SetupWizard;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;

namespace Velbebex.ViewModels.InteractiveTest
{
    /// <summary>
    /// The guided steps of a test, beside the waveform: the user goes through them one at a time; the test is
    /// complete once the last is done.
    /// </summary>
    public sealed partial class InteractiveTestViewModel : ViewModelBase
    {
        /// <summary>
        /// The number of steps of every guided test: connect, capture, review.
        /// </summary>
        private const int StepCount = 3;

        private int _currentStepIndex;

        public InteractiveTestViewModel(TestType test)
        {
            Test = test;
            Steps = Enumerable.Range(1, StepCount).Select(number => new InteractiveTestStepViewModel(number)).ToList();
            Steps[0].IsCurrent = true;
            NextStepCommand = new RelayCommand(() => Move(1), () => !IsComplete);
            PreviousStepCommand = new RelayCommand(() => Move(-1), () => CurrentStepIndex > 0);
        }

        public TestType Test { get; }

        public IReadOnlyList<InteractiveTestStepViewModel> Steps { get; }

        public int CurrentStepIndex
        {
            get => _currentStepIndex;
            private set => SetProperty(ref _currentStepIndex, value);
        }

        /// <summary>
        /// True once every step is done.
        /// </summary>
        public bool IsComplete => Steps.All(step => step.IsDone);

        /// <summary>
        /// Marks the current step done and goes to the next (the last one done completes the test).
        /// </summary>
        public ICommand NextStepCommand { get; }

        /// <summary>
        /// Goes back to the step before, which is no longer done.
        /// </summary>
        public ICommand PreviousStepCommand { get; }

        private void Move(int by)
        {
            if ((by > 0 && IsComplete) || CurrentStepIndex + by < 0)
            {
                return;
            }

            var current = Steps[CurrentStepIndex];
            if (by > 0)
            {
                current.IsDone = true;
                if (CurrentStepIndex == Steps.Count - 1)
                {
                    current.IsCurrent = false;
                    RaisePropertyChanged(nameof(IsComplete));
                    return;
                }
            }

            current.IsCurrent = false;
            CurrentStepIndex += by;
            Steps[CurrentStepIndex].IsCurrent = true;
            Steps[CurrentStepIndex].IsDone = false;
            RaisePropertyChanged(nameof(IsComplete));
        }
    }

    /// <summary>
    /// A step of a guided test; its text is "RBInteractiveTestView::Steps::&lt;number&gt;" among the
    /// program's texts.
    /// </summary>
    public sealed partial class InteractiveTestStepViewModel : ViewModelBase
    {
        private bool _isCurrent;
        private bool _isDone;

        internal InteractiveTestStepViewModel(int number)
        {
            Number = number;
        }

        public int Number { get; }

        public string TextResourceId => "RBInteractiveTestView::Steps::" + Number;

        public bool IsCurrent
        {
            get => _isCurrent;
            internal set => SetProperty(ref _isCurrent, value);
        }

        public bool IsDone
        {
            get => _isDone;
            internal set => SetProperty(ref _isDone, value);
        }
    }
}
