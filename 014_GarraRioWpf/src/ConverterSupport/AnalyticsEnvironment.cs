/*
 * Supplies environment details to an analytics interface: the language comes from the current
 * thread's UI culture, the screen size spans the whole virtual desktop, and the viewport is the
 * main window's current rendered size. Several properties return fixed nulls or constants. The
 * main window is looked up lazily through the view locator and cached once found.
 */
using System.Threading;
using System.Windows;
using NorleFen.Analytics;
using NorleFen.Graphing.Graph;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

namespace ConverterSupport {
	internal sealed class AnalyticsEnvironment : IEnvironment {
		private Window mainWindow;

		public string CharacterSet {
			get { return StringVault.GetString(26832); }
		}

		public string FlashVersion {
			get { return null; }
		}

		public string IpAddress {
			get { return null; }
		}

		public bool? JavaEnabled {
			get { return null; }
		}

		public string LanguageCode {
			get { return Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName; }
		}

		public uint ScreenColorDepth {
			get { return (uint)IntLookup.bqw(12); }
		}

		public uint ScreenHeight {
			get { return (uint)SystemParameters.VirtualScreenHeight; }
		}

		public uint ScreenWidth {
			get { return (uint)SystemParameters.VirtualScreenWidth; }
		}

		public uint ViewportHeight {
			get { return (uint)(this.GetMainWindow()?.ActualHeight ?? 0.0); }
		}

		public uint ViewportWidth {
			get { return (uint)(this.GetMainWindow()?.ActualWidth ?? 0.0); }
		}

		public ColourFormat ColourFormat {
			get { return ColourFormat.ARGB32; }
		}

		/// <summary>
		/// The lookup runs only while no window is cached and a view locator is registered. A null
		/// result is not kept, so later calls try again, and until a window is found both viewport
		/// sizes read 0.
		/// </summary>
		private Window GetMainWindow() {
			if (this.mainWindow == null && VelbebexIoC.Default.IsRegistered<IViewLocator>()) {
				this.mainWindow = VelbebexIoC.Default.Resolve<IViewLocator>(StringVault.GetString(28563)).MainView as Window;
			}
			return this.mainWindow;
		}
	}
}
