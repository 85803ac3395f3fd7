using System;
using System.Text.RegularExpressions;
using NorleFen.Diagnostics.AppInfo;

namespace SysMon.AppInfo
{
    /// <summary>
    /// Represents an <see cref="Exception"/> Log Entry.
    /// </summary>
    public class ApplicationErrorLogEntry : AppInfoLogEntry
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationErrorLogEntry"/> class.
        /// </summary>
        /// <param name="error">The exception message.</param>
        public ApplicationErrorLogEntry(Exception error)
            : base(LogEntryAction.ApplicationError)
        {
            if (error == null) { return; }

            // Only the short type name is kept, without the namespace.
            ItemsSource.Add(ExceptionType, error.GetType().Name);

            if (error.Message != null)
                ItemsSource.Add(ExceptionMessage, error.Message);

            if (error.StackTrace != null)
            {
                int i = 0;
                // Splitting on all three newline forms gives one item for each frame whatever line
                // endings the runtime used.
                string[] lines = Regex.Split(error.StackTrace, "\r\n|\r|\n");
                foreach (string line in lines)
                {
                    // Keys are "line" plus the index padded to three, e.g. "line  0" and "line
                    // 12", which keeps them unique and recognisable by prefix.
                    var key = Line + $"{i}".PadLeft(3);
                    ItemsSource.Add(key, line);
                    i++;
                }
            }
        }

        #endregion
    }
}
