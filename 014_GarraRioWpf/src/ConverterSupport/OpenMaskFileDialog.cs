/*
 * Open dialog for mask templates: mask-template options follow the base setup, then the start
 * folder comes straight from the view model.
 */
namespace ConverterSupport
{
    internal sealed class OpenMaskFileDialog : OpenFileDialogBase
    {
        public OpenMaskFileDialog(Velbebex.ViewModels.Dialogs.File.OpenMaskFileDialogViewModel viewModel) : base(viewModel)
        {
            Velbebex.GarraRio.Gui.FileDialogs.SetOpenMasksTemplateOptions(this);
            this.Dialog.InitialDirectory = viewModel.InitialDirectory;
        }
    }
}
