/*
 * Builds a Simple MAPI message from the recipients and attachments gathered by AddRecipientTo and
 * AddAttachment, then asks the mail program to show it for the user to send. SendMailPopup copies
 * the two lists into unmanaged arrays, points the message at them, calls MAPISendMail and frees
 * the arrays afterwards. The lists keep their items after a send, so a second call sends to the
 * same recipients and files.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Velbebex.ErrorReporting.ExternalExceptionReporter
{
    /// <summary>
    /// Opens the user's mail program (Simple MAPI, mapi32.dll) with a message ready to send.
    /// Throws where there is no MAPI mail program (or no mapi32.dll, as on Linux); callers fall
    /// back to a mailto link.
    /// </summary>
    public class MAPI
    {
        /// <summary>
        /// Lets MAPI show its logon prompt when needed; SendMailPopup always combines it with
        /// MapiDialog.
        /// </summary>
        private const int MapiLogonUi = 0x1;
        private const int MapiDialog = 0x8;
        /// <summary>
        /// Recipient class for a primary To recipient.
        /// </summary>
        private const int MapiTo = 1;

        private readonly List<string> _recipients = new List<string>();
        private readonly List<string> _attachments = new List<string>();

        public void AddRecipientTo(string address)
        {
            _recipients.Add(address);
        }

        public void AddAttachment(string path)
        {
            _attachments.Add(path);
        }

        /// <summary>Shows the mail program's send window with the message filled in.</summary>
        public void SendMailPopup(string subject, string body)
        {
            var message = new MapiMessage { subject = subject, noteText = body };
            // Every unmanaged block ToArray allocates is recorded here so the finally can free it
            // even when the call throws.
            var allocated = new List<IntPtr>();
            try
            {
                // The SMTP: prefix gives MAPI the address type along with the address.
                message.recips = ToArray(_recipients, r => new MapiRecipDesc { recipClass = MapiTo, name = r, address = "SMTP:" + r }, allocated);
                message.recipCount = _recipients.Count;
                // Position -1 keeps the attachment out of the body text; name carries only the
                // file name taken from the full path.
                message.files = ToArray(_attachments, f => new MapiFileDesc { position = -1, path = f, name = System.IO.Path.GetFileName(f) }, allocated);
                message.fileCount = _attachments.Count;

                // Zero session and window handles are passed; the flags allow a logon prompt and
                // show the send window.
                int error = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MapiLogonUi | MapiDialog, 0);
                // 0 is success, 1 the user cancelled.
                if (error > 1)
                    throw new InvalidOperationException("MAPISendMail failed with error " + error + ".");
            }
            finally
            {
                foreach (var pointer in allocated)
                    Marshal.FreeHGlobal(pointer);
            }
        }

        private static IntPtr ToArray<TSource, TStruct>(List<TSource> items, Func<TSource, TStruct> convert, List<IntPtr> allocated)
        {
            // An empty list gives a null pointer, which matches the count of 0 set in the message.
            if (items.Count == 0)
                return IntPtr.Zero;
            int size = Marshal.SizeOf(typeof(TStruct));
            IntPtr block = Marshal.AllocHGlobal(size * items.Count);
            allocated.Add(block);
            for (int i = 0; i < items.Count; i++)
                Marshal.StructureToPtr(convert(items[i]), new IntPtr(block.ToInt64() + i * size), false);
            return block;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }
    }
}
