using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Velbebex.Common;

namespace Velbebex.GarraRio.Reactive.SaveProcess
{
    /// <summary>
    /// The sending half of save and send (the save-file process).
    /// </summary>
    public sealed partial class SaveAndUploadProcess
    {
        /// <summary>
        /// Sends a saved file to the save-and-send server: an HTTP PUT of the file's bytes to
        /// {<paramref name="serverAddress"/>}/{file name}. The program names no server; the address is a setting.
        /// </summary>
        /// <returns>Whether the server took the file; a failure is traced.</returns>
        public bool Send(string filePath, string serverAddress)
        {
            try
            {
                var address = new Uri(new Uri(serverAddress.TrimEnd('/') + "/"), Uri.EscapeDataString(Path.GetFileName(filePath)));
                using (var client = new WebClient())
                {
                    client.UploadFile(address, "PUT", filePath);
                }

                return true;
            }
            catch (Exception exception) when (exception is WebException || exception is UriFormatException || exception is IOException)
            {
                Tracer.WriteException(TraceLevel.Error, "GarraRio: sending " + filePath + " to " + serverAddress + " failed.", exception);
                return false;
            }
        }
    }
}
