/*
 * This ICommonOptions implementation for plug-in tests holds a single option,
 * vehicle.engine.cylindercount, with the value 4. Register installs it once as the ICommonOptions
 * singleton in SimpleIoC, after the program's own registrations so that this one takes their
 * place. Only Count, Keys, Valid, Contains, Option and the measurement system answer. Every other
 * lookup throws NotSupportedException, so a test that reaches them fails instead of getting a
 * made-up value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using MelnoZa.Common;
using Velbebex;

namespace CylinderBalance.Tests
{
    /// <summary>
    /// The common options the host registers (019 CommonOptions), reduced to the key the plug-in
    /// writes when its options change: the engine's cylinder count.
    /// </summary>
    internal sealed class TestOptions : ICommonOptions
    {
        /// <summary>
        /// A minimal Option holding a fixed value, with no UI control to create or update.
        /// </summary>
        private sealed class ValueOption : Option
        {
            public ValueOption(string name, object value) : base(name) { Value = value; }
            public override object DefaultValue { get; set; }
            public override Control CreateControl() => null;
            public override void UpdateControl() { }
        }

        private readonly Dictionary<string, Option> options = new Dictionary<string, Option>
        {
            ["vehicle.engine.cylindercount"] = new ValueOption("vehicle.engine.cylindercount", 4),
        };

        /// <summary>
        /// Shared by every test in the process once Register has run.
        /// </summary>
        private static TestOptions current;

        public static void Register()
        {
            // Later calls do nothing, so the registration happens only once.
            if (current == null)
            {
                // The program's registrations first, so that this one replaces its ICommonOptions.
                MelnoZa.Bootstrap.RegisterTypes();
                current = new TestOptions();
                // The factory hands back the same instance on every resolve.
                SimpleIoC.RegisterSingleton<ICommonOptions>((ioc, overloads) => current);
            }
        }

        public bool Valid { get; set; } = true;
        public int Count => options.Count;
        public IEnumerable<string> Keys => options.Keys;
        /// <summary>
        /// Always Metric.
        /// </summary>
        public MeasurementSystems MeasurementSystemValue => MeasurementSystems.Metric;
        /// <summary>
        /// An unknown key throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        public Option Option(string key) => options[key];
        public bool Contains(string optionName) => options.ContainsKey(optionName);
        public T GetOptionValueOrDefaultValue<T>(string key, T defaultValue) => throw new NotSupportedException();
        public object GetOptionValueOrDefaultValue(string key, object defaultValue) => throw new NotSupportedException();
        public void ResetAllOptionsToDefaultValues() => throw new NotSupportedException();
        public bool TryGetOption<T>(string key, out T option) where T : Option => throw new NotSupportedException();
        public bool TryGetOption(string key, out Option option) => throw new NotSupportedException();
        public bool TryGetOptionValue<T>(string key, out T value) => throw new NotSupportedException();
        public bool TryGetOptionValue(string key, out object value) => throw new NotSupportedException();
    }
}
