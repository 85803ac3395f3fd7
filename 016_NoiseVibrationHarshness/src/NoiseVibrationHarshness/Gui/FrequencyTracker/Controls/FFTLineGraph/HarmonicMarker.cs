using System;
using System.Collections.Generic;
using System.Linq;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    /// <summary>
    /// Encapsulates a marker with harmonics in units convertible to Hertz.
    /// </summary>
    public class HarmonicMarker : Marker
    {
        #region Properties

        /// <summary>
        /// Returns the number of harmonic subdivions to be used.
        /// </summary>
        public int DisplayHarmonics { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the value of the harmonic at the given axis.
        /// </summary>
        public double Harmonic(int n, Tuple<RangeD, UnitBase> axis)
        {
            // The nth harmonic is n times the base value, for example n = 3 on a 20 Hz marker
            // gives 60 Hz.
            return n * ValueInUnits(axis.Item2);
        }

        /// <summary>
        /// Returns a collection of tuples containing the harmonic multipler and 
        /// the corresponding harmonic value at the specified axis value.
        /// </summary>
        public IEnumerable<Tuple<int, double>> ActiveHarmonicsOnAxis(Tuple<RangeD, UnitBase> axis)
        {
            if (!Active)
                return Enumerable.Empty<Tuple<int, double>>();

            // Return harmonics located within the bounds of the provided axis.
            return Enumerable.Range(1, DisplayHarmonics)
                .Select(n => Tuple.Create(n, Harmonic(n, axis)))
                .Where(x => axis.Item1.Includes(x.Item2));
        }
        #endregion
    }
}
