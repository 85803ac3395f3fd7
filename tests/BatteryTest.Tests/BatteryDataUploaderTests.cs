/*
 * Tests BatteryDataUploader against the local UploadServer, which it reaches through the
 * user.batteryuploadapiurl preference. The outcome is read from the text box of the feedback form.
 * One test uploads a saved test and checks that the stored blob decompresses to the same bytes;
 * the other blanks the URL and expects the failure message.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using BatteryTest.Analyser;
using BatteryUploadServer;
using ICSharpCode.SharpZipLib.GZip;
using MelnoZa.Common;
using Xunit;

namespace BatteryTest.Tests
{
	public class BatteryDataUploaderTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "batteryuploads-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}

		/// <summary>
		/// Binding port 0 lets the system pick a free port. The probe is stopped again at once so
		/// that the server can bind the same port number.
		/// </summary>
		private static string FreeLoopbackUrl()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return "http://127.0.0.1:" + port;
		}

		private static byte[] SavedTest()
		{
			var stream = new MemoryStream();
			FileSavingAndLoading.Save(new BinaryWriter(stream), Crank.Args());
			return stream.ToArray();
		}

		/// <summary>
		/// Single throws if the form holds anything other than exactly one TextBox.
		/// </summary>
		private static string FeedbackText(AzureUploadFeedbackForm form) => form.Controls.OfType<TextBox>().Single().Text;

		[Fact]
		public void TestIsUploadedGzippedAsBatteryDataBlob()
		{
			string url = FreeLoopbackUrl();
			Preferences.Instance.SetValue("user.batteryuploadapiurl", url);
			byte[] data = SavedTest();

			using (new UploadServer(url + "/", folder))
			using (var feedback = new AzureUploadFeedbackForm())
			{
				new BatteryDataUploader(feedback, 1) { Data = data }.UploadData("Serial42_20261214");

				// From the name "Serial42_20261214" the blob is expected to be stored lower-cased
				// with ".batterydata.gz" appended.
				string blob = Path.Combine(folder, "serial42_20261214.batterydata.gz");
				Assert.True(File.Exists(blob));
				using (var gzip = new GZipInputStream(File.OpenRead(blob)))
				using (var unzipped = new MemoryStream())
				{
					gzip.CopyTo(unzipped);
					Assert.Equal(data, unzipped.ToArray());
				}
				Assert.Contains("Uploading completed.", FeedbackText(feedback));
			}
		}

		[Fact]
		public void UploadWithoutServerUrlIsReportedAsFailed()
		{
			Preferences.Instance.SetValue("user.batteryuploadapiurl", "");

			using (var feedback = new AzureUploadFeedbackForm())
			{
				new BatteryDataUploader(feedback, 2) { Data = SavedTest() }.UploadData("Serial42");

				Assert.Contains("An error occurred during uploading.", FeedbackText(feedback));
			}
		}
	}
}
