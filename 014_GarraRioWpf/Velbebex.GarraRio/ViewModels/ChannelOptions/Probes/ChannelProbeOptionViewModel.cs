using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using NorleFen.Probes;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// The probe list of a channel's probes tab: the x1 input, the built-in probes and the custom probes,
    /// with the custom-probe editor. Choosing a probe puts it on the channel.
    /// </summary>
    public sealed partial class ChannelProbeOptionViewModel : ViewModelBase
    {
        private readonly ChannelOptionsViewModel _channel;

        internal ChannelProbeOptionViewModel(ChannelOptionsViewModel channel, ProbeLibrary library)
        {
            _channel = channel;
            Library = library;
            X1 = new X1ProbeParentButtonViewModel(this, library.X1);
            BuiltIn = new BuiltInOrIntelligentProbeParentButtonViewModel(this, library);
            Custom = new CustomProbeParentButtonViewModel(this, library);
            Buttons = new ObservableCollection<ViewModelBase> { X1, BuiltIn, Custom };
            ManageProbes = new ManageProbesViewModel(this, library);
            MarkSelected();
        }

        internal ProbeLibrary Library { get; }

        /// <summary>The buttons of the list, in order: the x1 input, the built-in probes, the custom probes.</summary>
        public ObservableCollection<ViewModelBase> Buttons { get; }

        public X1ProbeParentButtonViewModel X1 { get; }

        public BuiltInOrIntelligentProbeParentButtonViewModel BuiltIn { get; }

        public CustomProbeParentButtonViewModel Custom { get; }

        /// <summary>The editor of custom probes.</summary>
        public ManageProbesViewModel ManageProbes { get; }

        /// <summary>The probe on the channel.</summary>
        public ProbeDefinition Probe
        {
            get => _channel.Settings.Probe;
            set
            {
                if (value == null || value == _channel.Settings.Probe)
                    return;
                _channel.Settings.Probe = value;
                _channel.OnProbeChanged();
                MarkSelected();
                RaisePropertyChanged();
            }
        }

        internal void MarkSelected()
        {
            X1.IsSelected = Probe == X1.Probe;
            foreach (var child in BuiltIn.Children.Concat(Custom.Children))
                child.IsSelected = child.Probe == Probe;
            BuiltIn.IsSelected = BuiltIn.Children.Any(child => child.IsSelected);
            Custom.IsSelected = Custom.Children.Any(child => child.IsSelected);
        }
    }

    /// <summary>A probe in a group of the list.</summary>
    public sealed partial class ProbeChildButtonViewModel : ViewModelBase
    {
        private bool _isSelected;

        internal ProbeChildButtonViewModel(ChannelProbeOptionViewModel list, ProbeDefinition probe)
        {
            Probe = probe;
            Select = new RelayCommand(() => list.Probe = probe);
            Edit = new RelayCommand(() => list.ManageProbes.Open(probe), () => probe.Group == ProbeGroup.Custom);
        }

        public ProbeDefinition Probe { get; }

        public string Name => Probe.Name;

        public bool IsSelected
        {
            get => _isSelected;
            internal set => SetProperty(ref _isSelected, value);
        }

        /// <summary>Puts the probe on the channel.</summary>
        public ICommand Select { get; }

        /// <summary>Opens a custom probe in the editor.</summary>
        public ICommand Edit { get; }
    }

    /// <summary>The scope's input without a probe.</summary>
    public sealed partial class X1ProbeParentButtonViewModel : ViewModelBase
    {
        private bool _isSelected;

        internal X1ProbeParentButtonViewModel(ChannelProbeOptionViewModel list, ProbeDefinition probe)
        {
            Probe = probe;
            Select = new RelayCommand(() => list.Probe = probe);
        }

        public ProbeDefinition Probe { get; }

        public string Name => Probe.Name;

        public bool IsSelected
        {
            get => _isSelected;
            internal set => SetProperty(ref _isSelected, value);
        }

        public ICommand Select { get; }
    }

    /// <summary>
    /// The button of an intelligent x1 probe that the device reports on a channel. The ps4000a reports no
    /// intelligent probes, so the list makes none.
    /// </summary>
    public sealed partial class IntelligentX1ProbeParentButtonViewModel : ViewModelBase
    {
    }

    /// <summary>A group of the list, which opens to show its probes; it is selected when one of them is on the channel.</summary>
    public abstract partial class ProbeGroupButtonViewModel : ViewModelBase
    {
        private bool _isSelected;
        private bool _isExpanded;

        protected ProbeGroupButtonViewModel()
        {
            Expand = new RelayCommand(() => IsExpanded = !IsExpanded);
        }

        public ObservableCollection<ProbeChildButtonViewModel> Children { get; } = new ObservableCollection<ProbeChildButtonViewModel>();

        /// <summary>True when one of the group's probes is on the channel.</summary>
        public bool IsSelected
        {
            get => _isSelected;
            internal set => SetProperty(ref _isSelected, value);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public ICommand Expand { get; }
    }

    /// <summary>The group of the built-in probes.</summary>
    public sealed partial class BuiltInOrIntelligentProbeParentButtonViewModel : ProbeGroupButtonViewModel
    {
        internal BuiltInOrIntelligentProbeParentButtonViewModel(ChannelProbeOptionViewModel list, ProbeLibrary library)
        {
            foreach (var probe in library.BuiltIn)
                Children.Add(new ProbeChildButtonViewModel(list, probe));
        }
    }

    /// <summary>
    /// The group of the custom probes: it follows the probe library's custom probes, and makes new ones in
    /// the editor.
    /// </summary>
    public sealed partial class CustomProbeParentButtonViewModel : ProbeGroupButtonViewModel
    {
        private readonly ChannelProbeOptionViewModel _list;
        private readonly ProbeLibrary _library;

        internal CustomProbeParentButtonViewModel(ChannelProbeOptionViewModel list, ProbeLibrary library)
        {
            _list = list;
            _library = library;
            NewProbe = new RelayCommand(() => list.ManageProbes.Open(null));
            NotifyCollectionChangedEventHandler onChanged = (sender, e) => Rebuild();
            ((INotifyCollectionChanged)library.Custom).CollectionChanged += onChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => ((INotifyCollectionChanged)library.Custom).CollectionChanged -= onChanged));
            Rebuild();
        }

        /// <summary>Opens the editor on a new custom probe.</summary>
        public ICommand NewProbe { get; }

        private void Rebuild()
        {
            Children.Clear();
            foreach (var probe in _library.Custom)
                Children.Add(new ProbeChildButtonViewModel(_list, probe));
            if (_list.Custom != null)
                _list.MarkSelected();
        }
    }
}
