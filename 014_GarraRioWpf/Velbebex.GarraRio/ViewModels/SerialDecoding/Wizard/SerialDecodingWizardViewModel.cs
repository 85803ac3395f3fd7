using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using NorleFen.Table;
using Velbebex.GarraRio;
using Velbebex.GarraRio.ProtocolDecoderPlugins;
using Velbebex.GarraRio.Reactive.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration;
using Velbebex.ViewModels.SerialDecoding.Wizard.Decoders;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.SerialDecoding.Wizard
{
    /// <summary>
    /// The serial-decoding wizard: choose a decoder among the plug-ins found, set it up on the scope's channels that are on,
    /// and <see cref="Finish"/> to decode the scope's capture into a table of its packets. A set-up is saved as
    /// a template and opened again.
    /// </summary>
    public sealed partial class SerialDecodingWizardViewModel : ViewModelBase
    {
        private readonly ScopeModel _scope;
        private readonly ITableBackendStore _tables;
        private readonly MainViewportGridViewModel _display;
        private readonly RelayCommand _finish;
        private SerialDecodingConfigurationViewModel _configuration;

        /// <param name="tables">The tables' backends, which hand the decode tables to their views.</param>
        /// <param name="display">The scope display whose time rulers a table may decode between; null for none.</param>
        public SerialDecodingWizardViewModel(ScopeModel scope, IEnumerable<IProtocolPlugin> plugins, ITableBackendStore tables, MainViewportGridViewModel display = null)
        {
            _scope = scope;
            _tables = tables;
            _display = display;
            Decoders = new SerialDecodingDecodersViewModel(plugins);
            ShouldDispose(Decoders.AttachMethodUp(() => Decoders.SelectedDecoder, decoder => Configure(decoder, null)));
            _finish = new RelayCommand(() => AddDecoder(), () => Configuration != null);
            OpenTemplateFile = new RelayCommand(() => VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(
                new OpenTemplateFileDialogViewModel(paths => OpenTemplate(paths.Single()))));
        }

        public SerialDecodingDecodersViewModel Decoders { get; }

        /// <summary>The set-up of the decoder chosen; null until one is.</summary>
        public SerialDecodingConfigurationViewModel Configuration
        {
            get => _configuration;
            private set
            {
                SetProperty(ref _configuration, value);
                _finish.NotifyCanExecuteChanged();
            }
        }

        /// <summary>Adds the decoder set up, with its table, and starts the wizard again.</summary>
        public ICommand Finish => _finish;

        /// <summary>The tables of the decoders set up.</summary>
        public ObservableCollection<SerialDecodingTableViewModel> Tables { get; } = new ObservableCollection<SerialDecodingTableViewModel>();

        /// <summary>Saves the set-up as a template.</summary>
        public void SaveTemplate(string path)
        {
            Configuration.Settings.Save(path);
        }

        /// <summary>Asks for a template in the template dialog, and opens the one chosen.</summary>
        public ICommand OpenTemplateFile { get; }

        /// <summary>
        /// Opens a template: its decoder is chosen and set up as the template says.
        /// </summary>
        /// <exception cref="InvalidDataException">The file is no template, or no plug-in found decodes its protocol.</exception>
        public void OpenTemplate(string path)
        {
            var settings = SerialDecoderSettings.Open(path);
            var decoder = Decoders.Decoders.FirstOrDefault(choice => choice.Name == settings.Protocol)
                          ?? throw new InvalidDataException("No decoder plug-in found decodes " + settings.Protocol + ", which " + path + " sets up.");
            Decoders.SelectedDecoder = decoder;
            Configure(decoder, settings);
        }

        /// <summary>The names of the decoders set up, which an export action offers.</summary>
        public IEnumerable<string> DecoderNames => Tables.Select(table => table.Name);

        /// <summary>
        /// Writes the tables of the decoders named, as they are shown, to one file: for each, its name on a line of
        /// its own, then the table as comma-separated values, then an empty line.
        /// </summary>
        public void Export(IReadOnlyList<string> decoders, string path)
        {
            using (var writer = new StreamWriter(path, false, Encoding.UTF8))
            {
                foreach (var table in Tables.Where(table => decoders.Contains(table.Name)))
                {
                    writer.WriteLine(table.Name);
                    table.Export(writer);
                    writer.WriteLine();
                }
            }
        }

        /// <summary>Sets the decoder up with a plug-in of its own.</summary>
        private void Configure(SerialDecoderChoiceViewModel decoder, SerialDecoderSettings settings)
        {
            Configuration = decoder == null ? null
                : new SerialDecodingConfigurationViewModel((IProtocolPlugin)Activator.CreateInstance(decoder.Plugin.GetType()), _scope.Channels.Where(channel => channel.Enabled).Select(channel => channel.Name), settings);
        }

        private void AddDecoder()
        {
            Tables.Add(new SerialDecodingTableViewModel(_scope, new SerialDecoder(Configuration.Plugin, Configuration.Settings), _tables, _display));
            Decoders.SelectedDecoder = null;
        }
    }
}
