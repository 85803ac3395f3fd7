/*
 * Maps a MessageType to its resource string through the ToResourceString extension.
 */
using Velbebex.Common.Types.Messaging;
using Velbebex.Helpers.Messaging;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class MessageTypeToResourceStringConverter : IValueConverter
    {
        /// <summary>
        /// Any value that is not a MessageType, null included, falls back to the fixed "PS_ERROR"
        /// key instead of throwing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is MessageType messageType ? messageType.ToResourceString() : "PS_ERROR";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
