using System.Collections.Generic;
using System.Linq;
using NorleFen.UI;
using Velbebex.Common.Types.File;
using Velbebex.Helpers.Files;
using Velbebex.Helpers.Files.CSV;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.GarraRio.Gui
{
    /// <summary>
    /// The options GarraRio's open and save dialogs share. A filter is a dialog filter ("Name (*.ext)|*.ext"),
    /// or the key of one among the dialogs' strings ("any_file_filter").
    /// </summary>
    public static class FileDialogs
    {
        public static void SetCommonOptions(IFileDialog dialog, string title = null)
        {
            dialog.AddExtension = true;
            dialog.CheckPathExists = true;
            dialog.DereferenceLinks = true;
            dialog.RestoreDirectory = true;
            dialog.ValidateNames = true;
            if (title != null)
                dialog.Title = title;
        }

        /// <param name="filter">The filter; null for GarraRio's captures and setups.</param>
        public static void SetOpenOptions(IFileDialog dialog, string filter)
        {
            dialog.CheckFileExists = true;
            dialog.Filter = filter == null ? TypeFilter(GarraRioFileType.Pssx, GarraRioFileType.Pssettings) : FilterText(filter);
        }

        /// <summary>
        /// Offers a capture (.pssx) first, then what <paramref name="filters"/> adds: decoder data as CSV, any file.
        /// </summary>
        public static void SetSaveOptions(IFileDialog dialog, SaveFilters filters, string initialDirectory = null)
        {
            var parts = new List<string> { TypeFilter(GarraRioFileType.Pssx) };
            if ((filters & SaveFilters.DecoderData) != 0)
                parts.Add(TypeFilter(GarraRioFileType.Csv));
            if ((filters & SaveFilters.AnyFilesFilter) != 0)
                parts.Add(FilterText("any_file_filter"));
            dialog.Filter = string.Join("|", parts);
            dialog.DefaultExt = FileExtensions.GetFileExtension(GarraRioFileType.Pssx);
            if (initialDirectory != null)
                dialog.InitialDirectory = initialDirectory;
        }

        public static void SetOpenMasksTemplateOptions(IFileDialog dialog)
        {
            SetOpenOptions(dialog, "masks_filter");
        }

        public static void SetOpenSerialDecodingTemplateOptions(IFileDialog dialog)
        {
            SetOpenOptions(dialog, "serial_decoding_templates_filter");
        }

        /// <summary>
        /// "Name (*.ext)|*.ext" for each type, the name from the dialogs' strings as the folder dialog takes it.
        /// </summary>
        private static string TypeFilter(params GarraRioFileType[] types)
        {
            var localizer = VelbebexIoC.Default.Resolve<Localizer>("Dialogs");
            return string.Join("|", types.Select(type =>
            {
                var pattern = "*" + FileExtensions.GetFileExtension(type);
                return localizer.GetString("GarraRioFileType." + type) + " (" + pattern + ")|" + pattern;
            }));
        }

        private static string FilterText(string filter)
        {
            return filter.Contains("|") ? filter : VelbebexIoC.Default.Resolve<Localizer>("Dialogs").GetString(filter);
        }
    }
}
