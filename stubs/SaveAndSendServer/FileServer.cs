// Stand-in for the server GarraRio's save and send (SaveAndUploadProcess.Send) sends a saved capture to; the
// server cannot be had. It takes the one call the program makes, on this machine only:
//   PUT {base}/{file name}   the file's bytes as the body -> kept as {folder}/{file name}, answers 201
// Anything else answers 405 (another method) or 400 (no file name).
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace SaveAndSendServer
{
    public sealed class FileServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;

        /// <param name="baseUrl">Loopback base address, e.g. http://127.0.0.1:8766/</param>
        /// <param name="folder">Where the files sent are kept.</param>
        public FileServer(string baseUrl, string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
            _listener.Prefixes.Add(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "SaveAndSendServer" }.Start();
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
                    context.Response.StatusCode = Keep(context.Request);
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

        private int Keep(HttpListenerRequest request)
        {
            if (request.HttpMethod != "PUT")
                return 405;
            string name = Path.GetFileName(Uri.UnescapeDataString(request.Url.AbsolutePath));
            if (string.IsNullOrEmpty(name))
                return 400;
            using (var file = File.Create(Path.Combine(_folder, name)))
                request.InputStream.CopyTo(file);
            return 201;
        }
    }
}
