/*
 * Writes text or images to the clipboard on the main thread through a shared synchronizer,
 * retrying when one particular COM error code comes back and pausing between attempts. After a
 * successful write, the clipboard is flushed with the same retry loop. If the write never
 * succeeds, an error message is shown instead.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Velbebex.Common.Interfaces;
using Velbebex.Common.Types.Drawing.Interfaces;
using NorleFen.UI.UIMessages;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Resources;

namespace ConverterSupport {
	internal sealed class ClipboardService : IClipboard {
		private static readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(StringVault.GetString(26969));
		private static readonly IMessageService MessageService = VelbebexIoC.Default.Resolve<IMessageService>(StringVault.GetString(26969));

		/// <summary>
		/// Blocks on the main-thread result. The lambda turns a COMException into its error code,
		/// so 0 means success. Only one error code is retried; any other fails at once, and the
		/// number of attempts is capped.
		/// </summary>
		private static bool TryInvoke(Action action) {
			Func<uint> invoke = () => {
				try {
					action();
					return 0u;
				}
				catch (COMException ex) {
					return (uint)ex.ErrorCode;
				}
			};

			for (int attempt = 0; attempt < IntLookup.bqw(7); attempt++) {
				var result = Synchronizer.InvokeOnMainThreadAsync(invoke).Result;

				if (result == 0u) {
					return true;
				}

				if ((int)result != IntLookup.bqw(10)) {
					return false;
				}

				Thread.Sleep(IntLookup.bqw(7));
			}

			return false;
		}

		public static void FlushClipboard(Action action) {
			if (!TryInvoke(action)) {
				MessageService.ShowMessage(Velbebex.Common.Types.Messaging.MessageType.Error, ResourceProvider.GetResourceString(StringVault.GetString(26883)));
			}
			else {
				// The flush runs only after a successful write and a short pause, and its own
				// result is ignored.
				Thread.Sleep(IntLookup.bqw(7));
				TryInvoke(Clipboard.Flush);
			}
		}

		public void SetText(string text) {
			FlushClipboard(() => { Clipboard.SetDataObject(text); });
		}

		public void SetImage(IImage image) {

			PixelFormat format = PixelFormats.Bgra32;

			// Bgra32 has 32 bits per pixel, giving 4 bytes, so a 100-pixel-wide image has a stride
			// of 400 bytes per row.
			int bytesPerPixel = format.BitsPerPixel / 8;

			FlushClipboard(() => {
				// The bitmap is built inside the action, so the pixel data is read on the main
				// thread, once per attempt.
				var bitmap = BitmapSource.Create(image.Width, image.Height, 96.0, 96.0, format, null, image.GetPixelData(), image.Width * bytesPerPixel);

				DataObject data = new DataObject();
				data.SetImage(bitmap);
				Clipboard.SetDataObject(data);
			});
		}
	}
}
