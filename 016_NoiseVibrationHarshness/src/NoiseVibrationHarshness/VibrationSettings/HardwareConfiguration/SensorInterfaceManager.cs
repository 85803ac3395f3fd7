/*
 * Supplies defaults and catalogue lookups for vibration sensor boxes according to the sensor setup
 * fixed at construction. A dictionary maps each basic setup to a tuple of box mode, interface
 * model token and sensor token, with the accelerometer token for single-axis setups taken from the
 * feature lookup. GetDefaultInterfaceAndSensorList expands the setup into one tuple per box.
 * Interface and sensor lookups build a fresh SensorInterface on each call, so every call rereads
 * the XML resources.
 */
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;
using Velbebex.Devices;
using BrivaVik;
using System;
using System.Collections.Generic;

namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration
{
    public class SensorInterfaceManager
    {
        private readonly IConverter converter;
        private readonly SensorSetup sensorSetup;
        /// <summary>
        /// ThreeAxisPlusSingle has no entry of its own and is assembled from the ThreeAxis and
        /// Single entries.
        /// </summary>
        private readonly Dictionary<SensorSetup, Tuple<NvhBoxMode, string, string>> _defaultInterfaceAndSensorDict;

        internal SensorInterfaceManager(IConverter converter, SensorSetup sensorSetup, IFeaturesLookupBehaviour featureLookupBeh)
        {
            this.converter = converter;
            this.sensorSetup = sensorSetup;
            _defaultInterfaceAndSensorDict = new Dictionary<SensorSetup, Tuple<NvhBoxMode, string, string>>
                                             {
                                                 {SensorSetup.ThreeAxis, new Tuple<NvhBoxMode, string, string>(NvhBoxMode.ThreeAxis, "TA149", "TA143")},
                                                 {SensorSetup.Single, new Tuple<NvhBoxMode, string, string>(NvhBoxMode.Single, "TA148", featureLookupBeh.DefaultAccelerometer)},
                                                 {SensorSetup.Multiple, new Tuple<NvhBoxMode, string, string>(NvhBoxMode.Single, "TA149", featureLookupBeh.DefaultAccelerometer)}
                                             };
        }

        /// <summary>
        /// noOfBoxes affects only Single and Multiple, and a negative count yields an empty list. A
        /// count of zero means 2 boxes for Multiple and 1 otherwise, so Multiple with the default
        /// adds the same (Single, "TA149", accelerometer) tuple instance twice.
        /// </summary>
        public List<Tuple<NvhBoxMode, string, string>> GetDefaultInterfaceAndSensorList(int noOfBoxes = 0)
        {
            var interfaceAndSensorList = new List<Tuple<NvhBoxMode, string, string>>();

            if(noOfBoxes == 0)
            {
                noOfBoxes = this.sensorSetup == SensorSetup.Multiple ? 2 : 1;
            }

            switch (this.sensorSetup)
            {
                case SensorSetup.Single:
                case SensorSetup.Multiple:
                    for (var i = 0; i < noOfBoxes; i++)
                    {
                        interfaceAndSensorList.Add(GetDefaultInterfaceSensor(this.sensorSetup));
                    }

                    break;
                case SensorSetup.ThreeAxis:
                    interfaceAndSensorList.Add(GetDefaultInterfaceSensor(this.sensorSetup));
                    break;
                // Produces two entries in a fixed order: the three-axis box first, then the single
                // box.
                case SensorSetup.ThreeAxisPlusSingle:
                    interfaceAndSensorList.Add(GetDefaultInterfaceSensor(SensorSetup.ThreeAxis));
                    interfaceAndSensorList.Add(GetDefaultInterfaceSensor(SensorSetup.Single));
                    break;
                default:
                    throw new Exception($"Not expecting SensorSetup value: {this.sensorSetup}");
            }

            return interfaceAndSensorList;
        }

        public List<Interface> GetAvailableInterfaces(NvhBoxMode mode)
        {
            // The mode argument, not the manager's sensorSetup, decides which interfaces are
            // offered.
            var sensorInterface = new SensorInterface(mode, this.converter);
            return sensorInterface.GetAvailableInterfaces();
        }

        public List<SensorInput> GetAvailableSensors(NvhBoxMode mode, bool isIepeChannel = false)
        {
            var sensorInterface = new SensorInterface(mode, this.converter);
            return sensorInterface.GetAvailableSensors(isIepeChannel);
        }

        /// <summary>
        /// Builds four items in a fixed order: Unspecified, ForeAft, Vertical, then Lateral.
        /// </summary>
        internal static List<SensorOrientationItem> CreateOrientationItems()
        {
            var orientationItems = (List<SensorOrientationItem>)new ReadonlyList<SensorOrientationItem>();
            orientationItems.Add(SensorOrientationItem.CreateItem(SensorOrientation.Unspecified));
            orientationItems.Add(SensorOrientationItem.CreateItem(SensorOrientation.ForeAft));
            orientationItems.Add(SensorOrientationItem.CreateItem(SensorOrientation.Vertical));
            orientationItems.Add(SensorOrientationItem.CreateItem(SensorOrientation.Lateral));
            return orientationItems;
        }

        private Tuple<NvhBoxMode, string, string> GetDefaultInterfaceSensor(SensorSetup setup)
        {
            // TryGetValue leaves item null for a setup with no entry. The switch above only passes
            // keys that exist.
            this._defaultInterfaceAndSensorDict.TryGetValue(setup, out var item);
            return item;
        }
    }
}
