// Stand-in for the battery-data upload web service that 011 BatteryTest's VelbebexAzureProxy talks to (the
// service cannot be had). It serves the two calls the proxy makes, on this machine only:
//   POST {base}/batterytest/blobs/{name}     multipart/form-data with one file part -> stored as {folder}/{name}
//   GET  {base}/batterytest/blobexists?filename={name}  -> {"BlobExists": true|false}
// The program reaches it through the preference user.batteryuploadapiurl (e.g. http://127.0.0.1:8765).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace BatteryUploadServer
{
    public sealed class UploadServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;
        private readonly Thread _thread;

        /// <param name="baseUrl">Loopback base address, e.g. http://127.0.0.1:8765/</param>
        /// <param name="folder">Where uploaded blobs are written.</param>
        public UploadServer(string baseUrl, string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
            _listener.Prefixes.Add(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "BatteryUploadServer" };
            _thread.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    return;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine(exception);
                    context.Response.StatusCode = 500;
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            const string blobs = "/batterytest/blobs/";

            if (request.HttpMethod == "POST" && path.StartsWith(blobs))
            {
                string name = Path.GetFileName(Uri.UnescapeDataString(path.Substring(blobs.Length)));
                byte[] body;
                using (var memory = new MemoryStream())
                {
                    request.InputStream.CopyTo(memory);
                    body = memory.ToArray();
                }
                byte[] file = FilePart(body, request.ContentType);
                if (name.Length == 0 || file == null)
                {
                    context.Response.StatusCode = 400;
                    return;
                }
                File.WriteAllBytes(Path.Combine(_folder, name), file);
                Console.WriteLine("stored " + name + " (" + file.Length + " bytes)");
                context.Response.StatusCode = 200;
            }
            else if (request.HttpMethod == "GET" && path == "/batterytest/blobexists")
            {
                string name = Path.GetFileName(request.QueryString["filename"] ?? string.Empty);
                bool exists = name.Length > 0 && File.Exists(Path.Combine(_folder, name));
                byte[] json = Encoding.UTF8.GetBytes("{\"BlobExists\": " + (exists ? "true" : "false") + "}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(json, 0, json.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }

        /// <summary>The content of the first part of a multipart/form-data body, or null.</summary>
        private static byte[] FilePart(byte[] body, string contentType)
        {
            string boundaryParameter = (contentType ?? string.Empty).Split(';')
                .Select(p => p.Trim())
                .FirstOrDefault(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase));
            if (boundaryParameter == null)
                return null;
            byte[] boundary = Encoding.ASCII.GetBytes("--" + boundaryParameter.Substring("boundary=".Length).Trim('"'));

            int partStart = IndexOf(body, boundary, 0);
            if (partStart < 0)
                return null;
            int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
            if (headersEnd < 0)
                return null;
            int contentStart = headersEnd + 4;
            int contentEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n").Concat(boundary).ToArray(), contentStart);
            if (contentEnd < 0)
                return null;
            byte[] content = new byte[contentEnd - contentStart];
            Array.Copy(body, contentStart, content, 0, content.Length);
            return content;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }
    }
}
