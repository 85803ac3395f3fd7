using System.IO;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using CylinderBalance.Properties;

namespace CylinderBalance
{
    /// <summary>
    /// Struct holding data per selected cylinder.
    /// </summary>
    public struct Cylinder
    {
        /// <summary>
        /// Average combustion power. Unit: percentage (-100% - +100%)
        /// </summary>
        public float Average;

        /// <summary>
        /// Variations of combustion power within one cycle.
        /// </summary>
        public RangeF Variation;

        /// <summary>
        /// The angular positions for the key peaks used for analysis.
        /// </summary>
        public double[] Events;

        /// <summary>
        /// Signal view of a cylinder over one combustion cycle.
        /// </summary>
        public SignalF Signal;

        /// <summary>
        /// Number of misfires detected for this cylinder.
        /// </summary>
        public int MisfireCount;

        /// <summary>
        /// Used to calculate the mean time between misfires.
        /// </summary>
        public float MisfireFactor;

        /// <inheritdoc />
        public override string ToString()
        {
            // Average and MisfireFactor are formatted as whole percentages.
            return string.Format(Resources.CylinderAvm,
                StaticUnits.Percentage.ToString(Average, "0"), Variation,
                StaticUnits.Percentage.ToString(MisfireFactor, "0"));
        }

        /// <summary>
        /// Reads the fields in exactly the order WriteTo writes them: Average, Variation low and
        /// high, event count and values, Signal, MisfireCount, MisfireFactor.
        /// </summary>
        internal static Cylinder ReadFrom(BinaryReader reader)
        {
            var cylinder = new Cylinder
            {
                Average = reader.ReadSingle()
            };
            float lo = reader.ReadSingle();
            float hi = reader.ReadSingle();
            cylinder.Variation = new RangeF(lo, hi);
            var count = reader.ReadInt32();
            cylinder.Events = new double[count];
            for (int j = 0; j < count; j++)
            {
                cylinder.Events[j] = reader.ReadDouble();
            }

            cylinder.Signal = new SignalF();
            cylinder.Signal.Load(reader);
            cylinder.MisfireCount = reader.ReadInt32();
            cylinder.MisfireFactor = reader.ReadSingle();

            return cylinder;
        }

        internal void WriteTo(BinaryWriter writer)
        {
            writer.Write(Average);
            // Variation is stored as Low then High; ReadFrom reads them back in this same order
            // into a new RangeF.
            writer.Write(Variation.Low);
            writer.Write(Variation.High);
            // The length prefix is what lets ReadFrom size the Events array; an empty array writes
            // a count of zero and no values.
            writer.Write(Events.Length);
            foreach (var d in Events)
            {
                writer.Write(d);
            }

            // The signal writes its own layout, so the field order around it must match ReadFrom
            // exactly or every later value is misread.
            Signal.Save(writer);
            writer.Write(MisfireCount);
            writer.Write(MisfireFactor);
        }
    }
}
