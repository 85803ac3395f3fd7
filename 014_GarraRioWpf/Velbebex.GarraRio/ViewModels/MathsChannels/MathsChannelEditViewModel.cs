using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio.MathsChannels;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MathsChannels.FormulaEditor;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections;

namespace Velbebex.ViewModels.MathsChannels
{
    /// <summary>
    /// The maths channel editor, its tabs each checked: the details (name, unit), the formula (written, or built
    /// with the buttons) and the range. Finishing refuses a formula that does not compile, with Flee's message.
    /// </summary>
    public sealed partial class MathsChannelEditViewModel : ViewModelBase
    {
        private readonly MathsChannelsViewModel _owner;
        private readonly MathLibraryChannelViewModel _edited;
        private string _name;
        private string _unit = "V";
        private string _errorMessage;

        internal MathsChannelEditViewModel(MathsChannelsViewModel owner, MathLibraryChannelViewModel edited)
        {
            _owner = owner;
            _edited = edited;
            _name = edited?.Name ?? string.Empty;
            if (edited != null)
            {
                _unit = edited.Unit;
                Entry.Formula = edited.Formula;
                AutoRange = edited.AutoRange;
                RangeMinimum = edited.RangeMinimum;
                RangeMaximum = edited.RangeMaximum;
            }

            InsertSections = new InsertFormulaItemSectionsViewModel(Entry);
            FinishCommand = new RelayCommand(() => Finish());
            CancelCommand = new RelayCommand(() => _owner.Editor = null);
        }

        /// <summary>The formula a copy of a library channel starts with.</summary>
        internal string InitialFormula
        {
            set
            {
                Entry.Formula = value;
                if (_name.Length == 0)
                    _name = value;
            }
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value ?? string.Empty);
        }

        public string Unit
        {
            get => _unit;
            set => SetProperty(ref _unit, value ?? string.Empty);
        }

        public MathsFormulaEntryViewModel Entry { get; } = new MathsFormulaEntryViewModel();

        public InsertFormulaItemSectionsViewModel InsertSections { get; }

        public bool AutoRange { get; set; } = true;

        public double RangeMinimum { get; set; } = -5;

        public double RangeMaximum { get; set; } = 5;

        /// <summary>Why the channel was refused; null while it is not.</summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                if (SetProperty(ref _errorMessage, value))
                    RaisePropertyChanged(nameof(IsValid));
            }
        }

        public bool IsValid => ErrorMessage == null;

        /// <summary>Adds the channel (or replaces the one edited) and closes the editor, unless it is refused.</summary>
        public ICommand FinishCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>True when the channel was taken.</summary>
        public bool Finish()
        {
            if (Name.Trim().Length == 0)
            {
                ErrorMessage = Velbebex.MVVM.Resources.Localizer.Text("MathsChannels_NameRequired");
                return false;
            }

            if (!AutoRange && RangeMinimum >= RangeMaximum)
            {
                ErrorMessage = Velbebex.MVVM.Resources.Localizer.Text("MathsChannels_RangeInvalid");
                return false;
            }

            MathsChannel channel;
            try
            {
                channel = new MathsChannel(Name.Trim(), Entry.Formula, Unit);
            }
            catch (MathsFormulaException exception)
            {
                ErrorMessage = exception.Message;
                return false;
            }

            ErrorMessage = null;
            _owner.Apply(_edited, channel, this);
            return true;
        }
    }
}
