using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SaveFileProcess
{
    /// <summary>
    /// The save lightbox's part that shows a picture of the scope's view (drawn by the view, handed in) beside
    /// the user's notes.
    /// </summary>
    public sealed partial class TestAndMeasurementDialogComponentViewModel : ViewModelBase
    {
        private string _notes;

        public TestAndMeasurementDialogComponentViewModel(IImage image)
        {
            Image = image;
        }

        public IImage Image { get; }

        public string Notes
        {
            get => _notes;
            set => SetProperty(ref _notes, value);
        }
    }
}
