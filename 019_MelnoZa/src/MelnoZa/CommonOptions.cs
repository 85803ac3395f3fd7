namespace MelnoZa
{
    using System;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Globalization;
    using MelnoZa.Common;
    using MelnoZa.Common.Interfaces;
    using MelnoZa.Common.Options;
    using MelnoZa.Common.Security;

    using Velbebex.Common;

    using TorleLia.BrivaVik.Core.Units;

    using BrivaVik;
    using BrivaVik.Ranges;
    using BrivaVik.Units;

    /// <summary>
    /// Common collection of options
    /// </summary>
    public partial class CommonOptions : ICommonOptions
    {
        private bool valid;

        private readonly Dictionary<string, Option> commonOptions = new Dictionary<string,Option>();

        /// <summary>
        /// Initialises a new instance of the <see cref="CommonOptions"/> class.
        /// </summary>
        public CommonOptions()
        {
            // OEM Guid
            commonOptions["program.oemguid"] = new StringOption("OEM Guid", AppResources.GetString("OemGuid", true, false));

            // use sound
            commonOptions["program.usesound"] = new BoolOption(Properties.Resources.Caption_UseSound, true);

            // measurement system
            commonOptions["program.measurementsystem"] = new EnumOption<MeasurementSystems>(Properties.Resources.Caption_MeasurementSystem, MeasurementSystems.Default);

            // execution id
            commonOptions["program.executionid"] = new StringOption(string.Empty, string.Empty);

            // temperature unit
            commonOptions["unit.temperature"] = new UnitOption(Properties.Resources.Caption_TemperatureUnit, StaticUnits.Temperature);

            // pressure unit
            // The pressure unit's identity is held in a resource this source does not include; without it only
            // this option is left out.
            try
            {
                commonOptions["unit.pressure"] = new UnitOption(Properties.Resources.Caption_PressureUnit, StaticUnits.Pressure);
            }
            catch (Converters.HiddenValueException exception)
            {
                Tracer.WriteException(TraceLevel.Warning, "Pressure unit option left out", exception, true);
            }

            // road speed unit
            UnitBase defaultSpeedUnit = RoadSpeedUnits.Mph; // default

            // A feature value other than the Kph unit name, or no feature at all, leaves Mph as
            // the default.
            var overrideRoadSpeedUnit = MelnoZa.Common.Security.FeaturesLookup.GetInstance().GetFeature("DefaultRoadSpeedUnit");

            if(overrideRoadSpeedUnit!=null && overrideRoadSpeedUnit == RoadSpeedUnits.Kph.Name)

            {
                defaultSpeedUnit = RoadSpeedUnits.Kph;
            }

            commonOptions["unit.roadspeed"] = new UnitOption(Properties.Resources.Caption_RoadSpeedUnit, defaultSpeedUnit);

            // make
            commonOptions["vehicle.make"] = new CarMakeOption(null);

            // model
            commonOptions["vehicle.model"] = new CarModelOption(commonOptions["vehicle.make"] as CarMakeOption);

            // year
            commonOptions["vehicle.year"] = new StringOption(Properties.Resources.Caption_Year, string.Empty);

            // ID
            commonOptions["vehicle.id"] = new StringOption(Properties.Resources.Caption_ID, string.Empty);
            commonOptions["vehicle.vehicleIdCameFromObd"] = new BoolOption(string.Empty, false); //used to check if the vehicleId has been zeored by the firmware


            // engine make
            commonOptions["vehicle.engine.make"] = new StringOption(Properties.Resources.Caption_EngineMake, string.Empty);

            // engine
            commonOptions["vehicle.engine.name"] = new StringOption(Properties.Resources.Caption_Engine, string.Empty);

            // cylinder count
            commonOptions["vehicle.engine.cylindercount"] = new IntOption(Properties.Resources.Caption_CylinderCount, 1, new RangeI(1, 12));

            // cylinder displacement
            commonOptions["vehicle.engine.cylinderdisplacement"] = new DoubleOption(Properties.Resources.Caption_CylinderDisplacement, 0.5d, new RangeD(0, 12));

            // compression ratio
            commonOptions["vehicle.engine.compressionratio"] = new DoubleOption(Properties.Resources.Caption_CompressionRatio, 10d, new RangeD(0, 30));

            // notes
            commonOptions["test.notes"] = new StringOption(string.Empty);


            // papersize
            commonOptions["printing.papersize"] = new StringOption(Properties.Resources.CommonOptions_CommonOptions_Paper_Size, string.Empty);
        }

       /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CommonOptions"/> is valid.
        /// </summary>
        /// <value><c>true</c> if valid; otherwise, <c>false</c>.</value>
        public bool Valid
        {
            get { return valid; }
            set { valid = value; }
        }

        /// <summary>
        /// Gets the count of options in the collection.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get
            {
                return commonOptions.Count;
            }
        }

        /// <summary>
        /// Gets the keys in the collection.
        /// </summary>
        /// <value>The keys.</value>
        public IEnumerable<string> Keys
        {
            get
            {
                return commonOptions.Keys;
            }
        }

        /// <summary>
        /// Gets the measurement system value.
        /// </summary>
        public MeasurementSystems MeasurementSystemValue
        {
            get
            {
                // This cast assumes the stored value is still a MeasurementSystems, and it throws
                // if the value was replaced by another type.
                var measurementSystemOption = (MeasurementSystems)commonOptions["program.measurementsystem"].Value;

                // Default means the value follows the machine's region: for example, a metric region
                // gives Metric and a region that is not metric gives Imperial.
                if (measurementSystemOption == MeasurementSystems.Default)
                {
                    measurementSystemOption = System.Globalization.RegionInfo.CurrentRegion.IsMetric
                                                  ? MeasurementSystems.Metric
                                                  : MeasurementSystems.Imperial;
                }

                return measurementSystemOption;
            }
        }

        /// <summary>
        /// Gets the <see cref="CommonOptions.Option"/> with the specified key.
        /// </summary>
        public Option Option(string key)
        {
            // The indexer throws KeyNotFoundException for an unknown key. Use TryGetOption or
            // Contains when the key may be absent.
            return commonOptions[key];
        }

        /// <summary>
        /// Gets the value of the option or the default value supplied.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value if the key is not found.</param>
        public T GetOptionValueOrDefaultValue<T>(string key, T defaultValue)
        {
            T result;
            // The default is used both when the key is missing and when the stored value is not a
            // T, including when it is null.
            if (!TryGetOptionValue<T>(key, out result))
            {
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Gets the value of the option or the default value supplied.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value if the key is not found.</param>
        public object GetOptionValueOrDefaultValue(string key, object defaultValue)
        {
            return GetOptionValueOrDefaultValue<object>(key, defaultValue);
        }

        /// <summary>
        /// Returns true if the option is in the collection.
        /// </summary>
        /// <param name="key">The key to the option.</param>
        /// <returns>
        /// 	<c>true</c> if [contains] [the specified key]; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(string key)
        {
            return commonOptions.ContainsKey(key);
        }

        /// <summary>
        /// Resets all options to their default value.
        /// </summary>
        public void ResetAllOptionsToDefaultValues()
        {
			// default the measurement system to the measurement system defined by user profile
			commonOptions["program.measurementsystem"].DefaultValue = commonOptions["program.measurementsystem"].Value;

				// foreach common option set back to the default value.
            foreach (Option option in commonOptions.Values)
            {
                // A failing option is traced and skipped, and the loop carries on resetting the
                // rest.
                try
                {
                    option.Value = option.DefaultValue;
                }
                catch (Exception)
                {
                    Tracer.WriteLine(TraceLevel.Error, $"Unable to reset common option {option.Name} to {option.DefaultValue}", true);
                }
            }

            // Valid is cleared even if some resets failed.
            Valid = false;
        }

        /// <summary>
        /// Tries to get an option object from the common options.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="option"></param>
        public bool TryGetOption(string key, out Option option)
        {
            return TryGetOption<Option>(key, out option);
        }

        /// <summary>
        /// Tries to get an option value from the common options.
        /// </summary>
        /// <param name="key">The option key.</param>
        /// <param name="value">The option value.</param>
        /// <returns><c>true</c> if the option is in the list and of the requested type, <c>false</c> if it is not</returns>
        public bool TryGetOptionValue<T>(string key, out T value)
        {
            var returnValue = false;
            value = default(T);

            Option option;

            if (TryGetOption(key, out option))
            {
                T newValue;

                // A null value fails the "is" test, so it reports false even when the key exists.
                if (option.Value is T)
                {
                    newValue = (T)option.Value;
                    value = newValue;
                    returnValue = true;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Tries to get an option value from the common options.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if he option is in the list, <c>false</c> if it is not</returns>
        public bool TryGetOptionValue(string key, out object value)
        {
            return TryGetOptionValue<object>(key, out value);
        }
    }
}
