using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using NorleFen.Diagnostics;
using NorleFen.Diagnostics.AppInfo;

namespace SysMon
{
    /// <summary>
    /// This class tries to send the logs to a local monitoring service.
    /// </summary>
    public static class SysMonSender
    {
        #region Constants

        private const int ServicePort = 34560;
        private const string ServiceAddress = "127.0.0.1";
        private const string ServiceReply = "OK";
        /// <summary>
        /// ReceiveTimeout is in milliseconds, so this waits 61 ms for each reply.
        /// </summary>
        private const int ServiceTimeout = 61;

        #endregion

        #region Methods

        public static void TriggerLogSend(string location)
        {
            // Invalid Dir.
            if (!Directory.Exists(location)) { return; }

            // Get all valid log files -> In Top Dir Only.
            // Definitely NO need for recursive search.
            string[] logsList = Directory.GetFiles(location, $"*{CustomLogger.SysMonExt}",
                searchOption: SearchOption.TopDirectoryOnly);

            // No need to call function.
            if (logsList.Length == 0) { return; }

            SendLogsViaSocket(logsList);
        }

        private static void SendLogsViaSocket(IEnumerable<string> logsList)
        {
            // Attempt to get target parameters.
            if (!IPAddress.TryParse(ServiceAddress, out var ipAddress)) { return; }

            // Set up the encoding schema.
            var utf8Encoder = new UTF8Encoding();
            // The reply is compared byte for byte as ASCII "OK"; a longer reply that starts with
            // OK still counts.
            var serviceReplyAsBytes = ServiceReply
                .ToCharArray()
                .Select(c => (byte)c)
                .ToArray();

            // Load the first reply bytes from the client.
            byte[] replyMessage = new byte[4];

            try
            {
                // Create the target and the socket.
                var serverEndPoint = new IPEndPoint(ipAddress, ServicePort);
                // If Send or Receive throws, the socket is never closed, because the cleanup below
                // runs only on success.
                var remotePeer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
                {
                    ReceiveTimeout = ServiceTimeout
                };

                // Establish the connection.
                remotePeer.Connect(serverEndPoint);

                foreach (string logFile in logsList)
                {
                    // Exit if the client crashed.
                    if (!remotePeer.Connected) { break; }

                    // Generate the query.
                    string query = SysMonFormatter.CreateUploadQuery(logFile);

                    // Send the data.
                    byte[] dataAsBytes = utf8Encoder.GetBytes(query);
                    // Files are sent one per query, including files left over from earlier runs in
                    // the same folder.
                    remotePeer.Send(dataAsBytes);

                    // Wait for a reply.
                    var bytesReceived = remotePeer.Receive(replyMessage);

                    // Look for the "OK" Reply.
                    if (bytesReceived >= serviceReplyAsBytes.Length)
                    {
                        bool getNext = true;
                        for (int i = 0; i < serviceReplyAsBytes.Length && getNext; i++)
                        {
                            // The loop stops at the first byte that differs, and getNext holds
                            // whether all matched.
                            getNext = serviceReplyAsBytes[i] == replyMessage[i];
                        }

                        // Delete the log if the client has indeed read it.
                        if (getNext) { DeleteLogFile(logFile); }
                    }
                }

                // Clean Up.
                remotePeer.Shutdown(SocketShutdown.Both);
                remotePeer.Close();
                remotePeer.Dispose();
            }
            catch (SocketException)
            {
            }
            catch (IOException)
            {
            }
        }

        private static void DeleteLogFile(string fullPath)
        {
            // This is used because it could happen the file would've been deleted.
            if (!File.Exists(fullPath)) { return; }

            // Attempt to get rid of the file.
            try
            {
                // A file is deleted only after the service confirms it; any other reply leaves it
                // to be sent again on a later run.
                File.Delete(fullPath);
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        #endregion
    }

}
