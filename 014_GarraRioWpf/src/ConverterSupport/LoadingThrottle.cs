/*
 * Blocks loading after a request and turns it back on once the WPF dispatcher has been idle long
 * enough. DisallowLoadingUntilNextIdlePeriod clears the flag and starts a DispatcherTimer at
 * ApplicationIdle priority; each tick while loading is off counts one attempt, and the fifth stops
 * the timer and re-enables loading. A lock guards the flag, counter and timer between callers and
 * the timer.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Velbebex.GarraRio;

namespace ConverterSupport
{
    internal sealed class LoadingThrottle : RapidLoadingAnticrashHackBase
    {
        private readonly object _lockObject;
        private readonly DispatcherTimer _loadAllowedChecker;
        private int _attempts;
        private bool _loadingEnabled;

        public LoadingThrottle()
        {
            _lockObject = new object();
            _loadingEnabled = true;
            // Needs Application.Current at construction; ticks come no sooner than every 0.1 s and
            // only when idle, so re-enabling takes at least about half a second.
            _loadAllowedChecker =
                new DispatcherTimer(TimeSpan.FromSeconds(0.1), DispatcherPriority.ApplicationIdle, LoadCheckerTimerTick,
                    Application.Current.Dispatcher) {IsEnabled = false};
        }

        public override void DisallowLoadingUntilNextIdlePeriod()
        {
            lock (_lockObject)
            {
                // Resetting the count on every call restarts the five-tick wait even when loading
                // is already off.
                _attempts = 0;
                if (LoadingEnabled)
                {
                    _loadingEnabled = false;
                    _loadAllowedChecker.IsEnabled = true;
                }
            }
        }

        private void LoadCheckerTimerTick(object s, EventArgs e)
        {
            lock (_lockObject)
            {
                if (LoadingEnabled) return;

                _attempts++;
                if (_attempts < 5)
                    return;

                TurnTickerOff();
            }
        }

        private void TurnTickerOff()
        {
            _loadAllowedChecker.IsEnabled = false;
            _attempts = 0;
            _loadingEnabled = true;
        }

        public override bool LoadingEnabled => _loadingEnabled;
    }
}
