using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.Masks;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>
    /// A mask applied to a channel, as its lozenge and its options show it: its name, channel, whether it is on,
    /// and the count of waveforms tested against it and of those that failed it.
    /// </summary>
    public sealed partial class MaskViewModel : ViewModelBase
    {
        private bool _enabled = true;
        private int _waveformCount;
        private int _failureCount;

        internal MaskViewModel(MasksViewModel owner, Mask mask)
        {
            Mask = mask;
            RemoveCommand = new RelayCommand(() => owner.Remove(this));
            EditCommand = new RelayCommand(() => owner.Selected = this);
        }

        public Mask Mask { get; }

        public string Name
        {
            get => Mask.Name;
            set => Change(() => Mask.Name = value);
        }

        /// <summary>The channel the mask is applied to.</summary>
        public string Channel
        {
            get => Mask.Channel;
            set => Change(() => Mask.Channel = value);
        }

        /// <summary>Whether the captures are tested against the mask.</summary>
        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        /// <summary>The waveforms tested against the mask.</summary>
        public int WaveformCount
        {
            get => _waveformCount;
            private set => SetProperty(ref _waveformCount, value);
        }

        /// <summary>The waveforms that failed the mask.</summary>
        public int FailureCount
        {
            get => _failureCount;
            private set => SetProperty(ref _failureCount, value);
        }

        public ICommand RemoveCommand { get; }

        /// <summary>Shows the mask in the editor's graph.</summary>
        public ICommand EditCommand { get; }

        /// <summary>Tests a waveform against the mask, and counts it; true when it fails.</summary>
        internal bool Test(WaveformBuffer buffer)
        {
            WaveformCount++;
            if (!Mask.Fails(buffer))
                return false;
            FailureCount++;
            return true;
        }

        /// <summary>Changes the mask and tells the views.</summary>
        private void Change(Action change, [CallerMemberName] string propertyName = null)
        {
            change();
            RaisePropertyChanged(propertyName);
        }

        internal void ResetCounts()
        {
            WaveformCount = 0;
            FailureCount = 0;
        }
    }

    /// <summary>
    /// The masks' entry in the properties sheet, with each mask's lozenge.
    /// </summary>
    public sealed partial class MaskGroupViewModel : PanelGroupViewModelBase
    {
        internal MaskGroupViewModel(ObservableCollection<MaskViewModel> masks, ICommand showPanel)
            : base(showPanel)
        {
            Masks = masks;
        }

        public ObservableCollection<MaskViewModel> Masks { get; }

        public override string TitleResourceId => "Masks_Title";
    }
}
