using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.Measurements;
using Velbebex.Measurements.ExtensionMethods;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// A measurement the user can add, in the list of a group (MeasurementsControlView); adding puts it on the
    /// channel the measurements add to.
    /// </summary>
    public sealed partial class MeasurementAddViewModel : ViewModelBase
    {
        internal MeasurementAddViewModel(MeasurementsViewModel owner, MeasurementType type, bool isBasic)
        {
            Type = type;
            IsBasic = isBasic;
            AddMeasurementCommand = new RelayCommand(() => owner.Add(type));
        }

        public MeasurementType Type { get; }

        public string NameResourceId => Type.ToNameResourceId();

        /// <summary>The measurement's name, as its button shows it.</summary>
        public string Name => Velbebex.MVVM.Resources.Localizer.Text(NameResourceId);

        /// <summary>Whether it is among the basic measurements, shown first.</summary>
        public bool IsBasic { get; }

        public ICommand AddMeasurementCommand { get; }
    }

    /// <summary>
    /// A group of measurements the user can add (time or amplitude).
    /// </summary>
    public sealed partial class MeasurementGroupViewModel : ViewModelBase
    {
        internal MeasurementGroupViewModel(string groupNameResourceId, IEnumerable<MeasurementAddViewModel> measurements)
        {
            GroupNameResourceId = groupNameResourceId;
            Measurements.AddRange(measurements);
        }

        public string GroupNameResourceId { get; }

        /// <summary>The group's name, as its view shows it.</summary>
        public string GroupName => Velbebex.MVVM.Resources.Localizer.Text(GroupNameResourceId);

        /// <summary>The measurements of the group, as MeasurementsControlView lists them.</summary>
        public EventSourceCollection<MeasurementAddViewModel> Measurements { get; } = new EventSourceCollection<MeasurementAddViewModel>();

        /// <summary>Whether the group holds basic measurements.</summary>
        public bool HasBasic => Measurements.Any(measurement => measurement.IsBasic);
    }
}
