/*
 * Open dialog for serial-decoding templates, applying those options after the base setup and
 * setting the wrapped dialog's start folder from the view model.
 */
namespace ConverterSupport
{
    internal sealed class OpenTemplateFileDialog : OpenFileDialogBase
    {
        public OpenTemplateFileDialog(Velbebex.ViewModels.Dialogs.File.OpenTemplateFileDialogViewModel viewModel) : base(viewModel)
        {
            Velbebex.GarraRio.Gui.FileDialogs.SetOpenSerialDecodingTemplateOptions(this);
            this.Dialog.InitialDirectory = viewModel.InitialDirectory;
        }
    }
}
