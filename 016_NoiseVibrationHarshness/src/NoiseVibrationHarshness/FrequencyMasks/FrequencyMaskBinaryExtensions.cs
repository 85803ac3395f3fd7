/*
 * Writes frequency mask parts to a binary stream and reads them back: a unit as one Int32
 * file-safe identifier, and a point list as an Int32 count followed by two doubles per point.
 * Nothing in the data marks where a part begins, so the Read methods must be called in the same
 * order the Write methods were used.
 */
using System.Collections.Immutable;
using System.IO;
using BrivaVik.Units;
using Velbebex.Automotive;

namespace NoiseVibrationHarshness.FrequencyMasks
{
    /// <summary>
    /// Reads and writes the parts of a saved frequency mask: a unit as its file-safe identifier
    /// (<see cref="UnitBaseFileSafeIdentifiers"/>) and the mask points as a count followed by
    /// frequency/limit pairs.
    /// </summary>
    internal static class FrequencyMaskBinaryExtensions
    {
        public static void Write(this BinaryWriter writer, UnitBase unit)
        {
            int? identifier = UnitBaseFileSafeIdentifiers.GetIdentifierForUnitType(unit);
            // A unit without an identifier cannot be saved, so writing fails with an IOException
            // before any bytes are written.
            if (identifier == null)
                throw new IOException("The unit " + unit.Name + " has no file-safe identifier.");
            writer.Write(identifier.Value);
        }

        public static UnitBase ReadUnitBase(this BinaryReader reader)
        {
            int identifier = reader.ReadInt32();
            UnitBase unit = UnitBaseFileSafeIdentifiers.GetTypeInstanceForIdentifier(identifier);
            // An identifier read from the file that matches no unit is reported as an IOException
            // rather than returned as null.
            if (unit == null)
                throw new IOException("Unknown unit identifier " + identifier + ".");
            return unit;
        }

        public static void Write(this BinaryWriter writer, ImmutableArray<MaskPoint> points)
        {
            // Three points take 4 + 3 × 16 = 52 bytes.
            writer.Write(points.Length);
            foreach (MaskPoint point in points)
            {
                writer.Write(point.FrequencyValue);
                writer.Write(point.LimitYValue);
            }
        }

        public static ImmutableArray<MaskPoint> ReadMaskPoints(this BinaryReader reader)
        {
            int count = reader.ReadInt32();
            // Capacity equals count, which MoveToImmutable requires; a negative count makes
            // CreateBuilder throw.
            var points = ImmutableArray.CreateBuilder<MaskPoint>(count);
            for (int i = 0; i < count; i++)
                points.Add(new MaskPoint(reader.ReadDouble(), reader.ReadDouble()));
            return points.MoveToImmutable();
        }
    }
}
