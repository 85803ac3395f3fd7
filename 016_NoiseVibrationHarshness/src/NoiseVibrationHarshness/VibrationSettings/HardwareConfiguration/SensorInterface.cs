/*
 * Builds the catalogues of sensor interfaces and sensor inputs a vibration box can offer, reading
 * each from an embedded XML resource and using hard-coded entries when the resource is absent or
 * raises ArgumentException. Sensors read from XML are renamed through the localised templates and
 * merged over a built-in list of five, overriding those entries by name. An instance loads both
 * catalogues once for one box mode and hands out DeepCopy results filtered by that mode.
 */
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Properties;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;
using Velbebex;
using Velbebex.Common;
using Velbebex.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration
{
    public class SensorInterface
    {
        private readonly List<Interface> supportedInterfaces;
        private readonly List<SensorInput> supportedSensors;
        /// <summary>
        /// ThreeAxis narrows both GetAvailableInterfaces and GetAvailableSensors to a single entry.
        /// </summary>
        private readonly NvhBoxMode nvhBoxMode;

        internal SensorInterface(NvhBoxMode bMode, IConverter converter)
        {
            this.nvhBoxMode = bMode;
            this.supportedSensors = GetSupportedSensors();
            this.supportedInterfaces = GetSupportedInterfaces(bMode, converter);
        }

        public static List<Interface> GetSupportedInterfaces(NvhBoxMode nvhBoxMode, IConverter converter)
        {
            var supportedInterfaces = new List<Interface>();
            try
            {
                // A missing resource drops through to the fallback below. Only ArgumentException
                // is caught, so any of these reaches the caller: malformed XML, a missing or
                // repeated Name or HardwareOutputCount (Single throws), or a non-numeric count.
                using (var ts = AppResources.GetResourceStream("NVHInterfaces", true))
                {
                    if (ts != null)
                    {
                        var xmlDocument = XDocument.Load(ts);
                        var interfaceTags = xmlDocument.Descendants("Interface");
                        foreach (var interfaceTag in interfaceTags)
                        {
                            var nameNode = interfaceTag.Descendants("Name").Single();
                            var hwIntfCountTag = interfaceTag.Descendants("HardwareOutputCount").Single();
                            var displayNameTag = interfaceTag.Descendants("DisplayName").SingleOrDefault();
                            Interface intf = new Interface {Name = nameNode.Value, HardwareOutputCount = Convert.ToInt32(hwIntfCountTag.Value)};
                            if (displayNameTag != null)
                            {
                                intf.DisplayName = string.Format(Resources.SensorInterface_GetSupportedInterfaces_Interface, displayNameTag.Value);
                            }

                            supportedInterfaces.Add(intf);
                        }

                        // An ArgumentException part-way through the loop discards the entries read
                        // so far, and the fallback is returned instead.
                        return supportedInterfaces;
                    }
                }
            }
            catch (ArgumentException)
            {
            }

            var fallBackInterfaces = new List<Interface>
                                    {
                                        new Interface
                                            {
                                                Name = "TA148 Interface", DisplayName = string.Format(Resources.SensorInterface_GetSupportedInterfaces_Interface, "TA148/TA366(Sum)"), HardwareOutputCount = 1
                                            },
                                        new Interface
                                            {
                                                Name = "TA149 Interface", DisplayName = string.Format(Resources.SensorInterface_GetSupportedInterfaces_Interface, "TA259/TA366(XYZ)"), HardwareOutputCount = 3
                                            }
                                    };

            // Only this path sets Axes, via AxesCreator for the current box mode and the first
            // merged sensor. Each GetSupportedSensors call rereads the sensor resource.
            fallBackInterfaces[0].Axes = new AxesCreator(nvhBoxMode, converter).CreateAxes(fallBackInterfaces[0], GetSupportedSensors().First());
            fallBackInterfaces[1].Axes = new AxesCreator(nvhBoxMode, converter).CreateAxes(fallBackInterfaces[1], GetSupportedSensors().First());
            return fallBackInterfaces;
        }

        public static List<SensorInput> GetSupportedSensors()
        {
            var supportedSensors = GetSupportedSensorsFromXmlFile();
            var fallbackSensors = GetFallbackSensors();

            if (supportedSensors != null)
            {
                // The built-in list is passed first, so it is the list updated in place and
                // returned, while the XML list supplies the overrides. When the XML list is null
                // the merge is skipped and the built-in list is returned unchanged.
                MergeSensorsAndFallback(fallbackSensors, supportedSensors);
            }

            return fallbackSensors;
        }

        public static bool IsThreeAxisAvailable(Interface aInterface, SensorInput sensor)
        {
            // False if either argument is null. Otherwise it needs two or more hardware outputs
            // and a sensor flagged ThreeAxis.
            return sensor != null && aInterface != null && aInterface.HardwareOutputCount > 1 && sensor.ThreeAxis;
        }

        public List<Interface> GetAvailableInterfaces()
        {
            // ThreeAxis mode offers only the interface whose Name contains "TA149". Single throws
            // if none or several match.
            return nvhBoxMode == NvhBoxMode.ThreeAxis ? new List<Interface> {supportedInterfaces.Single(p => p.Name.Contains("TA149")).DeepCopy()} : new List<Interface>(supportedInterfaces.Select(b => b.DeepCopy()));
        }

        public List<SensorInput> GetAvailableSensors(bool isIepeChannel)
        {
            // The ThreeAxis branch throws unless exactly one Name contains "TA143". Otherwise IEPE
            // channels get every sensor, and other channels drop any sensor whose Name contains
            // "IEPE", which tests the display name rather than the IsIepe flag.
            return nvhBoxMode == NvhBoxMode.ThreeAxis
                       ? new List<SensorInput> {supportedSensors.Single(p => p.Name.Contains("TA143")).DeepCopy()}
                       : isIepeChannel
                           ? new List<SensorInput>(supportedSensors.Select(s => s.DeepCopy()))
                           : new List<SensorInput>(supportedSensors.Select(s => s.DeepCopy()))
                                                  .FindAll(sensor => !sensor.Name.Contains("IEPE"));
        }

        /// <summary>
        /// Walks the second list in order. A name absent from the first list is inserted at the
        /// current walking position, and a name that is present but unequal by Equals replaces that
        /// entry. Entries of the first list that never match stay where they are. Example: with
        /// first [A,B,C] and second [A',D], where A' has A's name but differs, A' replaces A and D
        /// is inserted at position 1, giving [A',D,B,C].
        /// </summary>
        private static void MergeSensorsAndFallback(List<SensorInput> sensors, List<SensorInput> fallbackSensors)
        {
            var index = 0;
            foreach (var fallBackSensor in fallbackSensors)
            {
                var indexOf = sensors.FindIndex(si => si.Name == fallBackSensor.Name);
                if (indexOf == -1)
                {
                    sensors.Insert(index, fallBackSensor);
                }
                else if (!sensors[indexOf].Equals(fallBackSensor))
                {
                    sensors[indexOf] = fallBackSensor;
                }

                index++;
            }
        }

        /// <summary>
        /// Names come from the same localised templates that DefaultSensorInput applies, so an XML
        /// entry with the same model token overrides the matching entry here by name.
        /// </summary>
        private static List<SensorInput> GetFallbackSensors()
        {
            var iepeAccelerometer = string.Format(Resources.VibrationSettings_GetSupportedSensors_X_Accelerometer, "IEPE");
            var onboardAccelerometer = string.Format(Resources.VibrationSettings_GetSupportedSensors_X_Accelerometer, "TA143");
            var singleAccelerometer = string.Format(Resources.VibrationSettings_GetSupportedSensors_X_Accelerometer, "TA183");
            var onboardMic = string.Format(Resources.VibrationSettings_GetSupportedSensors_X_Microphone, "TA144");
            var iepeMic = string.Format(Resources.VibrationSettings_GetSupportedSensors_X_Microphone, "IEPE");
            return new List<SensorInput>
                   {
                       new SensorInput {Name = iepeAccelerometer, Number = SensorNumbers.IEPEAccelerometer, IsIepe = true, CabinMax = 0.05, EngineMax = 1.0, ThreeAxis = true, SensorFrequencyResponse = 2000},
                       new SensorInput {Name = onboardAccelerometer, Number = SensorNumbers.ThreeAxisAccelerometer, CabinMax = 0.05, EngineMax = 1.0, ThreeAxis = true, SensorFrequencyResponse = 2000},
                       new SensorInput {Name = singleAccelerometer, Number = SensorNumbers.SingleAxisAccelerometer, CabinMax = 0.05, EngineMax = 1.0, ThreeAxis = false, SensorFrequencyResponse = 2000},
                       new SensorInput {Name = onboardMic, Number = SensorNumbers.Microphone, CabinMax = 0.5, EngineMax = 1.0, ThreeAxis = false, SensorFrequencyResponse = 20000},
                       new SensorInput {Name = iepeMic, Number = SensorNumbers.IEPEMicrophone, IsIepe = true, CabinMax = 0.05, EngineMax = 1.0, ThreeAxis = false, SensorFrequencyResponse = 20000}
                   };
        }

        /// <summary>
        /// Returns null when the resource is absent, when it does not deserialise to a
        /// List&lt;SensorInput&gt;, or when ArgumentException is raised. XmlSerializer failures on
        /// bad content are not caught here.
        /// </summary>
        private static List<SensorInput> GetSupportedSensorsFromXmlFile()
        {
            List<SensorInput> supportedSensors = null;
            try
            {
                using (var ts = AppResources.GetResourceStream("NVHSensorInputs", true))
                {
                    if (ts != null)
                    {
                        using (var reader = XmlReader.Create(ts))
                        {
                            var serializer = new XmlSerializer(typeof(List<SensorInput>));
                            if (serializer.Deserialize(reader) is List<SensorInput> sensorInputs)
                            {
                                supportedSensors = sensorInputs.Select(p => DefaultSensorInput(p)).ToList();
                            }
                        }
                    }
                }
            }
            catch (ArgumentException)
            {
            }

            return supportedSensors;
        }

        private static SensorInput DefaultSensorInput(SensorInput input)
        {
            var format = input.IsMicrophone ? Resources.VibrationSettings_GetSupportedSensors_X_Microphone : Resources.VibrationSettings_GetSupportedSensors_X_Accelerometer;
            // Keeps only the first whitespace-separated word, so "TA183 extra" becomes "TA183",
            // and puts it into the microphone or accelerometer template chosen by IsMicrophone. A
            // null Name throws, and only the properties listed below carry over.
            var name = input.Name.Split().First();
            var sensorName = string.Format(format, name);
            return new SensorInput
                   {
                       Name = sensorName, Number = input.Number, IsIepe = input.IsIepe, CabinMax = input.CabinMax, EngineMax = input.EngineMax,
                       ThreeAxis = input.ThreeAxis, SensorFrequencyResponse = input.SensorFrequencyResponse
                   };
        }
    }
}
