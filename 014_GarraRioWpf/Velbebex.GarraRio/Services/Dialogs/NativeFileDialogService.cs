using Velbebex.Helpers.Files;
using Velbebex.Helpers.Files.CSV;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.Services.Dialogs
{
    /// <summary>
    /// Asks the user, in the platform's own dialog, where to save a file and as which type.
    /// </summary>
    public interface INativeFileDialogService
    {
        /// <summary>
        /// Shows the dialog with a filter for each of <paramref name="typesCollection"/>, <paramref name="fileType"/>
        /// chosen; Done when the user chose a file.
        /// </summary>
        Result ShowNativeSaveDialog(string filename, string initialDirectory, GarraRioFileType[] typesCollection, GarraRioFileType fileType);

        /// <summary>The file the user chose.</summary>
        string Filename { get; }

        /// <summary>The type of the filter the user chose.</summary>
        GarraRioFileType FileType { get; }
    }

    /// <summary>
    /// The native file dialog service without the platform: the dialog is shown by a derived class.
    /// </summary>
    public abstract class NativeFileDialogServiceBase : INativeFileDialogService
    {
        public string Filename { get; protected set; }

        public GarraRioFileType FileType { get; protected set; }

        /// <inheritdoc />
        public Result ShowNativeSaveDialog(string filename, string initialDirectory, GarraRioFileType[] typesCollection, GarraRioFileType fileType)
        {
            return PlatformSpecificShowNativeSaveDialog(filename, initialDirectory, typesCollection, fileType);
        }

        protected abstract Result PlatformSpecificShowNativeSaveDialog(string filename, string initialDirectory, GarraRioFileType[] typesCollection, GarraRioFileType fileType);

        /// <summary>
        /// The dialog filter of <paramref name="type"/>, "Name (*.ext)|*.ext"; a type without an extension
        /// gives <paramref name="allFilesText"/> for any file.
        /// </summary>
        protected string CreateFilterString(GarraRioFileType type, string allFilesText)
        {
            var extension = FileExtensions.GetFileExtension(type);
            if (extension.Length == 0)
                return allFilesText + " (*.*)|*.*";
            var name = VelbebexIoC.Default.Resolve<Localizer>("Dialogs").GetString("GarraRioFileType." + type);
            return name + " (*" + extension + ")|*" + extension;
        }
    }
}
