using System;

namespace MelnoZa.Common
{
    /// <summary>
    /// Event args used for passing messages between parts of the code, or for use with some other interface
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// Message text carried by the event. It may be null because the constructor does not check
        /// it.
        /// </summary>
        private readonly string message;

        public MessageEventArgs(string message)
        {
            this.message = message;
        }

        public string Message { get { return message; } }
    }
}
