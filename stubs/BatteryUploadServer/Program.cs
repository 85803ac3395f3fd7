// Stand-in for the battery-data upload web service (see UploadServer.cs). Usage:
//   mono BatteryUploadServer.exe [base url, default http://127.0.0.1:8765/] [folder, default ./batteryuploads]
// then set the preference user.batteryuploadapiurl to the base url (without the trailing slash).
using System;
using System.IO;

namespace BatteryUploadServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string baseUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:8765/";
            string folder = args.Length > 1 ? args[1] : Path.Combine(Environment.CurrentDirectory, "batteryuploads");
            using (new UploadServer(baseUrl, folder))
            {
                Console.WriteLine("Battery upload stand-in on " + baseUrl + ", storing in " + folder + ". Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
