/*
 * Implements ICommonOptions over a fixed dictionary of options and registers one shared instance
 * as the SimpleIoC singleton, so code that resolves ICommonOptions reads and writes these keys.
 * Every entry is a ValueOption, which holds a value but creates no control. The Try and
 * default-value lookups report a missing key or a value of the wrong type as absent, while
 * Option(key) indexes the dictionary directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using TorleLia.BrivaVik.Core.Units;
using Velbebex;

namespace MelnoZa.Common.Tests
{
    /// <summary>
    /// The common options the host registers (019 CommonOptions), reduced to a dictionary of the
    /// keys that the preferences read and write.
    /// </summary>
    internal sealed class TestOptions : ICommonOptions
    {
        /// <summary>
        /// CreateControl returns null and UpdateControl does nothing, so these options are for
        /// holding values only, not for display in the options dialog.
        /// </summary>
        private sealed class ValueOption : Option
        {
            public ValueOption(string name, object value) : base(name) { Value = value; }
            /// <summary>
            /// Never set here, so DefaultValue stays null.
            /// </summary>
            public override object DefaultValue { get; set; }
            public override Control CreateControl() => null;
            public override void UpdateControl() { }
        }

        private readonly Dictionary<string, Option> options = new Dictionary<string, Option>
        {
            ["program.executionid"] = new ValueOption("program.executionid", "1"),
            ["vehicle.year"] = new ValueOption("vehicle.year", string.Empty),
            ["vehicle.id"] = new ValueOption("vehicle.id", string.Empty),
            ["vehicle.vehicleIdCameFromObd"] = new ValueOption("vehicle.vehicleIdCameFromObd", false),
            ["test.notes"] = new ValueOption("test.notes", string.Empty),
            ["unit.roadspeed"] = new ValueOption("unit.roadspeed", RoadSpeedUnits.Kph.Create(0)),
            ["unit.temperature"] = new ValueOption("unit.temperature", null),
            ["unit.pressure"] = new ValueOption("unit.pressure", null),
        };

        public static TestOptions Current { get; private set; }

        public static void Register()
        {
            // Only the first call creates and registers the instance; later calls keep it, so
            // values written by one test remain visible to later ones in the same domain.
            if (Current == null)
            {
                Current = new TestOptions();
                // The factory ignores its arguments and returns Current, so every resolve yields
                // the same object.
                SimpleIoC.RegisterSingleton<ICommonOptions>((ioc, overloads) => Current);
            }
        }

        public bool Valid { get; set; } = true;
        public int Count => options.Count;
        public IEnumerable<string> Keys => options.Keys;
        public MeasurementSystems MeasurementSystemValue => MeasurementSystems.Metric;
        /// <summary>
        /// Throws KeyNotFoundException for an unknown key, unlike the Try methods.
        /// </summary>
        public Option Option(string key) => options[key];
        public bool Contains(string optionName) => options.ContainsKey(optionName);
        /// <summary>
        /// Falls back to defaultValue when the key is missing or its value is not a T, for example
        /// asking for bool where a string is stored.
        /// </summary>
        public T GetOptionValueOrDefaultValue<T>(string key, T defaultValue) => TryGetOptionValue(key, out T value) ? value : defaultValue;
        public object GetOptionValueOrDefaultValue(string key, object defaultValue) => TryGetOptionValue(key, out object value) ? value : defaultValue;
        public void ResetAllOptionsToDefaultValues() => throw new NotSupportedException();

        public bool TryGetOption<T>(string key, out T option) where T : Option
        {
            // An entry of another Option type gives null through "as", so the method returns false
            // as if the key were missing.
            option = options.TryGetValue(key, out Option found) ? found as T : null;
            return option != null;
        }

        public bool TryGetOption(string key, out Option option) => options.TryGetValue(key, out option);

        public bool TryGetOptionValue<T>(string key, out T value)
        {
            value = default(T);
            // "is T" is false for a null value, so a null entry reports false even when T is a
            // reference type, and a boxed value of another numeric type does not match.
            if (!options.TryGetValue(key, out Option found) || !(found.Value is T))
                return false;
            value = (T)found.Value;
            return true;
        }

        public bool TryGetOptionValue(string key, out object value)
        {
            // A stored null is reported the same as a missing key.
            value = options.TryGetValue(key, out Option found) ? found.Value : null;
            return value != null;
        }
    }
}
