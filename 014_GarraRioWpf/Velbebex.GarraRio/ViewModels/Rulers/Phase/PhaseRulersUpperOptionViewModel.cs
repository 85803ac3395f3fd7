using Velbebex.Common;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;
using IRange = Velbebex.Common.Types.Engineering.IRange<Velbebex.Common.Types.Engineering.EngineeringNumber>;

namespace Velbebex.ViewModels.Rulers.Phase.RulersOptions
{
    /// <summary>
    /// The phase rulers' upper option: the degrees one cycle between the phase rulers stands for (360, or 720
    /// for a four-stroke engine's cycle ...).
    /// </summary>
    public sealed partial class PhaseRulersUpperOptionViewModel : ViewModelBase
    {
        private static readonly EngineeringUnit Degrees = new EngineeringUnit("\u00B0", "Degrees", false);

        private readonly RulersViewModel _rulers;

        internal PhaseRulersUpperOptionViewModel(RulersViewModel rulers)
        {
            _rulers = rulers;
            rulers.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(RulersViewModel.PhaseCycle))
                    RaisePropertyChanged(nameof(Upper));
            };
        }

        /// <summary>The degrees of one cycle; a value outside <see cref="Range"/> is not taken.</summary>
        public EngineeringNumber Upper
        {
            get => new EngineeringNumber((float)_rulers.PhaseCycle, Degrees);
            set
            {
                if (value != null && value.Value >= Range.Min.Value && value.Value <= Range.Max.Value)
                    _rulers.PhaseCycle = value.Value;
            }
        }

        public IRange Range { get; } = new Range<EngineeringNumber>(new EngineeringNumber(1, Degrees), new EngineeringNumber(36000, Degrees));
    }
}
