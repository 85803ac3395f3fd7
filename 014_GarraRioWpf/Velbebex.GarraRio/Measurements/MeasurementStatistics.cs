using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Measurements
{
    /// <summary>
    /// A measurement over the buffers of a capture: its value in the latest buffer, and the minimum, maximum,
    /// average and standard deviation of its values in the buffers where it could be made (<see cref="Count"/>).
    /// </summary>
    public sealed class MeasurementStatistics
    {
        public static readonly MeasurementStatistics None = Of(new double[0]);

        private MeasurementStatistics()
        {
        }

        /// <summary>The value in the latest buffer; NaN when it could not be made there.</summary>
        public double Value { get; private set; }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public double Average { get; private set; }

        /// <summary>The population standard deviation of the values.</summary>
        public double StandardDeviation { get; private set; }

        /// <summary>The buffers that gave a value.</summary>
        public int Count { get; private set; }

        /// <param name="values">The measurement's value in each buffer, oldest first; NaN where it could not be made.</param>
        public static MeasurementStatistics Of(IReadOnlyList<double> values)
        {
            var valid = values.Where(value => !double.IsNaN(value)).ToList();
            var average = valid.Count == 0 ? double.NaN : valid.Average();
            return new MeasurementStatistics
            {
                Value = values.Count == 0 ? double.NaN : values[values.Count - 1],
                Minimum = valid.Count == 0 ? double.NaN : valid.Min(),
                Maximum = valid.Count == 0 ? double.NaN : valid.Max(),
                Average = average,
                StandardDeviation = valid.Count == 0 ? double.NaN : Math.Sqrt(valid.Average(value => (value - average) * (value - average))),
                Count = valid.Count
            };
        }
    }
}
