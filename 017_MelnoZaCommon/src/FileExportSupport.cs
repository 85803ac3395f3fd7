using System.Collections.Generic;
using System.Text;

namespace MelnoZa.Common
{
    /// <summary>
    /// Base class with no formats, so ExportSupported is false and Export does nothing until a
    /// derived class fills SupportedExportFormats.
    /// </summary>
    public class FileExportSupport
    {
        #region FIELDS

        private List<FileExportFormat> _supportedExportFormats = new List<FileExportFormat>();

        #endregion

        #region PROPERTIES

        public bool ExportSupported { get { return (SupportedExportFormats.Count > 0); } }

        protected List<FileExportFormat> SupportedExportFormats { get => _supportedExportFormats; set => _supportedExportFormats = value; }

        #endregion

        #region IMPLEMENTATION

        #region Public/Internal methods (for use by all other classes)

        public virtual void Export(string filename, FileExportFormat fileExportFormat, bool runningAsCommandLineApplication)
        {
        }

        /// <summary>
        /// Gets filter to be used in a SaveFileDialog so that user can select a filename and file type.
        /// </summary>
        public string GetSaveDialogFilter()
        {
            StringBuilder stringBuilder = new StringBuilder();

            // With no formats this is -1, so the loop is skipped and the filter is empty.
            int safeCount = SupportedExportFormats.Count - 1;

            for (int i = 0; i <= safeCount; ++i)
            {
                FileExportFormat fileExportFormat = SupportedExportFormats[i];

                stringBuilder.Append(fileExportFormat.FileFormatDescription);
                stringBuilder.Append("|*.");
                stringBuilder.Append(fileExportFormat.FileFormatExtension);

                // The separator goes only between entries. For example, two formats give
                // "CSV|*.csv|Text|*.txt" with no trailing bar.
                if (safeCount != i)
                {
                    stringBuilder.Append('|');
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Gets formats so that some code can iterate through export formats and 
        /// export without us needing to know about the underlying data.
        /// </summary>
        public FileExportFormat[] GetFileExportFormats()
        {
            // Returns a copy, so callers cannot change the list of supported formats.
            return SupportedExportFormats.ToArray();
        }

        #endregion

        #endregion
    }
}
