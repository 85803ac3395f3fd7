/*
 * Describes one sensor: name, number, IEPE flag, engine and cabin voltage limits, three-axis
 * capability, orientation and notes, with deep copy, value equality and XML persistence. LoadXml
 * resolves a saved sensor against the list of supported sensors, by name when a name was saved and
 * by number otherwise. It then applies the saved orientation and notes to that list entry.
 * LocationVoltageRanges turns the two limits into symmetric ranges for the engine and cabin
 * locations.
 */
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Properties;
using Velbebex.Common;
using BrivaVik.Ranges;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;

namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor
{
    public class SensorInput : IDeepCopyable<SensorInput>, ISensorInput
    {
        /// <summary>
        /// Backing value for SensorOrientation; it is kept even for microphones, although the
        /// getter hides it.
        /// </summary>
        private SensorOrientation _orientation;

        public SensorInput()
        {
            IsIepe = false;
            SensorOrientation = SensorOrientation.Unspecified;
            Notes = string.Empty;
        }

        /// <summary>
        /// Orientation is copied through the property, so a microphone's copy stores Unspecified.
        /// </summary>
        protected SensorInput(SensorInput copySource)
        {
            Name = copySource.Name;
            Number = copySource.Number;
            IsIepe = copySource.IsIepe;
            CabinMax = copySource.CabinMax;
            EngineMax = copySource.EngineMax;
            ThreeAxis = copySource.ThreeAxis;
            SensorOrientation = copySource.SensorOrientation;
            SensorFrequencyResponse = copySource.SensorFrequencyResponse;
            Notes = copySource.Notes;
        }

        public string Name { get; set; }
        public SensorNumbers Number { get; set; }
        public bool IsIepe { get; set; }
        public double CabinMax { get; set; }
        public double EngineMax { get; set; }
        public bool ThreeAxis { get; set; }
        public string Notes { get; set; }
        public int SensorFrequencyResponse { get; set; }


        public SensorOrientation SensorOrientation
        {
            get => IsMicrophone ? SensorOrientation.Unspecified : _orientation;
            set => _orientation = value;
        }

        /// <summary>
        /// Name must be non-null. A microphone is recognised by "TA144" in its name or by an exact
        /// match with the IEPE microphone caption formatted from resources.
        /// </summary>
        public bool IsMicrophone => Name.Contains("TA144") || Name == string.Format(Resources.VibrationSettings_GetSupportedSensors_X_Microphone, "IEPE");

        public static Bitmap GetAccelerometerImage(string name, AxisOrientation orientation)
        {
            Bitmap image = null;
            switch (name)
            {
                case "TA143":
                    // Any orientation other than Pos gets the negative icon; names other
                    // than these two return null.
                    image = orientation == AxisOrientation.Pos ? Properties.Resources.Ta143YPosIcon : Properties.Resources.Ta143YNegIcon;
                    break;
                case "TA183":
                    image = orientation == AxisOrientation.Pos ? Properties.Resources.Ta183YPosIcon : Properties.Resources.Ta183YNegIcon;
                    break;
            }
            return image;
        }

        /// <summary>
        /// The sensor is picked from the list, not created: the returned object is the list entry
        /// itself, and its orientation and notes are overwritten here.
        /// </summary>
        public static SensorInput LoadXml(XmlNode node, List<SensorInput> sensors)
        {
            if (sensors.Count <= 0)
            {
                throw new System.Exception("No sensors loaded");
            }
            var sensorNameNode = XmlHelper.ReadNode(node, "SensorName", string.Empty);
            // Split() with no arguments splits on whitespace, so "TA143 x" gives two tokens.
            // Consecutive spaces produce empty tokens, which nameCount ignores.
            var sensorName = sensorNameNode.Split();
            SensorInput sensor;

            // Figure out how the sensor is to be defined, by name, number or individually.
            var nameCount = sensorName.Count(i => !string.IsNullOrEmpty(i));

            // legacy
            if (nameCount is 0)
            {
                // not found - try using sensor number
                var sensorNumber = XmlHelper.ReadNode(node, "SensorNumber", 0);
                sensor = sensors.Single(s => (int)s.Number == sensorNumber);
            }
            // new - specified sensor
            else if (nameCount is 1)
            {
                // Matches on the first five characters of the token, so "TA143A" selects the one
                // sensor whose name starts with "TA143". The token must have at least five
                // characters, and Single throws if no sensor or several sensors match.
                sensor = sensors.Single(s => s.Name.StartsWith(sensorName.First().Substring(0, 5).ToString()));
            }
            else
            {
                // A name whose first token is IEPE must equal a sensor name exactly once re-joined
                // with single spaces; any other multi-token name matches by the prefix of its
                // first token.
                sensor = sensorName.First() == "IEPE"
                    ? sensors.Single(s => s.Name == string.Join(" ", sensorName))
                    : sensors.Single(s => s.Name.StartsWith(sensorName.First()));
            }

            // The orientation is stored as an integer and cast back, so values outside the enum
            // pass through.
            var sensorOrientation = XmlHelper.ReadNode(node, "SensorOrientation", 0);
            sensor.SensorOrientation = (SensorOrientation)sensorOrientation;

            var notes = XmlHelper.ReadNode(node, "SensorNotes", string.Empty);
            sensor.Notes = notes;

            return sensor;
        }

        /// <summary>
        /// Throws unless exactly one sensor name contains the given text; the match is returned,
        /// not copied.
        /// </summary>
        public static SensorInput CreateSensorInput(List<SensorInput> sensors, string sensorName)
        {
            return sensors.Single(s => s.Name.Contains(sensorName));
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 1950875416;
                hash = hash * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
                hash = hash * -1521134295 + Number.GetHashCode();
                hash = hash * -1521134295 + IsIepe.GetHashCode();
                hash = hash * -1521134295 + CabinMax.GetHashCode();
                hash = hash * -1521134295 + EngineMax.GetHashCode();
                hash = hash * -1521134295 + ThreeAxis.GetHashCode();
                hash = hash * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Notes);
                hash = hash * -1521134295 + SensorFrequencyResponse.GetHashCode();
                hash = hash * -1521134295 + SensorOrientation.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Each limit becomes a range symmetric about zero, so EngineMax 5 gives -5 to 5. The
        /// testable flag swaps the resource captions for fixed English labels. The method is an
        /// iterator, so nothing is built until it is enumerated.
        /// </summary>
        public IEnumerable<IVoltageRange> LocationVoltageRanges(bool testable)
        {
            var engineRange = new RangeD(-EngineMax, EngineMax);
            var cabinRange = new RangeD(-CabinMax, CabinMax);
            if (testable)
            {
                yield return new VoltageRange(engineRange, "Engine compartment", LocationWithinVehicle.Engine);
                yield return new VoltageRange(cabinRange, "Passenger compartment", LocationWithinVehicle.Cabin);
            }
            else
            {
                yield return new VoltageRange(engineRange, AppResources.GetString("Caption_Engine", false, false), LocationWithinVehicle.Engine);
                yield return new VoltageRange(cabinRange, AppResources.GetString("Caption_Cabin", false, false), LocationWithinVehicle.Cabin);
            }
        }

        /// <summary>
        /// Compares the same fields that GetHashCode mixes in. The doubles go through
        /// object.Equals, which treats two NaN values as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SensorInput sensor &&
                   sensor.Name == Name &&
                   sensor.Number == Number &&
                   sensor.IsIepe == IsIepe &&
                   Equals(sensor.CabinMax, CabinMax) &&
                   Equals(sensor.EngineMax, EngineMax) &&
                   sensor.ThreeAxis == ThreeAxis &&
                   sensor.SensorOrientation == SensorOrientation &&
                   sensor.Notes == Notes &&
                   sensor.SensorFrequencyResponse == SensorFrequencyResponse;
        }

        public SensorInput DeepCopy()
        {
            return new SensorInput(this);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Writes no SensorName element. LoadXml identifies a sensor by that element when it is
        /// present and by SensorNumber otherwise.
        /// </summary>
        public void SaveXml(XmlWriter writer)
        {
            XmlHelper.WriteNode(writer, "SensorNumber", (int)Number);
            XmlHelper.WriteNode(writer, "SensorOrientation", (int)SensorOrientation);
            XmlHelper.WriteNode(writer, "SensorNotes", Notes);
        }
    }
}
