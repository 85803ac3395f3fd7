using System.Linq;
using System.Text;
using System.Xml;
using NorleFen.Diagnostics;
using NorleFen.Diagnostics.AppInfo;
using SysMon.AppInfo;

namespace SysMon
{
    /// <summary>
    /// Encapsulates the way messages are saved in XML format.
    /// </summary>
    public class ReactiveXmlTextWriter : XmlTextWriter, IAppInfoLogWriter
    {
        #region Constants

        public static string TimeFormat => s_timeFormat;

        #endregion

        #region Vars

        private XmlTextWriter _innerWriter;
        private readonly static string s_timeFormat = "dd/MM/yy HH:mm:ss.fff";

        #endregion

        #region Locker

        private readonly object _locker = new object();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReactiveXmlTextWriter"/> class.
        /// </summary>
        /// <param name="w">The stream to write to.</param>
        /// <param name="encoding">The encoding to expose.</param>
        public ReactiveXmlTextWriter(System.IO.Stream w, Encoding encoding)
            : base(w, encoding)
        {
            // Output goes only through this inner writer; the base writer is constructed on the
            // same stream and never written to.
            _innerWriter = new XmlTextWriter(w, encoding);
            StartWriter();
        }

        #endregion

        /// <summary>
        /// Saves the current file with the selected appLogger.
        /// </summary>
        /// <param name="appLogger"></param>
        public void SaveFile(IAppInfoLogger appLogger)
        {
            lock (_locker)
            {
                // ToList takes a copy, so entries added while saving do not break the enumeration.
                foreach (AppInfoLogEntry log in appLogger.Log.ToList())
                {
                    log.WriteToXmlWriter(_innerWriter);
                }
            }
            // Close ends the root element, so SaveFile is the only call that completes a
            // well-formed document.
            Close();
        }

        #region XmlTextWriter Overrides

        public override void Close()
        {
            lock (_locker)
            {
                if (_innerWriter != null)
                {
                    // Closes the ApplicationLog element opened in StartWriter; setting the writer
                    // to null makes a second Close do nothing.
                    _innerWriter.WriteEndElement();
                    _innerWriter.Close();
                    _innerWriter = null;
                }
            }
        }

        public override void Flush()
        {
            lock (_locker)
            {
                _innerWriter?.Flush();
            }
        }

        /// <summary>
        /// Starts the inner <see cref="_innerWriter"/>.
        /// </summary>
        private void StartWriter()
        {
            lock (_locker)
            {
                if (_innerWriter != null)
                {
                    _innerWriter.Indentation = 4;
                    _innerWriter.Formatting = System.Xml.Formatting.Indented;
                    // Writes a standalone declaration and opens the single root element that every
                    // entry is nested inside.
                    _innerWriter.WriteStartDocument(true);
                    _innerWriter.WriteStartElement("ApplicationLog");
                }
            }
        }

        #endregion
    }
}
