using System.Diagnostics;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// Counts capture cycles and displayed frames and reports their rates per second since the last report.
    /// </summary>
    internal class RateCounter
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private int _cycles;
        private int _frames;

        public void RecordCycle()
        {
            lock (_stopwatch)
                _cycles++;
        }

        public void RecordFrame()
        {
            lock (_stopwatch)
                _frames++;
        }

        /// <summary>
        /// The cycle and frame rates since the previous call; the counts start again from zero.
        /// </summary>
        public override string ToString()
        {
            lock (_stopwatch)
            {
                double seconds = _stopwatch.Elapsed.TotalSeconds;
                string text = seconds > 0
                    ? string.Format("Capture {0:F1}/s, display {1:F1}/s", _cycles / seconds, _frames / seconds)
                    : string.Empty;
                _cycles = 0;
                _frames = 0;
                _stopwatch.Restart();
                return text;
            }
        }
    }
}
