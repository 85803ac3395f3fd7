using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Velbebex.GarraRio.ProtocolDecoderPlugins;
using Velbebex.GarraRio.Reactive.SerialDecoding;
using Velbebex.Helpers.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration
{
    /// <summary>
    /// The wizard's set-up of one decoder: the scope channel and threshold of each of the plug-in's inputs, and
    /// the advanced options: the baud rate, and what the plug-in offers among the bit order, the inversion, the
    /// bits of its packets and fields, the edges and levels of its conditions, and its own settings (from GetAdditionalSettings; a choice goes to
    /// UpdateAdditionalSetting too). Every choice goes into <see cref="Settings"/> as the decode engine's options.
    /// </summary>
    public sealed partial class SerialDecodingConfigurationViewModel : ViewModelBase
    {
        /// <summary>The most choices an option shows all at once; more are picked from a list.</summary>
        public const int ShortEnumMaximum = 8;

        /// <param name="plugin">The decoder's own plug-in.</param>
        /// <param name="dataSources">The scope channels the inputs can read.</param>
        /// <param name="settings">The settings to start from (an opened template); null for the plug-in's, with
        /// the inputs that must read a channel reading the scope's channels in turn.</param>
        public SerialDecodingConfigurationViewModel(IProtocolPlugin plugin, IEnumerable<string> dataSources, SerialDecoderSettings settings = null)
        {
            Plugin = plugin;
            Settings = settings ?? new SerialDecoderSettings();
            Settings.Protocol = plugin.Protocol;
            plugin.Initialize();

            var sources = dataSources.ToList();
            var channels = plugin.ChannelDetails.OrderBy(channel => channel.Key).ToList();
            if (settings == null)
            {
                for (int i = 0; i < channels.Count && i < sources.Count; i++)
                {
                    if (!channels[i].Value.IsOptional)
                        Settings.Sources[channels[i].Key] = sources[i];
                }
            }

            Inputs = new ObservableCollection<EdgeDecoderInputViewModel>(channels.Select(channel => new EdgeDecoderInputViewModel(channel.Key, channel.Value, sources, Settings)));
            AdvancedOptions = new ObservableCollection<AdvancedOptionItemViewModel>(CreateAdvancedOptions().Select(option => new AdvancedOptionItemViewModel(option)));
        }

        public IProtocolPlugin Plugin { get; }

        public SerialDecoderSettings Settings { get; }

        /// <summary>The decoder's name (the plug-in's protocol).</summary>
        public string Name => Plugin.Protocol;

        public ObservableCollection<EdgeDecoderInputViewModel> Inputs { get; }

        public ObservableCollection<AdvancedOptionItemViewModel> AdvancedOptions { get; }

        private IEnumerable<AdvancedOptionViewModelBase> CreateAdvancedOptions()
        {
            var baudRate = Plugin.BaudRate;
            if (baudRate != null && !float.IsNaN(baudRate.Speed))
                yield return new BaudRateAdvancedOptionViewModel(SerialDecodingLocalisations.GetString("SerialDecoding_BaudRate"), "baud", Settings, baudRate.Speed);

            var order = Plugin.BusBitOrder;
            if (!string.IsNullOrEmpty(order?.ShowInAdvancedSettings))
            {
                var choices = new[] { Choice(nameof(SerialBitOrder.MSB), "msb"), Choice(nameof(SerialBitOrder.LSB), "lsb") };
                yield return new ShortEnumAdvancedOptionViewModel(SerialDecodingLocalisations.GetString(order.ShowInAdvancedSettings), "order", Settings, choices,
                    order.BitOrder == SerialBitOrder.LSB ? "lsb" : "msb");
            }

            var invert = Plugin.InvertPacketBits;
            if (invert != null && invert.Invert && !string.IsNullOrEmpty(invert.ShowInAdvancedSettings))
                yield return new BoolAdvancedOptionViewModel(SerialDecodingLocalisations.GetString(invert.ShowInAdvancedSettings), "invert", Settings, false);

            var length = Plugin.PacketLength;
            if (!string.IsNullOrEmpty(length?.ShowInAdvancedSettings))
                yield return new IntegerAdvancedOptionViewModel(SerialDecodingLocalisations.GetString(length.ShowInAdvancedSettings), "bits", Settings, length.BitCount);

            var fields = Plugin.PacketTypes.SelectMany(Plugin.GetPacketFields).Where(field => !string.IsNullOrEmpty(field.ShowInAdvancedSettings));
            foreach (var field in fields.GroupBy(field => field.FieldName).Select(group => group.First()))
                yield return new IntegerAdvancedOptionViewModel(SerialDecodingLocalisations.GetString(field.ShowInAdvancedSettings), field.FieldName, Settings, field.BitCount == -1 ? 0 : Math.Abs(field.BitCount));

            // The start and end conditions only where the plug-in lets the user change them.
            var conditions = new[] { Plugin.BitValidConditions, Plugin.ShowStartCondition ? Plugin.PacketStartConditions : null, Plugin.ShowEndCondition ? Plugin.PacketEndConditions : null }
                .Where(set => set != null).SelectMany(set => set.Values)
                .Where(condition => !string.IsNullOrEmpty(condition.ShowInAdvancedSettings) && (condition.Value is SignalEdge || condition.Value is SignalLevel));
            foreach (var condition in conditions.GroupBy(condition => condition.ShowInAdvancedSettings).Select(group => group.First()))
            {
                // The names are written out: the edges and levels have other spellings, which ToString might give.
                var names = condition.Value is SignalEdge
                    ? new[] { nameof(SignalEdge.Rising), nameof(SignalEdge.Falling), nameof(SignalEdge.RisingOrFalling) }
                    : new[] { nameof(SignalLevel.High), nameof(SignalLevel.Low), nameof(SignalLevel.HighOrLow) };
                yield return new ShortEnumAdvancedOptionViewModel(SerialDecodingLocalisations.GetString(condition.ShowInAdvancedSettings), condition.ShowInAdvancedSettings, Settings,
                    names.Select(name => Choice(name, name)).ToList(), names.First(name => Enum.Parse(condition.Value.GetType(), name).Equals(condition.Value)));
            }

            foreach (var setting in Plugin.GetAdditionalSettings() ?? new Dictionary<string, IProtocolAdditionalSetting>())
            {
                string id = setting.Key;
                var choices = setting.Value.SettingValues.Select(value => Choice(value.Value, value.Key.ToString(CultureInfo.InvariantCulture))).ToList();
                string current = setting.Value.CurrentSetting.ToString(CultureInfo.InvariantCulture);
                void Chosen(string index) => Plugin.UpdateAdditionalSetting(id, int.Parse(index, CultureInfo.InvariantCulture));
                yield return choices.Count > ShortEnumMaximum
                    ? new LongEnumAdvancedOptionViewModel(setting.Value.ControlLabel, id, Settings, choices, current, Chosen)
                    : (AdvancedOptionViewModelBase)new ShortEnumAdvancedOptionViewModel(setting.Value.ControlLabel, id, Settings, choices, current, Chosen);
            }
        }

        private static KeyValuePair<string, string> Choice(string text, string value) => new KeyValuePair<string, string>(text, value);
    }
}
