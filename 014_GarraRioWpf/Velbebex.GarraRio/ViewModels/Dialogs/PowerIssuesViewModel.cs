using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;
using NorleFen.DalDefinitions.Probes;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Tells the user how the unit is powered; the user acknowledges it and the dialog ends.
    /// </summary>
    public sealed partial class PowerIssuesViewModel : ViewModelBase
    {
        public PowerIssuesViewModel(ProbePowerState powerState)
        {
            PowerState = powerState;
            Acknowledge = new RelayCommand(() =>
            {
                Acknowledged = true;
                Dispose();
            });
        }

        /// <summary>
        /// Connected when the unit has its own supply; otherwise it runs on what the port gives.
        /// </summary>
        public ProbePowerState PowerState { get; }

        public bool Acknowledged { get; private set; }

        public ICommand Acknowledge { get; }
    }
}
