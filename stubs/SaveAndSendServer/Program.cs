// Stand-in for the save-and-send server of GarraRio (see FileServer.cs). Usage:
//   mono SaveAndSendServer.exe [base url, default http://127.0.0.1:8766/] [folder, default ./savedfiles]
// then set GarraRio's setting SaveAndSend.ServerAddress to the base url.
using System;
using System.IO;

namespace SaveAndSendServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string baseUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:8766/";
            string folder = args.Length > 1 ? args[1] : Path.Combine(Environment.CurrentDirectory, "savedfiles");
            using (new FileServer(baseUrl, folder))
            {
                Console.WriteLine("Save-and-send stand-in on " + baseUrl + ", keeping files in " + folder + ". Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
