using Velbebex.Drivers;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using System;

namespace Velbebex.Devices
{
    /// <summary>
    /// Represents a probe that might be attached to a Device Channel
    /// </summary>
    public class Probe : IProbe
    {
        #region Public Properties

        /// <summary>
        /// Name of the Probe
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Converts the provided signal using the probe information.
        /// </summary>
        /// <param name="signal">The signal.</param>
        /// <returns>Rescaled signal.</returns>
        public Signal ConvertI(Signal signal)
        {
            // Only the unit label is guarded. A null unit still throws on the next line.
            if (_unit != null)
                signal.UnitY = _unit.Base;

            // The signal is changed in place and then returned. For example, a unit value of 0.001
            // multiplies each sample by 1000.
            signal.Scale(1 / _unit.Value);
            return signal;
        }

        /// <summary>
        /// Converts the specified range by probe scale
        /// </summary>
        /// <param name="range">The range.</param>
        /// <returns></returns>
        public RangeD Convert(RangeD range)
        {
            // Divides each bound by the unit value. With 0.001, a range of -0.2..0.2 becomes
            // -200..200.
            return new RangeD(range.Low / _unit.Value, range.High / _unit.Value);
        }

        /// <summary>
        /// Converts the specified range by probe scale
        /// </summary>
        /// <param name="range">The range.</param>
        /// <returns></returns>
        public RangeD InvConvert(RangeD range)
        {
            // The inverse of Convert. Dividing and then multiplying gives back the range, apart
            // from rounding.
            return new RangeD(range.Low * _unit.Value, range.High * _unit.Value);
        }

        /// <summary>
        /// Returns the name of the probe
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Probe: " + _name;
        }
        private readonly string _name;
        private readonly Unit _unit;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Probe"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="unit">The unit.</param>
        public Probe(string name, SIUnit unit)
        {
            // The unit is not checked for null here. Every conversion method needs it.
            _name = name;
            _unit = unit;
        }
    }
}
