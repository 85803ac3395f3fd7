using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.SerialDecoding.Wizard;

namespace Velbebex.ViewModels.MainWindow
{
    public sealed partial class MainWindowViewModel
    {
        /// <summary>The serial-decoding panel: the wizard and the tables of the decoders set up.</summary>
        public SerialDecodingWizardViewModel SerialDecoding => VelbebexIoC.Default.Resolve<SerialDecodingWizardViewModel>();
    }
}
