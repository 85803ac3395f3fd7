using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio.ReferenceWaveforms;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// A reference waveform in the panel's list, and its properties: its name, whether it is shown, and the
    /// scale, offset and delay it is shown with.
    /// </summary>
    public sealed partial class ReferenceWaveformViewModel : ViewModelBase
    {
        internal ReferenceWaveformViewModel(ReferenceWaveformAddSectionViewModel owner, ReferenceWaveform reference)
        {
            Reference = reference;
            RemoveCommand = new RelayCommand(() => owner.Remove(this));
            PropertyChanged += (sender, e) => owner.OnChanged();
        }

        public ReferenceWaveform Reference { get; }

        public string Name
        {
            get => Reference.Name;
            set => Change(() => Reference.Name = value);
        }

        /// <summary>The channel it was copied from.</summary>
        public string Source => Reference.Source;

        public bool Visible
        {
            get => Reference.Visible;
            set => Change(() => Reference.Visible = value);
        }

        public double Scale
        {
            get => Reference.Scale;
            set => Change(() => Reference.Scale = value);
        }

        public double Offset
        {
            get => Reference.Offset;
            set => Change(() => Reference.Offset = value);
        }

        /// <summary>In seconds.</summary>
        public double Delay
        {
            get => Reference.Delay;
            set => Change(() => Reference.Delay = value);
        }

        public ICommand RemoveCommand { get; }

        /// <summary>Changes the reference and tells the views.</summary>
        private void Change(Action change, [CallerMemberName] string propertyName = null)
        {
            change();
            RaisePropertyChanged(propertyName);
        }
    }

    /// <summary>
    /// A button of the add section: copies a channel of the capture's latest buffer as a reference waveform.
    /// </summary>
    public sealed partial class ReferenceWaveformDataSourceViewModel : ViewModelBase
    {
        internal ReferenceWaveformDataSourceViewModel(ReferenceWaveformAddSectionViewModel owner, string channel)
        {
            Channel = channel;
            AddCommand = new RelayCommand(() => owner.Add(channel), () => owner.CanAdd(channel));
        }

        public string Channel { get; }

        public ICommand AddCommand { get; }
    }

    /// <summary>
    /// The reference waveforms' entry in the properties sheet.
    /// </summary>
    public sealed partial class ReferenceWaveformGroupViewModel : PanelGroupViewModelBase
    {
        internal ReferenceWaveformGroupViewModel(ICommand showPanel)
            : base(showPanel)
        {
        }

        public override string TitleResourceId => "ReferenceWaveforms_Title";
    }
}
