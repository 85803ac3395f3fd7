/*
 * Maps a message type to the name of its image resource for binding. Values that are not a
 * MessageType, including null, map to the "Information" resource, and converting back is not
 * supported.
 */
namespace GarraRio.Wpf.Dialogs
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Velbebex.Common.Types.Messaging;
    using Velbebex.Helpers.Messaging;

    internal sealed class MessageTypeToImageResourceStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is MessageType ? ModalMessageLocalisations.ToImageResourceString((MessageType)value) : "Information";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
