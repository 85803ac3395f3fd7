using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelnoZa.Common.Aftermarket;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using TorleLia.BrivaVik.Core.Units;
using Velbebex.Devices;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// Registers the services the analysis resolves through SimpleIoC: 019 MelnoZa's Bootstrap
    /// registrations, with the road-speed option in place of the program's common options.
    /// </summary>
    internal static class AnalysisServices
    {
        private static bool registered;

        public static void Register()
        {
            lock (typeof(AnalysisServices))
            {
                if (registered) return;
                // The program's own registrations, then the road-speed option the analysis reads.
                MelnoZa.Bootstrap.RegisterTypes();
                Velbebex.SimpleIoC.RegisterSingleton<ICommonOptions>((ioc, overloads) => new RoadSpeedOptions());
                registered = true;
            }
        }
    }

    /// <summary>
    /// The feature switches of an aftermarket build with the features file's defaults; the plug-in
    /// reads them through FeaturesLookup, which has no entry assembly under the test host.
    /// </summary>
    internal class AftermarketFeatures : IFeaturesLookupBehaviour
    {
        public IAdditionalLocationsLookup AdditionalLocationsLookup => new AftermarketAdditionalLocationsLookup();
        public string DefaultAccelerometer => "TA143";
        public double DefaultTyreCorrection => 1.03;
        public bool IsUsingBasicDatabaseUserControl => true;
        public ICalibrationCalculation CalibrationCalculation => new CalibrationCalculation();
        public bool EnableNvhWizard => false;
        public bool CalculateRoadSpeed => false;
        public OemType Variant => default(OemType);
    }

    /// <summary>
    /// The host's common options (019 CommonOptions) reduced to the road speed unit the tach
    /// controller reads: km/h.
    /// </summary>
    internal sealed class RoadSpeedOptions : ICommonOptions
    {
        private sealed class ValueOption : Option
        {
            public ValueOption(string name, object value) : base(name) { Value = value; }
            public override object DefaultValue { get; set; }
            public override Control CreateControl() => null;
            public override void UpdateControl() { }
        }

        private readonly Dictionary<string, Option> options = new Dictionary<string, Option>
        {
            ["unit.roadspeed"] = new ValueOption("unit.roadspeed", RoadSpeedUnits.Kph.Create(0)),
        };

        public bool Valid { get; set; } = true;
        public int Count => options.Count;
        public IEnumerable<string> Keys => options.Keys;
        public MelnoZa.Common.MeasurementSystems MeasurementSystemValue => MelnoZa.Common.MeasurementSystems.Metric;
        public Option Option(string key) => options[key];
        public bool Contains(string optionName) => options.ContainsKey(optionName);
        public T GetOptionValueOrDefaultValue<T>(string key, T defaultValue) => TryGetOptionValue(key, out T value) ? value : defaultValue;
        public object GetOptionValueOrDefaultValue(string key, object defaultValue) => TryGetOptionValue(key, out object value) ? value : defaultValue;
        public void ResetAllOptionsToDefaultValues() => throw new NotSupportedException();

        public bool TryGetOption<T>(string key, out T option) where T : Option
        {
            option = options.TryGetValue(key, out Option found) ? found as T : null;
            return option != null;
        }

        public bool TryGetOption(string key, out Option option) => options.TryGetValue(key, out option);

        public bool TryGetOptionValue<T>(string key, out T value)
        {
            value = default(T);
            if (!options.TryGetValue(key, out Option found) || !(found.Value is T))
                return false;
            value = (T)found.Value;
            return true;
        }

        public bool TryGetOptionValue(string key, out object value)
        {
            value = options.TryGetValue(key, out Option found) ? found.Value : null;
            return value != null;
        }
    }
}
