using System;
using System.Threading;
using System.Windows.Input;

namespace Velbebex.Services.RepeatInput
{
    /// <summary>
    /// Repeats a command while a button is held: once on <see cref="Start"/>, then after
    /// <see cref="InitialDelay"/> every <see cref="Interval"/> until <see cref="Stop"/>. The repeats
    /// run on the thread that called <see cref="Start"/> (through its synchronisation context).
    /// </summary>
    public sealed class RepeatInputService : IDisposable
    {
        /// <summary>
        /// The wait before the first repeat.
        /// </summary>
        public static readonly TimeSpan InitialDelay = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// The wait between repeats.
        /// </summary>
        public static readonly TimeSpan Interval = TimeSpan.FromMilliseconds(100);

        private readonly ICommand _command;
        private readonly object _syncRoot = new object();
        private Timer _timer;

        public RepeatInputService(ICommand command)
        {
            _command = command;
        }

        /// <summary>
        /// Runs the command now and keeps repeating it until <see cref="Stop"/>.
        /// </summary>
        public void Start()
        {
            Stop();
            var context = SynchronizationContext.Current;
            Execute();
            lock (_syncRoot)
            {
                _timer = new Timer(state =>
                {
                    if (context != null)
                    {
                        context.Post(s => Execute(), null);
                    }
                    else
                    {
                        Execute();
                    }
                }, null, InitialDelay, Interval);
            }
        }

        /// <summary>
        /// Stops the repeats.
        /// </summary>
        public void Stop()
        {
            lock (_syncRoot)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        /// <inheritdoc />
        public void Dispose() => Stop();

        private void Execute()
        {
            if (_command.CanExecute(null))
            {
                _command.Execute(null);
            }
        }
    }
}
