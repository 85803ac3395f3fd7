using NorleFen.Diagnostics.AppInfo;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace SysMon.AppInfo
{
    public static class AppInfoLogEntryExtensions
    {
        #region Methods

        /// <summary>
        /// Write this LoGEntry to a valid instance of an <see cref="XmlTextWriter"/>.
        /// It The action <see cref="LogEntryAction.ApplicationError"/> is passed along with
        /// a valid <paramref name="writer"/>, the error's stack trace will be written.
        /// </summary>
        /// <param name="entry">This <see cref="AppInfoLogEntry"/>.</param>
        /// <param name="writer">The <see cref="XmlTextWriter"/> used to write <paramref name="entry"/>.</param>
        public static void WriteToXmlWriter(this AppInfoLogEntry entry, XmlTextWriter writer)
        {
            if (entry == null || writer == null) { return; }

            // The enum name becomes the element name, so every action must stay a valid XML name.
            string element = $@"{entry.Action}";
            string time = entry.Timestamp.ToString(AppInfoLogEntry.XmlTimeFormat);
            // Error entries print stack lines bare; every other entry prints "key - value" lines.
            string content = entry.Action == LogEntryAction.ApplicationError
                             ? FormatExceptionStackTraceToWriteToXaml(entry)
                             : FormatCompleteMessageToWriteToXaml(entry);

            writer.WriteStartElement(element);
            writer.WriteAttributeString
                (AppInfoLogEntry.XmlTimeAttr, time);

            // WriteString escapes the content, so markup in messages stays as text.
            writer.WriteString(content);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Format all the items of the entry, one per line.
        /// </summary>
        /// <param name="e">The log entry.</param>
        /// <returns>The formatted message.</returns>
        private static string FormatCompleteMessageToWriteToXaml(AppInfoLogEntry e)
        {
            var message = new StringBuilder();
            foreach (KeyValuePair<string, string> keyValuePair in e.Items)
            {
                message.AppendLine(KeyValuePairToString(keyValuePair));
            }
            return message.ToString();
        }

        /// <summary>
        /// Format the exception' stack trace.
        /// </summary>
        /// <param name="e">The error log entry.</param>
        /// <returns>The formatted message.</returns>
        private static string FormatExceptionStackTraceToWriteToXaml(AppInfoLogEntry e)
        {
            var message = new StringBuilder();
            foreach (KeyValuePair<string, string> keyValuePair in e.Items)
            {
                if (keyValuePair.Key.StartsWith(AppInfoLogEntry.Line))
                {
                    message.AppendLine(keyValuePair.Value);
                }
                else
                {
                    message.AppendLine(KeyValuePairToString(keyValuePair));
                }
            }
            return message.ToString();
        }

        private static string KeyValuePairToString(KeyValuePair<string, string> item)
        {
            return $@"{item.Key} - {item.Value}";
        }

        #endregion
    }
}
