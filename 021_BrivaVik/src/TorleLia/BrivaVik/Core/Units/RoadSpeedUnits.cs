/*
 * Defines mph and kph road-speed units as shared UnitBase instances. Each descriptor's Create
 * overloads build its matching Unit subclass, and each Unit subclass points back through its
 * UnitBase property to the same static instance. Both value types inherit FormatIfRequired from
 * RoadSpeedBase.
 */
using System;
using BrivaVik.Units;

namespace TorleLia.BrivaVik.Core.Units
{
    public static class RoadSpeedUnits
    {
        /// <summary>
        /// The descriptor constructors are internal, so these two fields are how code outside the
        /// assembly reaches these descriptors.
        /// </summary>
        public static readonly UnitBase Mph = new RoadSpeedMphBase();
        public static readonly UnitBase Kph = new RoadSpeedKphBase();
    }

    [Serializable]
    public class RoadSpeedMphBase : UnitBase
    {
        internal RoadSpeedMphBase()
            : base(8, "mph", "mile", "miles")
        {

        }

        /// <summary>
        /// Returns a value built by the parameterless base constructor; Create(double) passes the
        /// given amount instead.
        /// </summary>
        public override Unit Create()
        {
            return new RoadSpeedMph();
        }

        public override Unit Create(double value)
        {
            return new RoadSpeedMph(value);
        }
    }

    public class RoadSpeedMph : RoadSpeedBase
    {
        /// <summary>
        /// Returns the shared static descriptor rather than a new one, so every RoadSpeedMph refers
        /// to the same instance.
        /// </summary>
        protected override UnitBase UnitBase
        {
            get
            {
                return RoadSpeedUnits.Mph;
            }
        }
        public RoadSpeedMph()
        : base()
        {
        }

        public RoadSpeedMph(double value)
            : base(value)
        {
        }
    }

    [Serializable]
    public class RoadSpeedKphBase : UnitBase
    {
        internal RoadSpeedKphBase()
            : base(4, "kph", "kilometre", "kilometres")
        {

        }

        public override Unit Create()
        {
            return new RoadSpeedKph();
        }

        public override Unit Create(double value)
        {
            return new RoadSpeedKph(value);
        }
    }

    public class RoadSpeedKph : RoadSpeedBase
    {
        /// <summary>
        /// Like RoadSpeedMph, every value of this type shares the single Kph descriptor.
        /// </summary>
        protected override UnitBase UnitBase
        {
            get
            {
                return RoadSpeedUnits.Kph;
            }
        }
        public RoadSpeedKph()
            : base()
        {
        }

        public RoadSpeedKph(double value)
            : base(value)
        {
        }
    }

    public abstract class RoadSpeedBase : Unit, ISupportsLegacyFormat
    {
        protected RoadSpeedBase(double value)
            : base(value)
        {
        }

        protected RoadSpeedBase()
            : base()
        {
        }

        /// <summary>
        /// The replacement is case-sensitive: "60 MPH" becomes "60 mph", but "Mph" is left as it
        /// is. A null optionValue throws NullReferenceException.
        /// </summary>
        public string FormatIfRequired(string optionValue)
        {
            return optionValue.Replace("MPH", "mph");
        }
    }
}
