/*
 * Immutable description and extension of one export file type. FileExportSupport writes the
 * extension after "*." in a save dialog filter, so it is given without a leading dot.
 */
namespace MelnoZa.Common
{
    public class FileExportFormat
    {
        private readonly string _fileFormatDescription;
        private readonly string _fileFormatExtension;

        public FileExportFormat(string fileFormatDescription, string fileFormatExtension)
        {
            _fileFormatDescription = fileFormatDescription;
            _fileFormatExtension = fileFormatExtension;
        }

        public string FileFormatDescription
        {
            get { return _fileFormatDescription; }
        }

        public string FileFormatExtension
        {
            get { return _fileFormatExtension; }
        }
    }
}
