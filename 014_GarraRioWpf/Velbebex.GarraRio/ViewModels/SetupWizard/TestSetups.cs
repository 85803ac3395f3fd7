using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Velbebex.Common.Types.SetupWizard;
using Velbebex.Devices;
using Velbebex.GarraRio;
using Velbebex.ViewModels.Dialogs.ChannelSetup;

namespace Velbebex.ViewModels.SetupWizard
{
    /// <summary>
    /// The channel labels and the guided tests' setups, read from the program's Tests.xml.
    /// </summary>
    public static partial class TestSetups
    {
        private static readonly Lazy<XElement> Setups = new Lazy<XElement>(() =>
        {
            using (var stream = typeof(TestSetups).Assembly.GetManifestResourceStream("Velbebex.ViewModels.SetupWizard.Tests.xml"))
            {
                return XElement.Load(stream);
            }
        });

        /// <summary>
        /// The labels a channel can be set up by, by name.
        /// </summary>
        public static IReadOnlyDictionary<string, ChannelLabel> Labels => Setups.Value.Element("labels").Elements("label")
            .Select(label => new ChannelLabel(label))
            .ToDictionary(label => label.Name);

        /// <summary>
        /// The setup of each guided test.
        /// </summary>
        public static IReadOnlyList<TestSetup> Tests
        {
            get
            {
                var labels = Labels;
                return Setups.Value.Element("tests").Elements("test").Select(test => new TestSetup(test, labels)).ToList();
            }
        }
    }

    /// <summary>
    /// How a channel is set up for one kind of signal.
    /// </summary>
    public sealed class ChannelLabel
    {
        internal ChannelLabel(XElement label)
        {
            Name = (string)label.Attribute("name");
            ProbeName = (string)label.Attribute("probe");
            ProbeScaling = double.Parse((string)label.Attribute("scaling"), CultureInfo.InvariantCulture);
            ProbeUnit = (string)label.Attribute("unit");
            Range = double.Parse((string)label.Attribute("range"), CultureInfo.InvariantCulture);
            Coupling = (ChannelCouplings)Enum.Parse(typeof(ChannelCouplings), (string)label.Attribute("coupling") ?? "DC");
        }

        /// <summary>
        /// The label's name; also the key of its text among the program's texts.
        /// </summary>
        public string Name { get; }

        public string ProbeName { get; }

        public double ProbeScaling { get; }

        public string ProbeUnit { get; }

        public double Range { get; }

        public ChannelCouplings Coupling { get; }

        /// <summary>
        /// The setup of channel <paramref name="channelName"/> for the label's signal.
        /// </summary>
        public ChannelItemViewModel ToChannelItem(string channelName)
        {
            return new ChannelItemViewModel(channelName, true, Range, ProbeName, ProbeScaling, ProbeUnit, Coupling);
        }
    }

    /// <summary>
    /// A guided test's setup: the label on each channel it uses (the others are off), the timebase and the
    /// trigger.
    /// </summary>
    public sealed class TestSetup
    {
        internal TestSetup(XElement test, IReadOnlyDictionary<string, ChannelLabel> labels)
        {
            Type = (TestType)Enum.Parse(typeof(TestType), (string)test.Attribute("type"));
            SampleRate = double.Parse((string)test.Attribute("sampleRate"), CultureInfo.InvariantCulture);
            SampleCount = int.Parse((string)test.Attribute("sampleCount"), CultureInfo.InvariantCulture);
            TriggerSource = (string)test.Attribute("triggerSource");
            TriggerLevel = double.Parse((string)test.Attribute("triggerLevel"), CultureInfo.InvariantCulture);
            Labels = test.Elements("channel").ToDictionary(channel => (string)channel.Attribute("name"), channel => labels[(string)channel.Attribute("label")]);
        }

        public TestType Type { get; }

        public double SampleRate { get; }

        public int SampleCount { get; }

        /// <summary>
        /// The channel that triggers; empty for none.
        /// </summary>
        public string TriggerSource { get; }

        public double TriggerLevel { get; }

        /// <summary>
        /// The label on each channel the test uses, by channel name.
        /// </summary>
        public IReadOnlyDictionary<string, ChannelLabel> Labels { get; }

        /// <summary>
        /// The setup of every channel of <paramref name="model"/>: the test's label on those it uses, off the others.
        /// </summary>
        public IReadOnlyList<ChannelItemViewModel> ChannelItems(ScopeModel model)
        {
            return model.Channels
                .Select(channel => Labels.TryGetValue(channel.Name, out ChannelLabel label)
                    ? label.ToChannelItem(channel.Name)
                    : new ChannelItemViewModel(channel.Name, false, channel.Range, channel.ProbeName, channel.ProbeScaling, channel.ProbeUnit, channel.Coupling))
                .ToList();
        }

        /// <summary>
        /// Sets the timebase and trigger of <paramref name="model"/> for the test.
        /// </summary>
        public void ApplyTimebaseAndTrigger(ScopeModel model)
        {
            model.Timebase.SampleRate = SampleRate;
            model.Timebase.SampleCount = SampleCount;
            model.Trigger.Source = string.IsNullOrEmpty(TriggerSource) ? null : TriggerSource;
            model.Trigger.Level = TriggerLevel;
        }
    }
}
