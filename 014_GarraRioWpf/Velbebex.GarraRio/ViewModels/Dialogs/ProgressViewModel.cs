using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Shows how far running work has come (0 to 1), and lets the user cancel it.
    /// </summary>
    public sealed partial class ProgressViewModel : SpinnerViewModel
    {
        private double _progress;

        public ProgressViewModel(string title)
            : base(title)
        {
        }

        /// <summary>
        /// The share of the work done, from 0 to 1.
        /// </summary>
        public double Progress
        {
            get => _progress;
            private set => SetProperty(ref _progress, Math.Max(0, Math.Min(1, value)));
        }

        /// <summary>
        /// Runs <paramref name="work"/>, which reports how far it has come, as <see cref="SpinnerViewModel.Run"/>
        /// does.
        /// </summary>
        public Task Run(Func<IProgress<double>, CancellationToken, Task> work)
        {
            var progress = new Progress<double>(value => Progress = value);
            return Run(token => work(progress, token));
        }
    }
}
