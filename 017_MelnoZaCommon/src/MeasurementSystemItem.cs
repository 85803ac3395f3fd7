/*
 * Wraps a MeasurementSystems value so it can be listed under a localized display name and compared
 * by value. ToString picks a resource string for each value. Equals and GetHashCode both use the
 * wrapped value, so two items holding the same value count as equal.
 */
using System.Globalization;
using MelnoZa.Common.Properties;

namespace MelnoZa.Common
{
    public class MeasurementSystemItem
    {
        private readonly MeasurementSystems measurementSystem;

        public MeasurementSystemItem(MeasurementSystems value)
        {
            measurementSystem = value;
        }

        public MeasurementSystems Value
        {
            get { return measurementSystem; }
        }

        /// <summary>
        /// Returns a display name for a <see cref="MeasurementSystems"/> enum value.
        /// </summary>
        public override string ToString()
        {
            switch (Value)
            {
                case MeasurementSystems.UserDefined:
                    return Resources.MeasurementSystems_UserDefined;
                case MeasurementSystems.Default:
                    // Default also names the system the current region uses: in a metric region it
                    // shows the Default resource followed by the Metric resource in brackets.
                    return string.Format("{0} ({1})", Resources.MeasurementSystems_Default, RegionInfo.CurrentRegion.IsMetric ? Resources.MeasurementSystems_Metric : Resources.MeasurementSystems_Imperial);
                case MeasurementSystems.Metric:
                    return Resources.MeasurementSystems_Metric;
                case MeasurementSystems.Imperial:
                    return Resources.MeasurementSystems_Imperial;
                default:
                    return Value.ToString();
            }

        }
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The type must match exactly, so an item never equals a subclass instance or a raw
            // MeasurementSystems value.
            if (obj.GetType() != typeof(MeasurementSystemItem))
                return false;

            return Equals((MeasurementSystemItem)obj);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        private bool Equals(MeasurementSystemItem that)
        {
            if (that == null) return false;
            if (ReferenceEquals(this, that)) return true;

            // This calls the static object.Equals, which boxes both enum values and compares them
            // by value.
            return Equals(that.Value, Value);
        }
    }
}
