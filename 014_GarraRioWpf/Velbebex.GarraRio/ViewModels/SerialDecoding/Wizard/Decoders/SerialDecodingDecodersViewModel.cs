/*
 * Lists the serial decoders to choose from, one for each protocol plug-in it is given, sorted by
 * protocol name. The list tracks a single selection. Each choice reads its selected state back
 * from the list rather than storing it, so every choice must be told to refresh whenever the
 * selection moves.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio.ProtocolDecoderPlugins;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Decoders
{
    /// <summary>
    /// The decoders to choose from: one a decoder plug-in found, by name.
    /// </summary>
    public sealed partial class SerialDecodingDecodersViewModel : ViewModelBase
    {
        private SerialDecoderChoiceViewModel _selectedDecoder;

        public SerialDecodingDecodersViewModel(IEnumerable<IProtocolPlugin> plugins)
        {
            // The plug-ins are read once, here; the list never changes afterwards. OrderBy is
            // stable, so two plug-ins with the same Protocol keep the order they were given in.
            Decoders = new ObservableCollection<SerialDecoderChoiceViewModel>(plugins.OrderBy(plugin => plugin.Protocol).Select(plugin => new SerialDecoderChoiceViewModel(this, plugin)));
        }

        public ObservableCollection<SerialDecoderChoiceViewModel> Decoders { get; }

        /// <summary>The decoder chosen; null until one is.</summary>
        public SerialDecoderChoiceViewModel SelectedDecoder
        {
            get => _selectedDecoder;
            set
            {
                // SetProperty returns false when the value is unchanged, so choosing the current
                // decoder again, or null twice, refreshes nothing.
                if (!SetProperty(ref _selectedDecoder, value))
                    return;
                // Every choice is invalidated, not just the old and new ones, because each one
                // computes IsSelected from SelectedDecoder.
                foreach (var decoder in Decoders)
                    decoder.Invalidate();
            }
        }
    }

    /// <summary>
    /// One decoder in the list: its name (the plug-in's protocol) and the plug-in.
    /// </summary>
    public sealed partial class SerialDecoderChoiceViewModel : ViewModelBase
    {
        private readonly SerialDecodingDecodersViewModel _decoders;

        public SerialDecoderChoiceViewModel(SerialDecodingDecodersViewModel decoders, IProtocolPlugin plugin)
        {
            _decoders = decoders;
            Plugin = plugin;
            // The command only sets the list's selection; the list's setter does the refresh.
            Choose = new RelayCommand(() => _decoders.SelectedDecoder = this);
        }

        public IProtocolPlugin Plugin { get; }

        public string Name => Plugin.Protocol;

        /// <summary>
        /// The result is true for at most one choice at a time, and false for all of them while
        /// nothing is selected.
        /// </summary>
        public bool IsSelected => _decoders.SelectedDecoder == this;

        public ICommand Choose { get; }
    }
}
