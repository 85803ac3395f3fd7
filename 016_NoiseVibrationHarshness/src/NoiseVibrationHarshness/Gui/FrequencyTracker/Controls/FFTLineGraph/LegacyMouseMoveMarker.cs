/*
 * Converts the graph's user markers to and from an older binary layout of seven pixel-based
 * records. Save turns the two horizontal markers and the harmonic marker into records holding a
 * pixel X, a harmonic index, an active flag and a handle rectangle, and writes them in a fixed
 * order. Load reads the same order and maps the pixel X of each record back to an axis value
 * through Marker.MoveTo. Both directions need the same graph area and X axis, since positions are
 * stored in pixels rather than axis values. Vertical markers have no place in this layout and come
 * back inactive at zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using MelnoZa.Common;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    /// <summary>
    /// Encapsulates a mouse-interactable frequency marker.
    /// </summary>
    [Obsolete("This class should only be used for backwards compatibility. Use Marker and HarmonicMarker instead.", false)]
    public class LegacyMouseMoveMarker : ISavable, ILoadable
    {
        #region Constructors

        /// <summary>
        /// Initialises a new instance of <see cref="LegacyMouseMoveMarker"/>.
        /// </summary>
        private LegacyMouseMoveMarker()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns or sets the location of the marker.
        /// </summary>
        public Point Point
        {
            get => _point;
            protected set => _point = value;
        }

        /// <summary>
        /// Gets or sets the X axis coordinate in pixels that the marker is located on 
        /// </summary>
        public int X
        {
            get => Point.X;
            // Records built here only ever set X, so Point.Y stays 0 on loaded records.
            set => Point = new Point(value, Point.Y);
        }

        /// <summary>
        /// Returns or sets a flat to indicate the active harmonic.
        /// </summary>
        public int Harmonic
        {
            get => _harmonic;
            set => _harmonic = value;
        }

        /// <summary>
        /// Returns or sets whether the marker should be rendered.
        /// </summary>
        public bool Active
        {
            get => _active;
            set => _active = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Saves the specified markers to the specified writer.
        /// </summary>
        public static void Save(BinaryWriter writer, RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis, UserDefinedMarkers markers, System.Collections.Generic.Dictionary<string, byte[]> filesToEmbed)
        {
            // The layout has room for exactly two horizontal markers, so any beyond the first two
            // are not written.
            Marker marker1 = markers.HorizontalMarkers[0];
            Marker marker2 = markers.HorizontalMarkers[1];

            var legacyMarker1 = ConvertMarkerToLaggacy(graphArea, xAxis, marker1);
            var legacyMarker2 = ConvertMarkerToLaggacy(graphArea, xAxis, marker2 );

            var legacyHarmonics = ConvertHarmonicMarkerToLegacy(graphArea, xAxis, markers.HarmonicMarker);

            // Records are written as first harmonic, marker 1, marker 2, then harmonics 2 to 5.
            // Load reads them in the same order, so changing one side requires changing the other.
            legacyHarmonics[0].Save(writer, filesToEmbed);
            legacyMarker1.Save(writer, filesToEmbed);
            legacyMarker2.Save(writer, filesToEmbed);

            foreach (var m in legacyHarmonics.Skip(1))
                m.Save(writer, filesToEmbed);
        }

        /// <summary>
        /// Loads the markers from the specified reader.
        /// </summary>
        public static UserDefinedMarkers Load(BinaryReader reader, RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis, AppendedFileDataReader appendedFileDataReader)
        {
            var legacyMouseMarker1 = new LegacyMouseMoveMarker();
            var legacyMouseMarker2 = new LegacyMouseMoveMarker();

            var legacyHarmonics = new LegacyMouseMoveMarker[5];
            
            foreach (int idx in Enumerable.Range(0, 5))
            {
                legacyHarmonics[idx] = new LegacyMouseMoveMarker();
            }

            legacyHarmonics[0].LoadObject(reader, appendedFileDataReader);
            legacyMouseMarker1.LoadObject(reader, appendedFileDataReader);
            legacyMouseMarker2.LoadObject(reader, appendedFileDataReader);

            foreach (var harmonic in legacyHarmonics.Skip(1)) 
                harmonic.LoadObject(reader, appendedFileDataReader);

            var modernMarker1 = ConvertLegacyMarkerToModern(graphArea, xAxis, legacyMouseMarker1);
            var modernMarker2 = ConvertLegacyMarkerToModern(graphArea, xAxis, legacyMouseMarker2);
            // Harmonic records 1 to 4 are read only to advance the stream; only record 0 feeds the
            // modern harmonic marker.
            var modernHarmonics = ConvertLegacyToModernHarmonic(graphArea, xAxis, legacyHarmonics[0] );

            // The legacy layout stores no vertical markers, so two inactive vertical markers at
            // value 0 fill that slot.
            return new UserDefinedMarkers()
            {
                HorizontalMarkers = new[] { modernMarker1, modernMarker2 },
                VerticalMarkers = new[]
                {
                    new Marker()
                    {
                        Active = false,
                        Orientation = System.Windows.Forms.Orientation.Vertical,
                        Value = 0,
                    },
                    new Marker()
                    {
                        Active = false,
                        Orientation = System.Windows.Forms.Orientation.Vertical,
                        Value = 0,
                    }
                },
                HarmonicMarker = modernHarmonics
            };
        }

        /// <summary>
        /// Saves the current instance to the specified writer.
        /// </summary>
        public void Save(BinaryWriter writer, Dictionary<string, byte[]> filesToEmbed)
        {
            // With BinaryWriter each record is 25 bytes: two Int32 values, one byte for the bool
            // and four Int32 bounds. A full save of seven records is therefore 175 bytes.
            writer.Write(X);
            writer.Write(Harmonic);
            writer.Write(Active);

            writer.Write(_bounds.X);
            writer.Write(_bounds.Y);
            writer.Write(_bounds.Width);
            writer.Write(_bounds.Height);
        }

        /// <summary>
        /// Loads the saved measurements from the specified reader.
        /// </summary>
        public void LoadObject(BinaryReader reader, MelnoZa.Common.AppendedFileDataReader appendedFileDataReader)
        {
            // Fields must be read in exactly the order and widths that Save writes them.
            X = reader.ReadInt32();
            Harmonic = reader.ReadInt32();
            Active = reader.ReadBoolean();

            _bounds.X = reader.ReadInt32();
            _bounds.Y = reader.ReadInt32();
            _bounds.Width = reader.ReadInt32();
            _bounds.Height = reader.ReadInt32();
        }

        private static LegacyMouseMoveMarker ConvertMarkerToLaggacy(RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis, Marker modernMarker)
        {
            // HandleArea may return null, in which case a zero rectangle is stored as the bounds.
            RectangleF handleArea = new MarkerHandle
            {
                Marker = modernMarker
            }.HandleArea(xAxis, graphArea) ?? new RectangleF(0, 0, 0, 0);

            // The marker value, converted to X axis units, is mapped from the axis range onto the
            // graph area's horizontal pixel range and rounded to an integer pixel.
            return new LegacyMouseMoveMarker
            {
                X = (int)Math.Round(xAxis.Item1.MappingToRange(graphArea.XAxisRange().ToRangeD()).Invoke(modernMarker.ValueInUnits(xAxis.Item2))),
                Harmonic = 0,
                Active = modernMarker.Active,
                _bounds = new Rectangle((int)Math.Round(handleArea.X), (int)Math.Round(handleArea.Y), (int)Math.Round(handleArea.Width), (int)Math.Round(handleArea.Height))
            };
        }

        private static Marker ConvertLegacyMarkerToModern(RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis, LegacyMouseMoveMarker legacyMarker)
        {
            // With horizontal orientation, MoveTo uses only the X coordinate and never touches the
            // null Y axis. MoveTo also recomputes Active from the position, so a marker at either
            // axis limit comes back inactive whatever was stored.
            var modernMarker = new Marker { Active = legacyMarker.Active, Orientation = System.Windows.Forms.Orientation.Horizontal };
            modernMarker.MoveTo( legacyMarker.Point.ToPointF(), graphArea, xAxis, null);
            return modernMarker;
        }

        private static HarmonicMarker ConvertLegacyToModernHarmonic(RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis, LegacyMouseMoveMarker legacyMarker)
        {
            // Restores five harmonics, matching the five legacy harmonic records. As with plain
            // markers, MoveTo recomputes Active from the position.
            var modernMarker = new HarmonicMarker { Active = legacyMarker.Active, Orientation = System.Windows.Forms.Orientation.Horizontal, DisplayHarmonics = 5 };
            modernMarker.MoveTo( legacyMarker.Point, graphArea, xAxis, null);
            return modernMarker;
        }

        private static LegacyMouseMoveMarker[] ConvertHarmonicMarkerToLegacy(RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis, HarmonicMarker modernMarker)
        {
            var legacyHarmonics = new LegacyMouseMoveMarker[5];
            // All five records share the base marker's pixel X and handle bounds; only the
            // harmonic index and active flag differ.
            var legacyMarker = ConvertMarkerToLaggacy(graphArea, xAxis, modernMarker);
            // This lazy query is re-run by each Contains call below.
            var activeHarmonics = modernMarker.ActiveHarmonicsOnAxis(xAxis).Select(x => x.Item1);

            // Record idx stands for harmonic idx + 1 and is active only if the modern marker is
            // active and that harmonic falls on the axis. For example, a 100 Hz marker with five
            // harmonics on a 0..250 Hz axis yields 100 and 200 Hz, so records 0 and 1 are active.
            foreach (int idx in Enumerable.Range(0, 5))
            {
                legacyHarmonics[idx] = new LegacyMouseMoveMarker()
                {
                    X = legacyMarker.X,
                    Harmonic = idx,
                    Active = legacyMarker.Active && activeHarmonics.Contains(idx + 1),
                    _bounds = legacyMarker._bounds
                };
            }

            return legacyHarmonics;
        }

        #endregion

        #region Fields

        private Rectangle _bounds;
        private int _harmonic;
        private bool _active;
        private const int SNAP = 5;
        private Point _point;
        #endregion
    }
}
