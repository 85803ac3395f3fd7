using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Measurements.Helpers;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// The measurements' grid (Graph's MeasurementMainGridView): every measurement's lozenge, in the style the
    /// user chose; the view asks here for the share of the viewport its lozenges need.
    /// </summary>
    public sealed partial class MeasurementMainGridViewModel : ViewModelBase
    {
        private ValueLozengeStyle _valueLozengeStyle = ValueLozengeStyle.Compact;
        private double _sizeRatio;

        /// <param name="resetStatistics">Starts every measurement's statistics again.</param>
        public MeasurementMainGridViewModel(Action resetStatistics)
        {
            SizeRatioChangeRequest = new RelayCommand<object>(ratio => SizeRatio = (double)ratio, ratio => ratio is double);
            SelectValueLozengeStyle = new RelayCommand<ValueLozengeStyle>(style => ValueLozengeStyle = style);
            ResetAllMeasurementStatistics = new RelayCommand(resetStatistics);
        }

        public ObservableCollection<MeasurementLozengeViewModel> AllLozenges { get; } = new ObservableCollection<MeasurementLozengeViewModel>();

        public ValueLozengeStyle ValueLozengeStyle
        {
            get => _valueLozengeStyle;
            set
            {
                if (!SetProperty(ref _valueLozengeStyle, value))
                    return;
                RaisePropertyChanged(nameof(IsCompact));
                RaisePropertyChanged(nameof(IsDetailed));
                RaisePropertyChanged(nameof(IsLarge));
            }
        }

        public bool IsCompact => ValueLozengeStyle == ValueLozengeStyle.Compact;

        public bool IsDetailed => ValueLozengeStyle == ValueLozengeStyle.Detailed;

        public bool IsLarge => ValueLozengeStyle == ValueLozengeStyle.Extended;

        /// <summary>
        /// The share of its viewport the grid asked for last (the lozenges' height over the list's), which the
        /// viewport follows.
        /// </summary>
        public double SizeRatio
        {
            get => _sizeRatio;
            private set => SetProperty(ref _sizeRatio, value);
        }

        /// <summary>Asks for a share of the viewport: the parameter is the ratio.</summary>
        public ICommand SizeRatioChangeRequest { get; }

        /// <summary>Sets the lozenges' style: the parameter is the <see cref="ValueLozengeStyle"/> (the grid's style buttons).</summary>
        public ICommand SelectValueLozengeStyle { get; }

        /// <summary>Starts every measurement's statistics again (the grid's reset button).</summary>
        public ICommand ResetAllMeasurementStatistics { get; }
    }
}
