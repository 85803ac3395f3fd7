/*
 * Holds five free-text strings describing a file and its producer, each exposed as a read/write
 * property over its own private field, with no validation or cross-field rules.
 */
namespace AtfxTools
{
    public class AtfxFileMetaData
    {
        private string _ExportedBy;
        private string _Exporter;
        private string _ExporterVersion;
        private string _ShortDescription;
        private string _LongDescription;

        /// <summary>
        /// Every argument is optional. A null argument is stored as an empty string, so all
        /// properties start non-null, although the setters accept null afterwards.
        /// </summary>
        public AtfxFileMetaData(string exportedBy = null, string exporter = null, string exporterVersion = null,
            string shortDescription = null, string longDescription = null)
        {
            ExportedBy = exportedBy ?? string.Empty;
            Exporter = exporter ?? string.Empty;
            ExporterVersion = exporterVersion ?? string.Empty;
            ShortDescription = shortDescription ?? string.Empty;
            LongDescription = longDescription ?? string.Empty;
        }

        public string ExportedBy
        {
            get { return _ExportedBy; }
            set { _ExportedBy = value; }
        }

        public string Exporter
        {
            get { return _Exporter; }
            set { _Exporter = value; }
        }

        public string ExporterVersion
        {
            get { return _ExporterVersion; }
            set { _ExporterVersion = value; }
        }

        public string ShortDescription
        {
            get { return _ShortDescription; }
            set { _ShortDescription = value; }
        }

        public string LongDescription
        {
            get { return _LongDescription; }
            set { _LongDescription = value; }
        }
    }
}
